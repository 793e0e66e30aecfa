/*
 * Describes a reel symbol with base and lucky weights, blended by a luck factor, plus piece and
 * shift data.
 */
using System;

namespace Engine
{
    public enum ShiftChance
    {
        NoShift,
        Shift1,
        Shift2,
        Shift3,
        DontCare
    };

    public class WeightedSymbol
    {
        public Symbol Symbol { get; set; }

        public int BaseWeight { get; set; }

        public int LuckyWeight { get; set; }

        public int SubPiecePosition { get; set; }

        public int TotalPieces { get; set; }

        public string ShiftType { get; set; }

        public int GetWeight(double luckFactor)
        {
            // A linear blend rounded by Convert.ToInt32, halves to even: base 10, lucky 20 and
            // luck 0.5 give 15. Luck 0 gives the base weight and luck 1 the lucky weight.
            return Convert.ToInt32(BaseWeight + ((LuckyWeight - BaseWeight) * luckFactor));
        }
    }
}
