using System.Linq;

namespace Engine
{
    /// <summary>
    /// Hype for a plain line: a run of one of Symbols, with wilds when IsWildCombinable. The
    /// reel rules are those of SetLineHype; only the cell match differs: a cell adds one.
    /// </summary>
    public class LineHype : SetLineHype
    {
        public LineHype() { }

        protected override int Hits(PaylineSymbols line, int i)
        {
            return Matches(line, i) ? 1 : 0;
        }

        /// <summary>
        /// A cell counts when it is a combinable wild, or the line's first non-wild symbol and
        /// one of Symbols.
        /// </summary>
        protected virtual bool Matches(PaylineSymbols line, int i)
        {
            Symbol symbol = line[i].Symbol;
            if (symbol.IsWild())
            {
                return IsWildCombinable;
            }

            return symbol.Name == line.First(c => !c.Symbol.IsWild()).Symbol.Name && Symbols.Exists(s => s.Name == symbol.Name);
        }
    }
}
