/*
 * Tests AdManager.PreloadAds, which runs a preload state machine that tries networks in turn, one
 * per frame, until one caches an interstitial or all fail. The network order comes from the
 * PreloadOrder placement, and slot_machine_load's order is used when that placement is missing. No
 * machine is created while ads are disabled.
 */
using ChartboostSDK;
using Engine;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

namespace Game.Tests.Game.Ads
{
    public class AdPreloadTests
    {
        [Fact]
        public void APreloadCompletesWithTheFirstNetworkThatFills()
        {
            AdTestSupport.Start();

            AdManager.Instance.PreloadAds();
            AdPreloadStateMachine machine = AdManager.AdPreloadStateMachine;
            Assert.IsType<PreloadAppLovinAdState>(machine.CurrentState);
            Runtime.RunFrames(1);

            Assert.IsType<PreloadCompletedAdState>(machine.CurrentState);
            Assert.True(AppLovin.HasPreloadedInterstitial());
            // Calling again after completion keeps the same machine.
            AdManager.Instance.PreloadAds();
            Assert.Same(machine, AdManager.AdPreloadStateMachine);
        }

        [Fact]
        public void APreloadFailsWhenNoNetworkFills()
        {
            AdTestSupport.Start();
            AppLovin.FailToFill = true;
            Chartboost.FailToFill = true;
            InterstitialAd.FailToFill = true;

            AdManager.Instance.PreloadAds();
            // Each failing network hands over to the next after one frame: AppLovin, then
            // Chartboost, then AdMob.
            Runtime.RunFrames(1);
            Assert.IsType<PreloadChartboostAdState>(AdManager.AdPreloadStateMachine.CurrentState);
            Runtime.RunFrames(1);
            Assert.IsType<PreloadAdmobAdState>(AdManager.AdPreloadStateMachine.CurrentState);
            Runtime.RunFrames(1);

            Assert.IsType<PreloadFailedAdState>(AdManager.AdPreloadStateMachine.CurrentState);
        }

        [Fact]
        public void PreloadFallsBackToTheSlotMachinePlacementAndWaitsWhileAdsAreDisabled()
        {
            User user = AdTestSupport.Start();
            // Without PreloadOrder, the preload follows slot_machine_load, whose first network is
            // Chartboost.
            user.LastBundleConfig.GetAdPlacements(Platform.Android).RemoveAll(p => p.Name == "PreloadOrder");
            RemoteConfig.Experiments["AdsDisabled"] = 1;

            AdManager.Instance.PreloadAds();
            // While AdsDisabled is set, no machine is made at all.
            Assert.Null(AdManager.AdPreloadStateMachine);

            RemoteConfig.Experiments["AdsDisabled"] = 0;
            AdManager.Instance.PreloadAds();
            Assert.IsType<PreloadChartboostAdState>(AdManager.AdPreloadStateMachine.CurrentState);
            Runtime.RunFrames(1);
            Assert.IsType<PreloadCompletedAdState>(AdManager.AdPreloadStateMachine.CurrentState);
            Assert.True(Chartboost.hasInterstitial(CBLocation.Default));
        }
    }
}
