// Stand-in for the Chartboost ad SDK: a cache request fills on the next frame (or fails to, while FailToFill is set); show raises display and then close.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
    public static class Chartboost
    {
        // Set only by a test's own call: requests then fail to fill.
        public static bool FailToFill;

        private static readonly HashSet<CBLocation> s_cached = new HashSet<CBLocation>();

        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
#pragma warning disable 67 // No rewarded video is ever requested, so these never fire.
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
#pragma warning restore 67

        public static bool hasInterstitial(CBLocation location)
        {
            return s_cached.Contains(location);
        }

        public static void cacheInterstitial(CBLocation location)
        {
            bool fail = FailToFill;
            StandInDriver.NextFrame(() =>
            {
                if (fail)
                {
                    didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);
                    return;
                }
                s_cached.Add(location);
                didCacheInterstitial?.Invoke(location);
            });
        }

        // Shows the cached ad, or loads one first as the SDK does when none is cached.
        public static void showInterstitial(CBLocation location)
        {
            bool fail = !s_cached.Remove(location) && FailToFill;
            StandInDriver.NextFrame(() =>
            {
                if (fail)
                {
                    didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);
                    return;
                }
                didDisplayInterstitial?.Invoke(location);
                didCloseInterstitial?.Invoke(location);
            });
        }
    }
}
