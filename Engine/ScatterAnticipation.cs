/*
 * Decides whether the scatters seen so far make later reels worth anticipating. It first gathers
 * the reels whose layout holds a tracked symbol. When the superstack mechanic can produce a
 * tracked symbol, it also adds reels carrying a SuperStack. Reels are then scanned left to right,
 * comparing the scatters still needed with the number that later gathered reels could still
 * supply. Once the count sits one split factor short of Count and the rest is reachable, each
 * later gathered reel goes into pos. Enabled landed scatter positions are collected and, on a hit,
 * trimmed by the base trimAnticipationSymbols.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class ScatterAnticipation : IndividualLineAnticipation
    {
        public ScatterAnticipation() { }

        public bool IsAnticipated(MachineSymbols symbols, SlotConfig config, out List<int> pos, out List<Point2> anticipatingSymbols)
        {
            bool hasHit = false;
            bool anticipationActive = false;
            pos = new List<int>();
            anticipatingSymbols = new List<Point2>();
            int numOfScatters = 0;
            // Each later gathered reel counts as this many possible scatters; it becomes
            // ManagedFreespinBucketDivisor when that exceeds 1 and a superstack reel is added, and
            // it also sets the gap checked further down.
            int anticipationSplitFactor = 1;

            // Grab any reels w/ stickies ***
            List<int> reelsWithSticky = new List<int>();
            for (int i = 0; i < config.Layout.Count; ++i)
            {
                if (config.Layout[i].Find(s => Symbols.Contains(s.Symbol)) != null)
                {
                    reelsWithSticky.Add(i);
                }
            }

            // Grab any reels w/ superstacks  ***
            if (config.StickyPattern == "SuperStack")
            {
                for (int i = 0; i < config.Layout.Count; ++i)
                {
                    if (config.Layout[i].Find(s => s.Symbol.Name == "SuperStack") != null)
                    {
                        // Only the mechanic weights at index 0 are consulted.
                        if (config.MechanicWeights[0].Find(s => s.BaseWeight > 0 && Symbols.Contains(s.Symbol)) != null)
                        {
                            if (!reelsWithSticky.Contains(i))
                            {
                                reelsWithSticky.Add(i);

                                // Multiplier for the anticipation effect from superstacks ***
                                if (config.ManagedFreespinBucketDivisor > 1)
                                {
                                    anticipationSplitFactor = config.ManagedFreespinBucketDivisor;
                                }
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < symbols.Count; i++)
            {
                if (anticipationActive)
                {
                    // Active is set at the end of a reel's pass, so pos starts with the reel after
                    // the one that triggered anticipation.
                    if (reelsWithSticky.Contains(i))
                        pos.Add(i);
                }

                if (symbols[i].Find(s => Symbols.Contains(s)) != null)
                {
                    List<Symbol> s = symbols[i].FindAll(sym => Symbols.Contains(sym));

                    numOfScatters += s.Count;

                    // Example: Count 3, one scatter on reel 0, gathered reels 0 to 4 and factor 1
                    // give 2 needed against 4 possible, so reel 0's scatter positions are
                    // recorded.
                    int scatterPossibles = Count - numOfScatters;
                    int StickierPossibles = 0;

                    foreach (int j in reelsWithSticky) { if (j > i) StickierPossibles += anticipationSplitFactor; }

                    if (scatterPossibles <= StickierPossibles)
                    {
                        for (int j = 0; j < symbols[i].Count; j++)
                        {
                            if (Symbols.Contains(symbols[i][j]))
                            {
                                if (config.Paylines[0].DisabledMask[i][j])
                                {
                                    // Scatters on positions disabled by the first payline's mask
                                    // are removed from the count and not recorded.
                                    numOfScatters--;
                                }
                                else
                                {
                                    anticipatingSymbols.Add(new Point2(i, j));
                                }
                            }
                        }
                    }
                }

                // Example: Count 3, factor 1, two scatters by reel 1 and gathered reels 2, 3 and 4
                // give 1 needed against 3 possible, so anticipation turns on; reaching Count stops
                // the scan.
                if (numOfScatters == Count - anticipationSplitFactor)
                {
                    int scatterPossibles = Count - numOfScatters;
                    int StickierPossibles = 0;

                    foreach (int j in reelsWithSticky) { if (j > i) StickierPossibles += anticipationSplitFactor; }

                    if (scatterPossibles <= StickierPossibles)
                    {
                        anticipationActive = true;
                        hasHit = true;
                    }
                }
                else if (numOfScatters >= Count)
                {
                    // Ender ***
                    anticipationActive = false;
                    break;
                }
            }

            if (hasHit)
            {
                // The list is trimmed only on a hit; otherwise it is returned as collected.
                anticipatingSymbols = trimAnticipationSymbols(anticipatingSymbols);
            }

            return hasHit;
        }
    }
}
