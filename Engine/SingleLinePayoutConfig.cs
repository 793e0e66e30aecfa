/*
 * Holds one parsed row of a single-line Payouts tab: the payout, its hit rates, its wild and
 * replay chances, its hype chances and a shift-bucket array indexed by ShiftChance value. The
 * constructor fills every bucket with -1 to mark it unset; the reader then fills in the cells it
 * finds and the remainder bucket, and GetShift turns a uniform roll into one shift.
 */
namespace Engine
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This is a single line payout configuration 
    /// </summary>
    public class SingleLinePayoutConfig
    {
        public SingleLinePayoutConfig()
        {
            var length = Enum.GetValues(typeof(ShiftChance)).Length;
            ShiftBuckets = new double[length];
            for (int i = 0; i < length; i++)
                ShiftBuckets[i] = -1;
        }

        public Payout Payout { get; set; }
        public int Priority { get; set; }
        public double OverallHit { get; set; }
        public double StandardHit { get; set; }
        public List<WildPayout> WildChances { get; set; }
        public List<ReplayPayout> ReplayChances { get; set; }
        public Dictionary<HypeType, double> HypeChance { get; set; }
        public double[] ShiftBuckets { get; set; }

        /// <summary>
        /// Gets the shift chance for this config given a random number 0 - 1.
        /// </summary>
        /// <param name="roll"></param>
        /// <returns></returns>
        public ShiftChance GetShift(double roll)
        {
            // Cumulative walk: buckets at or below zero are skipped and take no share. If the
            // first two buckets hold 0.5 and 0.3, a roll of 0.6 fails 0.6 < 0.5, then passes 0.6 <
            // 0.8 and picks the second.
            var min = 0d;
            foreach (ShiftChance shift in Enum.GetValues(typeof(ShiftChance)))
            {
                int i = (int)shift;

                double value = ShiftBuckets[i];
                if (value <= 0) continue;
                if (roll < min + value)
                    return shift;
                min += value;
            }
            return ShiftChance.DontCare;
        }
    }
}
