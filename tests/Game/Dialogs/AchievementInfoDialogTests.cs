/*
 * Tests AchievementInfoDialog, which a helper wires onto a prefab and opens with Build for a
 * spin-ten achievement and a user. The dialog reads progress from the user's resource under the
 * achievement's resource key and shows it as "n / 10" with a clipped fill. A set completion key
 * shows as full. The OK button raises OnClose and destroys the dialog.
 */
using Engine;
using Engine.Config;
using UnityEngine;
using Xunit;
using static Game.Tests.Game.Dialogs.DialogPrefabs;

namespace Game.Tests.Game.Dialogs
{
    public class AchievementInfoDialogTests
    {
        /// <summary>
        /// The goal is 10 spins with a 2500 credit reward; each test sets the user's progress
        /// directly.
        /// </summary>
        private static readonly Achievement SpinTen = new Achievement { Title = "Spinner", Description = "Spin 10 times", CreditReward = 2500, Action = "Spin", Count = 10 };

        private static AchievementInfoDialog OpenAchievementInfo(User user)
        {
            // Each field the dialog writes to is wired on the registered prefab before the dialog
            // is opened from it.
            AchievementInfoDialog prefab = Register<AchievementInfoDialog>("AchievementInfoDialog");
            prefab.Title = Text(prefab, "Title");
            prefab.Description = Text(prefab, "Description");
            prefab.CreditReward = Text(prefab, "Reward");
            prefab.ProgressText = Text(prefab, "Progress");
            prefab.ProgressFill = Child<tk2dClippedSprite>(prefab, "Fill");
            prefab.OkayButton = Child<tk2dUIItem>(prefab, "OK");
            AchievementInfoDialog dialog = Open<AchievementInfoDialog>(GameTestSupport.CreateUI(), "AchievementInfoDialog", d => d.Build(SpinTen, user));
            Runtime.RunFrames(1);
            return dialog;
        }

        [Fact]
        public void AchievementInfoShowsTheAchievementAndItsProgressAndOkCloses()
        {
            User user = GameTestSupport.Start();
            user.SetResource(SpinTen.GetResourceKey(), 3);
            AchievementInfoDialog dialog = OpenAchievementInfo(user);
            Assert.Equal(("Spinner", "Spin 10 times", "2500", "3 / 10"), (dialog.Title.text, dialog.Description.text, dialog.CreditReward.text, dialog.ProgressText.text));
            // 3 of 10 gives a fill width of 0.3, compared to five decimal places.
            Assert.Equal(0.3f, dialog.ProgressFill.ClipRect.width, 5);

            int closed = 0;
            dialog.OnClose = () => closed++;
            Click("OK");
            Assert.Equal(1, closed);
            // Unity's overloaded == reports a destroyed object as null, so this checks that the
            // dialog was destroyed.
            Assert.True(dialog == null);
        }

        [Theory]
        [InlineData(14, false)]
        [InlineData(2, true)]
        public void ProgressPastTheGoalOrACompletionKeyShowsFull(int progress, bool completed)
        {
            User user = GameTestSupport.Start();
            user.SetResource(SpinTen.GetResourceKey(), progress);
            // Progress 14 is past the goal and shows as 10 / 10. Progress 2 with the completion
            // key set also shows as full.
            if (completed)
            {
                user.SetResource(SpinTen.GetCompletionKey(), 1);
            }
            AchievementInfoDialog dialog = OpenAchievementInfo(user);
            Assert.Equal("10 / 10", dialog.ProgressText.text);
            Assert.Equal(1f, dialog.ProgressFill.ClipRect.width);
        }
    }
}
