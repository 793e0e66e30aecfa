/*
 * Tests DailyBonusDialog, opened with Init(streak, bonus, multiplier, vip, total). It shows the
 * bonus parts and labels five day sprites relative to the streak. For streaks past five, it hides
 * the day frame and shows a streak count instead. The total and the collect button animate in over
 * time, which Runtime.RunFor advances. Collect raises OnClose and removes the clone from the
 * scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Game.Dialogs.DialogPrefabs;

namespace Game.Tests.Game.Dialogs
{
    public class DailyBonusDialogTests
    {
        /// <summary>
        /// Starts a fresh game, wires every field the dialog uses on the registered prefab, and
        /// then opens the dialog with the given values.
        /// </summary>
        private static DailyBonusDialog OpenDailyBonus(int streak, double bonus, int multiplier, double vip, double total)
        {
            GameTestSupport.Start();
            DailyBonusDialog prefab = Register<DailyBonusDialog>("DailyBonusDialog");
            prefab.BonusText = Text(prefab, "Bonus");
            prefab.MultiplierText = Text(prefab, "Multiplier");
            prefab.VIPText = Text(prefab, "VIP");
            prefab.TotalText = Text(prefab, "Total");
            prefab.TitleSprite = Child<tk2dSprite>(prefab, "Title");
            prefab.StreakUnit = Node(prefab, "StreakUnit");
            prefab.StreakText = Text(prefab.StreakUnit, "Streak");
            prefab.StreakTextShadow = Text(prefab.StreakUnit, "StreakShadow");
            prefab.Frame = Node(prefab, "Frame").gameObject;
            // There are five day sprites, Day1 to Day5, and each gets its own DayText label.
            prefab.DaySprites = Enumerable.Range(1, 5).Select(d => Child<tk2dSprite>(prefab, "Day" + d)).ToList();
            prefab.DayText = prefab.DaySprites.Select(s => Text(s, "DayText", "Day")).ToList();
            prefab.CollectButton = Child<tk2dUIItem>(prefab, "Collect");
            prefab.Lights = Node(prefab, "Lights").gameObject;
            return Open<DailyBonusDialog>(GameTestSupport.CreateUI(), "DailyBonusDialog", d => d.Init(streak, bonus, multiplier, vip, total));
        }

        [Fact]
        public void DailyBonusShowsItsPartsThenCountsUpTheTotalAndCollectCloses()
        {
            DailyBonusDialog dialog = OpenDailyBonus(2, 1000, 3, 500, 3500);
            // Amounts show thousands separators, and the total stays blank until its count-up.
            Assert.Equal(new[] { "x3", "1,000", "500", " " }, new[] { dialog.MultiplierText, dialog.BonusText, dialog.VIPText, dialog.TotalText }.Select(t => t.text));
            // A streak of 2 marks the second day as today and the third as tomorrow.
            Assert.Equal(new[] { "Day", "Today", "Tomorrow", "Day", "Day" }, dialog.DayText.Select(t => t.text));
            Assert.False(dialog.CollectButton.gameObject.activeSelf);
            Assert.False(dialog.Lights.activeSelf);

            // The total is counted up from 3.9s for 1.6s; collect appears only then.
            Runtime.RunFor(5.4f);
            // The count-up ends at 3.9 + 1.6 = 5.5s, so at 5.4s the total is still blank. The
            // lights are already on, and the multiplier and VIP text are back to full scale.
            Assert.Equal(" ", dialog.TotalText.text);
            Assert.True(dialog.Lights.activeSelf);
            Assert.Equal(new Vector3(1, 1, 1), dialog.MultiplierText.transform.localScale);
            Assert.Equal(new Vector3(1, 1, 1), dialog.VIPText.transform.localScale);
            // Another 0.2s passes 5.5s, so the total shows 3,500 and Credits holds the same
            // amount.
            Runtime.RunFor(0.2f);
            Assert.Equal("3,500", dialog.TotalText.text);
            Assert.Equal(3500, dialog.Credits);

            int closed = 0;
            dialog.OnClose += () => closed++;
            Click("Collect");
            Assert.Equal(1, closed);
            Assert.True(dialog == null);
            // The clone is gone from the scene, not only hidden.
            Assert.Null(Runtime.Find("DailyBonusDialog(Clone)"));
        }

        [Fact]
        public void TheLastListedDayHasNoTomorrow()
        {
            DailyBonusDialog dialog = OpenDailyBonus(5, 1000, 1, 0, 1000);
            // A streak of 5 puts today on the last day, which leaves no day for tomorrow, and the
            // streak unit stays hidden.
            Assert.Equal(new[] { "Day", "Day", "Day", "Day", "Today" }, dialog.DayText.Select(t => t.text));
            Assert.False(dialog.StreakUnit.gameObject.activeSelf);
        }

        [Fact]
        public void AStreakPastFiveDaysHidesTheDaysAndRevealsTheStreakCount()
        {
            // A streak of 7 is past the five listed days.
            DailyBonusDialog dialog = OpenDailyBonus(7, 1000, 2, 0, 2000);
            Assert.False(dialog.Frame.activeSelf);
            Assert.True(dialog.StreakUnit.gameObject.activeSelf);
            Assert.Equal("7", dialog.StreakText.text);
            Assert.Equal("7", dialog.StreakTextShadow.text);
            Assert.All(dialog.DayText, t => Assert.Equal("Day", t.text));
            // The streak unit starts at zero scale and has grown to full scale by 2.2s.
            Assert.Equal(Vector3.zero, dialog.StreakUnit.localScale);
            Runtime.RunFor(2.2f);
            Assert.Equal(new Vector3(1, 1, 1), dialog.StreakUnit.localScale);
        }
    }
}
