/*
 * Base for the ad-network listeners: each Raise method invokes its event only when something has
 * subscribed, and Preload does nothing here, so subclasses override it to start loading and later
 * report through these events.
 */
using UnityEngine;


public class AdStatusListener : MonoBehaviour
{
    public event System.Action OnAdFilled;
    public event System.Action OnAdFillFailed;
    public event System.Action OnAdComplete;
    public event System.Action OnPreloaded;
    public event System.Action OnClosed;

    public void RaiseAdFilled()
    {
        if (OnAdFilled != null) OnAdFilled();
    }

    public void RaiseAdFillFailed()
    {
        if (OnAdFillFailed != null) OnAdFillFailed();
    }

    public void RaiseOnAdComplete()
    {
        if (OnAdComplete != null) OnAdComplete();
    }

    public void RaiseOnPreloaded()
    {
        if (OnPreloaded != null) OnPreloaded();
    }

    public void RaiseOnClosed()
    {
        if (OnClosed != null) OnClosed();
    }

    public virtual void Preload()
    {

    }
}
