namespace Engine
{
    /// <summary>
    /// Pastes StuckSymbol onto cell (X, Y) of the visible grid on each spin.
    /// </summary>
    public class StickySymbolBuff : Buff
    {
        public StickySymbolBuff()
        {
        }

        public int X { get; set; }
        public int Y { get; set; }
        public Symbol StuckSymbol { get; set; }
    }
}
