/*
 * On entry, updates the throttles for the network that filled and returns the machine to Idle. It
 * then logs an "adPlacementFilled" event with the placement name, which is read after the
 * transition because the field stays set.
 */
using UnityEngine;
using Engine;
using System.Collections.Generic;

public class FillSuccessfullAdState : AdState
{
    private int SuccessIndex;

    public FillSuccessfullAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback){
        SuccessIndex = index;
    }

    public override void EnterState()
    {
        base.EnterState();

        UpdateThrottles(SuccessIndex);

        // return to Idle for next attempt
        StateMachine.TransitionTo(new IdleAdState());

        StatsManager.Instance.LogEvent("adPlacementFilled",
            new Dictionary<string, object>()
            {
                {"placement", Placement.Name}
            });

    }
}
