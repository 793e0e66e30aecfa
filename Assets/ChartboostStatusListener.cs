/*
 * Adapts Chartboost's static SDK callbacks into the base listener events and two rewarded-video
 * events. Init attaches the handlers once, guarded by the initialized flag. Preload calls Init
 * first, so it works even before Start has run. Fill is raised both when an interstitial is cached
 * and when it is displayed.
 */
using UnityEngine;
using System;

// this class is the event handler for all Chartboost interstitial events
// added to chartboost interstitial object prefab
public class ChartboostStatusListener : AdStatusListener
{
    public event System.Action OnRewardAdLoaded;
    public event System.Action OnRewardAdClosed;

    private bool initialized;

	void Awake()
	{
        DontDestroyOnLoad(gameObject);
	}

    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(gameObject);
        Init();
    }

    void Init()
    {
        // The SDK events are static, so without this guard a second Init would double every
        // callback.
        if (!initialized)
        {
            ChartboostSDK.Chartboost.didCacheInterstitial += Chartboost_didCacheInterstitial;
            ChartboostSDK.Chartboost.didDisplayInterstitial += Chartboost_didDisplayInterstitial;
            ChartboostSDK.Chartboost.didFailToLoadInterstitial += Chartboost_didFailToLoadInterstitial;
            ChartboostSDK.Chartboost.didCloseInterstitial += Chartboost_didCloseInterstitial;

            // Anonymous delegates are used here, so these two handlers cannot be detached later.
            ChartboostSDK.Chartboost.didCacheRewardedVideo += delegate(ChartboostSDK.CBLocation location) { if (OnRewardAdLoaded != null) { OnRewardAdLoaded(); } };
            ChartboostSDK.Chartboost.didCloseRewardedVideo += delegate(ChartboostSDK.CBLocation location) { if (OnRewardAdClosed != null) { OnRewardAdClosed(); } };
        }

        initialized = true;
    }

    void Chartboost_didCloseInterstitial(ChartboostSDK.CBLocation obj)
    {
        RaiseOnClosed();
    }

    void Chartboost_didDisplayInterstitial(ChartboostSDK.CBLocation obj)
    {
        RaiseAdFilled();
    }

    void Chartboost_didFailToLoadInterstitial(ChartboostSDK.CBLocation arg1, ChartboostSDK.CBImpressionError arg2)
    {
        RaiseAdFillFailed();
    }

    void Chartboost_didCacheInterstitial(ChartboostSDK.CBLocation obj)
    {
        // Filled is raised before preloaded, so states waiting on fill react before the bridge is
        // notified.
        RaiseAdFilled();
        RaiseOnPreloaded();
    }

    public override void Preload()
    {
        Init();
        // If an ad is already cached at the Default location, fill is reported synchronously.
        // Otherwise the result arrives through the cache or fail callbacks.
        if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default))
        {
            RaiseAdFilled();
        }
        else
        {
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
        }
    }
}
