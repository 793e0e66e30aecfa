using System;
using System.Collections.Generic;

namespace Engine.Machine
{
    /// <summary>
    /// Precomputed spin results for managed play, grouped by result type.
    /// </summary>
    public class MachineResultCollection
    {
        public MachineResultCollection()
        {
            Results = new Dictionary<ResultType, List<WeightedResultString>>();
        }

        public Dictionary<ResultType, List<WeightedResultString>> Results { get; set; }

        /// <summary>
        /// Picks one result of the type in proportion to Weight; null when there are none.
        /// </summary>
        public WeightedResultString GetResult(ResultType type, Random rand)
        {
            List<WeightedResultString> results;
            if (!Results.TryGetValue(type, out results) || results.Count == 0)
                return null;

            float total = 0;
            foreach (WeightedResultString r in results)
            {
                total += r.Weight;
            }

            float roll = (float)rand.NextDouble() * total;
            foreach (WeightedResultString r in results)
            {
                if (roll < r.Weight)
                    return r;

                roll -= r.Weight;
            }

            // Only float rounding or all-zero weights get here.
            return results[results.Count - 1];
        }
    }
}
