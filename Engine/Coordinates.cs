namespace Engine
{
    /// <summary>
    /// An integer grid cell: X is the reel and Y the row.
    /// </summary>
    public class Coordinates
    {
        public int X { get; set; }
        public int Y { get; set; }
    }
}
