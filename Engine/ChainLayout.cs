namespace Engine
{
    /// <summary>
    /// Chain counts per cell, indexed Grid[reel][row]. A cell with 0 holds no chain.
    /// </summary>
    public class ChainLayout
    {
        public ChainLayout(int reels, int rows)
        {
            Grid = new int[reels][];
            for (int i = 0; i < reels; i++)
            {
                Grid[i] = new int[rows];
            }
        }

        public int[][] Grid { get; set; }

        /// <summary>
        /// The chain count the layout started with.
        /// </summary>
        public int TotalChainCount { get; set; }

        /// <summary>
        /// The chains still on the grid: the sum of all cells.
        /// </summary>
        public int CurrentChainCount
        {
            get
            {
                int count = 0;
                foreach (int[] reel in Grid)
                {
                    foreach (int cell in reel)
                    {
                        count += cell;
                    }
                }

                return count;
            }
        }

        public ChainLayout DeepCopy()
        {
            ChainLayout copy = new ChainLayout(0, 0);
            copy.Grid = new int[Grid.Length][];
            for (int i = 0; i < Grid.Length; i++)
            {
                copy.Grid[i] = (int[])Grid[i].Clone();
            }

            copy.TotalChainCount = TotalChainCount;
            return copy;
        }
    }
}
