using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One row of the Anticipation sheet: Symbols close to a win of Count make the later reels
    /// spin longer, with HitSound. StartOnReel is the reel the anticipation may start on.
    /// </summary>
    public abstract class Anticipation
    {
        public List<Symbol> Symbols { get; set; }
        public int Count { get; set; }
        public string HitSound { get; set; }
        public int StartOnReel { get; set; }

        /// <summary>
        /// The landed cells are highlighted only once as many have landed as there are reels
        /// before StartOnReel; fewer give an empty list. For a line, which runs from reel 0, this
        /// means the run has reached reel StartOnReel.
        /// </summary>
        protected List<Point2> trimAnticipationSymbols(List<Point2> anticipatingSymbols)
        {
            return anticipatingSymbols.Count >= StartOnReel ? anticipatingSymbols : new List<Point2>();
        }
    }
}
