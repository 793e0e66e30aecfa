/*
 * Secondary Chartboost show step. It checks for a cached ad at the Default location, but caches
 * and shows at TurnComplete. When nothing is cached, it starts caching at TurnComplete and reports
 * a fill failure immediately, so the chain continues without waiting. The listener handlers remain
 * attached until ExitState, so a fill event arriving before exit still triggers a show.
 */
using UnityEngine;
using Engine;

public class ShowSecondaryChartboostAdState : ShowAdState
{
    public ShowSecondaryChartboostAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback, index) {
        NetworkName = "chartboostsecondary";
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
        // Success is reported after the show call, and another TurnComplete ad is cached
        // afterwards.
        AdFilled();
        ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.TurnComplete);
    }

    public void RequestChartboostAd()
    {
        Debug.Log("Requesting chartboost cache android");
        // Only the Default location is checked here, so an ad cached at TurnComplete does not take
        // this branch.
        if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default))
        {
            Debug.Log("Already filled");
            ChartboostListener_OnAdFilled();
        }
        else
        {
            Debug.Log("Caching");
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.TurnComplete);
            AdFillFailed();
        }
    }

    public void ShowChartboostAd()
    {
        Debug.Log("Requesting chartboost show");
        ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.TurnComplete);
    }

    public override void ExitState() {
        AdManager.Instance.ChartboostListener.OnAdFilled -= ChartboostListener_OnAdFilled;
        AdManager.Instance.ChartboostListener.OnAdFillFailed -= ChartboostListener_OnAdFillFailed;
    }
}
