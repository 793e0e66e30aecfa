using System.Linq;

namespace Engine
{
    /// <summary>
    /// Anticipation for a plain line: a run of one of Symbols, with wilds, from the left. The
    /// rules are those of SetLineAnticipation; only the cell match differs.
    /// </summary>
    public class LineAnticipation : SetLineAnticipation
    {
        public LineAnticipation() { }

        /// <summary>
        /// A cell counts when it is wild, or the line's first non-wild symbol and one of Symbols.
        /// </summary>
        protected override bool Matches(PaylineSymbols line, int i)
        {
            Symbol symbol = line[i].Symbol;
            return symbol.IsWild() || (symbol == line.First(c => !c.Symbol.IsWild()).Symbol && Symbols.Contains(symbol));
        }
    }
}
