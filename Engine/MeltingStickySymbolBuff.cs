namespace Engine
{
    /// <summary>
    /// A sticky symbol that lasts TotalTurns spins; TurnsRemaining counts down once per spin.
    /// </summary>
    public class MeltingStickySymbolBuff : StickySymbolBuff
    {
        public MeltingStickySymbolBuff()
        {
        }

        public int TurnsRemaining { get; set; }
        public int TotalTurns { get; set; }
        public bool AwardFreeSpins { get; set; }
    }
}
