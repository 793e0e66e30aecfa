namespace Engine
{
    /// <summary>
    /// Anticipation for an ordered line: cell i must be Symbols[i] or a wild.
    /// </summary>
    public class OrderedLineAnticipation : LineAnticipation
    {
        public OrderedLineAnticipation() { }

        protected override bool Matches(PaylineSymbols line, int i)
        {
            Symbol symbol = line[i].Symbol;
            return symbol.IsWild() || (i < Symbols.Count && Symbols[i] == symbol);
        }
    }
}
