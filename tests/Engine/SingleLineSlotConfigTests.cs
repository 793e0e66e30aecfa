/*
 * Builds small workbooks for SingleLineSlotConfig, which reads Machine, Symbols, Reel, Payouts and
 * Loss sheets. The tests check what loads, that a spin from managed results or from an LCG pays
 * the A line, that a numbered Loss sheet becomes a variant, and that a Loss sheet without a
 * required column throws. Book puts the given loss rows under the Loss header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Machine;
using Engine;
using Xunit;
using static Game.Tests.Workbook;
using static Game.Tests.Engine.TestMachines;

namespace Game.Tests.Engine
{
    public class SingleLineSlotConfigTests
    {
        private static Workbook Book(params object[][] lossRows)
        {
            // The Reel sheet gives each of the three reels two stops, A then B. The Payouts row
            // adds hit rates and a Wild2 chance of 0.1.
            return new Workbook()
                .Sheet("Machine", Row("Name", "Single"), Row("VisibleSymbolsPerReel", 3))
                .Sheet("Symbols", Symbols())
                .Sheet("Reel", Row("A", "A", "A"), Row("B", "B", "B"))
                .Sheet("Payouts",
                    Row("Symbol", "Type", "Count", "RewardType", "Amount", "IsFixed", "OverallHit", "StandardHit", "Wild2"),
                    Row("A", "Line", 3, "Credits", 4, false, 0.5, 0.5, 0.1))
                .Sheet("Loss", new[] { Row("Symbol", "Type", "Count", "OptionalPatternMatch", "Chance") }.Concat(lossRows).ToArray());
        }

        [Fact]
        public void LoadsItsSheetsAndSpins()
        {
            var config = new SingleLineSlotConfig(Book(Row("B", "Line", 3, null, 1)).ToStream());

            Assert.Equal("Single", config.Name);
            Assert.Equal(2, config.Layout[0].Count);
            var payout = Assert.Single(config.LinePayouts);
            Assert.Equal(4, payout.Payout.Amount);
            // The Wild2 column loads as a wild chance with multiplier 2.
            Assert.Equal(2, payout.WildChances[0].Multiplier);
            Assert.Equal("B", Assert.Single(config.LossConfigs).Payout.Symbol.Name);

            // The config reads no Managed sheet: the machine is spun from managed results with
            // weights given here. Stops 1,1,1 put A in the middle.
            config.SpinResultWeights = new List<SpinResultWeights> { new SpinResultWeights { Type = ResultType.StandardWin, NeutralWeight = 1 } };
            var results = new MachineResultCollection();
            foreach (ResultType type in Enum.GetValues(typeof(ResultType)))
            {
                results.Results[type] = new List<WeightedResultString> { new WeightedResultString { ResultString = "1,1,1", Weight = 1 } };
            }
            User user = RichUser();
            // IgnoreManagedBands leaves the credit bands out of the managed draw.
            Spin spin = new SlotMachine(config, results).Spin(10, user, new SpinOptions { ManagedMode = true, IgnoreManagedBands = true });

            Assert.Equal("A", Assert.Single(spin.Result.Winnings).Payout.Symbol.Name);
            // 1000 - 10 bet + 4 x 10 for the A line.
            Assert.Equal(1000 - 10 + 40, user.GetResource("Credits").Count);
        }

        [Fact]
        public void APlainSpinWeighsEachReelStopOnePaysFromThePayoutsAndTakesTheBet()
        {
            // Each reel takes one roll, and with stops of weight 1 it stops at the roll modulo 2: a
            // seed whose three rolls are odd stops every reel at 1, putting A on the line.
            ulong seed = Enumerable.Range(1, 100).Select(s => (ulong)s).First(s =>
            {
                var rolls = new LCG(s);
                return Enumerable.Range(0, 3).All(i => rolls.NextInt() % 2 == 1);
            });
            User user = RichUser();
            // Book() with no arguments adds no loss rows, so a plain spin pays only from the
            // Payouts sheet.
            Spin spin = new SlotMachine(new SingleLineSlotConfig(Book().ToStream())).Spin(10, user, new SpinOptions { PRNG = new LCG(seed) });

            Assert.Equal("A", Assert.Single(spin.Result.Winnings).Payout.Symbol.Name);
            Assert.Equal(1000 - 10 + 40, user.GetResource("Credits").Count);
        }

        [Fact]
        public void LossWildChancesThatAddUpToOneOnlyUpToRoundingLoad()
        {
            var book = Book().Sheet("Loss1", Row("Symbol", "Type", "Count", "OptionalPatternMatch", "Chance", "NoWild", "Wild2", "Wild3"),
                Row("B", "Line", 3, null, 1, 0.1, 0.2, 0.7));
            // 0.1 + 0.2 + 0.7 does not make exactly 1 in floating point, yet Loss1 still loads as
            // variant 1.
            Assert.Equal(0.1, new SingleLineSlotConfig(book.ToStream()).LossConfigVariants.ConfigData[1][0].NoWild);
        }

        [Fact]
        public void ALossTabWithoutARequiredColumnFails()
        {
            var book = new Workbook()
                .Sheet("Machine", Row("Name", "Single"))
                .Sheet("Symbols", Symbols())
                .Sheet("Loss", Row("Symbol", "Type", "Count"));
            // The Loss sheet lacks OptionalPatternMatch, so construction throws, and the message
            // names that column.
            var e = Assert.ThrowsAny<Exception>(() => new SingleLineSlotConfig(book.ToStream()));
            Assert.Contains("OptionalPatternMatch", e.Message);
        }
    }
}
