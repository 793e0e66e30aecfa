using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Per-cell flags for the whole grid, one ReelMask per reel, indexed [reel][row].
    /// </summary>
    public class MachineMask : List<ReelMask>
    {
        public MachineMask()
        {
        }

        /// <summary>
        /// A mask of the given size with every cell false.
        /// </summary>
        public MachineMask(int reels, int rows)
        {
            for (int i = 0; i < reels; i++)
            {
                Add(new ReelMask(new bool[rows]));
            }
        }
    }
}
