/*
 * Tests PreFSWheelBonusMachine, which spends all of the user's WheelSpins units in one spin and
 * rolls once per unit without repeating a result. Picked results are kept as eliminated in the
 * PreFSWheelBonusCFState of the SpinOptions, so a later spin with the same options starts from
 * what is left, and those retrigger rolls skip results without Retrigger weight. Each spin also
 * adds the picked multipliers to a DynamicScatterCFState for the Bonus symbol.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Workbook;

namespace Game.Tests.Engine
{
    public class PreFSWheelBonusTests
    {
        // Multipliers 2, 3 and 7; the 5 row has no base weight and is dropped. 3 has no retrigger weight.
        private static PreFSWheelBonusMachine Machine()
        {
            // Rows are multiplier, base weight and retrigger weight; indexes follow the kept rows,
            // so 7 gets index 2.
            return new PreFSWheelBonusMachine(new PreFSWheelConfig(new Workbook()
                .Sheet("Machine", Row("Name", "PreFS"), Row("BetResource", "WheelSpins"))
                .Sheet("Results", Row("Multiplier", "Weight", "Retrigger"), Row(2, 1, 1), Row(3, 1, 0), Row(5, 0, 9), Row(7, 1, 1))
                .ToStream()));
        }

        private static PreFSWheelBonusResult Spin(PreFSWheelBonusMachine machine, User user, SpinOptions options, int units)
        {
            // Sets the units, spends them with a bet of 1, and checks that the balance ends at 0
            // and no further spin is allowed.
            user.GetResource("WheelSpins").Count = units;
            Assert.True(machine.CanSpin(1, user));
            var result = (PreFSWheelBonusResult)machine.Spin(1, user, options).Result;
            Assert.Equal(0, user.GetResource("WheelSpins").Count);
            Assert.False(machine.CanSpin(1, user));
            return result;
        }

        [Fact]
        public void PreFSWheel_SpinRollsOncePerUnitAndCarriesEliminatedResultsToTheNextSpin()
        {
            var machine = Machine();
            Assert.Equal(new[] { 0, 1, 2 }, machine.Config.Results.Select(r => r.Index));
            Assert.Equal(new[] { 2f, 3f, 7f }, machine.GetPossibilities().Select(r => r.BetMultiplier));
            var user = new User();
            // The fixed seed makes the two picks repeatable.
            var options = new SpinOptions { PRNG = new LCG(4) };

            PreFSWheelBonusResult first = Spin(machine, user, options, 2);
            // Two units give two different results.
            Assert.Equal(2, first.Selected.Distinct().Count());
            Assert.Empty(first.PreviouslyEliminated);
            var scatter = options.CFStateContainer.GetState<DynamicScatterCFState>();
            Assert.Equal("Bonus", scatter.Symbol);
            Assert.Equal(first.Selected.Sum(r => r.BetMultiplier), scatter.ScatterValue);

            // Five units, but one result is left; it is picked only if it has retrigger weight.
            PreFSWheelBonusResult second = Spin(machine, user, options, 5);
            // The second spin sees both first picks as previously eliminated, so only one result
            // is left to roll.
            Assert.Equal(first.Selected, second.PreviouslyEliminated);
            List<PreFSWheelResult> left = machine.Config.Results.Except(first.Selected).ToList();
            Assert.Equal(left.Where(r => r.WeightForRetriggers > 0), second.Selected);
            Assert.Equal(first.Selected.Concat(second.Selected).Sum(r => r.BetMultiplier), scatter.ScatterValue);
        }

        [Fact]
        public void PreFSWheel_RetriggerSkipsResultsWithoutRetriggerWeight()
        {
            var machine = Machine();
            var options = new SpinOptions();
            var state = new PreFSWheelBonusCFState();
            // Marks the 2 result as already eliminated, so this spin is treated as a retrigger.
            state.EliminatedResults.Add(machine.Config.Results[0]);
            options.CFStateContainer.AddState(state);

            PreFSWheelBonusResult result = Spin(machine, new User(), options, 2);

            // Of 3 and 7 only 7 has retrigger weight, so two units yield one pick.
            Assert.Equal(new[] { 7f }, result.Selected.Select(r => r.BetMultiplier));
            Assert.Equal(new[] { 2f }, result.PreviouslyEliminated.Select(r => r.BetMultiplier));
        }

        [Fact]
        public void PreFSWheel_RollsStopAtTheResultsNotYetEliminated()
        {
            var machine = Machine();
            var options = new SpinOptions();
            var user = new User();

            // Five units on a fresh state pick all three results, 3 included, and then stop; the
            // next unit has nothing left.
            Assert.Equal(3, Spin(machine, user, options, 5).Selected.Count);
            Assert.Empty(Spin(machine, user, options, 1).Selected);
            // 2 + 3 + 7 = 12, unchanged by the empty second spin.
            Assert.Equal(12, options.CFStateContainer.GetState<DynamicScatterCFState>().ScatterValue);
        }
    }
}
