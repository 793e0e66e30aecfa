using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public static class PaylineEx
    {
        /// <summary>
        /// True when line a covers line b for symbol s: every cell of b's leading run of s (or
        /// wilds) is also a cell of a's leading run. Lines that share no run cell do not overrule
        /// each other.
        /// </summary>
        public static bool Overrules(List<SymbolWithPosition> a, List<SymbolWithPosition> b, Symbol s)
        {
            List<SymbolWithPosition> runA = LeadingRun(a, s);
            List<SymbolWithPosition> runB = LeadingRun(b, s);

            if (runB.Count == 0)
            {
                return false;
            }

            return runB.All(cb => runA.Exists(ca => ca.x == cb.x && ca.y == cb.y));
        }

        private static List<SymbolWithPosition> LeadingRun(List<SymbolWithPosition> line, Symbol s)
        {
            List<SymbolWithPosition> run = new List<SymbolWithPosition>();
            if (line == null || s == null)
            {
                return run;
            }

            foreach (SymbolWithPosition cell in line)
            {
                if (cell.Symbol == null || (cell.Symbol.Name != s.Name && !cell.Symbol.IsWild()))
                {
                    break;
                }

                run.Add(cell);
            }

            return run;
        }
    }
}
