using System.Linq;
using System.Reflection;
using ChartboostSDK;
using Engine;
using GoogleMobileAds.Api;
using UnityEngine;

namespace Game.Tests.Game.Ads
{
    public static class AdTestSupport
    {
        /// <summary>
        /// A new user past the new-user check (level 5), the scene's AdmobCustomEventListener, a
        /// fresh AdManager and preload machine, and stand-in ad networks that fill.
        /// </summary>
        public static User Start()
        {
            AppLovin.FailToFill = false;
            Chartboost.FailToFill = false;
            InterstitialAd.FailToFill = false;
            // The stand-in SDKs keep a cached ad across Runtime.Reset; one left by an earlier test
            // is used up here.
            if (AppLovin.HasPreloadedInterstitial())
            {
                AppLovin.ShowInterstitial();
            }
            foreach (CBLocation location in new[] { CBLocation.Default, CBLocation.Pause, CBLocation.TurnComplete })
            {
                if (Chartboost.hasInterstitial(location))
                {
                    Chartboost.showInterstitial(location);
                }
            }

            User user = GameTestSupport.Start();
            user.GetResource("Exp").Count = GameConfig.Instance.Levels.Find(l => l.LevelNum == 5).RequiredExp;
            StatsManager.Instance.Events.Clear();
            new GameObject("AdmobCustomEventListener").AddComponent<AdmobCustomEventListener>();
            typeof(AdManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            AdManager.AdPreloadStateMachine = null;
            return user;
        }

        /// <summary>The ad events logged since Start, each as "event source placement".</summary>
        public static string[] AdEvents()
        {
            string[] names = { "adRequested", "adFilled", "adNotFilled", "adPlacementFilled", "adPlacementSkipped" };
            return StatsManager.Instance.Events.Where(e => names.Contains(e.Name))
                .Select(e => string.Join(" ", new[] { e.Name }.Concat(new[] { "source", "placement" }.Where(e.Data.ContainsKey).Select(k => e.Data[k].ToString()))))
                .ToArray();
        }
    }
}
