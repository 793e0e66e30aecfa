/*
 * Shared preload step: it waits on one network listener, moving to PreloadCompletedAdState when
 * the ad fills, or back to AttemptPreloadAdState with the next index when it fails. ExitState
 * detaches both handlers, so a later event cannot move the machine again.
 */
using UnityEngine;
using Engine;


public class PreloadAdState : BaseState
{
    protected AdPlacement Placement;
    protected AdStatusListener Listener;
    protected int FillIndex;

    public PreloadAdState(AdPlacement placement, int index, AdStatusListener listener)
	{
        Placement = placement;
        Listener = listener;
        FillIndex = index;
    }
    public override void EnterState()
    {
        // Subscriptions come before Preload because Preload can raise fill synchronously when an
        // ad is already cached.
        Listener.OnAdFilled += Listener_OnAdFilled;
        Listener.OnAdFillFailed += Listener_OnAdFillFailed;

        Listener.Preload();

        base.EnterState();
    }

    void Listener_OnAdFillFailed()
    {
        // try next one in the chain
        StateMachine.TransitionTo(new AttemptPreloadAdState(Placement, FillIndex + 1));
    }

    void Listener_OnAdFilled()
    {
        StateMachine.TransitionTo(new PreloadCompletedAdState());
    }

    public override void ExitState()
    {
        Listener.OnAdFilled -= Listener_OnAdFilled;
        Listener.OnAdFillFailed -= Listener_OnAdFillFailed;
        base.ExitState();
    }
}
