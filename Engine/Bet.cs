namespace Engine
{
    /// <summary>
    /// A bet amount and the lowest user level that may place it.
    /// </summary>
    public class Bet
    {
        public double BetAmount { get; set; }
        public int MinLevel { get; set; }
    }
}
