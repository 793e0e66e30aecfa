/*
 * Tests the lobby scene opened the way the host opens it with the shipped config. Tests cover the
 * map cards and dots of the user's current lobby, the credits and level display, the mute toggle,
 * lobby switching, and the menu and user-mod notice. They also cover what Play does for each
 * machine. Several tests change the saved user through OpenLobby's prepare callback before the
 * scene loads, then act with simulated clicks and check component state or the screen dump through
 * Shown.
 */
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;
using static Game.Tests.Game.Lobby.LobbyTestSupport;
using static Game.Tests.Workbook;

namespace Game.Tests.Game.Lobby
{
    public class LobbyTests
    {
        [Fact]
        public void MapShowsTheUsersLobbyFromTheBundleConfig()
        {
            LobbyLogic lobby = OpenLobby();

            Assert.Equal(new[] { "Cherries", "Diamonds", "Fortune" }, lobby.Cards.Select(c => c.MachineName));
            // The map dots carry these level values, in the order they appear in the hierarchy.
            Assert.Equal(new[] { 2, 4, 6, 7 }, lobby.MapContent.GetAllComponentsInChildren<MapDot>().Select(d => d.Level));
            MapCard cherries = lobby.Cards[0], fortune = lobby.Cards[2];
            Assert.Equal("Cherry Charm", cherries.DescriptionText.text);
            // Cherries takes its background colour from the config, and Fortune keeps white. Only
            // the progressive Fortune card shows its progressive background and hides its
            // description.
            Assert.Equal(new Color(0.9f, 0.2f, 0.3f, 1f), cherries.Background.color);
            Assert.Equal(Color.white, fortune.Background.color);
            Assert.False(cherries.ProgressiveBackground.activeSelf);
            Assert.True(fortune.IsProgressive);
            Assert.True(fortune.ProgressiveBackground.activeSelf);
            Assert.False(fortune.DescriptionText.gameObject.activeSelf);
            Assert.Contains("HeaderSprite  \"sprite: Fortune\"", Shown("HeaderSprite"));
            // The first lobby has a Next button and no Last button.
            Assert.Single(Shown("NextLobbyButton(Clone)"));
            Assert.Empty(Shown("LastLobbyButton(Clone)"));
            Assert.Empty(Shown("ComingSoon"));
        }

        [Fact]
        public void CreditsAndLevelAreShown()
        {
            LobbyLogic lobby = OpenLobby(user =>
            {
                user.Credits = 123456;
                // 3500 experience shows level 3 with 500 points into a level that spans 3000, so
                // the bar reads 500/3000 ≈ 0.1667, checked to four places.
                user.GetResource("Exp").Count = 3500;
            });
            Assert.Equal("123,456", lobby.CreditView.CreditsText.text);
            Assert.Equal("3", lobby.LevelUI.LevelText.text);
            Assert.Equal(500f / 3000f, lobby.LevelUI.ProgressBar.Value, 4);

            // The credits label must pick up a change within one frame.
            UserManager.Instance.User.Credits += 1000;
            Runtime.RunFrames(1);
            Assert.Equal("124,456", lobby.CreditView.CreditsText.text);
        }

        [Fact]
        public void MuteSwitchesMusicAndSoundAndRefreshesItsButton()
        {
            LobbyLogic lobby = OpenLobby();
            // The lobby hides its own mute button when it starts (the menu holds the sound
            // switches); shown again, it still works.
            Assert.False(lobby.MuteButton.gameObject.activeSelf);
            lobby.MuteButton.gameObject.SetActive(true);

            // The first click mutes both music and sound, silences the lobby music, grays the
            // button chrome and swaps to the off sprite. The second click undoes all of it.
            Click("MuteButton");
            User user = UserManager.Instance.User;
            Assert.True(user.MuteMusic && user.MuteSound);
            Assert.Equal(0f, lobby.Music.volume);
            Assert.Contains("Chrome  \"sprite: ui_button_chrome_gray\"", Shown("Chrome"));
            Assert.False(lobby.MuteOnSprite.gameObject.activeSelf);
            Assert.True(lobby.MuteOffSprite.gameObject.activeSelf);

            Click("MuteButton");
            Assert.False(user.MuteMusic || user.MuteSound);
            Assert.Contains("Chrome  \"sprite: ui_button_chrome_blue\"", Shown("Chrome"));
            Assert.True(lobby.MuteOnSprite.gameObject.activeSelf);
        }

        [Fact]
        public void NextAndLastLobbyButtonsMoveTheUserAndReloadTheScene()
        {
            LobbyLogic first = OpenLobby();

            // Next saves lobby 2 and reloads the scene, so a new LobbyLogic replaces the old one.
            // Lobby 2 has two cards, a coming-soon slot and its own background, and no Next
            // button.
            Click("NextLobbyButton(Clone)");
            LobbyLogic second = Object.FindObjectOfType<LobbyLogic>();
            Assert.Equal(2, UserManager.Instance.User.CurrentLobby);
            Assert.NotSame(first, second);
            Assert.Equal(new[] { "Treasure", "Galaxy" }, second.Cards.Select(c => c.MachineName));
            Assert.Equal(new[] { "ComingSoon  \"sprite: ComingSoon\"" }, Shown("ComingSoon"));
            Assert.Single(Shown("Lobby2BG(Clone)"));
            Assert.Empty(Shown("NextLobbyButton(Clone)"));

            // Last returns to lobby 1 and its first card and background.
            Click("LastLobbyButton(Clone)");
            Assert.Equal(1, UserManager.Instance.User.CurrentLobby);
            Assert.Equal("Cherries", Object.FindObjectOfType<LobbyLogic>().Cards[0].MachineName);
            Assert.Single(Shown("Lobby1BG(Clone)"));
        }

        [Fact]
        public void MenuButtonOpensTheMenuAndUserModMessageIsShown()
        {
            LobbyLogic lobby = OpenLobby();
            Click("MenuButton");
            Assert.Equal(new[] { "MusicText  \"Music: On\"" }, Shown("MusicText"));

            // UserMod reads a workbook stream; its Data sheet carries the Message and Version
            // rows.
            var mod = new UserMod(new Workbook().Sheet("Data", Row("Message", "We added 5,000 credits"), Row("Version", "1")).ToStream());
            lobby.ShowUserMod(mod);
            Assert.Equal("We added 5,000 credits", lobby.ModNotif.Text.text);
            Assert.True(lobby.ModNotif.gameObject.activeSelf);
            Assert.True(lobby.ModalBG.activeSelf);
        }

        [Fact]
        public void AssetBundleErrorQueuesNetworkIssuesDialogAndCrossPromoImageIsShown()
        {
            LobbyLogic lobby = OpenLobby(user =>
            {
                // Lobby 2 with 45000 experience lets Galaxy try to play. Its asset bundle fails to
                // load, a network-issues dialog is queued, and the lobby stays open.
                user.CurrentLobby = 2;
                user.GetResource("Exp").Count = 45000;
            });
            lobby.Cards.Single(c => c.MachineName == "Galaxy").PlayButton.SimulateClick();
            Runtime.RunFrames(2);
            Assert.Single(Shown("NetworkIssuesDialog(Clone)"));
            Assert.Same(lobby, Object.FindObjectOfType<LobbyLogic>());

            // The shipped placeholder image of the config's cross-promotion.
            Assert.Equal(new[] { "CrossPromoSprite  \"[button]\"  \"sprite: Image\"" }, Shown("CrossPromoSprite"));
        }

        [Fact]
        public void PlayButtonOpensTheMachineSceneFromItsLevel()
        {
            LobbyLogic lobby = OpenLobby();
            // For a new user, Play on the second card leaves the lobby in place, while Play on the
            // first card, Cherries, loads its machine scene.
            lobby.Cards[1].PlayButton.SimulateClick();
            Runtime.RunFrames(2);
            Assert.Same(lobby, Object.FindObjectOfType<LobbyLogic>());

            lobby.Cards[0].PlayButton.SimulateClick();
            Runtime.RunFrames(2);
            Assert.Null(Object.FindObjectOfType<LobbyLogic>());
            Assert.Equal("Cherries", SlotLoader.LatestMachine);
            Assert.Equal("Cherries", Object.FindObjectOfType<GameLogic>().GetMachineName());
            Assert.Equal("Cherries", Object.FindObjectOfType<SimpleMachineView>().Machine.Config.Name);
        }

        [Fact]
        public void TheJackpotToasterHidesWithItsText()
        {
            // 10000 experience is enough for the Fortune card's Play to open the machine.
            LobbyLogic lobby = OpenLobby(user => user.GetResource("Exp").Count = 10000);
            lobby.Cards.Single(c => c.MachineName == "Fortune").PlayButton.SimulateClick();
            Runtime.RunFrames(2);
            Click("NonQualifyingBtn");
            Assert.Equal(new[] { "ToasterText  \"BET 500 TO QUALIFY FOR THE JACKPOT\"" }, Shown("ToasterText"));

            // 3.1 seconds is just past the point where the toaster and its text are gone.
            Runtime.RunFor(3.1f);
            Assert.Empty(Shown("Toaster"));
            Assert.Empty(Shown("ToasterText"));
        }
    }
}
