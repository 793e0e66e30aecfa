using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// The symbols along one payline, in reel order.
    /// </summary>
    public class PaylineSymbols : List<SymbolWithPosition>
    {
        public PaylineSymbols()
        {
        }

        public PaylineSymbols(IEnumerable<SymbolWithPosition> symbols) : base(symbols)
        {
        }

        public Payline Payline { get; set; }

        /// <summary>
        /// Combines the symbol multipliers on the line as config.WildBehavior says. A multiplier
        /// of 1 is neutral, so a line without multiplier symbols gives 1. Example with 2x and 3x
        /// wilds: Multiply gives 6, Add (and Stack) 5, Largest 3.
        /// </summary>
        public double GetMultiplierTotal(SlotConfig config)
        {
            return GetMultiplierTotal(config.WildBehavior);
        }

        public double GetMultiplierTotal(WildMultiplierType behavior)
        {
            double product = 1;
            double sum = 0;
            double largest = 1;
            bool any = false;

            foreach (SymbolWithPosition cell in this)
            {
                if (cell.Symbol == null || cell.Symbol.Multiplier <= 0 || cell.Symbol.Multiplier == 1)
                {
                    continue;
                }

                double m = cell.Symbol.Multiplier;
                any = true;
                product *= m;
                sum += m;
                if (m > largest)
                {
                    largest = m;
                }
            }

            switch (behavior)
            {
                case WildMultiplierType.Add:
                    return any ? sum : 1;
                case WildMultiplierType.Largest:
                    return largest;
                default:
                    return product;
            }
        }
    }
}
