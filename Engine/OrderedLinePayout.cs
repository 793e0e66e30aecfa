namespace Engine
{
    /// <summary>
    /// Line payout that needs the symbols of its set in the listed order: the first name on the
    /// first reel, the second on the second, and so on.
    /// </summary>
    public class OrderedLinePayout : SetLinePayout
    {
        public OrderedLinePayout() : base() { }

        public override bool SymbolTrueMatch(Symbol candidate, int reel)
        {
            return reel >= 0 && reel < SetSymbols.Count && candidate.Name == SetSymbols[reel].Name;
        }
    }
}
