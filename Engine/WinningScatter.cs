using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// A scatter win whose Matches and Symbols describe the cells that form it.
    /// </summary>
    public class WinningScatter : Winning
    {
        //We need this to highlight the right tiles on the machine
        public List<Point2> Matches { get; set; }

        //List of positions/symbols that makeup the payline match
        public List<SymbolWithPosition> Symbols { get; set; }
    }
}
