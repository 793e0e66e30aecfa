using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// The reels to slow down, the landed cells to highlight, and the super symbols to tease.
    /// </summary>
    public class AnticipationResults
    {
        public List<int> Reels { get; set; }
        public List<Point2> Symbols { get; set; }
        public List<SuperSymbolAnticipationResult> SuperSymbols { get; set; }
        public string HitSound { get; set; }
    }
}
