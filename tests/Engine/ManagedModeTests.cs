/*
 * Tests how SlotMachine picks a managed result type and result mode: forced results once the
 * spins-since counters pass their thresholds, a seeded roll for the any-win case, credit bands
 * that move the user between Down, Neutral and Up, and the post-spin check that ends Down mode.
 * Machine builds a three-reel machine whose Managed sheet ties each mode to one result type, and
 * whose result collection gives StandardWin and UtterLoss the 0,0,0 stops and BigWin the 1,1,1
 * stops. A returned type, or the stops of a full spin, therefore shows which branch ran. Counting
 * seeds the four counters on a RichUser before each call, and tests that build a GameConfig run
 * inside WithGameConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Machine;
using Xunit;
using static Game.Tests.Workbook;
using static Game.Tests.Engine.TestMachines;

namespace Game.Tests.Engine
{
    /// <summary>
    /// xUnit runs the tests of one named collection one after another and never in parallel, so the
    /// tests here that go through WithGameConfig cannot overlap with other classes in the
    /// GameConfig collection.
    /// </summary>
    [Collection("GameConfig")]
    public class ManagedModeTests
    {
        /// <summary>
        /// Machine-sheet rows merged into every test machine: each forcing threshold is 5, so a
        /// counter of 6 is past it and 4 or 0 is not. The Down, Neutral and Up increments are 1, 2
        /// and 3, which the credit band test reads back from the free spin counter.
        /// </summary>
        private static readonly object[][] Thresholds =
        {
            Row("ManagedBigWinThreshold", 5), Row("ManagedFreeSpinThreshold", 5), Row("ManagedBonusThreshold", 5), Row("ManagedAnyWinThreshold", 5),
            Row("ManagedDownIncrement", 1), Row("ManagedNeutralIncrement", 2), Row("ManagedUpIncrement", 3),
        };

        /// <summary>
        /// Each result mode weighs one type only: Down UtterLoss, Neutral StandardWin, Up BigWin.
        /// BigWin results stop at 1,1,1 (the A line), every other type at 0,0,0 (the B line).
        /// </summary>
        private static SlotMachine Machine(bool emptyBigWins = false, params object[][] extra)
        {
            // The extra rows are appended after Thresholds, so a test can add a row such as
            // MachineCategory Bonus and still keep every threshold row.
            var book = Basic(Strips("A B", "A B", "A B"), machine: Thresholds.Concat(extra).ToArray())
                .Sheet("Managed", Row("Type", "Down", "Neutral", "Up"), Row("UtterLoss", 1, 0, 0), Row("StandardWin", 0, 1, 0), Row("BigWin", 0, 0, 1), Row("Unknown", 5, 5, 5));
            // Every ResultType first gets an empty list, so types with no stops here, such as
            // Freespin3 or Bonus, still have a bucket; the forced-order tests compare only the
            // returned type and never need stops for them.
            var results = new MachineResultCollection();
            foreach (ResultType type in Enum.GetValues(typeof(ResultType)))
            {
                results.Results[type] = new List<WeightedResultString>();
            }
            results.Results[ResultType.StandardWin].Add(Stops("0,0,0"));
            results.Results[ResultType.UtterLoss].Add(Stops("0,0,0"));
            // With emptyBigWins the BigWin bucket stays empty, which the fallback test uses to
            // make Up mode draw a type with nothing to return.
            if (!emptyBigWins)
            {
                results.Results[ResultType.BigWin].Add(Stops("1,1,1"));
            }
            return new SlotMachine(Load(book), results);
        }

        /// <summary>
        /// Counters that are not named stay 0, below every threshold of 5.
        /// </summary>
        private static User Counting(double bigWins = 0, double freeSpins = 0, double bonuses = 0, double anyWins = 0)
        {
            User user = RichUser();
            user.GetResource("SpinsSinceBigWin").Count = bigWins;
            user.GetResource("SpinsSinceFreeSpin").Count = freeSpins;
            user.GetResource("SpinsSinceBonus").Count = bonuses;
            user.GetResource("SpinsSinceAnyWin").Count = anyWins;
            return user;
        }

        [Fact]
        public void AManagedSpinStopsWhereTheResultDrawnForItsTypeSays()
        {
            // Only the big win counter (6) is past its threshold of 5; free spins at 4 is below
            // its own, so the last assertion checks the halving and not a forced free spin.
            User user = Counting(bigWins: 6, freeSpins: 4);
            Spin spin = Machine().Spin(10, user, Managed());

            // Past its threshold the big win is forced; the other counters halve.
            Assert.Equal(new[] { 1, 1, 1 }, spin.Result.FinalPositions);
            // Stops 1,1,1 put A on every reel, and that A win is the only payout of the spin.
            Assert.Equal("A", Assert.Single(spin.Result.Winnings).Payout.Symbol.Name);
            Assert.Equal((0, 2), (user.GetResource("SpinsSinceBigWin").Count, user.GetResource("SpinsSinceFreeSpin").Count));
        }

        /// <summary>
        /// Each row drops one more counter below the threshold so the next type in the order shows:
        /// all three past gives BigWin, free spins and bonuses past gives Freespin3, only bonuses
        /// past gives Bonus.
        /// </summary>
        [Theory]
        [InlineData(6, 6, 6, ResultType.BigWin)]
        [InlineData(0, 6, 6, ResultType.Freespin3)]
        [InlineData(0, 0, 6, ResultType.Bonus)]
        public void ForcedResultsAreCheckedBigWinThenFreeSpinsThenBonus(double bigWins, double freeSpins, double bonuses, ResultType expected)
        {
            // MachineCategory Bonus is added so the bonus counter is consulted; without it the
            // third row would not force Bonus, as the next test shows.
            SlotMachine machine = Machine(false, Row("MachineCategory", "Bonus"));
            // IgnoreManagedBands keeps the credit band logic out, and the last argument false
            // leaves the thresholds in force.
            Assert.Equal(expected, machine.GetManagedResultType(Counting(bigWins, freeSpins, bonuses), new SpinOptions { IgnoreManagedBands = true }, false));
        }

        /// <summary>
        /// Row one: on a bonus machine free spins (6) are checked before bonuses (6), so Freespin3
        /// wins. Row two: ignoring thresholds skips every forced type and leaves the weighted draw,
        /// which gives StandardWin for this user. Row three: on a plain machine free spins is 0 and
        /// the bonus counter of 6 is not consulted, so nothing is forced.
        /// </summary>
        [Theory]
        [InlineData(false, true, ResultType.Freespin3)]
        [InlineData(true, true, ResultType.StandardWin)]
        [InlineData(false, false, ResultType.StandardWin)]
        public void TheBonusCounterIsKeptOnlyOnBonusMachinesAndThresholdsCanBeIgnored(bool ignoreThresholds, bool bonusMachine, ResultType expected)
        {
            SlotMachine machine = bonusMachine ? Machine(false, Row("MachineCategory", "Bonus")) : Machine();
            User user = Counting(freeSpins: bonusMachine ? 6 : 0, bonuses: 6);
            Assert.Equal(expected, machine.GetManagedResultType(user, new SpinOptions { IgnoreManagedBands = true }, ignoreThresholds));
        }

        [Theory]
        [InlineData(true, ResultType.StandardWin)]
        [InlineData(false, ResultType.UtterLoss)]
        public void PastItsThresholdAnyWinIsForcedFortyPercentOfTheTime(bool lowRoll, ResultType expected)
        {
            // The seeded roll decides; Down mode would otherwise weigh only UtterLoss.
            ulong seed = Enumerable.Range(1, 100).Select(s => (ulong)s).First(s => new LCG(s).NextDouble() < 0.4 == lowRoll);
            // The any-win counter of 6 is past its threshold of 5 while the other counters stay at
            // 0.
            User user = Counting(anyWins: 6);
            user.ResultMode = SpinResultMode.Down;
            var options = new SpinOptions { IgnoreManagedBands = true, Mode = SlotMachine.ManagedMode.NeutralDown, PRNG = new LCG(seed) };

            Assert.Equal(expected, Machine().GetManagedResultType(user, options, false));
        }

        /// <summary>
        /// Level 1 bands are lower 100, upper 5000 and outer upper 10000, and both band spin
        /// thresholds are 10. At 20000, past the outer band, Default turns Neutral to Down, while
        /// NeutralUp, NeutralOnly and a grace day keep or bring the user to Neutral. 7000 sits
        /// between upper and outer, so Up returns to Neutral; 50 is below the lower band, so Down
        /// ends. At 1000, 20 spins on either band counter pass 10 and move Neutral to Down or Up;
        /// NeutralDown turns Up to Neutral.
        /// </summary>
        [Theory]
        [InlineData(20000, SlotMachine.ManagedMode.Default, SpinResultMode.Neutral, 0, 0, 0, SpinResultMode.Down)]
        [InlineData(20000, SlotMachine.ManagedMode.NeutralUp, SpinResultMode.Neutral, 0, 0, 0, SpinResultMode.Neutral)]
        [InlineData(20000, SlotMachine.ManagedMode.NeutralOnly, SpinResultMode.Down, 0, 0, 0, SpinResultMode.Neutral)]
        [InlineData(20000, SlotMachine.ManagedMode.Default, SpinResultMode.Down, 1, 0, 0, SpinResultMode.Neutral)]
        [InlineData(7000, SlotMachine.ManagedMode.Default, SpinResultMode.Up, 0, 0, 0, SpinResultMode.Neutral)]
        [InlineData(50, SlotMachine.ManagedMode.Default, SpinResultMode.Down, 0, 0, 0, SpinResultMode.Neutral)]
        [InlineData(1000, SlotMachine.ManagedMode.Default, SpinResultMode.Neutral, 0, 20, 0, SpinResultMode.Down)]
        [InlineData(1000, SlotMachine.ManagedMode.Default, SpinResultMode.Neutral, 0, 0, 20, SpinResultMode.Up)]
        [InlineData(1000, SlotMachine.ManagedMode.NeutralDown, SpinResultMode.Up, 0, 0, 0, SpinResultMode.Neutral)]
        public void CreditBandsAndTheirSpinCountsSteerTheResultMode(double credits, SlotMachine.ManagedMode mode, SpinResultMode start, double graceDays,
            double spinsAboveLower, double spinsBelowUpper, SpinResultMode expected)
        {
            var game = new GameConfig();
            game.Levels.Add(new Level { LevelNum = 1, LowerBand = 100, UpperBand = 5000, UpperBandOuter = 10000 });
            game.ManagedGameConfig.ManagedLowerBandThreshold = 10;
            game.ManagedGameConfig.ManagedUpperBandThreshold = 10;
            WithGameConfig(game, () =>
            {
                User user = RichUser(credits);
                user.ResultMode = start;
                user.GetResource("ManagedGraceDays").Count = graceDays;
                user.GetResource("SpinsSinceLowerBand").Count = spinsAboveLower;
                user.GetResource("SpinsSinceUpperBand").Count = spinsBelowUpper;

                // The last argument true ignores the forced-result thresholds, so only the band
                // logic and the weighted draw decide the type.
                ResultType type = Machine().GetManagedResultType(user, new SpinOptions { Mode = mode }, true);

                Assert.Equal(expected, user.ResultMode);
                // Each mode weighs one type, so the returned type must match the new mode.
                var byMode = new Dictionary<SpinResultMode, ResultType> { [SpinResultMode.Down] = ResultType.UtterLoss, [SpinResultMode.Neutral] = ResultType.StandardWin, [SpinResultMode.Up] = ResultType.BigWin };
                Assert.Equal(byMode[expected], type);
                // The mode's increment grows the free spin counter.
                Assert.Equal(expected == SpinResultMode.Down ? 1 : expected == SpinResultMode.Up ? 3 : 2, user.GetResource("SpinsSinceFreeSpin").Count);
            });
        }

        [Fact]
        public void AnEmptyResultBucketFallsBackToStandardWin()
        {
            User user = RichUser();
            user.ResultMode = SpinResultMode.Up;
            // Up weighs only BigWin, whose bucket is empty here, so StandardWin comes back instead
            // of a type with no stops.
            Assert.Equal(ResultType.StandardWin, Machine(emptyBigWins: true).GetManagedResultType(user, new SpinOptions { IgnoreManagedBands = true }, true));
        }

        /// <summary>
        /// With the lower band at 100: Down at 50 credits returns to Neutral, Down at 500 stays,
        /// and Up at 50 is left alone, so this check ends only Down mode.
        /// </summary>
        [Theory]
        [InlineData(50, SpinResultMode.Down, SpinResultMode.Neutral)]
        [InlineData(500, SpinResultMode.Down, SpinResultMode.Down)]
        [InlineData(50, SpinResultMode.Up, SpinResultMode.Up)]
        public void DownModeEndsOnceCreditsFallToTheLowerBand(double credits, SpinResultMode start, SpinResultMode expected)
        {
            var game = new GameConfig();
            game.Levels.Add(new Level { LevelNum = 1, LowerBand = 100 });
            WithGameConfig(game, () =>
            {
                User user = RichUser(credits);
                user.ResultMode = start;
                // PostSpinManagedWeightCheck is called without a spin and changes user.ResultMode
                // in place.
                Machine().PostSpinManagedWeightCheck(user);
                Assert.Equal(expected, user.ResultMode);
            });
        }
    }
}
