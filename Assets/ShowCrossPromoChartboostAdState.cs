/*
 * Cross-promo show step. It checks and shows the Pause location, and after a show it caches at
 * TurnComplete. When nothing is cached at Pause, it starts caching there and reports a fill
 * failure at once, so the chain moves on without waiting. Because the fill handler stays
 * subscribed until ExitState, a Chartboost fill event that arrives first would still show the
 * interstitial.
 */
using UnityEngine;
using Engine;

public class ShowCrossPromoChartboostAdState : ShowAdState
{
    public ShowCrossPromoChartboostAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback, index) {
        NetworkName = "chartboostxpromo";
    }

    public override void EnterState() {
        base.EnterState();
        AdManager.Instance.ChartboostListener.OnAdFilled += ChartboostListener_OnAdFilled;
        AdManager.Instance.ChartboostListener.OnAdFillFailed += ChartboostListener_OnAdFillFailed;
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
        // The next cache is requested at TurnComplete, not at Pause.
        ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.TurnComplete);
    }

    public void RequestChartboostAd()
    {
        Debug.Log("Requesting chartboost cache android");
        if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Pause))
        {
            Debug.Log("Already filled");
            ChartboostListener_OnAdFilled();
        }
        else
        {
            Debug.Log("Caching");
            // Caching is started only so that a later entry can find an ad; this entry has already
            // given up on it.
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Pause);
            AdFillFailed();
        }
    }

    public void ShowChartboostAd()
    {
        Debug.Log("Requesting chartboost show");
        ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Pause);
    }

    public override void ExitState() {
        AdManager.Instance.ChartboostListener.OnAdFilled -= ChartboostListener_OnAdFilled;
        AdManager.Instance.ChartboostListener.OnAdFillFailed -= ChartboostListener_OnAdFillFailed;
    }
}
