namespace Engine
{
    /// <summary>
    /// Scatter payout whose value grows during play: DynamicMultiplier is the value collected for
    /// its symbol (the bet multipliers a pre-free-spin wheel adds to the DynamicScatterCFState
    /// that the spin options carry) and scales the pay on top of the winning's own multiplier.
    /// </summary>
    public class DynamicScatterPayout : ScatterPayout
    {
        public DynamicScatterPayout() : base()
        {
            DynamicMultiplier = 1;
        }

        public double DynamicMultiplier { get; set; }

        /// <summary>
        /// Takes DynamicMultiplier from the options' collected value for this symbol; with no
        /// value collected it is 1.
        /// </summary>
        public override Resource GetScaledPayout(double bet, User user, double multiplier, SpinOptions options = null)
        {
            DynamicScatterCFState state = options != null && options.CFStateContainer != null ? options.CFStateContainer.GetState<DynamicScatterCFState>() : null;
            DynamicMultiplier = state != null && Symbol != null && state.Symbol == Symbol.Name ? state.ScatterValue : 1;

            return base.GetScaledPayout(bet, user, multiplier * DynamicMultiplier, options);
        }
    }
}
