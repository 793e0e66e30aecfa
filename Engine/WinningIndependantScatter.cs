using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// A win tied to a single position, Pos, rather than to a list of positions.
    /// </summary>
    public class WinningIndependantScatter : Winning
    {
        //List of positions/symbols that makeup the payline match
        public Point2 Pos { get; set; }

        //Amount of the win directly adds to double or nothing
        public bool DoubleExpAdded { get; set; }
    }
}
