namespace Engine
{
    /// <summary>
    /// A grid cell given as x (reel) and y (row).
    /// </summary>
    public class Point2
    {
        public Point2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float x { get; set; }
        public float y { get; set; }
    }
}
