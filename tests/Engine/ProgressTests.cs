/*
 * Tests the progress bookkeeping done by a SlotMachine spin: achievements counted under resources
 * named Achievement_ plus action and target, group rewards paid when a group's last achievement
 * completes, win tier and win or lose streak counting, and high roller day streaks. Each test
 * installs a GameConfig holding its achievements through WithGameConfig. The HighRoller machine
 * rows turn on high roller tracking with big, mega and ultra win thresholds of 2, 4 and 6 times
 * the bet.
 */
using System;
using System.Linq;
using Engine;
using Engine.Config;
using Xunit;
using static Game.Tests.Workbook;
using static Game.Tests.Engine.TestMachines;

namespace Game.Tests.Engine
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, so the GameConfig each test installs is not
    /// shared with a parallel test.
    /// </summary>
    [Collection("GameConfig")]
    public class ProgressTests
    {
        private static GameConfig With(params Achievement[] achievements)
        {
            var game = new GameConfig();
            game.Achievements.AddRange(achievements);
            return game;
        }

        private static Achievement Goal(string action, string target, int count, int group = 1)
        {
            return new Achievement { Action = action, Target = target, Count = count, Group = group };
        }

        private static readonly object[][] HighRoller = { Row("HighRoller", true), Row("BigWinThreshold", 2), Row("MegaWinThreshold", 4), Row("UltraWinThreshold", 6) };

        [Fact]
        public void AchievementsCompletedByASpinSettleNextSpinAndTheLastOfAGroupPaysItsReward()
        {
            // Each spin of this machine wins A, so spins completes on the first spin and wins,
            // needing two A wins, on the second.
            Achievement wins = Goal("Win", "A", 2), spins = Goal("Spin", "Times", 1);
            GameConfig game = With(wins, spins);
            game.AchievementGroupRewards.Add(new AchievementGroupReward { Group = 1, Type = "Credits", Amount = 500 });
            WithGameConfig(game, () =>
            {
                var machine = new SlotMachine(Load(Basic(machine: HighRoller)));
                User user = RichUser();

                Spin first = machine.Spin(10, user, new SpinOptions());
                Assert.Equal(new[] { spins }, first.Result.CompletedAchievements);
                Assert.Null(first.Result.CompletedGroupAchievements);
                Assert.Equal(0, first.Result.SpinExp);

                Spin second = machine.Spin(10, user, new SpinOptions());
                Assert.Equal(new[] { wins }, second.Result.CompletedAchievements);
                // The group pays 500 only once wins, its last open achievement, completes.
                Assert.Equal(500, Assert.Single(second.Result.CompletedGroupAchievements).Amount);
                // A completed achievement stays as a buff until the next spin: after the second
                // spin only the wins buff is active, and after the third none is.
                Assert.Equal(new[] { wins }, user.BuffManager.ActiveBuffs.OfType<AchievementCompleteBuff>().Select(b => b.Achievement));

                Spin third = machine.Spin(10, user, new SpinOptions());
                Assert.Empty(third.Result.CompletedAchievements);
                Assert.Empty(user.BuffManager.ActiveBuffs);
                // Three bets of 10, 150 won over the three spins, and the 500 group reward.
                Assert.Equal(1000 - 30 + 150 + 500, user.Credits);
                Assert.Equal((3, 3, true), (user.Stats.HighRollerTotalSpins, user.Stats.HighRollerTierSpins, user.Stats.HighRollerTierStartDate.HasValue));
            });
        }

        /// <summary>
        /// Amount 3 goes to the resource each reward type names, and the group's completion key
        /// resource is set to 1.
        /// </summary>
        [Theory]
        [InlineData("BonusBuff", "DailyBonusCreditBuff")]
        [InlineData("TimeAdjustment", "DailyBonusTimeMod")]
        public void AGroupRewardGrantsWhatItsTypeNames(string type, string resource)
        {
            GameConfig game = With(Goal("Spin", "Times", 1, 2));
            game.AchievementGroupRewards.Add(new AchievementGroupReward { Group = 2, Type = type, Amount = 3 });
            WithGameConfig(game, () =>
            {
                User user = RichUser();
                new SlotMachine(Load(Basic(machine: HighRoller))).Spin(10, user, new SpinOptions());
                Assert.Equal(3, user.GetResource(resource).Count);
                Assert.Equal(1, user.GetResource(Achievement.GetGroupCompletionKey(2)).Count);
            });
        }

        [Fact]
        public void OnlyTheHighestWinTierCountsAndWinAndLoseStreaksResetEachOther()
        {
            WithGameConfig(With(Goal("MegaWin", null, 1), Goal("BigWin", null, 1), Goal("Spin", "Win", 9), Goal("Spin", "Lose", 9), Goal("Win", "A", 9)), () =>
            {
                // Stops 1 show the A line (5 x bet is a mega win at 4, below ultra at 6); stops 0 lose.
                var stops = Stops("1,1,1");
                SlotMachine machine = Forced(Load(Basic(Strips("A B", "A B", "A B"), Rewards(Row("A", "Line", 3, "Credits", 5)), HighRoller)), stops);
                User user = RichUser();

                // Only MegaWin completes; BigWin, also met by 5 x bet, does not count.
                Assert.Equal("MegaWin", Assert.Single(machine.Spin(10, user, Managed()).Result.CompletedAchievements).Action);
                Assert.Equal(1, user.GetResource("Achievement_Spin_Win").Count);

                stops.ResultString = "0,0,0";
                machine.Spin(10, user, Managed());
                // The loss resets the win streak to 0 and starts the lose streak at 1.
                Assert.Equal((0, 1), (user.GetResource("Achievement_Spin_Win").Count, user.GetResource("Achievement_Spin_Lose").Count));

                // Simulated spins count no wins.
                stops.ResultString = "1,1,1";
                var simulated = Managed();
                simulated.SimulationMode = true;
                machine.Spin(10, user, simulated);
                // Achievement_Win_A is still the 1 from the first spin.
                Assert.Equal((0, 1), (user.GetResource("Achievement_Spin_Win").Count, user.GetResource("Achievement_Win_A").Count));
            });
        }

        /// <summary>
        /// A spin on the same day keeps the streak of 4, one on the next day makes it 5, and after
        /// a gap of 3 days it restarts at 1; in every case HRLastDaySpin becomes today.
        /// </summary>
        [Theory]
        [InlineData(0, 4)]
        [InlineData(1, 5)]
        [InlineData(3, 1)]
        public void HighRollerDayStreaksGrowOnTheNextDayAndRestartAfterAGap(int daysSinceLastSpin, double streak)
        {
            WithGameConfig(With(Goal("Spin", "Days", 99)), () =>
            {
                // A whole-day count from a fixed epoch, the same unit that HRLastDaySpin holds
                // after the spin.
                int today = (int)(DateTime.Now - new DateTime(2000, 1, 1)).TotalDays;
                User user = RichUser();
                user.UpdateResource(new Resource { Name = "HRLastDaySpin", Count = today - daysSinceLastSpin });
                user.UpdateResource(new Resource { Name = "Achievement_Spin_Days", Count = 4 });

                new SlotMachine(Load(Basic(machine: HighRoller))).Spin(10, user, new SpinOptions());
                Assert.Equal((streak, today), (user.GetResource("Achievement_Spin_Days").Count, user.GetResource("HRLastDaySpin").Count));
            });
        }
    }
}
