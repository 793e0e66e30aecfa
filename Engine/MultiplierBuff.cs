namespace Engine
{
    /// <summary>
    /// Multiplies payouts of TargetResource by ResourceMultiplier.
    /// </summary>
    public class MultiplierBuff : ResourceInflowBuff
    {
        public MultiplierBuff()
        {
        }

        public double ResourceMultiplier { get; set; }
    }
}
