using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// An oversized symbol of Size x Size cells whose top-left cell is (X, Y). A teased miss shows
    /// the symbol without sticking TrueSymbol. TeaseOffsets are the gaps between the teased
    /// copies that scroll past on the reel.
    /// </summary>
    public class SuperSymbolVisualBuff : Buff
    {
        public SuperSymbolVisualBuff()
        {
        }

        public bool IsTeasedMiss { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Size { get; set; }
        public Symbol SuperSymbol { get; set; }
        public Symbol TrueSymbol { get; set; }
        public List<int> TeaseOffsets { get; set; }

        public override Buff DeepCopy()
        {
            SuperSymbolVisualBuff copy = (SuperSymbolVisualBuff)base.DeepCopy();
            copy.TeaseOffsets = TeaseOffsets != null ? new List<int>(TeaseOffsets) : null;
            return copy;
        }
    }
}
