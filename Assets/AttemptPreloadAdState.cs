using UnityEngine;
using Engine;

/// <summary>
/// This state exists so we can attempt preloading ads to get them ready to show with little or no delay
/// when the player gets to the end of the level.
/// </summary>
public class AttemptPreloadAdState : BaseState
{
    private int FillIndex;
    private AdPlacement Placement;

    public AttemptPreloadAdState(AdPlacement placement, int index)
	{
        Placement = placement;
        FillIndex = index;
    }

    public override void EnterState() {

        base.EnterState();

        // Look for the next item in the chain of networks.
        // If networks list is exhausted: PreloadFailedAdState

        bool usedNetwork = false;

        // An index past the end of the list means every network was tried, so preloading fails.
        if (Placement.Networks.Count > FillIndex)
        {
            string network = Placement.Networks[FillIndex];
            usedNetwork = true;

            // A network whose SDK is not present is skipped, the same as an unknown name.
            if ((network == "chartboost" && !Util.HasChartboost()) ||
                (network == "chartboostsecondary" && !Util.HasChartboost()) || (network == "chartboostxpromo" && !Util.HasChartboost()) ||
                (network == "applovin" && !Util.HasApplovin()) ||
                (network == "amazon" && !Util.HasAmazonAds()) || (network == "lifestreet" && !Util.HasLifestreetAds()) ||
                (network == "admob" && !Util.HasAdMobAds()))
            {
                usedNetwork = false;
            }

            // If we have a network, set up its preload state.
            // If not, bump the index and try checking again with AttemptPreloadAdState.
            if (usedNetwork)
            {
                // Only applovin, admob and chartboost can preload; other names that pass the
                // availability check, such as lifestreet or amazon, are skipped through the
                // default case.
                switch (network)
                {
                    case "applovin":
                        StateMachine.TransitionTo(new PreloadAppLovinAdState(Placement, FillIndex));
                        break;
                    case "admob":
                        StateMachine.TransitionTo(new PreloadAdmobAdState(Placement, FillIndex));
                        break;
                    case "chartboost":
                        StateMachine.TransitionTo(new PreloadChartboostAdState(Placement, FillIndex));
                        break;
                    default:
                        // Each skip enters a fresh state at the next index, so the chain ends once
                        // the index reaches Networks.Count.
                        StateMachine.TransitionTo(new AttemptPreloadAdState(Placement, FillIndex + 1));
                        break;
                }
            }
            else
            {
                StateMachine.TransitionTo(new AttemptPreloadAdState(Placement, FillIndex + 1));
            }
        }
        else
        {
            StateMachine.TransitionTo(new PreloadFailedAdState());
        }
    }
}
