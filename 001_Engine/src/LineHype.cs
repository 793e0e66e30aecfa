using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// Hype for a plain line: a run of one of Symbols, with wilds when IsWildCombinable. The
    /// reel rules are those of SetLineHype; only the cell match differs.
    /// </summary>
    public class LineHype : Hype
    {
        public LineHype() { }

        public virtual bool IsHyped(PaylineSymbols line, SlotConfig config, out List<bool> reelHypes)
        {
            reelHypes = new List<bool>();
            int symbolCount = 0;
            bool lastReelAnticipated = false;
            for (int i = 0; i < line.Count; i++)
            {
                reelHypes.Add(false);
                bool enableHype = SymbolValidInReel(config, i, this);
                int start = symbolCount;
                if (Matches(line, i))
                {
                    symbolCount++;
                }
                if (symbolCount >= NumSymbolsLandedBeforeHypeWinStarts && !(i < NumSymbolsLandedBeforeHypeWinStarts))
                {
                    reelHypes[i] = enableHype;
                }
                // As in SetLineHype: no hype once Count is reached, past reel Count - 1, or after
                // a reel that added nothing.
                if (symbolCount >= Count || !(i < Count) || lastReelAnticipated)
                {
                    reelHypes[i] = false;
                }
                if (start == symbolCount)
                {
                    lastReelAnticipated = true;
                }
            }

            return symbolCount >= NumSymbolsLandedBeforeHypeWinStarts && reelHypes.Contains(true);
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
