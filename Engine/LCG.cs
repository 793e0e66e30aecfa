namespace Engine
{
    /// <summary>
    /// Seedable 64-bit linear congruential generator (Knuth's MMIX constants). The same seed
    /// always gives the same sequence.
    /// </summary>
    public class LCG
    {
        private ulong state;

        public LCG(ulong seed)
        {
            state = seed;
        }

        private ulong Next()
        {
            state = unchecked(state * 6364136223846793005UL + 1442695040888963407UL);
            return state;
        }

        /// <summary>
        /// The top 31 bits of the state, so never negative.
        /// </summary>
        public int NextInt()
        {
            return (int)(Next() >> 33);
        }

        /// <summary>
        /// The top 53 bits of the state scaled into [0, 1).
        /// </summary>
        public double NextDouble()
        {
            return (Next() >> 11) * (1.0 / (1UL << 53));
        }
    }
}
