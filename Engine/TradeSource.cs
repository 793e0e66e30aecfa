namespace Engine
{
    /// <summary>
    /// The resource spent by a trade; its payout amount is negative.
    /// </summary>
    public class TradeSource : Winning
    {
        public TradeSource() { }
    }
}
