/*
 * Holds one trophy bar's settings, which MachineProgressionFeature reads to count landed trophies
 * and pick a credits multiplier.
 */
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One row of the MachineProgression sheet: the trophy symbol, its animation timings in
    /// seconds, and the multi-trophy locations with their multipliers, pairwise.
    /// </summary>
    public class MachineProgressionConfig
    {
        /// <summary>
        /// The two lists are stored as given, not copied; the feature reads
        /// MultiTrophyMultipliers[i] for each index of MultiTrophyLocations, so the multipliers
        /// list needs at least as many entries.
        /// </summary>
        public MachineProgressionConfig(string symbolName, int numTrophies, float trophyTransitionTime, float trophySquishTime,
            float trophyCopyGrowTime, float reelOffsetTime, List<float> multiTrophyLocations, List<float> multiTrophyMultipliers)
        {
            SymbolName = symbolName;
            NumTrophies = numTrophies;
            TrophyTransitionTime = trophyTransitionTime;
            TrophySquishTime = trophySquishTime;
            TrophyCopyGrowTime = trophyCopyGrowTime;
            ReelOffsetTime = reelOffsetTime;
            MultiTrophyLocations = multiTrophyLocations;
            MultiTrophyMultipliers = multiTrophyMultipliers;
        }

        public string SymbolName { get; private set; }
        /// <summary>
        /// Bar length; the feature skips rows at zero or below and resets progress once the count
        /// reaches it.
        /// </summary>
        public int NumTrophies { get; private set; }
        public float TrophyTransitionTime { get; private set; }
        public float TrophySquishTime { get; private set; }
        public float TrophyCopyGrowTime { get; private set; }
        public float ReelOffsetTime { get; private set; }
        /// <summary>
        /// Percents of the bar; with NumTrophies 20 and 5 landed, progress is 25, reaching a
        /// location of 25 but not 30.
        /// </summary>
        public List<float> MultiTrophyLocations { get; private set; }
        public List<float> MultiTrophyMultipliers { get; private set; }
    }
}
