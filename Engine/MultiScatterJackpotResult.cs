namespace Engine
{
    /// <summary>
    /// A won multi scatter jackpot: its index in the config and the scatters that won it.
    /// </summary>
    public class MultiScatterJackpotResult
    {
        public int JackpotIndex { get; set; }
        public int MatchCount { get; set; }
        public Symbol Symbol { get; set; }
    }
}
