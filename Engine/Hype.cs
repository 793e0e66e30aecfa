using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One row of the Hype sheet: when Symbols are close to a win of Count, the reels still to
    /// land may be hyped. HypeType holds the name of a HypeType member as read from the sheet.
    /// </summary>
    public abstract class Hype
    {
        public List<Symbol> Symbols { get; set; }
        public string LineType { get; set; }
        public int Count { get; set; }
        public string HypeType { get; set; }
        public int NumSymbolsLandedBeforeHypeWinStarts { get; set; }
        public int Weight { get; set; }
        public double HypeChanceOnWin { get; set; }
        public double HypeChanceOnLoss { get; set; }
        public bool IsWildCombinable { get; set; }
        public float HypeSeconds { get; set; }
        public string HitSound { get; set; }

        /// <summary>
        /// Set by the slot machine when the hype qualifies: the reels to hype, and the hype's
        /// index in the config's Hype list.
        /// </summary>
        public List<bool> ReelHypes { get; set; }
        public int ID { get; set; }

        /// <summary>
        /// Whether one of the hype's symbols is on the strip of that reel, so it can land there.
        /// </summary>
        protected bool SymbolValidInReel(SlotConfig config, int reel, Hype hype)
        {
            return reel < config.Layout.Count && config.Layout[reel].Exists(w => hype.Symbols.Exists(s => s.Name == w.Symbol.Name));
        }
    }
}
