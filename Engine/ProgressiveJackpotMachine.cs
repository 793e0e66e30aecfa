/*
 * Decides whether a spin wins a progressive jackpot. Bets below MinBet are rejected before any
 * roll is made. One uniform roll then selects a tier, and the tier's cap acts only as a gate: the
 * paid amount comes from the user's current pool for this config Id and tier. When scaling is
 * enabled, that amount is paired with a bet-to-minimum multiplier. In all other cases the method
 * returns null.
 */
using System;

namespace Engine
{
    public class ProgressiveJackpotMachine
    {
        public ProgressiveJackpotMachine(ProgressiveJackpotConfig inConfig)
        {
            progressiveJackpotConfig = inConfig;
        }

        public ProgressiveJackpotConfig progressiveJackpotConfig { get; private set; }

        public WinningProgressiveJackpot CalculateJackpotWin(SpinResult result, User user, Random Rand)
        {
            if (progressiveJackpotConfig != null)
            {
                if (user.BetAmount < progressiveJackpotConfig.MinBet)
                    return null;

                string jackpotName = RollForJackpotChanceWin(progressiveJackpotConfig, Rand);

                if(jackpotName != null)
                {
                    // Any tier name outside the three handled cases leaves cap at 0, which leads
                    // to the null return below.
                    long cap = 0;
                    double jackpotAmount = 0;
                    double moneyMultiplier = 1;

                    switch(jackpotName)
                    {
                        case "MiniJackpot":
                            cap = progressiveJackpotConfig.MiniJackpotCap;
                            break;
                        case "MajorJackpot":
                            cap = progressiveJackpotConfig.MajorJackpotCap;
                            break;
                        case "GrandJackpot":
                            cap = progressiveJackpotConfig.GrandJackpotCap;
                            break;
                    }

                    if (cap > 0)
                    {
                        jackpotAmount = user.GetJackpot(progressiveJackpotConfig.Id, jackpotName);

                        if (progressiveJackpotConfig.EnableScale)
                        {
                            // Example: a bet of 500 with MinBet 100 gives a multiplier of 5; any
                            // value under 1 is raised to 1.
                            moneyMultiplier = user.BetAmount / progressiveJackpotConfig.MinBet;

                            if (moneyMultiplier < 1)
                                moneyMultiplier = 1;
                        }

                        return new WinningProgressiveJackpot(jackpotAmount, jackpotName, moneyMultiplier);
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walks cumulative bands from one roll: with grand 0.001, major 0.01 and mini 0.05, a roll
        /// of 0.005 misses grand, becomes 0.004 and lands in major; any roll at or above the
        /// combined 0.061 returns null.
        /// </summary>
        private string RollForJackpotChanceWin(ProgressiveJackpotConfig jackpotConfig, Random rand)
        {
            double roll = rand.NextDouble();

            //Grand
            if (roll < jackpotConfig.GrandWinChance)
            {
                return "GrandJackpot";

            }

            //Major
            roll -= jackpotConfig.GrandWinChance;

            if (roll < jackpotConfig.MajorWinChance)
            {
                return "MajorJackpot";

            }

            //Mini
            roll -= jackpotConfig.MajorWinChance;

            if (roll < jackpotConfig.MiniWinChance)
            {
                return "MiniJackpot";
            }

            return null;
        }
    }
}
