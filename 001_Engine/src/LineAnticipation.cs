using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// Anticipation for a plain line: a run of one of Symbols, with wilds, from the left. The
    /// rules are those of SetLineAnticipation; only the cell match differs.
    /// </summary>
    public class LineAnticipation : IndividualLineAnticipation
    {
        public LineAnticipation() { }

        public bool IsAnticipated(PaylineSymbols line, out List<int> pos, out List<Point2> anticipatingSymbols, MachineMask disabledMask)
        {
            bool anticipate = false;
            pos = new List<int>();
            anticipatingSymbols = new List<Point2>();

            for (int i = 0; i < line.Count; i++)
            {
                // Reels after the (Count - 1)th hit are anticipated, until the Count-th.
                if (anticipate)
                {
                    pos.Add(i);
                }
                if (!Matches(line, i))
                {
                    break;
                }
                // A masked cell keeps the run going but is not counted.
                if (!disabledMask[line[i].x][line[i].y])
                {
                    anticipatingSymbols.Add(new Point2(line[i].x, line[i].y));
                }
                if (anticipatingSymbols.Count == Count - 1)
                {
                    anticipate = true;
                }
                else if (anticipatingSymbols.Count == Count)
                {
                    anticipate = false;
                }
            }

            if (anticipatingSymbols.Count > 0)
            {
                anticipatingSymbols = trimAnticipationSymbols(anticipatingSymbols);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A cell counts when it is wild, or the line's first non-wild symbol and one of Symbols.
        /// </summary>
        protected virtual bool Matches(PaylineSymbols line, int i)
        {
            Symbol symbol = line[i].Symbol;
            return symbol.IsWild() || (symbol == line.First(c => !c.Symbol.IsWild()).Symbol && Symbols.Contains(symbol));
        }
    }
}
