using System;

namespace Engine
{
    /// <summary>
    /// Base of the bonus games. Rolls use the spin's LCG when one is given, else the machine's
    /// own Random.
    /// </summary>
    public class BonusMachine
    {
        private static Random RandSeed = new Random();

        private BonusBaseConfig config;

        protected Random Rand;

        public BonusMachine(BonusBaseConfig bonusConfig)
        {
            config = bonusConfig;
            // Seeded from one shared Random, as SlotMachine does, so machines made together differ.
            Rand = new Random(RandSeed.Next());
        }

        protected double NextDouble(LCG prng)
        {
            return prng != null ? prng.NextDouble() : Rand.NextDouble();
        }

        public virtual bool CanSpin(double bet, User user)
        {
            return user.GetResource(config.BetResource).Count >= 1;
        }

        /// <summary>
        /// Spends one unit of the bet resource. The picks themselves come from each game's own
        /// methods, so the result holds no winnings.
        /// </summary>
        public virtual Spin Spin(double bet, User user, SpinOptions options)
        {
            user.UpdateResource(new Resource { Name = config.BetResource, Count = -1 });
            return new Spin { BetAmount = bet, User = user, SpinOptions = options, Result = new SpinResult() };
        }
    }
}
