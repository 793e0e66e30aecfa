/*
 * Builds the email-request dialog in code, opens it through the dialog manager, and drives it with
 * typed text and simulated clicks. Whether Send is enabled is read from its button's collider and
 * also checked against the chrome sprite in the screen dump, so the two must agree. A valid submit
 * must store the address, add the reward credits, log the inflow and destroy the dialog. Cleared
 * or invalid input must leave the user unchanged and the dialog open.
 */
using System.Reflection;
using Astro;
using Engine;
using UnityEngine;
using Xunit;
using static Game.Tests.Game.Dialogs.DialogPrefabs;

namespace Game.Tests.Game.Dialogs
{
    public class EmailRequestTests
    {
        /// <summary>
        /// Gives the prefab only the parts the dialog reads. The reward text starts as a
        /// placeholder, which the dialog is expected to replace.
        /// </summary>
        private static EmailRequest OpenEmailRequest()
        {
            EmailRequest prefab = Register<EmailRequest>("EmailRequest");
            prefab.EmailInputBox = Child<tk2dUITextInput>(prefab, "EmailInput");
            prefab.SubmitButton = Child<tk2dUIItem>(prefab, "Submit");
            // SendEnabled reads this collider's enabled flag, so the button needs one for that
            // check to work.
            prefab.SubmitButton.gameObject.AddComponent<BoxCollider>();
            // This child is the sprite whose green or gray name SendEnabled expects to find in the
            // screen dump.
            Child<tk2dSlicedSprite>(prefab.SubmitButton, "Chrome");
            prefab.RewardText = Text(prefab, "Reward", "Register and get XXX free credits!");
            EmailRequest dialog = Open<EmailRequest>(GameTestSupport.CreateUI(), "EmailRequest");
            // The scene wires Send to SubmitButtonClick by message, as Unity's SendMessage calls it.
            MethodInfo submit = typeof(EmailRequest).GetMethod("SubmitButtonClick", BindingFlags.Instance | BindingFlags.NonPublic);
            // Invoking the private handler by reflection lets a simulated click reach it the way
            // the scene's message would.
            dialog.SubmitButton.OnClick += () => submit.Invoke(dialog, null);
            // One frame passes before the tests read the reward text and the Send state.
            Runtime.RunFrames(1);
            return dialog;
        }

        // The scene calls OnEmailInput as the text changes.
        private static void Type(EmailRequest dialog, string address)
        {
            // The text is set before OnEmailInput is called, so validation sees the new value.
            dialog.EmailInputBox.Text = address;
            dialog.OnEmailInput();
        }

        private static bool SendEnabled(EmailRequest dialog)
        {
            bool enabled = dialog.SubmitButton.GetComponent<Collider>().enabled;
            // The assert fails if the sprite colour and the collider state disagree, so the button
            // cannot look enabled while it ignores clicks, or the other way round.
            Assert.Contains("sprite: ui_button_chrome_" + (enabled ? "green" : "gray"), Runtime.DumpScreen());
            return enabled;
        }

        [Fact]
        public void SubmittingAValidAddressRegistersItAndGrantsTheReward()
        {
            User user = GameTestSupport.Start();
            EmailRequest dialog = OpenEmailRequest();
            // The placeholder amount is replaced by the reward, 5000, written with a thousands
            // separator.
            Assert.Equal("Register and get 5,000 free credits!", dialog.RewardText.text);
            Assert.False(SendEnabled(dialog));
            // Clicking while Send is disabled must grant nothing: credits stay at the new user's
            // starting 100000.
            Click("Submit");
            Assert.Equal(100000, user.Credits);

            Type(dialog, "player@example.com");
            Assert.True(SendEnabled(dialog));
            Click("Submit");
            Assert.Equal("player@example.com", user.Stats.RegisteredEmail);
            // 100000 starting credits plus the 5000 reward gives 105000.
            Assert.Equal(105000, user.Credits);
            Assert.Contains("player@example.com", RocketNetwork.EmailAddresses);
            Assert.Equal(5000, StatsManager.Instance.HeartbeatData["Inflow"]["emailRequest"], 0);
            // Unity's overloaded == treats a destroyed object as null, so this checks that the
            // dialog destroyed itself after a successful submit.
            Assert.True(dialog == null);
        }

        /// <summary>
        /// A host with a dot and two letters after it passes. A host with no dot, one with a single
        /// letter after the dot, and text with no at-sign are all rejected.
        /// </summary>
        [Theory]
        [InlineData("player@example.com", true)]
        [InlineData("player@mail.co", true)]
        [InlineData("player@example", false)]
        [InlineData("player@example.c", false)]
        [InlineData("not an address", false)]
        public void SendIsEnabledOnlyForAnAddressWhoseHostHasADotBeforeItsLastTwoCharacters(string address, bool valid)
        {
            GameTestSupport.Start();
            EmailRequest dialog = OpenEmailRequest();
            Type(dialog, address);
            Assert.Equal(valid, SendEnabled(dialog));
        }

        [Fact]
        public void ClearOrSubmittingAnInvalidAddressOnlyDisablesSend()
        {
            User user = GameTestSupport.Start();
            EmailRequest dialog = OpenEmailRequest();
            Type(dialog, "player@example.com");
            dialog.ClearButtonPressed();
            Assert.Equal("", dialog.EmailInputBox.Text);
            Assert.False(SendEnabled(dialog));

            // A click that arrives after the text stopped being valid.
            Type(dialog, "player@example.com");
            // The text changes without OnEmailInput, so Send is still enabled when the click
            // arrives, and the submit itself must recheck the text.
            dialog.EmailInputBox.Text = "player@";
            Click("Submit");
            // The rejected submit also turns Send off.
            Assert.False(SendEnabled(dialog));
            Assert.Null(user.Stats.RegisteredEmail);
            Assert.Equal(100000, user.Credits);
            // A rejected submit leaves the dialog open, unlike the successful case.
            Assert.False(dialog == null);
        }
    }
}
