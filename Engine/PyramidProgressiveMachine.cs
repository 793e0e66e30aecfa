/*
 * Plays the pyramid bonus for one user by drawing weighted picks, without replacement, from each
 * level in turn. A "MoveUp" pick climbs to the next level. An "EndBonus" pick, or any name
 * containing "Jackpot", ends play. Picks go to Winnings in draw order. The unpicked cells of every
 * played level, and every cell of levels never reached, go shuffled to NonWinnings. User flags and
 * per-tier jackpot session counts choose between free play and a forced mode that redraws until
 * the guaranteed jackpot tier or a move up appears.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class PyramidProgressiveMachine : BonusMachine
    {
        private PyramidProgressiveConfig config;

        public PyramidProgressiveMachine(PyramidProgressiveConfig pickConfig) : base(pickConfig)
        {
            config = pickConfig; 
        }

        public PyramidProgressiveConfig Config { get { return config; } }

        // Strategy 2 ***

        public Queue<Resource> BuildWinnings(User user, double betAmount, out Queue<Resource> NonWinnings, LCG prng = null)
        {
            // BuildWinnings returns the picks in order and fills NonWinnings through the out
            // parameter; picks use prng, while unpicked cells are shuffled with Rand.
            Queue<Resource> Winnings = new Queue<Resource>();
            NonWinnings = new Queue<Resource>();

            bool useDefaultAlgo = true;
            double ftueMinCoins = 0.0;
            double coinsWon = 0.0;

            // FTUE to cover 'Extra' cases ***
            if (!user.HasFlag("firstJackpotPlayed"))
            {
                user.SetFlag("firstJackpotPlayed");
                // Set only on the user's first play; it is compared with coinsWon, which sums
                // unscaled Credits counts, so it is not multiplied by the bet.
                ftueMinCoins = PyramidProgressiveConfig.FtueMinWinMult;
            }

            // Stays true until any jackpot has been won once, which sets the "firstJackpotClaimed"
            // flag below.
            bool ftueJackpotCounter = !user.HasFlag("firstJackpotClaimed");
            string ensuredBonusName = "";

            // FTUE to cover 3 consecutive play limitation ***
            if (ftueJackpotCounter && user.GetJackpotSessions(config.Name, "MiniJackpot") >= PyramidProgressiveConfig.FtueJackpotBumper)
            {
                // Only the first condition met sets the guarantee, in the order first-play mini,
                // grand, major, mini; if both the grand and the major counts meet their bumpers,
                // GrandJackpot is forced.
                useDefaultAlgo = false;
                ensuredBonusName = "MiniJackpot";
            }
            // Normal case - Grand ***
            else if (user.GetJackpotSessions(config.Name, "GrandJackpot") >= config.GrandJackpotBumper)
            {
                useDefaultAlgo = false;
                ensuredBonusName = "GrandJackpot";
            }
            // Normal case - Major ***
            else if (user.GetJackpotSessions(config.Name, "MajorJackpot") >= config.MajorJackpotBumper)
            {
                useDefaultAlgo = false;
                ensuredBonusName = "MajorJackpot";
            }
            // Normal case - Mini ***
            else if (user.GetJackpotSessions(config.Name, "MiniJackpot") >= config.MiniJackpotBumper)
            {
                useDefaultAlgo = false;
                ensuredBonusName = "MiniJackpot";
            }

            // Strategy ***
            // Go throw all positions [Bonus levels]
            // Start with min pick requirement,
            // Then second rules in case we have not reached the min pick count and a jackpot is selected,
            // Followed by 3 normal conditions:
            // a) Random coin => simple,
            // b) Random end with min coin wins => Find and change,
            // c) Random Jackpot => simple but all preceeding wins are considered to form 'Winnings' list
            // a continue
            // else end pyramid

            int lvl = 0;
            bool playPyramid = true;
            while (lvl < config.PossibleResults.Count)
            {
                int numPicks = 0;
                List<PyramidProgressiveResult> listPool = new List<PyramidProgressiveResult>();
                foreach (PyramidProgressiveResult prog in config.PossibleResults[lvl])
                {
                    listPool.Add(prog);
                }
                // Holds only on levels that contain the guaranteed tier; on other levels MoveUp
                // stays allowed so play can climb toward it.
                bool ensureBonus = !useDefaultAlgo && listPool.Exists(item => item.UnscaledWin.Name == ensuredBonusName);
                do
                {
                    // Random select ***
                    float totalWeight = 0f;
                    foreach (PyramidProgressiveResult item in listPool)
                    {
                        totalWeight += item.Weight;
                    }
                    // If randVal is not below any remaining weight, randIt stays 0 and the first
                    // cell is taken; with weights 1 and 3 and randVal 2.5, the first cell is
                    // skipped (1.5 remains) and the second is picked.
                    float randVal = (float)NextDouble(prng) * totalWeight;
                    int randIt = 0;
                    for (int i = 0; i < listPool.Count; ++i)
                    {
                        if (randVal < listPool[i].Weight)
                        {
                            randIt = i;
                            break;
                        }
                        randVal -= listPool[i].Weight;
                    }
                    PyramidProgressiveResult randSel = listPool[randIt];

                    // In forced mode, continue jumps to the loop condition, which is still true,
                    // and redraws; the cell stays in the pool, and numPicks is not counted in this
                    // mode.
                    if (useDefaultAlgo == false)
                    {
                        if (randSel.UnscaledWin.Name == "EndBonus" || (ensureBonus == true && randSel.UnscaledWin.Name == "MoveUp") ||
                            (randSel.UnscaledWin.Name.Contains("Jackpot") == true && randSel.UnscaledWin.Name != ensuredBonusName) )
                        {
                            continue;
                        }
                    }
                    else if (randSel.UnscaledWin.Name == "EndBonus" || randSel.UnscaledWin.Name == "MoveUp")
                    {
                        // cover normal case ***

                        if (numPicks < this.Config.MinimumPicks - lvl)
                            continue;

                        // Always 'avoid' / 'find a different win' until the first play has won a minimum amount of credits.
                        if (coinsWon < ftueMinCoins && randSel.UnscaledWin.Name == "EndBonus")
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Counts every default-mode pick other than MoveUp and EndBonus, jackpots
                        // included.
                        ++numPicks;
                    }

                    // Complete selection ***
                    Winnings.Enqueue(new Resource()
                    {
                        Name = randSel.UnscaledWin.Name,
                        Count = randSel.ScaleResult ? Round(randSel.UnscaledWin.Count * betAmount) : randSel.UnscaledWin.Count
                    });

                    // Clear ***
                    listPool.Remove(randSel);

                    // Coin calc ***
                    if (randSel.UnscaledWin.Name == "Credits")
                    {
                        // Adds the unscaled count, matching the unscaled ftueMinCoins threshold.
                        coinsWon += randSel.UnscaledWin.Count;
                    }

                    // Update ***
                    if (randSel.UnscaledWin.Name == "MoveUp")
                    {
                        // The rest of this level is shuffled into NonWinnings before play moves up
                        // a level.
                        SuffleRemainingRow(listPool, ref NonWinnings, betAmount);
                        ++lvl;
                        break;
                    }
                    else if (randSel.UnscaledWin.Name == "EndBonus" || randSel.UnscaledWin.Name.Contains("Jackpot") == true)
                    {
                        // Covers FTUE jackpot counting for mini + major + grand ***
                        if (ftueJackpotCounter && randSel.UnscaledWin.Name.Contains("Jackpot") == true)
                        {
                            user.SetFlag("firstJackpotClaimed");
                        }

                        // lvl is still advanced, so the remaining-rows loop below starts at the
                        // level after the ending pick.
                        SuffleRemainingRow(listPool, ref NonWinnings, betAmount);
                        ++lvl;
                        playPyramid = false;
                        break;
                    }
                } while (playPyramid == true);

                // End Pyramid ***
                if (playPyramid == false)
                    break;
            }

            // Remaining rows ***
            while (lvl < config.PossibleResults.Count)
            {
                // Levels never reached are sent whole, shuffled, to NonWinnings.
                List<PyramidProgressiveResult> listPool = new List<PyramidProgressiveResult>();
                foreach (PyramidProgressiveResult prog in config.PossibleResults[lvl])
                {
                    listPool.Add(prog);
                }

                listPool.Shuffle(Rand);

                foreach(PyramidProgressiveResult psel in listPool)
                {
                    NonWinnings.Enqueue(new Resource()
                    {
                        Name = psel.UnscaledWin.Name,
                        Count = psel.ScaleResult ? psel.UnscaledWin.Count * betAmount : psel.UnscaledWin.Count,
                    });
                }
                ++lvl;
            }

            // Done ***
            return Winnings;
        }

        /// <summary>
        /// Truncates to whole thousands from 1000 and to whole millions from 1,000,000: 12,345
        /// becomes 12,000, 1,234,567 becomes 1,000,000, and 999.7 becomes 999.
        /// </summary>
        double Round(double value)
        {
            int multiplier = 1;

            if (value >= 1000000)
            {
                multiplier = 1000000;
            }
            else if (value >= 1000)
            {
                multiplier = 1000;
            }

            return (Math.Truncate(value / multiplier) * multiplier);
        }

        private void SuffleRemainingRow(List<PyramidProgressiveResult> Pool, ref Queue<Resource> NonWinnings, double betAmount)
        {
            // Shuffles the caller's pool in place before queuing its cells.
            Pool.Shuffle(Rand);

            foreach (PyramidProgressiveResult psel in Pool)
            {
                NonWinnings.Enqueue(new Resource()
                {
                    Name = psel.UnscaledWin.Name,
                    Count = psel.ScaleResult ? psel.UnscaledWin.Count * betAmount : psel.UnscaledWin.Count,
                });
            }
        }
    }
}
