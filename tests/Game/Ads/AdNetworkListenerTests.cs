/*
 * Tests how the AppLovin listener turns the SDK's string events into typed events. It also tests
 * how the AdMob custom event bridge passes requests and shows to the AppLovin and Chartboost
 * listeners. Each test starts from AdTestSupport.Start, so AdManager owns fresh listeners.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

namespace Game.Tests.Game.Ads
{
    public class AdNetworkListenerTests
    {
        [Fact]
        public void AppLovinStringEventsBecomeListenerEventsWithTheirPoints()
        {
            AdTestSupport.Start();
            AppLovinStatusListener listener = AdManager.Instance.AppLovinListener;
            var heard = new List<string>();
            listener.OnAdFilled += () => heard.Add("filled");
            listener.OnAdFillFailed += () => heard.Add("failed");
            listener.OnPreloaded += () => heard.Add("preloaded");
            listener.OnClosed += () => heard.Add("closed");
            listener.OnRewardAdLoaded += () => heard.Add("reward loaded");
            listener.OnInterHidden += () => heard.Add("reward hidden");
            listener.OnRewardApproved += points => heard.Add("approved " + points);

            // LOADEDINTER raises OnPreloaded, and the displayed and hidden interstitial events
            // raise two fills before the close. HIDDENREWARDED raises OnInterHidden, and the
            // reward event carries its points in the field after the first bar.
            foreach (string e in new[] { "LOADEDINTER", "DISPLAYEDINTER", "HIDDENINTER", "LOADFAILED", "LOADEDREWARDED", "HIDDENREWARDED", "REWARDAPPROVEDINFO|25|coins" })
            {
                listener.onAppLovinEventReceived(e);
            }

            Assert.Equal(new[] { "preloaded", "filled", "filled", "closed", "failed", "reward loaded", "reward hidden", "approved 25" }, heard);
        }

        [Fact]
        public void AppLovinRewardPointsReadTheSameInEveryLocale()
        {
            AdTestSupport.Start();
            double points = 0;
            AdManager.Instance.AppLovinListener.OnRewardApproved += p => points = p;
            CultureInfo before = CultureInfo.CurrentCulture;
            // German culture writes decimals with a comma, so the expected 2.5 needs a parse that
            // ignores the current culture. A culture-bound double.Parse would read "2.5" as 25.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                AdManager.Instance.AppLovinListener.onAppLovinEventReceived("REWARDAPPROVEDINFO|2.5|coins");
            }
            finally
            {
                // Restoring the culture in finally keeps a failed event from leaving later tests
                // in German culture.
                CultureInfo.CurrentCulture = before;
            }
            Assert.Equal(2.5, points);
        }

        [Fact]
        public void TheAndroidBridgesRequestsReachTheNetworksAndTheirCachesComeBack()
        {
            AdTestSupport.Start();
            // This is the bridge object that AdTestSupport.Start added to the scene.
            var bridge = Object.FindObjectOfType<AdmobCustomEventListener>();
            var preloaded = new List<string>();
            AdManager.Instance.AppLovinListener.OnPreloaded += () => preloaded.Add("applovin");
            AdManager.Instance.ChartboostListener.OnPreloaded += () => preloaded.Add("chartboost");
            var closed = new List<string>();
            AdManager.Instance.AppLovinListener.OnClosed += () => closed.Add("applovin");
            AdManager.Instance.ChartboostListener.OnClosed += () => closed.Add("chartboost");

            // After one frame, each request has preloaded on its network in request order.
            bridge.requestAd("applovin");
            bridge.requestAd("chartboost");
            Runtime.RunFrames(1);
            Assert.Equal(new[] { "applovin", "chartboost" }, preloaded);

            // Showing closes each ad and uses up AppLovin's cached interstitial.
            bridge.showAd("applovin");
            bridge.showAd("chartboost");
            Runtime.RunFrames(1);
            Assert.Equal(new[] { "applovin", "chartboost" }, closed);
            Assert.False(AppLovin.HasPreloadedInterstitial());
        }
    }
}
