/*
 * Plays out a wheel bonus as a queue of moves, each holding the steps travelled and the credits
 * won. GetResults draws a move count by weight, then makes Steps − 1 Standard moves onto unvisited
 * positions, one WithinDeath move, and a final Death move onto a visited position that pays
 * nothing. FindPositionWithinRange does each search forward from the current position, up to
 * SpinMax slots. It marks the chosen position as visited and, when nothing fits, flags an early
 * death and falls back to another search. The visited flags live in a position list built fresh
 * for each GetResults call.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class WheelBonusMachine : BonusMachine
    {
        /// <summary>
        /// The same object passed to the base, typed as WheelConfig to reach the positions, steps
        /// and SpinMax.
        /// </summary>
        WheelConfig config;
        public WheelBonusMachine(WheelConfig pickConfig)
            : base(pickConfig)
        {
            config = pickConfig;
        }

        public WheelConfig Config 
        {
            get { return config; }
        }

        public List<WheelPosition> GetPositions()
        {
            return this.Config.Positions;
        }

        /// <summary>
        /// Returns the moves in play order. Each call starts with every position unvisited, so one
        /// call does not affect the next.
        /// </summary>
        public Queue<WheelResult> GetResults(double betAmount, LCG prng = null)
        {

            Queue<WheelResult> results = new Queue<WheelResult>();
            List<WheelGamePosition> availablePositions = new List<WheelGamePosition>();

            //Set up the queue of positions to select from
            foreach (WheelPosition pos in this.Config.Positions)
            {
                // Active marks a position as unvisited and is cleared when a move lands on it.
                availablePositions.Add(new WheelGamePosition() { Position = pos, Active = true });
            }

            //Pick the number of steps
            List<WheelSteps> pickSteps = new List<WheelSteps>();
            foreach (var step in config.PossibleSteps)
            {
                pickSteps.Add(step);
            }

            //Randomly select a step amount
            float sum = 0;
            foreach (var pick in pickSteps)
            {
                sum += pick.Weight;
            }

            // The step count is drawn through NextDouble with the optional prng. With weights 1, 3
            // and 1 the sum is 5, and a draw of 2.5 passes the first (leaving 1.5) and picks the
            // second.
            float rand = (float)NextDouble(prng) * sum;

            // Starts at the first entry, which is also the result if float rounding carries the
            // draw past every weight.
            int selected = 0;
            for (int i = 0; i < pickSteps.Count; ++i)
            {
                if (rand < pickSteps[i].Weight)
                {
                    selected = i;
                    break;
                }
                else
                {
                    rand -= pickSteps[i].Weight;
                }
            }

            WheelSteps steps = pickSteps[selected];

            // Set to −1 so the first search starts at position 0, since (−1 + 1) % Count is 0.
            int currentPosition = -1;
            // Set once a search fails; every later move is then skipped, so the queue ends at the
            // move that paid 0.
            bool locked = false;

            // A drawn count of 4 gives three Standard moves, then one WithinDeath and one Death,
            // five moves in all if none fails.
            for (int i = 0; i < steps.Steps - 1; ++i)
            {

                if (!locked)
                {
                    WheelGamePosition position = FindPositionWithinRange(currentPosition, availablePositions, StepType.Standard,
                                                                         out locked);

                    currentPosition = position.Position.Position;

                    if (!locked)
                    {
                        // A successful move pays the Reward of the position it lands on. A move
                        // that set locked pays 0, and since it comes from a fallback search it may
                        // land on a position already visited.
                        results.Enqueue(new WheelResult() { Steps = position.Steps, Winning = position.Position.Reward });
                    }
                    else
                    {
                        results.Enqueue(new WheelResult() { Steps = position.Steps, Winning = 0 });
                    }
                }
            }

            if (!locked)
            {
                // WithinDeath picks an unvisited position that still has a visited one within
                // SpinMax ahead of it, so the Death move can reach one.
                WheelGamePosition position = FindPositionWithinRange(currentPosition, availablePositions, StepType.WithinDeath,
                                                                        out locked);

                currentPosition = position.Position.Position;

                if (!locked)
                {
                    results.Enqueue(new WheelResult() { Steps = position.Steps, Winning = position.Position.Reward });
                }
                else
                {
                    results.Enqueue(new WheelResult() { Steps = position.Steps, Winning = 0 });
                }
            }

            if (!locked)
            {
                WheelGamePosition position = FindPositionWithinRange(currentPosition, availablePositions, StepType.Death,
                                                                        out locked);

                currentPosition = position.Position.Position;


                // The final move always pays 0, and it lands on a visited position whenever one is
                // in reach.
                results.Enqueue(new WheelResult() { Steps = position.Steps, Winning = 0 });
            }

            return results;
        }

        /// <summary>
        /// Searches the SpinMax positions after curPos, wrapping past the end, and picks one
        /// candidate at random. It clears the candidate's Active flag and stores the forward
        /// distance in Steps.
        /// </summary>
        public WheelGamePosition FindPositionWithinRange(int curPos, List<WheelGamePosition> availablePositions, StepType stepType,
                                                         out bool earlyDeath)
        {
            earlyDeath = false;
            List<WheelGamePosition> withinReach = new List<WheelGamePosition>();

            for (int i = 1; i <= config.SpinMax; ++i)
            {
                // Wraps by the position count: with 8 positions, curPos 6 and i 3 give position 1.
                int checkPos = (curPos + i) % this.Config.Positions.Count;

                // Positions are matched by their number, and a number with no entry is skipped.
                WheelGamePosition pos = availablePositions.Find(p => p.Position.Position == checkPos);
                
                if (pos != null)
                {
                    if (stepType == StepType.Death)
                    {
                        if (!pos.Active)
                        {
                            withinReach.Add(pos);
                        }
                    }
                    else if (stepType == StepType.WithinDeath)
                    {
                        if (pos.Active)
                        {
                            bool hasLockedAfter = false;
                            for (int j = 1; j <= config.SpinMax; ++j)
                            {
                                int deathCheckPos = (checkPos + j) % this.Config.Positions.Count;

                                WheelGamePosition deathPos = availablePositions.Find(p => p.Position.Position == deathCheckPos);
                                if (deathPos != null && !deathPos.Active)
                                {
                                    hasLockedAfter = true;
                                    break;
                                }
                            }

                            if (hasLockedAfter)
                            {
                                withinReach.Add(pos);
                            }
                        }
                    }
                    else
                    {
                        //Any available position
                        if (pos.Active)
                        {
                            withinReach.Add(pos);
                        }
                    }
                }
            }

            if (withinReach.Count > 0)
            {
                WheelGamePosition returningPositions = withinReach[Rand.Next(withinReach.Count)];
                // Also cleared on the Death path, where the flag is already false.
                returningPositions.Active = false;

                // Forward distance: on 8 positions, going from 6 to 1 is 8 − 6 + 1 = 3 steps, and
                // going from −1 to 4 is 5 steps. Landing back on curPos counts as Count steps.
                int steps = 0;
                if (returningPositions.Position.Position > curPos)
                {
                    steps = returningPositions.Position.Position - curPos;
                }
                else
                {
                    steps = this.Config.Positions.Count - curPos + returningPositions.Position.Position;
                }

                returningPositions.Steps = steps;

                return returningPositions;
            }
            else
            {
                // With no candidate, flags an early death so the caller stops, and searches for a
                // consumed position instead. A death search that finds no consumed position in
                // reach takes a live one instead, so the run still ends on a move that pays 0.
                earlyDeath = true;
                bool dummy;
                // The flag from the fallback search is discarded; the caller sees only earlyDeath
                // set to true.
                return FindPositionWithinRange(curPos, availablePositions, stepType == StepType.Death ? StepType.Standard : StepType.Death, out dummy);
            }

        }
    }
}
