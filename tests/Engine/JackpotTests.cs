/*
 * Checks jackpot payouts by reading credits after one spin. The progressive tests install their
 * own GameConfig through WithGameConfig, so the class runs in the GameConfig collection. The
 * multi-scatter tests add a MultiScatterJackpot sheet instead. Bets under MinBet, or a machine the
 * sheet does not name, pay no jackpot.
 */
using System;
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Workbook;
using static Game.Tests.Engine.TestMachines;

namespace Game.Tests.Engine
{
    [Collection("GameConfig")]
    public class JackpotTests
    {
        /// <summary>
        /// The pool holds 1000 and MinBet is 10. A bet of 20 with scaling pays 1000 × 20 / 10 =
        /// 2000, and 1000 without scaling. A bet of 5, a cap of 0 or a chance of 0 each pay
        /// nothing.
        /// </summary>
        [Theory]
        [InlineData(20, 100000, true, 1f, 2000)]
        [InlineData(20, 100000, false, 1f, 1000)]
        [InlineData(5, 100000, true, 1f, 0)]
        [InlineData(20, 0, true, 1f, 0)]
        [InlineData(20, 100000, true, 0f, 0)]
        public void AProgressiveJackpotPaysItsPoolScaledByTheBetOverMinBet(double betAmount, long cap, bool scale, float chance, double jackpot)
        {
            var game = new GameConfig();
            game.ProgressiveJackpotConfigs.Add(new ProgressiveJackpotConfig { Id = "Test", MinBet = 10, GrandJackpotCap = cap, GrandWinChance = chance, EnableScale = scale });
            WithGameConfig(game, () =>
            {
                var machine = new SlotMachine(Load(Basic()));
                User user = RichUser();
                user.BetAmount = betAmount;
                // Seeds the grand pool with 1000.
                user.UpdateResource(new Resource { Name = "Jackpot_Test_GrandJackpot", Count = 1000 });

                Spin spin = machine.Spin(20, user, new SpinOptions { ProgressiveJackpotEnabled = true });

                var won = spin.Result.Winnings.OfType<WinningProgressiveJackpot>().SingleOrDefault();
                Assert.Equal(jackpot > 0, won != null && won.JackPotTier == "GrandJackpot");
                // Credits: the starting 1000, minus the bet of 20, plus the base win and any
                // jackpot.
                Assert.Equal(1000 - 20 + 100 + jackpot, user.Credits);
            });
        }

        [Fact]
        public void EnablingTheProgressiveJackpotOnAMachineWithoutOneFails()
        {
            WithGameConfig(new GameConfig(), () =>
            {
                var e = Assert.ThrowsAny<Exception>(() => new SlotMachine(Load(Basic())).Spin(10, RichUser(), new SpinOptions { ProgressiveJackpotEnabled = true }));
                // Enabling the jackpot with no matching config fails with this message.
                Assert.Contains("jackpotMachine is null", e.Message);
            });
        }

        /// <summary>
        /// Scaling by 20 / 10 = 2: three scatters pay 200, or 100 unscaled. Four scatters reach the
        /// 500 tier and pay 1000. A bet of 5 or the machine "Other" pays nothing.
        /// </summary>
        [Theory]
        [InlineData("Test", true, 20, "S S S", 200)]
        [InlineData("Test", false, 20, "S S S", 100)]
        [InlineData("Test", true, 20, "S S S S", 1000)]
        [InlineData("Test", true, 5, "S S S", 0)]
        [InlineData("Other", true, 20, "S S S", 0)]
        public void AScatterWinOfEnoughCellsWinsTheLargestMultiScatterJackpotReached(string machine, bool scale, double betAmount, string scatters, double jackpot)
        {
            // Jackpots of 100 for 3 scatters and 500 for 4; scaling multiplies by bet / MinBet (10).
            var reels = scatters.Length > 5 ? Strips("S", "S A A", "A") : Strips("S", "A", "A");
            var book = Basic(reels, Rewards(Row("S", "Scatter", 3, "Credits", 1), Row("S", "Scatter", 4, "Credits", 1)), symbols: Symbols(Sym("S")))
                .Sheet("MultiScatterJackpot", Row("Machine", "Unlock", "Stack", "Jackpots"), Row(machine, 10, scale, 2, 3, 100, 4, 500));
            User user = RichUser();
            user.BetAmount = betAmount;

            Spin spin = Forced(Load(book), Stops("0,0,0")).Spin(10, user, Managed());

            Assert.Equal(jackpot > 0, spin.Result.MultiScatterJackpotResult != null);
            // The bet of 10 passed to Spin is what gets charged, not user.BetAmount.
            Assert.Equal(1000 - 10 + 10 + jackpot, user.Credits);
        }
    }
}
