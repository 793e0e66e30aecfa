namespace Engine
{
    /// <summary>
    /// Scatter payout whose value grows during play: DynamicMultiplier is the accumulated
    /// multiplier (for example the bet multipliers collected by a pre-free-spin wheel) and scales
    /// the pay on top of the winning's own multiplier.
    /// </summary>
    public class DynamicScatterPayout : ScatterPayout
    {
        public DynamicScatterPayout() : base()
        {
            DynamicMultiplier = 1;
        }

        public double DynamicMultiplier { get; set; }

        public override Resource GetScaledPayout(double bet, User user, double multiplier, SpinOptions options = null)
        {
            return base.GetScaledPayout(bet, user, multiplier * DynamicMultiplier, options);
        }
    }
}
