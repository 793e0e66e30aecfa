namespace Engine
{
    using System.Collections.Generic;

    /// <summary>
    /// Anticipation for a set payout, read along one payline from left to right.
    /// </summary>
    public class SetLineAnticipation : IndividualLineAnticipation
    {
        public SetLineAnticipation() { }
        /// <summary>
        /// Anticipates if the line is valid for anticipation.  Returns true if it is. Also changes the pos array to where in the line and reels we think that the anticipation will be hit, and the list of symbol that are triggering the early landing sound
        /// </summary>
        /// <param name="line"></param>
        /// <param name="pos"></param>
        /// <param name="anticipatingSymbols"></param>
        /// <returns></returns>
        public bool IsAnticipated(PaylineSymbols line, out List<int> pos, out List<Point2> anticipatingSymbols, MachineMask disabledMask)
        {
            bool anticipate = false;
            pos = new List<int>();
            anticipatingSymbols = new List<Point2>();

            // The run stops at the first symbol that is neither in Symbols nor wild.
            for (int i = 0; i < line.Count; i++)
            {
                // Once Count - 1 hits are in, the following reels go into pos. Example with Count
                // 3 and line A A B: after reel 1 the count is 2, so reel 2 is added to pos, and
                // then B ends the run.
                if (anticipate)
                {
                    pos.Add(i);
                }
                // mask check
                bool symbolIsAnticipating = Matches(line, i);
                if (symbolIsAnticipating)
                {
                    // A masked cell keeps the run going but is not counted.
                    if (!disabledMask[line[i].x][line[i].y])
                    {
                        anticipatingSymbols.Add(new Point2(line[i].x, line[i].y));
                    }
                }
                else
                {
                    break;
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
            // Returns true as soon as one symbol is anticipating, even below Count - 1. In that
            // case pos stays empty.
            if (anticipatingSymbols.Count > 0)
            {
                anticipatingSymbols = trimAnticipationSymbols(anticipatingSymbols);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A cell counts when it is one of Symbols or a wild.
        /// </summary>
        protected virtual bool Matches(PaylineSymbols line, int i)
        {
            foreach (var symbol in Symbols)
            {
                if (symbol == line[i].Symbol || line[i].Symbol.IsWild())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
