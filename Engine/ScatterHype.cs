using System;
using System.Collections.Generic;

namespace Engine
{
	/// <summary>
	/// Marks the reels whose scatter reveal should be hyped once enough scatters have landed.
	/// </summary>
	public class ScatterHype : Hype
	{
		public ScatterHype()
		{
		}

        public bool IsHyped(MachineSymbols symbols, SlotConfig config, out List<bool> reelHypes)
        {
            reelHypes = new List<bool>();
            int numOfScatters = 0;
            bool willWin = false;
            // numOfScatters accumulates over the reels, so each reel is judged on the scatters
            // seen so far, including its own.
            for (int i = 0; i < symbols.Count; ++i)
            {
                //Howmany Scatters can we see?
                for (int j = 0; j < symbols[i].Count; ++j)
                {
                    Symbol symbol = symbols[i][j];
                    foreach (Symbol s in Symbols)
                    {
                        if (s.Name == symbol.Name)
                        {
                            numOfScatters++;
                        }
                    }
                }
                //Default each reel. This is so we can "exit" the loops below if we're to early, returning default
                reelHypes.Add(false);
                //Have we seen the appropriate number of scatters to get a win?
                //Otherwise can we get a win?
                if (numOfScatters >= NumSymbolsLandedBeforeHypeWinStarts)
                {
                    //Is this the first time we're beaten our win condition, if so we're a win
                    if (willWin == false)
                    {
                        // The reel where the threshold is first reached is never hyped itself.
                        // Only the reels after it can be.
                        willWin = true;
                    }
                    //Otherwise, can we be hyped?
                    else if (numOfScatters >= NumSymbolsLandedBeforeHypeWinStarts)
                    {
                        bool valid = SymbolValidInReel(config, i, this);
                        reelHypes[i] = valid;
                    }

                    //Have we reach the max collection of scatters, or run past the last hyped reel?
                    if (numOfScatters >= Count || i >= Count)
                    {
                        reelHypes[i] = false;
                    }
                }
                //Otherwise we're ending our loop early
                else
                {
                    reelHypes[i] = false;
                }
            }
            //Any wins?
            if (reelHypes.Contains(true))
            {
                return true;
            }

            return false;
        }
    }
}
