/*
 * Loads SlotConfig from small workbooks and spins SlotMachine over them. The tests check the
 * parsed sheets and layout variants, the all-rows payline layout, load failures, bet and line
 * payouts with wilds, a retried spin with sticky wilds, and CanSpin's credit check. Most cases
 * start from TestMachines.Basic.
 */
using System;
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Workbook;
using static Game.Tests.Engine.TestMachines;

namespace Game.Tests.Engine
{
    public class SlotMachineTests
    {
        [Fact]
        public void LoadsAMachineFromItsWorkbook()
        {
            var book = Basic()
                .Sheet("ReelLayout1", Reels(1, "B"))
                .Sheet("Sounds", Row("Min", "Max", "Sounds"), Row(0, 100, "win1:win2"));
            SlotConfig config = Load(book);

            Assert.Equal("Test", config.Name);
            Assert.Equal("Credits", config.BetResource);
            Assert.Equal(3, config.ReelCount);
            Assert.True(config.ScalingBet);
            Assert.Equal(new[] { "A", "B", "W" }, config.Symbols.Select(s => s.Name));
            // W is the third symbol and is the only one of type Wild.
            Assert.True(config.Symbols[2].IsWild());
            Assert.Equal(new[] { 10.0, 20.0 }, config.Bets.Select(b => b.BetAmount));
            Assert.Single(config.Paylines);
            Assert.Equal(2, config.Payouts.Count);
            Assert.Equal(new[] { "win1", "win2" }, config.WinSounds[0].SoundNames);

            // The numbered sheet is a second variant of the same reel layout.
            Assert.Equal(2, config.LayoutVariants.ConfigData.Count);
            Assert.Equal("A", config.Layout[0][0].Symbol.Name);
            // SetVariant(1) switches Layout to the ReelLayout1 sheet.
            config.LayoutVariants.SetVariant(1);
            Assert.Equal("B", config.Layout[0][0].Symbol.Name);
        }

        [Fact]
        public void AllPaylineLayoutBuildsEveryRowCombination()
        {
            var book = new Workbook()
                .Sheet("Machine", MachineSheet(Row("PaylineLayout", "All")))
                .Sheet("Symbols", Symbols())
                .Sheet("ReelLayout", Reels(1, "A"))
                .Sheet("Rewards", Rewards(Row("A", "Line", 3, "Credits", 1)));
            SlotConfig config = Load(book);

            // Three rows on each of three reels make 3 x 3 x 3 = 27 paylines. Every reel is all A,
            // so each line wins.
            Assert.Equal(27, config.Paylines.Count);
            Spin spin = new SlotMachine(config).Spin(1, RichUser(), new SpinOptions());
            Assert.Equal(27, spin.Result.Winnings.Count);
        }

        [Fact]
        public void ARewardThatNamesAnUnknownSymbolFails()
        {
            var book = Basic(rewards: Rewards(Row("Z", "Line", 3, "Credits", 5)));
            var e = Assert.ThrowsAny<Exception>(() => Load(book));
            // The loader's error message names the unknown symbol.
            Assert.Contains("Z", e.Message);
        }

        [Fact]
        public void ConflictingWildKeysFail()
        {
            var book = new Workbook().Sheet("Machine", MachineSheet(Row("WildBehavior", "Add"), Row("StackableMultipliers", true)));
            // WildBehavior Add and StackableMultipliers cannot both be set, so the load throws.
            Assert.ThrowsAny<Exception>(() => Load(book));
        }

        [Fact]
        public void ASpinTakesTheBetAndPaysTheLine()
        {
            SlotConfig config = Load(Basic());
            User user = RichUser();
            var machine = new SlotMachine(config);

            Spin spin = machine.Spin(10, user, new SpinOptions());

            // Reels of A only: the middle line pays 5 x bet.
            Assert.Equal(-10, spin.Result.SpinCost.Count);
            Assert.Single(spin.Result.Winnings);
            Assert.Equal(1000 - 10 + 50, user.GetResource("Credits").Count);
            // A spin also grants some Exp.
            Assert.True(user.GetResource("Exp").Count > 0);
        }

        [Fact]
        public void AWildSubstitutesAndMultipliesTheLine()
        {
            // Reel stops A, W, A: whatever the stop, the middle row is one of them; force W in
            // the middle of reel 2 by giving it a reel of W only.
            var reels = new[]
            {
                Row("R1", "", "", "R2", "", "", "R3", "", ""),
                Row(1, 1, "A", 1, 1, "W", 1, 1, "A"),
            };
            SlotConfig config = Load(Basic(reels: reels));
            User user = RichUser();

            new SlotMachine(config).Spin(10, user, new SpinOptions());

            // A line of 3 pays 5 x bet, doubled by the wild's multiplier.
            Assert.Equal(1000 - 10 + 100, user.GetResource("Credits").Count);
        }

        [Fact]
        public void ARetriedSpinScalesTheBetOnceAndTakesBackEveryWildItStuck()
        {
            // Stops 0,0,0 stick wilds on two cells and pay nothing; the retry shows no wild.
            var stops = Stops("0,0,0");
            // With StickyPattern Wilds, the wilds that land become buffs that stay in place.
            var config = Load(Basic(Strips("W W B B B", "B B B B B", "A A A A A"), machine: new[] { Row("StickyPattern", "Wilds") }));
            User user = RichUser();
            user.BetMultiplier = 2;
            // Adding the first sticky buff moves the forced stops to 2,0,0, so the retry lands
            // without a wild.
            user.BuffManager.OnBuffAdded += b => stops.ResultString = "2,0,0";
            SpinOptions options = Managed();
            options.RetryCount = 1;

            Spin spin = Forced(config, stops).Spin(10, user, options);
            // The bet of 10 x BetMultiplier 2 is charged once as 20, even with the retry, and the
            // spin exp is 20.
            Assert.Equal((-20.0, 20.0), (spin.Result.SpinCost.Count, spin.Result.SpinExp));
            // The buffs the first attempt added are gone after the retry.
            Assert.Empty(user.BuffManager.ActiveBuffs);
        }

        [Fact]
        public void CanSpinRefusesAUserWhoCannotCoverTheBet()
        {
            var machine = new SlotMachine(Load(Basic()));
            // 5 credits cannot cover a bet of 10, while exactly 10 can.
            Assert.False(machine.CanSpin(10, RichUser(5)));
            Assert.True(machine.CanSpin(10, RichUser(10)));
        }
    }
}
