/*
 * Runs a weighted wheel where each item can be won at most once per feature. Spin spends the whole
 * bet-resource balance as the number of rolls and sets it to zero. It then uses a state object
 * kept in the spin options' state container to choose the weight column. When no state exists yet,
 * it creates one and rolls with base weights; later spins reuse that state and roll with retrigger
 * weights. The state's eliminated list is passed into the roll helpers, which add every pick to
 * it, so later spins cannot repeat a win. The summed bet multipliers of the picks are added to a
 * "Bonus" scatter state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class PreFSWheelBonusMachine : BonusMachine
    {
        private PreFSWheelConfig config;
        /// <summary>
        /// Assigned only at the start of Spin from the options, so SingleRoll and RollForResults
        /// draw from whatever generator the last Spin supplied.
        /// </summary>
        private LCG PRNG = null;

        public PreFSWheelBonusMachine(PreFSWheelConfig pickConfig) : base(pickConfig)
        {
            config = pickConfig; 
        }

        public PreFSWheelConfig Config { get { return config; } }

        /// <summary>
        /// Forwards to RollForResults; the user and bet amount play no part in the result.
        /// </summary>
        List<PreFSWheelResult> GetResults(User user, double betAmount, int numRolls, bool retrigger, List<PreFSWheelResult> eliminatedResults)
        {
            return RollForResults(numRolls, retrigger, eliminatedResults);
        }

        List<PreFSWheelResult> RollForResults(int numRolls, bool retrigger, List<PreFSWheelResult> eliminatedResults)
        {
            List<PreFSWheelResult> results = new List<PreFSWheelResult>();

            // Caps the rolls at the number of items not yet eliminated, e.g. 8 items with 3
            // eliminated and 10 requested gives 5 rolls.
            numRolls = Math.Min(numRolls, config.Results.Count - eliminatedResults.Count);

            for (int i = 0; i < numRolls; i++)
            {
                // Each successful roll appends its item to eliminatedResults, so the next roll
                // draws from a pool that is one item smaller.
                PreFSWheelResult result = SingleRoll(retrigger, eliminatedResults);
                if (result == null)
                    break; // No remaining result has weight for this mode; Spin must not sum a null.
                results.Add(result);
            }

            return results;
        }

        PreFSWheelResult SingleRoll(bool retrigger, List<PreFSWheelResult> eliminatedResults)
        {
            // Contains compares references, because PreFSWheelResult does not override Equals, so
            // only the same config objects count as eliminated.
            List<PreFSWheelResult> validResults = config.Results.FindAll(r => !eliminatedResults.Contains(r));

            double totalWeight = 0;

            foreach (PreFSWheelResult item in validResults)
            {
                totalWeight += retrigger ? item.WeightForRetriggers : item.Weight;
            }

            // Weighted pick: with remaining weights 2, 3 and 5 (total 10) and a draw of 0.45, the
            // threshold is 4.5; subtracting 2 leaves 2.5, and subtracting 3 gives -0.5, so the
            // second item wins.
            double treashold = totalWeight * NextDouble(PRNG);

            foreach (PreFSWheelResult item in validResults)
            {
                treashold -= retrigger ? item.WeightForRetriggers : item.Weight;

                if (treashold < 0)
                {
                    // This mutates the caller's list; in Spin that list belongs to the persisted
                    // state, so the elimination carries over to later spins.
                    eliminatedResults.Add(item);
                    return item;
                }
            }
            // Reached only when no remaining item has positive weight for this mode; RollForResults
            // then stops rolling.
            return null;
        }

        public List<PreFSWheelResult> GetPossibilities()
        {
            // Returns the config's own list rather than a copy, so changes made through it alter
            // the loaded configuration.
            return config.Results;
        }

        public override bool CanSpin(double bet, User user)
        {
            // Only the bet resource balance matters; the bet amount does not affect whether a spin
            // is allowed.
            return 0 < user.GetResource(Config.BetResource).Count;
        }

        public override Spin Spin(double bet, User user, SpinOptions options)
        {
            PRNG = options.PRNG;

            // Convert.ToInt32 rounds a fractional balance to the nearest integer, with halves
            // going to the even value, so 2.5 becomes 2 rolls and 3.5 becomes 4.
            int numRoll = Convert.ToInt32(user.GetResource(Config.BetResource).Count);
            
            // The whole balance is consumed up front, so every available roll happens in this one
            // spin.
            user.GetResource(Config.BetResource).Count = 0;

            bool retrigger = true;

            PreFSWheelBonusCFState preFSWheelBonusCFState = options.CFStateContainer.GetState<PreFSWheelBonusCFState>();

            // A missing state marks the first wheel of this feature, which rolls with base
            // weights; any spin that finds the state uses WeightForRetriggers.
            if (preFSWheelBonusCFState == null)
            {
                retrigger = false;
                preFSWheelBonusCFState = new PreFSWheelBonusCFState();
                options.CFStateContainer.AddState(preFSWheelBonusCFState);
            }
            else
            {
                retrigger = true;
            }

            // Shallow copy taken before rolling, so the result reports only eliminations from
            // earlier spins, unaffected by the picks added below.
            List<PreFSWheelResult> previouslyEliminated = preFSWheelBonusCFState.EliminatedResults.FindAll(e => true);

            List<PreFSWheelResult> selected = RollForResults(numRoll, retrigger, preFSWheelBonusCFState.EliminatedResults);

            double totelBetMult = 0;

            foreach (PreFSWheelResult item in selected)
            {
                totelBetMult += item.BetMultiplier;
            }

            // The scatter state is created on demand with value 0, then grows by this spin's
            // total, e.g. picks of 2x and 3x add 5.
            DynamicScatterCFState dynamicScatterCFState = options.CFStateContainer.GetState<DynamicScatterCFState>();

            if (dynamicScatterCFState == null)
            {
                dynamicScatterCFState = new DynamicScatterCFState() { ScatterValue = 0, Symbol = "Bonus" };
                options.CFStateContainer.AddState(dynamicScatterCFState);
            }

            dynamicScatterCFState.ScatterValue += totelBetMult;

            Spin spin = new Spin();

            // The result exposes both this spin's picks and the items that were already
            // unavailable before it.
            spin.Result = new PreFSWheelBonusResult()
            {
                Selected = selected,
                PreviouslyEliminated = previouslyEliminated
            };

            return spin;
        }
    }
}
