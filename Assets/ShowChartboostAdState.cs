/*
 * Show step for Chartboost at the Default location. On entry it subscribes to the shared
 * Chartboost listener and requests an ad. A fill, whether from a cached ad or from a later
 * callback, shows the interstitial, reports success, and starts caching the next one. A failure
 * callback reports a fill failure to the show chain. Both handlers stay attached until ExitState.
 */
using UnityEngine;
using Engine;

public class ShowChartboostAdState : ShowAdState
{
    public ShowChartboostAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback, index) {
        NetworkName = "chartboost";
    }

    public override void EnterState() {
        base.EnterState();
        AdManager.Instance.ChartboostListener.OnAdFilled += ChartboostListener_OnAdFilled;
        AdManager.Instance.ChartboostListener.OnAdFillFailed += ChartboostListener_OnAdFillFailed;
        // Called after subscribing, so a cache callback arriving later still reaches this state.
        RequestChartboostAd();
    }

    void ChartboostListener_OnAdFillFailed()
    {
        AdFillFailed();
    }

    void ChartboostListener_OnAdFilled()
    {
        ShowChartboostAd();
        AdFilled();
        ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
    }

    public void RequestChartboostAd()
    {
        Debug.Log("Requesting chartboost cache android");
        // Branches on whether an ad is cached now. A cached ad goes straight to the fill handler;
        // otherwise caching starts and the listener's fill event resumes this state.
        if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default))
        {
            Debug.Log("Already filled");
            ChartboostListener_OnAdFilled();
        }
        else
        {
            Debug.Log("Caching");
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
        }
    }

    public void ShowChartboostAd()
    {
        Debug.Log("Requesting chartboost show");
        ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
    }

    public override void ExitState() {
        AdManager.Instance.ChartboostListener.OnAdFilled -= ChartboostListener_OnAdFilled;
        AdManager.Instance.ChartboostListener.OnAdFillFailed -= ChartboostListener_OnAdFillFailed;
    }
}
