using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Pays for a run of Count matching symbols along a payline, starting at the first reel.
    /// Wilds stand in for any symbol.
    /// </summary>
    public class LinePayout : Payout
    {
        public LinePayout() : base() { }

        /// <summary>
        /// True when the first Count cells of the line each match (or are wild). With
        /// disableWildOnly, a run made only of wilds standing in for the symbol does not pay.
        /// </summary>
        public virtual bool LineMatches(PaylineSymbols line, bool disableWildOnly)
        {
            if (Count <= 0 || line.Count < Count)
            {
                return false;
            }

            bool hasTrueMatch = false;
            for (int i = 0; i < Count; i++)
            {
                Symbol candidate = line[i].Symbol;
                if (candidate == null)
                {
                    return false;
                }

                if (SymbolTrueMatch(candidate, i))
                {
                    hasTrueMatch = true;
                }
                else if (!candidate.IsWild())
                {
                    return false;
                }
            }

            return hasTrueMatch || !disableWildOnly;
        }

        /// <summary>
        /// Amount times the multipliers of the paying cells: the first Count cells of the line that
        /// match or are wild.
        /// </summary>
        public double CalculatePayoutWithMultipliers(PaylineSymbols line)
        {
            PaylineSymbols paying = new PaylineSymbols();
            for (int i = 0; i < line.Count && paying.Count < Count; i++)
            {
                Symbol candidate = line[i].Symbol;
                if (candidate != null && (SymbolTrueMatch(candidate, i) || candidate.IsWild()))
                {
                    paying.Add(line[i]);
                }
            }

            return Amount * paying.GetMultiplierTotal(WildMultiplierType.Multiply);
        }

        /// <summary>
        /// Whether the candidate is this payout's own symbol (not a wild stand-in) at the given
        /// position along the line, which is the reel for a line across every reel.
        /// </summary>
        public virtual bool SymbolTrueMatch(Symbol candidate, int reel)
        {
            return Symbol != null && candidate != null && candidate.Name == Symbol.Name;
        }
    }
}
