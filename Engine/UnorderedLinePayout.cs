/*
 * Pays a line by counting, in any position, the cells that either truly match the payout or hold a
 * wild. LineMatches counts through SymbolTrueMatch, which compares names with the single Symbol
 * when no set is given and otherwise uses the base class's set rule.
 */
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Line payout for Count symbols of the set (or wilds) anywhere on the line, in any order. A
    /// single symbol may be given instead of a set.
    /// </summary>
    public class UnorderedLinePayout : SetLinePayout
    {
        public UnorderedLinePayout() : base() { }

        public override bool LineMatches(PaylineSymbols line, bool disableWildOnly)
        {
            int matches = 0;
            bool hasTrueMatch = false;
            for (int i = 0; i < line.Count; i++)
            {
                Symbol candidate = line[i].Symbol;
                if (candidate == null)
                {
                    continue;
                }

                if (SymbolTrueMatch(candidate, i))
                {
                    hasTrueMatch = true;
                    matches++;
                }
                else if (candidate.IsWild())
                {
                    matches++;
                }
            }

            // E.g. Count 3 and Symbol Cherry with no set: Cherry, Wild, Bar, Wild gives 3 matches
            // and pays; four wilds give 4 but pay only while disableWildOnly is false. Count 0
            // never pays.
            return Count > 0 && matches >= Count && (hasTrueMatch || !disableWildOnly);
        }

        public override bool SymbolTrueMatch(Symbol candidate, int reel)
        {
            if (SetSymbols == null)
            {
                return Symbol != null && candidate.Name == Symbol.Name;
            }

            return base.SymbolTrueMatch(candidate, reel);
        }

        public override List<Symbol> GetMatchingSymbols()
        {
            if (SetSymbols != null)
            {
                return SetSymbols;
            }

            return Symbol != null ? new List<Symbol>() { Symbol } : new List<Symbol>();
        }
    }
}
