using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// The hype chosen for a spin, with one flag per reel for the reels to hype.
    /// </summary>
    public class HypeResults
    {
        public List<Symbol> Symbols { get; set; }
        public float HypeSeconds { get; set; }
        public string HitSound { get; set; }
        public string HypeType { get; set; }
        public List<bool> ReelHypes { get; set; }
    }
}
