/*
 * On entry, records the failure in the throttles for the failed network index, then moves on to
 * AttemptFillAdState with the next index in the chain.
 */
using UnityEngine;
using Engine;

public class FillFailedAdState : AdState
{
    private int FailedIndex;

    public FillFailedAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback){
        FailedIndex = index;
    }

    public override void EnterState()
    {
        base.EnterState();

        UpdateThrottles(FailedIndex);

        // try next one in the chain
        StateMachine.TransitionTo(new AttemptFillAdState(Placement, FallbackPlacement, FailedIndex + 1));
    }
}
