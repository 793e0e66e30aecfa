/*
 * Exercises optional machine features: wild bursts that stamp a shape of wilds for one spin,
 * chains broken by winning cells, trophy progression that raises win multipliers, and machine XP
 * levels with their rewards. The class joins the "GameConfig" collection because the machine XP
 * tests swap GameConfig.Instance through WithGameConfig. Burst, Trophies and MachineLevels build
 * the sheets and levels these tests share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Config;
using Engine.Machine;
using Xunit;
using static Game.Tests.Workbook;
using static Game.Tests.Engine.TestMachines;

namespace Game.Tests.Engine
{
    [Collection("GameConfig")]
    public class SlotFeatureTests
    {
        /// <summary>
        /// The weight layout puts its only weight on reel 0 of the middle row, so every burst
        /// anchors there.
        /// </summary>
        private static Workbook Burst(object[][] machine, object[] option, params object[][] shape)
        {
            return Basic(machine: machine)
                .Sheet("WildBurstOptions", Row("Quantity", "Weight"), option)
                .Sheet("WildBurstShape", shape)
                .Sheet("WildBurstWeightLayout", Row(0, 0, 0), Row(1, 0, 0), Row(0, 0, 0));
        }

        [Fact]
        public void AWildBurstStampsItsShapeForTheSpinThenPutsTheSymbolsBack()
        {
            // A 2x1 shape anchored at reel 0 of the middle row: W W A pays the A line x4.
            User user = RichUser();
            // Option Row(1, 1) is a quantity of 1 with weight 1. Shape Row(1, 1) covers two cells
            // side by side.
            Spin spin = new SlotMachine(Load(Burst(null, Row(1, 1), Row(1, 1)))).Spin(10, user, new SpinOptions());

            // The A line pays 5 x 10 = 50, and two wilds of multiplier 2 make it x4, which is 200.
            Assert.Equal(1000 - 10 + 200, user.Credits);
            // After the spin the stamped cells show A again.
            Assert.All(spin.Result.MachineSymbols, r => Assert.All(r, s => Assert.Equal("A", s.Name)));
            var burst = Assert.Single(spin.Result.DisplayMechanics.OfType<WildBurstDisplayMechanic>());
            // The mechanic records one point, the anchor at reel 0 and row 1, even though the
            // shape covers two cells.
            Assert.Equal(("W", 0, 1), (burst.WildSymbol.Name, Assert.Single(burst.Points).X, burst.Points[0].Y));
        }

        [Fact]
        public void OverlappingWildBurstsPutEveryReplacedSymbolBack()
        {
            // Two 2x1 shapes anchored at reels 0 and 1 of the middle row both stamp reel 1.
            var book = Basic().Sheet("WildBurstOptions", Row("Quantity", "Weight"), Row(2, 1)).Sheet("WildBurstShape", Row(1, 1))
                .Sheet("WildBurstWeightLayout", Row(0, 0, 0), Row(1, 1, 0), Row(0, 0, 0));
            // A quantity of 2 with weights on reels 0 and 1 of the middle row gives two anchors,
            // and their shapes overlap on reel 1.
            Spin spin = new SlotMachine(Load(book)).Spin(10, RichUser(), new SpinOptions());
            Assert.All(spin.Result.MachineSymbols, r => Assert.All(r, s => Assert.Equal("A", s.Name)));
        }

        [Fact]
        public void AWildBurstUsesTheNamedReplacementAndClipsAtTheEdge()
        {
            // A 4x1 shape of the replacement b over the middle row, clipped to three reels.
            var book = Burst(new[] { Row("WildBurstReplacementSymbol", "b") }, Row(1, 1), Row(1, 1, 1, 1));
            Spin spin = new SlotMachine(Load(book)).Spin(10, RichUser(), new SpinOptions());
            // The stamped middle row pays the B line instead of the A line.
            Assert.Equal("B", Assert.Single(spin.Result.Winnings).Payout.Symbol.Name);
        }

        [Fact]
        public void AWildBurstOfQuantityZeroChangesNothing()
        {
            Spin spin = new SlotMachine(Load(Burst(null, Row(0, 1), Row(1)))).Spin(10, RichUser(), new SpinOptions());
            // A quantity of 0 adds no display mechanic, and the A line pays at multiplier 1.
            Assert.Empty(spin.Result.DisplayMechanics);
            Assert.Equal(1, Assert.Single(spin.Result.Winnings).Multiplier);
        }

        [Fact]
        public void BadWildBurstConfigsFail()
        {
            Assert.Contains("Missing quantity", Assert.ThrowsAny<Exception>(() => Load(Burst(null, Row(null, 1), Row(1)))).Message);
            Assert.Contains("Missing weight", Assert.ThrowsAny<Exception>(() => Load(Burst(null, Row(1, null), Row(1)))).Message);
            // An unknown replacement symbol still loads; the failure only comes when a spin
            // applies the burst.
            var machine = new SlotMachine(Load(Burst(new[] { Row("WildBurstReplacementSymbol", "Z") }, Row(1, 1), Row(1))));
            Assert.Contains("No WildBurstReplacementSymbol", Assert.ThrowsAny<Exception>(() => machine.Spin(10, RichUser(), new SpinOptions())).Message);
        }

        /// <summary>
        /// Rows 0 to 2 are the first chain layout, and rows 3 to 5 are a second layout of 5s. In
        /// the first layout, the middle row holds 2, 1 and 0 chains.
        /// </summary>
        private static readonly object[][] Chains = { Row(0, 0, 0), Row(2, 1, 0), Row(0, 0, 0), Row(5, 5, 5), Row(5, 5, 5), Row(5, 5, 5) };

        [Fact]
        public void EachWinningCellBreaksOneOfItsChains()
        {
            SlotConfig config = Load(Basic().Sheet("Chains", Chains));
            var machine = new SlotMachine(config, null, new List<ISlotFeatureParams> { new BreakingChainsSlotFeatureParams { IsEnabled = true } });

            machine.Spin(10, RichUser(), new SpinOptions());

            // The first layout of the sheet is the start; the machine breaks a copy of it.
            ChainLayout layout = machine.GetFeature<BreakingChainsSlotFeature>().Layout;
            // The winning A line breaks one chain per cell on the middle row: 2 drops to 1, 1
            // drops to 0, and 0 stays 0.
            Assert.Equal(new[] { 1, 0, 0 }, layout.Grid.Select(r => r[1]));
            // Three chains at the start, and one is left.
            Assert.Equal((3, 1), (layout.TotalChainCount, layout.CurrentChainCount));
            // The config's first layout still counts 3, because the feature broke a copy.
            Assert.Equal(3, config.ChainConfigs[0].CurrentChainCount);
            Assert.Equal(2, config.ChainConfigs.Count);
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void BreakingChainsNeedEnabledParamsAndAChainsSheet(bool sheet, bool enabled)
        {
            // Each case lacks one of the two requirements: the first has no enabled params, the
            // second no Chains sheet.
            Workbook book = sheet ? Basic().Sheet("Chains", Chains) : Basic();
            var machine = new SlotMachine(Load(book), null, new List<ISlotFeatureParams> { new BreakingChainsSlotFeatureParams { IsEnabled = enabled } });
            Assert.Null(machine.GetFeature<BreakingChainsSlotFeature>());
        }

        private static Workbook Trophies(params object[] trophyRow)
        {
            // Reel 0 shows T A T: two trophies a spin beside the A line.
            return Basic(Strips("T A T", "A", "A"), symbols: Symbols(Sym("T")))
                .Sheet("MachineProgression", Row("Symbol", "Trophies", "Grow", "Squish", "Copy", "Offset", "Multi"), trophyRow);
        }

        [Fact]
        public void TrophiesFillTheBarAndCreditWinsTakeTheFurthestReachedMultiplier()
        {
            // 4 trophies fill the bar; at 50% wins pay x2, at 100% x3, then the bar starts over.
            var stops = Stops("0,0,0");
            SlotMachine machine = Forced(Load(Trophies("T", 4, 0.5, 0.5, 0.5, 0.5, 2, 50, 2, 100, 3)), stops);
            User user = RichUser();
            // The progress resource is keyed by the machine name and the trophy symbol.
            string key = MachineProgressionFeature.GetProgressKey("Test", "T");

            // Two trophies out of 4 reach 50%, so the line pays x2.
            Assert.Equal(2, Assert.Single(machine.Spin(10, user, Managed()).Result.Winnings).Multiplier);
            Assert.Equal(2, user.GetResource(key).Count);
            // Four trophies reach 100%, so the line pays x3, and the bar is reset to 0.
            Assert.Equal(3, Assert.Single(machine.Spin(10, user, Managed()).Result.Winnings).Multiplier);
            Assert.Equal(0, user.GetResource(key).Count);
            // The A line pays 5 x 10 = 50, which becomes 100 and then 150 with the multipliers,
            // after two bets of 10.
            Assert.Equal(1000 - 20 + 50 * 2 + 50 * 3, user.Credits);
        }

        [Fact]
        public void BadMachineProgressionRowsFail()
        {
            // The row declares 2 pairs but gives only one, so loading fails.
            Assert.Contains("You've specified 2#", Assert.ThrowsAny<Exception>(() => Load(Trophies("T", 4, 0.5, 0.5, 0.5, 0.5, 2, 50, 2))).Message);
            Assert.Contains("Couldnt find symbol Z", Assert.ThrowsAny<Exception>(() => Load(Trophies("Z", 4, 0.5, 0.5, 0.5, 0.5, 0))).Message);
        }

        private static GameConfig MachineLevels()
        {
            var config = new GameConfig();
            // Each reward array holds one entry.
            config.MachineLevels.Add(new MachineLevel { Level = 1, RequiredXP = new double[] { 0 }, LevelUpCreditReward = new double[] { 0 }, LevelUpSpinReward = new double[] { 0 } });
            config.MachineLevels.Add(new MachineLevel { Level = 2, RequiredXP = new double[] { 100 }, LevelUpCreditReward = new double[] { 50 }, LevelUpSpinReward = new double[] { 2 } });
            config.MachineLevels.Add(new MachineLevel { Level = 3, RequiredXP = new double[] { 200 }, LevelUpCreditReward = new double[] { 70 }, LevelUpSpinReward = new double[] { 0 } });
            return config;
        }

        [Fact]
        public void MachineXpLevelsUpTheMachineAndPaysEveryLevelPassed()
        {
            WithGameConfig(MachineLevels(), () =>
            {
                // Spin exp and Exp winnings both count: 10 + 2 x 10 stays on level 1, then
                // 100 + 2 x 100 passes levels 2 and 3 at once.
                var book = Basic(Strips("A", "A W A", "A"), Rewards(Row("A", "Line", 3, "Credits", 5), Row("W", "IndependantScatter", 1, "Exp", 2)),
                    machine: new[] { Row("GrantMachineXP", true), Row("MachineRarity", 1) });
                SlotMachine machine = Forced(Load(book), Stops("0,1,0"));
                User user = RichUser();

                Assert.Null(machine.Spin(10, user, Managed()).Result.MachineLevelUp);
                MachineLevelUp levelUp = machine.Spin(100, user, Managed()).Result.MachineLevelUp;

                // Levels 2 and 3 pay 50 + 70 = 120 credits and 2 + 0 = 2 wheel spins.
                Assert.Equal((3, 120.0, 2.0), (levelUp.Level.Level, levelUp.GrantedCredits, levelUp.GrantedWheelSpins));
                // 30 XP from the first spin plus 300 from the second.
                Assert.Equal(330, user.GetResource(GameConfig.GetMachineXPResourceKey("Test")).Count);
                Assert.Equal(2, user.GetResource(LobbyWheelMachine.SpinAmountKey).Count);
                // Two bets cost 110. The line wins are 50 and 500, and 120 comes from the
                // level-ups.
                Assert.Equal(1000 - 110 + 50 + 500 + 120, user.Credits);
            });
        }

        [Fact]
        public void AMachineRarityWithoutRewardsLevelsUpWithoutALevelUpResult()
        {
            WithGameConfig(MachineLevels(), () =>
            {
                var book = Basic(machine: new[] { Row("GrantMachineXP", true), Row("MachineRarity", 2) });
                User user = RichUser();
                // With rarity 2, the one-entry reward arrays give no rewards, so no level-up
                // result is reported.
                Assert.Null(new SlotMachine(Load(book)).Spin(100, user, new SpinOptions()).Result.MachineLevelUp);
                // The bet of 100 alone counts as machine XP here.
                Assert.Equal(100, user.GetResource(GameConfig.GetMachineXPResourceKey("Test")).Count);
            });
        }
    }
}
