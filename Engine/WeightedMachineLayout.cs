/*
 * Treats a machine as a list of weighted reels and combines their stop counts under a luck factor.
 */
using System.Collections.Generic;

namespace Engine
{
    public class WeightedMachineLayout : List<WeightedReelLayout>
    {
        //Total number of stops on machine
        public int GetTotalStops(double luckFactor)
        {
            // Product of the reel totals: reels of 20, 30 and 25 stops give 15000 combinations,
            // and an empty machine gives 1.
            int numberOfStops = 1;

            foreach (WeightedReelLayout reelLayout in this)
            {
                numberOfStops *= reelLayout.GetTotalStops(luckFactor);
            }

            return numberOfStops;
        }

        public int GetStopsSum(double luckFactor = 0)
        {
            // A sum rather than a product: the same reels give 75. A luck factor of 0, the
            // default, means base weights.
            int numberOfStops = 0;

            foreach (WeightedReelLayout reelLayout in this)
            {
                numberOfStops += reelLayout.GetTotalStops(luckFactor);
            }

            return numberOfStops;

        }
    }
}
