/*
 * Exercises the buffs that a User's BuffManager keeps between spins. Most are sticky, melting,
 * respin, sync-hidden, super-stack, super-symbol and locked-reel buffs picked by the machine's
 * StickyPattern row; multiplier, inflow and double-exp buffs are added by hand. Many tests spin
 * one machine several times with the same User and change the shared Stops object's ResultString
 * between spins, so each later spin meets the buffs the earlier ones left. Assertions read the
 * result grid, winnings, spin cost, credits and exp, plus the buffs left in ActiveBuffs or
 * GetLockedReels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Workbook;
using static Game.Tests.Engine.TestMachines;

namespace Game.Tests.Engine
{
    public class BuffTests
    {
        // Stops 0,0,0 show B W B on the middle row, stops 2,2,2 show A B A and no wild.
        private static readonly object[][] WildStrips = Strips("A B B", "B W B B B", "A B B");

        /// <summary>
        /// The caller keeps the stops object, so setting its ResultString between spins moves where
        /// later spins stop. A null clear pattern still writes a StickyClearPattern row, with a
        /// null value.
        /// </summary>
        private static SlotMachine Sticky(WeightedResultString stops, string pattern, string clear = null)
        {
            return Forced(Load(Basic(WildStrips, machine: new[] { Row("StickyPattern", pattern), Row("StickyClearPattern", clear) })), stops);
        }

        private static object[][] SymbolsWith(params object[][] extra)
        {
            // A is the only symbol with a sync weight, so sync-hidden reveals built on this table
            // are expected to pick A.
            return new[] { Row("Name"), Sym("A", syncWeight: 1), Sym("B"), Sym("W", "Wild", 2) }.Concat(extra).ToArray();
        }

        [Fact]
        public void StickyWildsStayOnTheirCellOnLaterSpins()
        {
            var stops = Stops("0,0,0");
            SlotMachine machine = Sticky(stops, "Wilds");
            User user = RichUser();

            // The first spin, at 0,0,0, lands W on cell (1,1), where it sticks.
            machine.Spin(10, user, Managed());
            stops.ResultString = "2,2,2";
            Spin spin = machine.Spin(10, user, Managed());

            // A W A: the stuck wild doubles the A line.
            Assert.Equal("W", spin.Result.MachineSymbols[1][1].Name);
            // Two bets of 10 come off the starting 1000; the other terms are what the two spins
            // paid.
            Assert.Equal(1000 - 20 + 40 + 100, user.Credits);

            // A wild landing again on a stuck cell adds no second buff.
            stops.ResultString = "0,0,0";
            // Back at 0,0,0, a fresh W lands on the cell it already holds.
            machine.Spin(10, user, Managed());
            // Still one StickySymbolBuff, at reel 1, row 1.
            var stuck = Assert.Single(user.BuffManager.ActiveBuffs.OfType<StickySymbolBuff>());
            Assert.Equal((1, 1), (stuck.X, stuck.Y));
        }

        [Fact]
        public void MeltingWildsFillTheReelForTheirSpinsThenMelt()
        {
            var stops = Stops("0,0,0");
            // "Spins:2" gives the melting wilds two turns.
            SlotMachine machine = Sticky(stops, "MeltingWilds", "Spins:2");
            User user = RichUser();

            Spin first = machine.Spin(10, user, Managed());
            // The landed wild fills all of reel 1.
            Assert.All(first.Result.MachineSymbols[1], s => Assert.Equal("W", s.Name));
            // One buff per cell of reel 1; after the first of two turns, each has one turn left.
            Assert.Equal(3, user.BuffManager.ActiveBuffs.OfType<MeltingStickySymbolBuff>().Count(b => b.TurnsRemaining == 1));
            Assert.True(first.KeepGoing);
            // With beforeSpin true the check answers for the state before this spin, when there
            // were no melting wilds yet.
            Assert.True(user.BuffManager.HasActiveMeltingWild("Test", "Credits"));
            Assert.False(user.BuffManager.HasActiveMeltingWild("Test", "Credits", beforeSpin: true));

            stops.ResultString = "2,2,2";
            // At 2,2,2 the reel of wilds turns A B A into A W A, which is the single A win.
            Spin second = machine.Spin(10, user, Managed());
            Assert.Equal("A", Assert.Single(second.Result.Winnings).Payout.Symbol.Name);
            // KeepGoing drops on the last melting turn.
            Assert.False(second.KeepGoing);

            // The wilds are gone, so A B A pays nothing and every buff has been removed.
            Spin third = machine.Spin(10, user, Managed());
            Assert.Empty(third.Result.Winnings);
            Assert.Empty(user.BuffManager.ActiveBuffs);
            // The melting wilds were not free spins: every spin cost the bet.
            Assert.Equal(1000 - 30 + 40 + 100, user.Credits);
        }

        /// <summary>
        /// "Spins:4" sets four turns. "Melt" carries no Spins:N, and its buffs get three.
        /// </summary>
        [Theory]
        [InlineData("Spins:4", 4)]
        [InlineData("Melt", 3)]
        public void MeltingWildsLastThreeSpinsUnlessTheClearPatternSaysSpinsN(string clear, int turns)
        {
            User user = RichUser();
            Sticky(Stops("0,0,0"), "MeltingWilds", clear).Spin(10, user, Managed());
            Assert.All(user.BuffManager.ActiveBuffs.OfType<MeltingStickySymbolBuff>(), b => Assert.Equal(turns, b.TotalTurns));
        }

        [Fact]
        public void MeltingWildsWithANonNumericSpinCountFail()
        {
            // The spin count after "Spins:" is parsed as a number, so "x" surfaces as a
            // FormatException rather than a config message.
            Assert.Throws<FormatException>(() => Sticky(Stops("0,0,0"), "MeltingWilds", "Spins:x").Spin(10, RichUser(), Managed()));
        }

        /// <summary>
        /// "Spins:2:Land" makes three free-spin melting buffs, one per cell of reel 1.
        /// "Spins:SymbolDependent:Land" makes none.
        /// </summary>
        [Theory]
        [InlineData("Spins:2:Land", 3)]
        [InlineData("Spins:SymbolDependent:Land", 0)]
        public void RespinWildsInAWinMeltOverFreeSpins(string clear, int buffs)
        {
            var stops = Stops("0,0,0");
            SlotMachine machine = Sticky(stops, "Respin", clear);
            User user = RichUser();

            Spin first = machine.Spin(10, user, Managed());
            Assert.Equal(buffs, user.BuffManager.ActiveBuffs.OfType<MeltingStickySymbolBuff>().Count(b => b.AwardFreeSpins));
            if (buffs == 0)
            {
                // SymbolDependent takes the wild's own respin count, which is 0 here.
                Assert.Empty(first.Result.RespinSymbolLanding);
                return;
            }
            // The single landing is reported on reel 1, the wild's reel.
            Assert.Equal(1, Assert.Single(first.Result.RespinSymbolLanding).reel);

            stops.ResultString = "2,2,2";
            Spin second = machine.Spin(10, user, Managed());
            // The spin taken while respin wilds melt costs nothing.
            Assert.Equal(0, second.Result.SpinCost.Count);
            // Once they are gone, the cost is back to the bet, booked as -10.
            Assert.Equal(-10, machine.Spin(10, user, Managed()).Result.SpinCost.Count);
        }

        [Fact]
        public void SyncHiddenSymbolsAllRevealOneWeightedSymbolForOneSpin()
        {
            // Nine buffs come from this book, one per cell of the 3 by 3 window of H.
            var config = Load(Basic(Reels(1, "H"), machine: new[] { Row("StickyPattern", "SyncHidden") }, symbols: SymbolsWith(Sym("H", "SyncHidden"))));
            var machine = new SlotMachine(config);
            User user = RichUser();

            Spin spin = machine.Spin(10, user, new SpinOptions());
            // Each hidden cell reveals A, the only weighted symbol.
            Assert.Equal(9, user.BuffManager.ActiveBuffs.OfType<SyncHiddenSymbolBuff>().Count(b => b.StuckSymbol.Name == "A"));
            Assert.Equal("A", Assert.Single(spin.Result.Winnings).Payout.Symbol.Name);

            // The next spin drops them before revealing again.
            machine.Spin(10, user, new SpinOptions());
            // Nine, not eighteen.
            Assert.Equal(9, user.BuffManager.ActiveBuffs.Count);
        }

        [Fact]
        public void ManagedSyncHiddenRevealsTheSymbolTheResultNames()
        {
            var config = Load(Basic(Reels(1, "H"), machine: new[] { Row("StickyPattern", "SyncHidden") }, symbols: SymbolsWith(Sym("H", "SyncHidden"))));
            // The second Stops argument names the revealed symbol, B here, in place of the
            // weighted pick of A.
            Spin spin = Forced(config, Stops("0,0,0", "B")).Spin(10, RichUser(), Managed());
            Assert.Equal("B", Assert.Single(spin.Result.Winnings).Payout.Symbol.Name);
        }

        [Fact]
        public void SyncHiddenWithoutAWeightedSymbolFails()
        {
            var config = Load(Basic(Reels(1, "H"), machine: new[] { Row("StickyPattern", "SyncHidden") }, symbols: Symbols(Sym("H", "SyncHidden"))));
            // The table gives no symbol a sync weight, so the reveal has nothing to pick and the
            // spin throws.
            Assert.ThrowsAny<ArgumentException>(() => new SlotMachine(config).Spin(10, RichUser(), new SpinOptions()));
        }

        private static SlotConfig SuperStacks()
        {
            // MechanicWeights gives A a weight of 0 on R1 and B a weight of 1 on every reel.
            return Load(Basic(Reels(1, "S"), machine: new[] { Row("StickyPattern", "SuperStack") }, symbols: Symbols(Sym("S", "SuperStack")))
                .Sheet("MechanicWeights", Row("Symbol", "R1", "R2", "R3"), Row("A", 0, 1, 1), Row("B", 1, 1, 1)));
        }

        [Fact]
        public void SuperStacksShowOneSymbolPickedFromTheFirstReelsWeights()
        {
            User user = RichUser();
            Spin spin = new SlotMachine(SuperStacks()).Spin(10, user, new SpinOptions());

            // An unmanaged spin shows B, the only symbol weighted on the first reel, as one
            // display mechanic.
            Assert.Equal("B", Assert.Single(spin.Result.DisplayMechanics.OfType<SuperStackDisplayMechanic>()).Symbol.Name);
            Assert.Equal("B", Assert.Single(spin.Result.Winnings).Payout.Symbol.Name);
            // One buff per cell of the 3 by 3 window.
            Assert.Equal(9, user.BuffManager.ActiveBuffs.OfType<SuperStackSymbolBuff>().Count());
        }

        [Fact]
        public void ManagedSuperStacksTakeEachReelsSymbolFromTheResult()
        {
            User user = RichUser();
            // The indexes 1|0|1 match B, A, B when read against the weight rows A then B.
            Spin spin = Forced(SuperStacks(), Stops("0,0,0", "1|0|1/")).Spin(10, user, Managed());

            Assert.Equal(new[] { "B", "A", "B" }, spin.Result.MachineSymbols.Select(r => r[1].Name));
            Assert.Equal(new[] { "B", "A", "B" }, user.BuffManager.ActiveBuffs.OfType<SuperStackVisualBuff>().Select(b => b.StackedSymbol.Name));
            // A managed spin reports no display mechanic, unlike the unmanaged spin above.
            Assert.Empty(spin.Result.DisplayMechanics);
        }

        [Theory]
        [InlineData("Size 2", 1, 4)]
        [InlineData("3", 2, 9)]
        public void ASuperSymbolHitSticksItsSymbolUnderItsSquare(string size, int placementRow, int cells)
        {
            User user = RichUser();
            Spin spin = new SlotMachine(Load(SuperSymbols(size, 1, 0, placementRow))).Spin(10, user, new SpinOptions());

            // The placement row is the middle of the square, so both squares start at the top-left cell.
            var visual = Assert.Single(user.BuffManager.ActiveBuffs.OfType<SuperSymbolVisualBuff>());
            Assert.Equal((0, 0, false, "Super_A_" + visual.Size), (visual.X, visual.Y, visual.IsTeasedMiss, visual.SuperSymbol.Name));
            // The A cells cover the square: 2 by 2 is 4 cells, 3 by 3 is 9.
            Assert.Equal(cells, spin.Result.MachineSymbols.Sum(r => r.Count(s => s.Name == "A")));
            Assert.Equal("A", Assert.Single(spin.Result.Winnings).Payout.Symbol.Name);
        }

        [Fact]
        public void ATeasedMissShowsTheSuperSymbolButPaysNothingOfIt()
        {
            User user = RichUser();
            // This config only teases the super symbol.
            Spin spin = new SlotMachine(Load(SuperSymbols("2", 0, 1, 1))).Spin(10, user, new SpinOptions());

            Assert.True(Assert.Single(user.BuffManager.ActiveBuffs.OfType<SuperSymbolVisualBuff>()).IsTeasedMiss);
            // No replace buff is made, so the cells keep B and only B pays.
            Assert.Empty(user.BuffManager.ActiveBuffs.OfType<SuperSymbolReplaceBuff>());
            Assert.Equal("B", Assert.Single(spin.Result.Winnings).Payout.Symbol.Name);
        }

        [Fact]
        public void SuperSymbolTeasesAreSpacedAlongTheShortestReel()
        {
            // Reels of 12 stops, 3 rows: a tease fits while 2 + 2 * 3 + the cursor stays below 12.
            User user = RichUser();
            // Twelve stops of B on each reel.
            var reels = Reels(Enumerable.Range(0, 12).SelectMany(i => new object[] { 1, "B" }).ToArray());
            new SlotMachine(Load(SuperSymbols("2", 1, 0, 1, reels))).Spin(10, user, new SpinOptions());

            var offsets = Assert.Single(user.BuffManager.ActiveBuffs.OfType<SuperSymbolVisualBuff>()).TeaseOffsets;
            Assert.NotEmpty(offsets);
            // Each tease offset is 1 or 2.
            Assert.All(offsets, o => Assert.InRange(o, 1, 2));
        }

        [Fact]
        public void SuperSymbolsWithoutPlacementWeightsArePlacedNowhere()
        {
            SlotConfig config = Load(SuperSymbols("2", 1, 0, 1));
            // Zeroing every placement base weight leaves no placement to pick.
            config.SuperSymbols[0].ReelWeights.ForEach(r => r.ForEach(w => w.BaseWeight = 0));
            User user = RichUser();

            new SlotMachine(config).Spin(10, user, new SpinOptions());
            Assert.Empty(user.BuffManager.ActiveBuffs);
        }

        [Fact]
        public void BadSuperSymbolConfigsFail()
        {
            // Size 4 is rejected.
            Assert.Contains("Invalid SuperSymbol size", Assert.ThrowsAny<Exception>(() => Load(SuperSymbols("Size 4", 1, 0, 1))).Message);

            // A placement of size 3 with only a size-2 base config.
            var noBase = Basic().Sheet("SuperSymbol", Row("Size"), Row("2", 1, 0, 1, 1)).Sheet("SuperSymbolPlacements", Row("P"), Row("Size 3"));
            Assert.Contains("No SuperSymbol base config found for size: 3", Assert.ThrowsAny<Exception>(() => Load(noBase)).Message);

            // The weights name A, but the symbol table has no Super_A_2, and the error names the
            // missing symbol.
            var noArt = Basic(Reels(1, "B"))
                .Sheet("SuperSymbol", Row("Size"), Row("2", 1, 0, 1, 1))
                .Sheet("SuperSymbolPlacements", Row("P"), Row("2"), Row("Row"), Row("r", 1, 0, 0))
                .Sheet("SuperSymbolWeights", Row("W"), Row("2"), Row("Symbol"), Row("A", 1, 1, 1));
            Assert.Contains("Super_A_2", Assert.ThrowsAny<Exception>(() => new SlotMachine(Load(noArt)).Spin(10, RichUser(), new SpinOptions())).Message);
        }

        [Fact]
        public void ManagedSuperSymbolsArePlacedWhereTheResultSays()
        {
            User user = RichUser();
            // The result string places the 2 by 2 square with its top-left at (1,1), so A replaces
            // the middle row on reels 1 and 2.
            Spin spin = Forced(Load(SuperSymbols("2", 0, 0, 1)), Stops("0,0,0", "0/Super_A_2|2|1|1|0")).Spin(10, user, Managed());

            var visual = Assert.Single(user.BuffManager.ActiveBuffs.OfType<SuperSymbolVisualBuff>());
            Assert.Equal((1, 1, "A"), (visual.X, visual.Y, visual.TrueSymbol.Name));
            Assert.Equal(new[] { "B", "A", "A" }, spin.Result.MachineSymbols.Select(r => r[1].Name));

            // The same string without its last field is rejected.
            var bad = Forced(Load(SuperSymbols("2", 0, 0, 1)), Stops("0,0,0", "0/Super_A_2|2|1|1"));
            Assert.Contains("Invalid secondary data", Assert.ThrowsAny<Exception>(() => bad.Spin(10, RichUser(), Managed())).Message);
        }

        [Fact]
        public void AReelRespinLocksTheReelOfAWinningRespinSymbol()
        {
            // SetLine R:A wins on R A A; R's 2 respins hold reel 0 at its stop.
            var stops = Stops("0,0,0");
            var config = Load(Basic(Strips("B R B", "B A B", "B A B"), Rewards(Row("R:A", "SetLine", 3, "Credits", 1)),
                machine: new[] { Row("StickyPattern", "ReelRespin") }, symbols: Symbols(Sym("R", respins: 2))));
            SlotMachine machine = Forced(config, stops);
            User user = RichUser();

            Spin first = machine.Spin(10, user, Managed());
            // Reel 0 is held at stop 0 with one turn left.
            var locked = Assert.Single(user.BuffManager.GetLockedReels("Test", "Credits"));
            Assert.Equal((0, 0, 1), (locked.ReelIndex, locked.ReelPosition, locked.TurnsRemaining));
            Assert.True(first.KeepGoing);

            stops.ResultString = "2,1,1";
            Spin second = machine.Spin(10, user, Managed());
            // The locked reel ignores the new stop of 2 and still shows R.
            Assert.Equal("R", second.Result.MachineSymbols[0][1].Name);
            Assert.Equal(0, second.Result.FinalPositions[0]);
            // This spin uses the lock's last turn, and costs nothing.
            Assert.True(second.Result.IsLockedReelsLastSpin);
            Assert.Equal(0, second.Result.SpinCost.Count);

            Spin third = machine.Spin(10, user, Managed());
            // The lock is gone, so reel 0 follows the stop string again and the bet is charged.
            Assert.Equal(2, third.Result.FinalPositions[0]);
            Assert.Empty(user.BuffManager.GetLockedReels("Test", "Credits"));
            Assert.Equal(-10, third.Result.SpinCost.Count);
        }

        [Fact]
        public void MultiStickyRespinsEndOnceEveryReelWouldBeLocked()
        {
            // R on the middle row locks its reel without a win; stops 2 show no R.
            var stops = Stops("0,2,2");
            var config = Load(Basic(Strips("B R B", "B R B B", "B R B B"), machine: new[] { Row("StickyPattern", "MultiStickyRespin") },
                symbols: Symbols(Sym("R", respins: 2, trigger: "Line"))));
            SlotMachine machine = Forced(config, stops);
            User user = RichUser();

            // At 0,2,2 only reel 0 shows R, so one reel locks.
            Spin first = machine.Spin(10, user, Managed());
            Assert.Equal(1, Assert.Single(user.BuffManager.GetLockedReels("Test", "Credits")).TurnsRemaining);
            Assert.True(first.KeepGoing);

            // A new lock restarts the older one at TotalTurns - 1.
            stops.ResultString = "0,0,2";
            machine.Spin(10, user, Managed());
            var locks = user.BuffManager.GetLockedReels("Test", "Credits");
            // Reel 0 is restarted and flagged as forced locked; reel 1 is the new lock.
            Assert.Equal(new[] { (0, 1, true), (1, 1, false) }, locks.Select(b => (b.ReelIndex, b.TurnsRemaining, b.IsForcedLocked)));

            stops.ResultString = "0,0,0";
            Spin last = machine.Spin(10, user, Managed());
            // At 0,0,0 reel 2 would lock as well, which would lock every reel, so this is the last
            // spin.
            Assert.True(last.Result.IsLockedReelsLastSpin);
            Assert.False(last.KeepGoing);
            Assert.All(user.BuffManager.GetLockedReels("Test", "Credits"), b => Assert.Equal(0, b.TurnsRemaining));
        }

        /// <summary>
        /// Credits at 3x gives 150, three times the 50 it pays unbuffed. Exp as the resource, a
        /// null machine, or an inflow buff each leave the 50 as it is.
        /// </summary>
        [Theory]
        [InlineData("Test", "Credits", "Credits", false, 150)]
        [InlineData("Test", "Credits", "Exp", false, 50)]
        [InlineData(null, "Credits", "Credits", false, 50)]
        [InlineData("Test", "Credits", "Credits", true, 50)]
        public void AMultiplierBuffOnTheMachineAndTypeMultipliesLineWinsOfItsResource(string machine, string type, string resource, bool inflowOnly, double won)
        {
            User user = RichUser();
            user.BuffManager.ActiveBuffs.Add(inflowOnly
                ? new ResourceInflowBuff { TargetMachine = machine, TargetMachineType = type, TargetResource = resource }
                : new MultiplierBuff { TargetMachine = machine, TargetMachineType = type, TargetResource = resource, ResourceMultiplier = 3 });

            new SlotMachine(Load(Basic())).Spin(10, user, new SpinOptions());
            // The starting 1000, minus one bet of 10, plus the line win.
            Assert.Equal(1000 - 10 + won, user.Credits);
        }

        [Fact]
        public void FreeSpinMultiplierBuffReplacesTheLastOneAndMultipliesFreeSpinWins()
        {
            var config = Load(Basic(machine: new[] { Row("Name", "FS"), Row("BetResource", "FreeSpin") }));
            User user = RichUser();
            var removed = new List<Buff>();
            // Collects every buff the manager removes.
            user.BuffManager.OnBuffRemoved += removed.Add;

            user.BuffManager.BuildBuffForMultiplierFreespins("FS", out _, out _);
            // The second call replaces the first buff, so one is active and one has been removed.
            user.BuffManager.BuildBuffForMultiplierFreespins("FS", out string picked, out List<string> others);

            var buff = Assert.Single(user.BuffManager.ActiveBuffs.OfType<MultiplierBuff>());
            Assert.Single(removed);
            Assert.Equal(buff.ResourceMultiplier + "x", picked);
            // The picked label and the others together are 2x, 3x and 4x, in some order.
            Assert.Equal(new[] { "2x", "3x", "4x" }, others.Append(picked).OrderBy(s => s));

            new SlotMachine(config).Spin(10, user, new SpinOptions());
            // No bet comes off: the bet resource is FreeSpin. The win of 50 is multiplied.
            Assert.Equal(1000 + 50 * buff.ResourceMultiplier, user.Credits);
        }

        [Fact]
        public void DoubleExpDoublesSpinExpAndExpScatters()
        {
            var config = Load(Basic(Strips("A", "W", "A"), Rewards(Row("W", "IndependantScatter", 1, "Exp", 1))));
            var machine = new SlotMachine(config);
            User user = RichUser();
            user.BuffManager.ApplyDoubleExpBuff();
            // Applying it twice still leaves a single buff.
            user.BuffManager.ApplyDoubleExpBuff();

            Spin spin = machine.Spin(10, user, new SpinOptions());
            Assert.Single(user.BuffManager.ActiveBuffs);
            // The spin exp of 10 at this bet is doubled to 20.
            Assert.Equal(20, spin.Result.SpinExp);
            // Three wild cells, each paid twice.
            Assert.Equal(3, spin.Result.Winnings.OfType<WinningIndependantScatter>().Count(w => w.DoubleExpAdded));
            // 20 spin exp plus three wild cells paying 10 each, twice over.
            Assert.Equal(20 + 6 * 10, user.Exp);

            user.BuffManager.ClearDoubleExpBuff();
            // An exp multiplier below 1 counts as 1.
            var options = new SpinOptions { ExpMultiplier = 0 };
            spin = machine.Spin(10, user, options);
            // The multiplier of 0 is written back as 1 into the options object, and the spin exp
            // is undoubled.
            Assert.Equal((10, 1), (spin.Result.SpinExp, options.ExpMultiplier));
            Assert.Equal(3, spin.Result.Winnings.Count(w => w is WinningIndependantScatter));
        }

        /// <summary>
        /// Null matches any machine or type. "Other" and "FreeSpin" do not match the machine "Test"
        /// of type Credits.
        /// </summary>
        [Theory]
        [InlineData(null, null, true)]
        [InlineData("Test", "Credits", true)]
        [InlineData("Other", null, false)]
        [InlineData(null, "FreeSpin", false)]
        public void BuffsApplyOnlyToTheMachineAndTypeTheyTarget(string machine, string type, bool applies)
        {
            var config = Load(Basic(Reels(1, "B")));
            User user = RichUser();
            // Symbols[2] is the W that the assertion looks for.
            user.BuffManager.ActiveBuffs.Add(new StickySymbolBuff { X = 1, Y = 1, StuckSymbol = config.Symbols[2], TargetMachine = machine, TargetMachineType = type });

            Spin spin = new SlotMachine(config).Spin(10, user, new SpinOptions());
            Assert.Equal(applies ? "W" : "B", spin.Result.MachineSymbols[1][1].Name);
        }

        [Fact]
        public void ClearingBuffsRemovesOnlyThoseValidForTheMachine()
        {
            var manager = new BuffManager();
            var mine = new StickySymbolBuff { TargetMachine = "Test" };
            var other = new StickySymbolBuff { TargetMachine = "Other" };
            manager.ActiveBuffs.AddRange(new Buff[] { mine, other, new DoubleExpBuff() });
            var removed = new List<Buff>();
            manager.OnBuffRemoved += removed.Add;

            BuffManager copy = manager.DeepCopy();
            // Clears the buff for "Test" and the DoubleExpBuff; the buff for "Other" stays.
            manager.ClearBuffs("Test", "Credits");

            Assert.Equal(new Buff[] { other }, manager.ActiveBuffs);
            Assert.Equal(2, removed.Count);
            Assert.Equal(3, copy.ActiveBuffs.Count);
            // The copy keeps all three buffs, but as new objects: it does not hold the original
            // instance.
            Assert.DoesNotContain(mine, copy.ActiveBuffs);
        }
    }
}
