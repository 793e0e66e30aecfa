/*
 * Provides aggregation helpers over resource lists. SumResource totals the entries whose name
 * matches exactly. FuzzySumResource totals the entries whose name contains a given substring.
 * PickRandom selects one weighted resource using a Random.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
	public static class ResourceEx
	{
        public static double SumResource(List<Resource> resources, string name)
        {
            double totalMoney = 0;

            foreach (Resource res in resources)
            {
                if (res.Name == name)
                {
                    totalMoney += res.Count;
                }
            }

            return totalMoney;
        }

        public static double FuzzySumResource(List<Resource> resources, string partialName)
        {
            double totalMoney = 0;

            foreach (Resource res in resources)
            {
                // string.Contains is ordinal and case-sensitive, so "Jackpot" matches
                // "MiniJackpot" but not "minijackpot"; a null Name throws NullReferenceException.
                if (res.Name.Contains(partialName))
                {
                    totalMoney += res.Count;
                }
            }

            return totalMoney;
        }

        public static WeightedResource PickRandom(this List<WeightedResource> resources,Random rand)
        {
            // calc total weight
            double totalWeight = 0;

            foreach (WeightedResource res in resources)
            {
                totalWeight += res.Weight;
            }

            // determine random element
            double rnd = rand.NextDouble()*totalWeight;
            int result = 0;
            for (int i = 0; i < resources.Count; ++i)
            {
                if (rnd < resources[i].Weight)
                {
                    result = i;
                    break;
                }

                rnd -= resources[i].Weight;
            }

            // An empty list throws ArgumentOutOfRangeException here.
            return resources[result];
        }
    }
}
