/*
 * These tests cover spins made through the spin button: the bet is taken, the user is saved, flush
 * spawns are gathered, and challenge dialogs are raised. Every spin on the losing workbook costs
 * 10, so credits fall from 1000 in steps of 10 unless a challenge reward is redeemed. Challenges
 * are passed to ChallengeManager as dictionaries, and the queued dialogs are read from UILogic's
 * DialogManager to check which dialogs hold the next spin.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;
using static Game.Tests.Engine.TestMachines;
using static Game.Tests.Game.Machine.MachineScreen;
using static Game.Tests.Workbook;

namespace Game.Tests.Game.Machine
{
    public class MachineSpinTests
    {
        // Reels of A where only B pays: every spin loses its bet of 10.
        private static Workbook Losing()
        {
            // The only reward needs a line of three B, and the reels hold only A, so no spin ever
            // pays.
            return Book(Rewards(Row("B", "Line", 3, "Credits", 2)));
        }

        /// <summary>
        /// Gives the user 1000 credits, loads the given challenges, and registers the
        /// ChallengeDialog prefab that ChallengeManager opens.
        /// </summary>
        private static User Start(params object[] challenges)
        {
            User user = GameTestSupport.Start();
            user.Credits = 1000;
            ChallengeManager.Instance.ParseChallenges(challenges.ToList());
            RegisterChallengeDialog();
            return user;
        }

        private static object SpinChallenge(string key, double target, bool daily)
        {
            // "Repeatable" is the flag the daily test sets to true for both of its challenges.
            return new Dictionary<string, object> { { "Key", key }, { "Goal", "Spins" }, { "Target", target }, { "Reward", 500.0 }, { "Repeatable", daily } };
        }

        private static string Spawns(List<FlushSpawnDatum> data)
        {
            // Writes each spawn as X:Y:Height and joins them with commas in list order.
            return string.Join(",", data.Select(d => d.X + ":" + d.Y + ":" + d.Height));
        }

        private static IEnumerable<string> DialogTitles()
        {
            return Object.FindObjectOfType<UILogic>().DialogManager.GetQueuedDialogs().Cast<ChallengeDialog>().Select(d => d.TitleText.text).ToList();
        }

        private static void CloseDialogs()
        {
            // Each Click on "Close" closes the front dialog. The loop ends once the queue is
            // empty.
            while (DialogTitles().Any())
            {
                Click("Close");
            }
        }

        [Fact]
        public void OpeningAMachineShowsBalanceAndBetAndEachSpinTakesTheBetAndGathersItsFlushes()
        {
            User user = Start();
            // The FlushVFX row gives symbol A a flush. Three reels of A give three spawns in row
            // 0, each of height 3.
            SimpleMachineView view = Open(Losing().Sheet("FlushVFX", Row("Symbol", "Background", "Up"), Row("A", "bg", "up")));
            Assert.Equal(Name, view.Machine.Config.Name);
            Assert.Equal(("1,000", "10"), (Text("Credits"), Text("Bet")));

            Click("SpinButton");
            // 1000 − 10 = 990, both in the text and on the user.
            Assert.Equal(("990", 990.0), (Text("Credits"), user.Credits));
            Assert.Equal("0:0:3,1:0:3,2:0:3", Spawns(view.FlushSpawnData));
            Click("SpinButton");
            Assert.Equal(("980", 980.0), (Text("Credits"), user.Credits));

            // A user who can't pay the bet doesn't spin.
            Spin last = view.LastSpin;
            user.Credits = 5;
            // Credits of 5 are below the bet of 10, so nothing is taken and LastSpin is still the
            // earlier spin.
            Click("SpinButton");
            Assert.Equal(5, user.Credits);
            Assert.Same(last, view.LastSpin);
        }

        [Fact]
        public void EachSpinSavesTheUser()
        {
            Start();
            Open(Losing());

            Click("SpinButton");
            // Loading the user again through UserManager shows the credits saved by the spin.
            Assert.Equal(990, UserManager.Instance.LoadOrCreateUser().Credits);
        }

        [Fact]
        public void TheFlushOperationKeepsTheTallestOfOverlappingSpawnsInTheCallersListAndWithoutASpinLeavesItAlone()
        {
            Start();
            SimpleMachineView view = Open(Losing());
            var a = new Symbol { Name = "A" };
            var spin = new Spin { Result = new SpinResult() };
            spin.Result.FlushVFXResults.Add(new FlushVFXResult { FlushSpawnData = new List<FlushSpawnDatum> { new FlushSpawnDatum(a, 0, 1, 1, 1), new FlushSpawnDatum(a, 1, 0, 1, 1) } });
            // The height-3 spawn at (0, 0) covers the height-1 spawn at (0, 1) in column 0. The
            // result keeps only the taller spawn there, plus the spawn at (1, 0).
            spin.Result.FlushVFXResults.Add(new FlushVFXResult { FlushSpawnData = new List<FlushSpawnDatum> { new FlushSpawnDatum(a, 0, 0, 3, 1) } });
            var filtered = new List<FlushSpawnDatum>();
            var untouched = new List<FlushSpawnDatum> { new FlushSpawnDatum(a, 2, 2, 1, 1) };

            // The coroutine runs both operations in order within the one frame. The operation
            // without a spin leaves its list as it was.
            view.StartCoroutine(view.RunOperations(new MachineViewOperation[]
            {
                new CalculateFlushVFXOperation(view, spin, filtered),
                new CalculateFlushVFXOperation(view, null, untouched),
            }));
            Runtime.RunFrames(1);

            Assert.Equal("0:0:3,1:0:1", Spawns(filtered));
            Assert.Equal("2:2:1", Spawns(untouched));
        }

        [Fact]
        public void TheChallengeOperationIntroducesTheActiveChallengeAndCelebratesItsCompletionHoldingTheSpinUntilEachDialogCloses()
        {
            User user = Start(SpinChallenge("ThreeSpins", 3, false));
            Open(Losing());

            Click("SpinButton");
            // The first spin introduces the challenge and sets its seen flag. A spin clicked while
            // the dialog is open is held, so credits stay at 990.
            Assert.Equal(new[] { "New Challenge!" }, DialogTitles());
            Assert.True(user.HasFlag("ChallengeDialogSeen_ThreeSpins"));
            Click("SpinButton");
            Assert.Equal(990, user.Credits);
            Click("Close");
            Assert.Equal("CHALLENGE IN PROGRESS", Text("Challenge"));

            // Seen and not yet complete: no dialog, and the next spin may follow at once.
            Click("SpinButton");
            Assert.Empty(DialogTitles());
            // This is the third counted spin, so it completes the challenge. Closing the dialog
            // redeems the 500 reward on top of 970.
            Click("SpinButton");
            Assert.Equal(new[] { "Challenge Complete!" }, DialogTitles());
            Assert.Equal("CHALLENGE COMPLETE!", Text("Challenge"));
            Click("Close");
            Assert.Equal(970 + 500, user.Credits);
            // Once the reward is redeemed, the "Challenge" text object is gone.
            Assert.Null(Runtime.Find("Challenge"));

            // Redeemed, so no challenge is active any more.
            Click("SpinButton");
            Assert.Empty(DialogTitles());
            // 1470 − 10 = 1460.
            Assert.Equal(1460, user.Credits);
        }

        [Fact]
        public void UnderTheDailyChallengesExperimentEachCompletedDailyIsCelebratedWithoutHoldingTheSpinThenTheDayOnce()
        {
            User user = Start(SpinChallenge("DailyA", 1, true), SpinChallenge("DailyB", 1, true));
            // Two dailies are needed to finish the day, and the experiment variant turns the daily
            // flow on.
            GameConfig.Instance.ManagedGameConfig.DailyChallengeRequiredNum = 2;
            Astro.NetworkConfig.Experiments.Variants["DailyChallenges"] = 1;
            try
            {
                Open(Losing());
                Click("SpinButton");
                // With a target of 1, one spin completes both dailies. The spin is not held, so
                // the next click spins and credits reach 980.
                Assert.Equal(new[] { "Challenge Complete!", "Challenge Complete!" }, DialogTitles());
                Click("SpinButton");
                Assert.Equal(980, user.Credits);

                // Each reward is redeemed once, however many of its dialogs close.
                CloseDialogs();
                // Each reward is redeemed once: 980 + 2 × 500.
                Assert.Equal(980 + 2 * 500, user.Credits);
                Click("SpinButton");
                // Once both rewards are in, the next spin raises the single day-complete dialog.
                // After it closes, a further spin raises nothing.
                Assert.Equal(new[] { "Daily Challenges Complete!" }, DialogTitles());
                CloseDialogs();
                Click("SpinButton");
                Assert.Empty(DialogTitles());
            }
            finally
            {
                // Removes the variant so that later tests run without the experiment.
                Astro.NetworkConfig.Experiments.Variants.Remove("DailyChallenges");
            }
        }
    }
}
