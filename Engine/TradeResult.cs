namespace Engine
{
    /// <summary>
    /// The resource received from a trade.
    /// </summary>
    public class TradeResult : Winning
    {
        public TradeResult() { }
    }
}
