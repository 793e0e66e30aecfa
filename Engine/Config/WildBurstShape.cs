namespace Engine.Config
{
    /// <summary>
    /// The cells a wild burst fills, Grid[x, y] relative to the burst's anchor.
    /// </summary>
    public class WildBurstShape
    {
        public bool[,] Grid { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
