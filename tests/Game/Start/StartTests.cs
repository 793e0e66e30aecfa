/*
 * Covers start-up. The tests load remote config and fall back to disk when the web load fails or
 * is too slow. They also check the config label in the lobby, the creation and reloading of the
 * saved user, and the Boot scene leading into the lobby. Each test first resets the runtime or
 * starts through a support helper, because config and user live in static state such as
 * CONFIG_LOADED_FROM, GameConfig.Instance and UserManager.Instance.
 */
using System.Collections;
using Engine;
using Game.Tests.Game.Lobby;
using UnityEngine;
using Xunit;

namespace Game.Tests.Game.Start
{
    public class StartTests
    {
        [Fact]
        public void FailedWebLoadFallsBackToDisk()
        {
            Runtime.Reset();
            var config = new RemoteConfig();
            // Here the web load fails within one frame, so config is read from disk without the
            // load being cancelled.
            UnityRunner.Instance.StartCoroutine(new LoadRemoteConfig(config, UnityRunner.Instance, 5f).Execute());
            Runtime.RunFrames(1);

            Assert.True(config.Loaded);
            Assert.False(config.CancelWebLoad);
            Assert.Equal("Disk", RemoteConfig.CONFIG_LOADED_FROM);
        }

        [Fact]
        public void TimeoutFallsBackToDisk()
        {
            Runtime.Reset();
            var config = new RemoteConfig();
            IEnumerator load = new LoadRemoteConfig(config, UnityRunner.Instance, 5f).Execute();
            // Stepped once and held there, as while the web load has not answered.
            load.MoveNext();
            // 4.9 seconds is just under the 5 second limit, so nothing has loaded yet. 0.2 seconds
            // more passes the limit, which cancels the web load and reads config from disk.
            Runtime.RunFor(4.9f);
            Assert.False(config.Loaded);

            Runtime.RunFor(0.2f);
            Assert.True(config.Loaded);
            Assert.True(config.CancelWebLoad);
            Assert.Equal("Disk", RemoteConfig.CONFIG_LOADED_FROM);
        }

        [Fact]
        public void ConfigTrackerShowsTheConfigSourceAndVersion()
        {
            LobbyTestSupport.OpenLobby();
            GUIText label = Runtime.Find("ConfigLabel").GetComponent<GUIText>();

            Assert.Equal("Using Config Disk version 1", label.text);
            Assert.Equal(Color.white, label.material.color);
            // The label holds the source and version text but is disabled.
            Assert.False(label.enabled);
        }

        [Fact]
        public void NewUserStartsFromTheConfigAndSavedUserIsLoaded()
        {
            User user = GameTestSupport.Start();
            Assert.Equal(100000, user.Credits);
            Assert.Equal(1, user.CurrentLobby);
            Assert.Equal(1440, user.DailyBonusMinuteDuration);

            user.Credits = 42;
            user.CurrentLobby = 2;
            UserManager.Instance.Save(true);
            User loaded = UserManager.Instance.LoadOrCreateUser();

            // LoadOrCreateUser returns a new object built from the saved data, and that object
            // shares RemoteConfig's BundleConfig instance.
            Assert.NotSame(user, loaded);
            Assert.Equal(42, loaded.Credits);
            Assert.Equal(2, loaded.CurrentLobby);
            Assert.Same(RemoteConfig.BundleConfig, loaded.LastBundleConfig);
        }

        [Fact]
        public void BootLoadsConfigAndUserThenOpensTheLobby()
        {
            Runtime.Reset();
            // Clearing GameConfig.Instance makes the boot load config again, as the 15 levels
            // checked below show.
            GameConfig.Instance = null;
            Program.RegisterScenesAndPrefabs();
            Runtime.LoadScene("Boot");
            // Within five frames the boot loads config and user, opens the lobby with its three
            // cards and removes Boot.
            Runtime.RunFrames(5);

            LobbyLogic lobby = Object.FindObjectOfType<LobbyLogic>();
            Assert.NotNull(lobby);
            Assert.Null(Runtime.Find("Boot"));
            Assert.Equal(15, GameConfig.Instance.Levels.Count);
            Assert.Equal(100000, UserManager.Instance.User.Credits);
            Assert.Equal(3, lobby.Cards.Count);
        }
    }
}
