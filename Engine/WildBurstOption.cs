namespace Engine
{
    /// <summary>
    /// A number of bursts per spin and the weight of picking it. Quantity 0 means no burst.
    /// </summary>
    public class WildBurstOption
    {
        public int Quantity { get; set; }
        public int Weight { get; set; }
    }
}
