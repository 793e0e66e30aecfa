using UnityEngine;
using GoogleMobileAds.Api;
using System;

/// <summary>
/// AdMob interstitial listener: it turns GoogleMobileAds load and close callbacks into the shared
/// fill events.
/// </summary>
public class AdmobStatusListener : AdStatusListener
{
    private InterstitialAd Ad;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public override void Preload()
    {
        // Load only runs when there is no ad or it is not loaded; a loaded ad raises nothing here.
        if (Ad == null || !Ad.IsLoaded())
        {
            Load();
        }
    }

    public void Load()
    {
        // be defensive if we get a second request to load an interstitial while one is already loaded
        if (Ad != null && Ad.IsLoaded())
        {
            Debug.Log("Admob already has an interstitial loaded; raising fill event now.");
            RaiseAdFilled();
            return;
        }

        Debug.Log("Admob does not have an interstitial loaded; setting one up and attempting to load now.");

        // get the placement id via the platform constants
        AdMobConfig config = PlatformConstants.GetConfig<AdMobConfig>();

        // A non-empty variant id takes precedence over the base placement id.
        string placementID = string.IsNullOrEmpty(config.PlacementIdVariant) ? config.PlacementId : config.PlacementIdVariant;

        // An earlier ad that failed or never loaded is let go before the new one replaces it.
        if (Ad != null)
        {
            Ad.AdLoaded -= Ad_AdLoaded;
            Ad.AdFailedToLoad -= Ad_AdFailedToLoad;
            Ad.AdClosed -= Ad_AdClosed;
            Ad.Destroy();
        }

        Ad = new InterstitialAd(placementID);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder()
            .Build();

        // Load the interstitial with the request.
        Ad.LoadAd(request);

        // event handlers triggered for the specified ad instance
        Ad.AdLoaded += Ad_AdLoaded;
        // The handlers are attached after LoadAd is called.
        Ad.AdFailedToLoad += Ad_AdFailedToLoad;
        Ad.AdClosed += Ad_AdClosed;
    }

    // call to show an already-loaded ad
    public void Show()
    {

        // Show does nothing unless an ad is loaded, so calling it early is harmless.
        if (Ad != null && Ad.IsLoaded())
        {
            Debug.Log("Admob interstitial is loaded; showing now.");
            Ad.Show();
        }
    }

    void Ad_AdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        Debug.Log("Admob failed to load; raising fill failed event.");
        RaiseAdFillFailed();
    }

    void Ad_AdLoaded(object sender, EventArgs e)
    {
        Debug.Log("Admob successfully loaded; raising fill succeeded event.");
        RaiseAdFilled();
    }

    void Ad_AdClosed(object sender, EventArgs e)
    {
        Debug.Log("Admob ad was closed; shutting down the interstitial object.");
        Ad.AdLoaded -= Ad_AdLoaded;
        Ad.AdFailedToLoad -= Ad_AdFailedToLoad;
        Ad.AdClosed -= Ad_AdClosed;

        // Destroyed on close and set to null, so the next Preload builds a new InterstitialAd.
        Ad.Destroy();
        Ad = null;
    }
}
