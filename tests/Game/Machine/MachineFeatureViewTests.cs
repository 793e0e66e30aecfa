/*
 * These tests cover two machine features opened through MachineScreen. The first is the simple
 * progressive bet dialog, which offers a qualifying and a non-qualifying bet when the machine's
 * default bet of 10 is below the jackpot minimum. The second is the multi-scatter jackpot view,
 * which shows each jackpot's count and reward. Config and workbook sheets are registered before
 * Open, so the feature reads them when the machine loads.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;
using static Game.Tests.Game.GameTestSupport;
using static Game.Tests.Game.Machine.MachineScreen;
using static Game.Tests.Workbook;

namespace Game.Tests.Game.Machine
{
    public class MachineFeatureViewTests
    {
        /// <summary>
        /// Starts a session and gives ChallengeManager an empty challenge list before any machine
        /// is opened.
        /// </summary>
        private static User Start()
        {
            User user = GameTestSupport.Start();
            ChallengeManager.Instance.ParseChallenges(new List<object>());
            return user;
        }

        // The progressive jackpot of the test machine: the default bet there is 10.
        private static void Progressive(long minBet)
        {
            // Id = Name ties this jackpot config to the test machine. The dialog prefab's children
            // carry the names that Text and Click look up.
            GameConfig.Instance.ProgressiveJackpotConfigs.Add(new ProgressiveJackpotConfig { Id = Name, MinBet = minBet, GrandJackpotCap = 1000000 });
            SimpleProgressiveBetDialog dialog = Prefab<SimpleProgressiveBetDialog>("SimpleProgressiveBetDialog");
            dialog.QualifyingBtn = Child<tk2dUIItem>(dialog, "Qualifying");
            Child<tk2dTextMesh>(dialog.QualifyingBtn, "QualifyingText");
            dialog.NonQualifyingBtn = Child<tk2dUIItem>(dialog, "NonQualifying");
            Child<tk2dTextMesh>(dialog.NonQualifyingBtn, "NonQualifyingText");
            dialog.GrandJackpotText = Child<tk2dTextMesh>(dialog, "Grand");
        }

        [Theory]
        [InlineData("Qualifying", 20, "YOU QUALIFY FOR THE JACKPOT!")]
        [InlineData("NonQualifying", 10, "BET 20 TO QUALIFY FOR THE JACKPOT")]
        public void ADefaultBetBelowTheJackpotMinimumOffersTheChoiceAndEachButtonSetsItsBet(string button, double bet, string toaster)
        {
            User user = Start();
            // A minimum of 20 is above the default bet of 10, so the dialog opens with button
            // texts "20" and "10".
            Progressive(20);
            Open(Book());
            Assert.Equal(("20", "10"), (Text("QualifyingText"), Text("NonQualifyingText")));
            // The grand jackpot is a user resource keyed by the machine name. After one frame the
            // dialog shows it grouped with two decimals, so 1234.5 becomes "1,234.50".
            user.GetResource("Jackpot_" + Name + "_GrandJackpot").Count = 1234.5;
            Runtime.RunFrames(1);
            Assert.Equal("1,234.50", Text("Grand"));

            // Either button sets the bet, closes the dialog and shows the toaster message for its
            // choice. The toaster is gone after about three seconds.
            Click(button);
            Assert.Equal(bet, user.BetAmount);
            Assert.Equal((bet.ToString(), toaster), (Text("Bet"), Text("ToasterText")));
            Assert.Null(Runtime.Find("SimpleProgressiveBetDialog(Clone)"));
            Runtime.RunFor(3.1f);
            Assert.Null(Runtime.Find("Toaster"));
        }

        [Fact]
        public void ADefaultBetAtTheJackpotMinimumOpensTheMachineWithoutTheChoice()
        {
            Start();
            // A minimum equal to the default bet of 10 opens the machine with no dialog.
            Progressive(10);
            Open(Book());
            Assert.Null(Runtime.Find("SimpleProgressiveBetDialog(Clone)"));
        }

        private static MultiScatterJackpotFeatureView OpenJackpots(double unlock, bool scale, int modules)
        {
            Start();
            // The row holds the machine, the unlock bet, the scaling flag, the jackpot count 2,
            // and then one count and reward pair per jackpot: (3, 100) and (4, 500).
            Workbook book = Book().Sheet("MultiScatterJackpot", Row("Machine", "Unlock", "Stack", "Jackpots"), Row(Name, unlock, scale, 2, 3, 100, 4, 500));
            MultiScatterJackpotFeatureView jackpots = null;
            // The build callback runs inside the scene load, so the view's modules and graphics
            // are wired before the machine initialises.
            Open(book, view =>
            {
                jackpots = view.gameObject.AddComponent<MultiScatterJackpotFeatureView>();
                jackpots.WinGraphic = Child<tk2dSprite>(view, "WinGraphic").gameObject;
                jackpots.JackpotModuleGlowVFX = Child<tk2dSprite>(view, "Glow").gameObject;
                // The module count can differ from the two configured jackpots, which lets the
                // mismatch be tested.
                jackpots.JackpotModules = Enumerable.Range(1, modules).Select(i =>
                {
                    MultiScatterJackpotModule module = Child<MultiScatterJackpotModule>(view, "Jackpot" + i);
                    module.CountText = Child<tk2dTextMesh>(module, "Count" + i);
                    module.RewardText = Child<tk2dTextMesh>(module, "Reward" + i);
                    return module;
                }).ToList();
            });
            return jackpots;
        }

        [Theory]
        [InlineData(5, true, "200", "1,000", "green")]
        [InlineData(20, true, "100", "500", "red")]
        [InlineData(5, false, "100", "500", "white")]
        public void OnceTheMachineInitialisesEachJackpotShowsItsCountAndItsRewardScaledByTheBetWhenScalingIsOn(double minBet, bool scale, string first, string second, string colour)
        {
            // The bet is 10: twice a minimum of 5, below one of 20.
            MultiScatterJackpotFeatureView jackpots = OpenJackpots(minBet, scale, 2);
            // With scaling on and a minimum of 5, the bet of 10 doubles the rewards (100 to "200",
            // 500 to "1,000") and shows them green. A minimum of 20 leaves them at 100 and 500 and
            // shows them red, and with scaling off they stay unscaled and white.
            Assert.Equal(new[] { "3", "4", first, second }, new[] { "Count1", "Count2", "Reward1", "Reward2" }.Select(Text));
            Color shown = jackpots.JackpotModules[0].RewardText.color;
            Assert.Equal(colour, shown.g > shown.r ? "green" : shown.r > shown.g ? "red" : "white");
            // The win graphic and the module glow both start hidden.
            Assert.False(jackpots.WinGraphic.activeSelf || jackpots.JackpotModuleGlowVFX.activeSelf);
        }

        [Fact]
        public void MoreModulesThanConfiguredJackpotsWarnAndShowNothing()
        {
            // Three modules against two jackpots logs a warning and leaves every count and reward
            // text empty, including those of modules that do have a jackpot.
            string log = Logged(() => OpenJackpots(5, true, 3));
            Assert.Contains("has 2 jackpots, but 3 is linked in the prefab", log);
            Assert.All(new[] { "Count1", "Reward1", "Count3" }, name => Assert.Equal("", Text(name)));
        }
    }
}
