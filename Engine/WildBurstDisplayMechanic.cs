/*
 * Carries what a wild burst shows: the wild symbol used, the stamp shape, and one anchor point for
 * each shape placed.
 */
using System.Collections.Generic;

namespace Engine
{
    public class WildBurstDisplayMechanic : DisplayMechanic
    {
        public WildBurstDisplayMechanic()
        {
            Points = new List<Point>();
        }

        public Symbol WildSymbol { get; set; }

        public Engine.Config.WildBurstShape Shape { get; set; }

        public List<Point> Points { get; set; }
    }
}
