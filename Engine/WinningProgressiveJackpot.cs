/*
 * Wraps a progressive jackpot hit as a fixed credit payout with no symbol and a count of 0, tagged
 * with its tier. The amount is multiplied by scale, so 2000 at 0.5 pays 1000.
 */
using System;
using Engine;

namespace Engine
{
    public class WinningProgressiveJackpot : Winning
    {
        public WinningProgressiveJackpot(double amount, string jackpotTier, double scale)
        {
            JackPotTier = jackpotTier;
            this.Payout = new Payout { Amount = amount * scale, Count = 0, RewardType = "Credits", Symbol = null, Type = "ProgressiveJackpot", MachineCategory = "ProgressiveJackpot", FixedPayout = true };
        }

        public string JackPotTier { get; set; }
    }
}
