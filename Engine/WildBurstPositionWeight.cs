namespace Engine
{
    /// <summary>
    /// A burst anchor cell (X reel, Y row) and the weight of picking it.
    /// </summary>
    public class WildBurstPositionWeight
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Weight { get; set; }
    }
}
