/*
 * Builds a fixed credit payout for a symbol jackpot and scales the amount, so 500 at scale 2 pays
 * 1000.
 */
using System;
using Engine;

namespace Engine
{
    public class WinningJackpot : Winning
    {
        public WinningJackpot(double amount, int matchCount, Symbol symbol, double scale, string type)
        {
            this.Payout = new Payout { Amount = amount * scale, Count = matchCount, RewardType = "Credits", Symbol = symbol, Type = type, FixedPayout = true };
        }
    }
}
