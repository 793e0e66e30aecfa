namespace Engine
{
    /// <summary>
    /// An integer grid cell: X is the reel and Y the row.
    /// </summary>
    public class Point
    {
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }
}
