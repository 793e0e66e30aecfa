namespace Engine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class SetLineHype : Hype
    {
        public SetLineHype() { }

        /// <summary>
        /// Hypes the line for the given pay line, returns true if the line is anticipating, and sets the collection of the indexes of the reel to use instead of the default
        /// </summary>
        /// <param name="config"></param>
        /// <param name="line"></param>
        /// <param name="reelHypes"></param>
        /// <returns></returns>
        public virtual bool IsHyped(PaylineSymbols line, SlotConfig config, out List<bool> reelHypes)
        {
            // One flag per reel in line order. Each stays false until a rule below turns it on.
            reelHypes = new List<bool>();
            int symbolCount = 0;
            bool lastReelAnticipated = false;
            for (int i = 0; i < line.Count; i++)
            {
                bool enableHype = false;
                reelHypes.Add(enableHype);
                // only generate hype if its valid for the type of reel otherwise there will be messed up reel count.
                enableHype = SymbolValidInReel(config, i, this);
                int start = symbolCount;
                symbolCount += Hits(line, i);
                if (symbolCount >= NumSymbolsLandedBeforeHypeWinStarts && !(i < NumSymbolsLandedBeforeHypeWinStarts))
                {
                    reelHypes[i] = enableHype;
                }
                // No hype on or after the reel where Count is reached, on reels past index Count -
                // 1, or after a reel that added nothing.
                if ((symbolCount >= Count || !(i < Count)) || lastReelAnticipated)
                {
                    reelHypes[i] = false;
                }
                // Set when this reel added nothing. It switches hype off for every later reel.
                if (start == symbolCount)
                {
                    lastReelAnticipated = true;
                }
            }

            if (symbolCount < NumSymbolsLandedBeforeHypeWinStarts)
            {
                return false;
            }
            else if (reelHypes.Contains(true))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each matching entry of Symbols adds one, so a combinable wild adds Symbols.Count at once.
        /// </summary>
        protected virtual int Hits(PaylineSymbols line, int i)
        {
            int hits = 0;
            for (int j = 0; j < Symbols.Count; j++)
            {
                if (Symbols[j].Name == line[i].Symbol.Name || (line[i].Symbol.IsWild() && IsWildCombinable))
                {
                    hits++;
                }
            }
            return hits;
        }
    }
}
