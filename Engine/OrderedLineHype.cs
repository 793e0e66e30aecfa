namespace Engine
{
    /// <summary>
    /// Hype for an ordered line: cell i must be Symbols[i], or a wild when IsWildCombinable.
    /// </summary>
    public class OrderedLineHype : LineHype
    {
        public OrderedLineHype() { }

        protected override bool Matches(PaylineSymbols line, int i)
        {
            Symbol symbol = line[i].Symbol;
            return (symbol.IsWild() && IsWildCombinable) || (i < Symbols.Count && Symbols[i].Name == symbol.Name);
        }
    }
}
