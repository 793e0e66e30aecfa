// Stand-in for the game server SDK (Astro): server-side experiment variants, 0 unless a test sets one.
using System.Collections.Generic;

namespace Astro.NetworkConfig
{
    public static class Experiments
    {
        public static Dictionary<string, int> Variants { get; } = new Dictionary<string, int>();

        public static int GetVariant(string experiment)
        {
            int variant;
            return Variants.TryGetValue(experiment, out variant) ? variant : 0;
        }
    }
}
