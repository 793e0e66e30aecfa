using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One row of the MultiScatterJackpot sheet. Jackpots[i] is the multiplier paid for at least
    /// MatchCounts[i] scatters. MinBet is the bet that unlocks the jackpots; with EnableScale the
    /// jackpots grow with the bet as a multiple of MinBet.
    /// </summary>
    public class MultiScatterJackpotConfig
    {
        public MultiScatterJackpotConfig(string machineName, double unlockMulti, bool canStack, List<double> multipliers, List<int> minHitCounts)
        {
            MachineName = machineName;
            MinBet = unlockMulti;
            EnableScale = canStack;
            Jackpots = multipliers;
            MatchCounts = minHitCounts;
        }

        public string MachineName { get; private set; }
        public double MinBet { get; private set; }
        public bool EnableScale { get; private set; }
        public List<double> Jackpots { get; private set; }
        public List<int> MatchCounts { get; private set; }
    }
}
