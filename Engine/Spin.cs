using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// One finished spin: the scaled bet, its result, and the user and options it ran with.
    /// </summary>
    public class Spin
    {
        public Spin()
        {
        }

        public double BetAmount { get; set; }
        public SpinResult Result { get; set; }
        public User User { get; set; }
        public SpinOptions SpinOptions { get; set; }

        /// <summary>
        /// True while buffs (melting wilds, locked reels) still owe the user further spins.
        /// </summary>
        public bool KeepGoing { get; set; }

        /// <summary>
        /// What each winning pays at this bet, as new Resource objects the caller may change.
        /// </summary>
        public List<Resource> AllWinnings()
        {
            return Result.Winnings.Select(w =>
            {
                Resource paid = w.Payout.GetScaledPayout(BetAmount, User, w.Multiplier, SpinOptions);
                // A dynamic scatter's payout takes its multiplier as it pays; the winning reports that one.
                if (w is WinningDynamicScatter)
                {
                    ((WinningDynamicScatter)w).DynamicMultiplier = ((DynamicScatterPayout)w.Payout).DynamicMultiplier;
                }
                return paid;
            }).ToList();
        }
    }
}
