/*
 * Defines the named quantity the engine uses for credits, free spins, bonuses, flags and other
 * counters. DeepCopy and the collection extensions build new Resource objects, so changing a copy
 * leaves the original untouched. A null collection yields null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class Resource
    {
        public const string DEFAULT_FREE_SPIN_RESOURCE = "FreeSpin";
        public const string DEFAULT_BONUS_RESOURCE = "Bonus";
        public const string DEFAULT_CREDITS_RESOURCE = "Credits";

        public Resource() { }

        public string Name { get; set; }
        public double Count { get; set; }

        public Resource DeepCopy()
        {
            return new Resource()
            {
                Name = Name,
                Count = Count,
            };
        }
    }

    public static class ResourceCollectionEx
    {
        public static Dictionary<string, Resource> DeepCopy(this Dictionary<string, Resource> input)
        {
            if (input == null)
                return null;

            // The copy is re-keyed by each resource's Name rather than by its original key; two
            // entries with the same Name make ToDictionary throw ArgumentException.
            return input.Select(kvp => new Resource() { Name = kvp.Value.Name, Count = kvp.Value.Count }).ToDictionary(r => r.Name);
        }

        public static List<Resource> DeepCopy(this List<Resource> input)
        {
            if (input == null)
                return null;

            return input.Select(r => new Resource() { Name = r.Name, Count = r.Count }).ToList();
        }
    }
}
