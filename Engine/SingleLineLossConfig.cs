namespace Engine
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This is a single config for loss on a single line based configuration. It tells loss generator what to
    /// expect when configuring the loss for the reel strip
    /// </summary>
    public class SingleLineLossConfig
    {
        public enum PatternType
        {
            Default,
            NearHit
        }

        public SingleLineLossConfig()
        {
        }

        public Payout Payout { get; set; }
        public PatternType OptionalPatternType { get; set; }
        public double LossChance { get; set; }
        public double NoWild { get; set; }
        public List<WildPayout> WildChances { get; set; }
        public Dictionary<HypeType, double> HypeChance { get; set; }
        public double[] ShiftBuckets { get; set; }
        public bool DefinesWildChances { get; set; }

        /// <summary>
        /// Returns true if the payline would result in a matching payout.
        /// </summary>
        /// <param name="payline"></param>
        /// <returns></returns>
        public bool MatchesLine(PaylineSymbols payline)
        {
            if (this.Payout is LinePayout)
            {
                if ((this.Payout as LinePayout).LineMatches(payline, false))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Use a random number 0 to 1 to select the correct wild chance, returns null if no wild is rolled.
        /// </summary>
        /// <param name="roll"></param>
        /// <returns></returns>
        public WildPayout RollForWild(double roll)
        {
            // Rolls are laid out cumulatively. [0, NoWild) means no wild, then there is one band
            // per WildChances entry in list order. Example with NoWild 0.7 and chances 0.2 and
            // 0.1: a roll of 0.75 picks the first entry and 0.95 picks the second.
            if (roll < NoWild)
                return null;
            var min = NoWild;
            for (int i = 0; i < WildChances.Count; i++)
            {
                if (roll < WildChances[i].Chance + min)
                {
                    return WildChances[i];
                }
                min += WildChances[i].Chance;
            }

            // Reached when the roll is at or past the total of all bands.
            return null;
        }

        /// <summary>
        /// Gets the shift chance for this config given a random number 0 - 1.
        /// </summary>
        /// <param name="roll"></param>
        /// <returns></returns>
        public ShiftChance GetShift(double roll)
        {
            // ShiftBuckets is indexed by the enum's integer value. Entries at or below zero, such
            // as the -1 unset marker, take no share. Example buckets -1, 0.2, -1, -1, 0.8: rolls
            // below 0.2 pick index 1 and the rest pick index 4.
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
            // Only reached when the roll is at or past the sum of the positive buckets.
            return ShiftChance.DontCare;
        }
    }
}
