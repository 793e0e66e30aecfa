using System;
using ChartboostSDK;
using Engine;
using Game.Tests.Game.Machine;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

namespace Game.Tests.Game.Ads
{
    public class AdMediationTests
    {
        /// <summary>
        /// The current state of the shared ad-and-sale machine, checked to see whether it went back
        /// to idle.
        /// </summary>
        private static BaseState State => AdManager.Instance.AdAndSaleStateMachine.CurrentState;

        // A state logs a network's adFilled or adNotFilled after it has moved on, so those come
        // after what the next state logs.

        [Fact]
        public void APlacementShowsItsFirstNetworkWhenItFills()
        {
            User user = AdTestSupport.Start();

            AdManager.Instance.TriggerAdHook("slot_machine_load");
            // A user record must be in PlayerPrefs once the hook has fired.
            Assert.NotNull(PlayerPrefs.GetString(UserManager.USER_PREFS_KEY, null));
            Runtime.RunFrames(3);

            Assert.Equal(new[] { "adRequested chartboost slot_machine_load", "adPlacementFilled slot_machine_load", "adFilled chartboost slot_machine_load" }, AdTestSupport.AdEvents());
            Assert.IsType<IdleAdState>(State);
            // The fill stamps the interstitial group throttle, and the network throttle is not
            // stamped here.
            Assert.True(user.Dates.ContainsKey("AdThrottle_interstitial"));
            Assert.False(user.Dates.ContainsKey("AdThrottle_defaultNetwork"));
        }

        [Fact]
        public void OpeningAMachineShowsItsLoadAd()
        {
            AdTestSupport.Start();
            MachineScreen.Open(MachineScreen.Book());
            Runtime.RunFrames(3);

            Assert.Contains("adPlacementFilled slot_machine_load", AdTestSupport.AdEvents());
        }

        [Fact]
        public void AFailedFillMovesOnToTheNextNetwork()
        {
            AdTestSupport.Start();
            // Chartboost, the first network for slot_machine_load, now fails, so AppLovin is asked
            // next.
            Chartboost.FailToFill = true;

            AdManager.Instance.TriggerAdHook("slot_machine_load");
            Runtime.RunFrames(3);

            Assert.Equal(new[]
            {
                "adRequested chartboost slot_machine_load", "adRequested applovin slot_machine_load", "adNotFilled chartboost slot_machine_load",
                "adPlacementFilled slot_machine_load", "adFilled applovin slot_machine_load"
            }, AdTestSupport.AdEvents());
        }

        [Fact]
        public void APlacementWhoseNetworksAllFailIsSkipped()
        {
            AdTestSupport.Start();
            InterstitialAd.FailToFill = true;
            AppLovin.FailToFill = true;

            // lobby_return asks AdMob and then AppLovin. With both failing, the placement is
            // skipped and the machine returns to idle.
            AdManager.Instance.TriggerAdHook("lobby_return");
            Runtime.RunFrames(3);

            Assert.Equal(new[]
            {
                "adRequested admob lobby_return", "adRequested applovin lobby_return", "adNotFilled admob lobby_return",
                "adPlacementSkipped lobby_return", "adNotFilled applovin lobby_return"
            }, AdTestSupport.AdEvents());
            Assert.IsType<IdleAdState>(State);
        }

        [Fact]
        public void AThrottledGroupSkipsItsPlacementsUntilItsTimeHasPassed()
        {
            User user = AdTestSupport.Start();
            AdManager.Instance.TriggerAdHook("lobby_return");
            Runtime.RunFrames(2);

            // The lobby_return fill just stamped the interstitial group, so slot_machine_load is
            // skipped, while bonus_game_complete still fills through AppLovin.
            AdManager.Instance.TriggerAdHook("slot_machine_load");
            AdManager.Instance.TriggerAdHook("bonus_game_complete");
            Runtime.RunFrames(2);
            Assert.Equal(new[]
            {
                "adRequested admob lobby_return", "adPlacementFilled lobby_return", "adFilled admob lobby_return",
                "adPlacementSkipped slot_machine_load",
                "adRequested applovin bonus_game_complete", "adPlacementFilled bonus_game_complete", "adFilled applovin bonus_game_complete"
            }, AdTestSupport.AdEvents());

            // The interstitial group's throttle is 3 minutes.
            user.Dates["AdThrottle_interstitial"] = DateTime.UtcNow.AddMinutes(-3.5);
            // Half a minute past the throttle, and with the log cleared, the same placement fills
            // again.
            StatsManager.Instance.Events.Clear();
            AdManager.Instance.TriggerAdHook("slot_machine_load");
            Runtime.RunFrames(2);
            Assert.Contains("adPlacementFilled slot_machine_load", AdTestSupport.AdEvents());
        }

        [Fact]
        public void NetworkThrottlingSkipsANetworkShownTooRecently()
        {
            User user = AdTestSupport.Start();
            // With network throttling on, a default network stamped just now blocks lobby_return,
            // and the group throttle is left unstamped.
            UserManager.Instance.User.LastBundleConfig.GetAdPlacements(Platform.Android).Find(p => p.Name == "lobby_return").UseNetworkThrottle = true;
            user.Dates["AdThrottle_defaultNetwork"] = DateTime.UtcNow;

            AdManager.Instance.TriggerAdHook("lobby_return");
            Runtime.RunFrames(2);

            Assert.Equal(new[] { "adPlacementSkipped lobby_return" }, AdTestSupport.AdEvents());
            Assert.False(user.Dates.ContainsKey("AdThrottle_interstitial"));

            // Two minutes back is past the network throttle, so the placement fills and restamps
            // the network time to the present.
            user.Dates["AdThrottle_defaultNetwork"] = DateTime.UtcNow.AddMinutes(-2);
            AdManager.Instance.TriggerAdHook("lobby_return");
            Runtime.RunFrames(2);
            Assert.Contains("adPlacementFilled lobby_return", AdTestSupport.AdEvents());
            Assert.True(DateTime.UtcNow - user.Dates["AdThrottle_defaultNetwork"] < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void APayerIsSkippedUnlessThePlacementShowsToPayers()
        {
            User user = AdTestSupport.Start();
            // For a payer, lobby_return is skipped while bonus_game_complete still fills and
            // shows.
            user.Stats.PayerStatus = true;

            AdManager.Instance.TriggerAdHook("lobby_return");
            AdManager.Instance.TriggerAdHook("bonus_game_complete");
            Runtime.RunFrames(2);

            Assert.Equal(new[]
            {
                "adPlacementSkipped lobby_return",
                "adRequested applovin bonus_game_complete", "adPlacementFilled bonus_game_complete", "adFilled applovin bonus_game_complete"
            }, AdTestSupport.AdEvents());
        }

        [Fact]
        public void ANewUserOrDisabledAdsSkipThePlacement()
        {
            User user = AdTestSupport.Start();
            // Zero experience fails the new-user check. The later high count passes that check,
            // but the AdsDisabled experiment then skips the placement.
            user.GetResource("Exp").Count = 0;
            AdManager.Instance.TriggerAdHook("lobby_return");

            user.GetResource("Exp").Count = 100000;
            RemoteConfig.Experiments["AdsDisabled"] = 1;
            AdManager.Instance.TriggerAdHook("lobby_return");

            Assert.Equal(new[] { "adPlacementSkipped lobby_return", "adPlacementSkipped lobby_return" }, AdTestSupport.AdEvents());
        }

        [Fact]
        public void AnAbandonedPlacementRunsItsFallback()
        {
            AdTestSupport.Start();
            // AppLovin carries daily_bonus_offer. When it fails, the fallback placement is shown
            // through AdMob.
            AppLovin.FailToFill = true;

            // daily_bonus_collected checks daily_bonus_offer first and falls back to itself.
            AdManager.Instance.TriggerAdHook("daily_bonus_collected");
            Runtime.RunFrames(3);

            Assert.Equal(new[]
            {
                "adRequested applovin daily_bonus_offer", "adRequested admob daily_bonus_collected", "adNotFilled applovin daily_bonus_offer",
                "adPlacementFilled daily_bonus_collected", "adFilled admob daily_bonus_collected"
            }, AdTestSupport.AdEvents());
        }

        [Fact]
        public void ASalePlacementThatNoNetworkCanShowIsSkipped()
        {
            AdTestSupport.Start();
            // Once lobby_return is flagged as a sale, it is skipped before any frame runs.
            UserManager.Instance.User.LastBundleConfig.GetAdPlacements(Platform.Android).Find(p => p.Name == "lobby_return").IsSale = true;

            AdManager.Instance.TriggerAdHook("lobby_return");

            Assert.Equal(new[] { "adPlacementSkipped lobby_return" }, AdTestSupport.AdEvents());
            Assert.IsType<IdleAdState>(State);
        }

        [Fact]
        public void TriggersWhileBusyAreIgnoredAndTheSixthForcesIdle()
        {
            AdTestSupport.Start();
            // An unknown placement leaves the machine idle.
            AdManager.Instance.TriggerAdHook("no_such_placement");
            Assert.IsType<IdleAdState>(State);

            AdManager.Instance.TriggerAdHook("lobby_return");
            // While lobby_return waits on AdMob, five more triggers leave the state unchanged, and
            // the sixth resets it to idle.
            for (int i = 0; i < 5; i++)
            {
                AdManager.Instance.TriggerAdHook("bonus_game_complete");
                Assert.IsType<ShowAdMobAdState>(State);
            }
            AdManager.Instance.TriggerAdHook("bonus_game_complete");
            Assert.IsType<IdleAdState>(State);

            // The fill that arrives for the dropped placement drives nothing.
            Runtime.RunFrames(2);
            // Only the first request was logged: neither the ignored triggers nor the late
            // lobby_return fill produced an event.
            Assert.Equal(new[] { "adRequested admob lobby_return" }, AdTestSupport.AdEvents());
            Assert.IsType<IdleAdState>(State);
        }
    }
}
