/*
 * Holds a reel as a list of weighted symbols, totals its stops under a luck factor, and picks a
 * symbol at random by base weight.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class WeightedReelLayout : List<WeightedSymbol>
    {
        /// <summary>
        /// Stops are the sum of every symbol's weight at the given luck; a luck of 0 counts base
        /// weights only.
        /// </summary>
        public int GetTotalStops(double luckFactor = 0)
        {
            int numberOfStops = 0;

            foreach (WeightedSymbol symbol in this)
            {
                numberOfStops += symbol.GetWeight(luckFactor);
            }

            return numberOfStops;
        }
    }

    public static class WeightedReelLayoutEx
    {
        /// <summary>
        /// Picking ignores LuckyWeight and luck entirely and uses only BaseWeight.
        /// </summary>
        public static Symbol PickSymbolFromWeightedList(this WeightedReelLayout layout, Random Rand)
        {
            List<WeightedSymbol> validSymbols = new List<WeightedSymbol>();

            foreach (var ws in layout)
            {
                // Symbols with a zero or negative weight are left out, so they can never be
                // picked.
                if (ws.BaseWeight > 0)
                {
                    validSymbols.Add(ws);
                }
            }

            double weightSum = 0;
            foreach (var ws in validSymbols)
            {
                weightSum += ws.BaseWeight;
            }
            // The walk subtracts each weight until the draw falls inside one. With weights 3 and 1
            // the sum is 4, and a draw of 3.2 passes the first (3.2 ≥ 3, leaving 0.2) and lands on
            // the second.
            double rand = Rand.NextDouble() * weightSum;
            // Starts at the first symbol, which is also the result if rounding carries the draw
            // past every weight. With no positive weight the list is empty and the final index
            // throws.
            int selected = 0;
            for (int i = 0; i < validSymbols.Count; ++i)
            {
                if (rand < validSymbols[i].BaseWeight)
                {
                    selected = i;
                    break;
                }
                else
                {
                    rand -= validSymbols[i].BaseWeight;
                }
            }

            return validSymbols[selected].Symbol;
        }
    }
}
