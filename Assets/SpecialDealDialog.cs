/*
 * Adds an optional countdown to the special-offer dialog. A static coroutine optionally downloads
 * the offer image, then creates the dialog from the offer's prefab, initializes it and queues it.
 * Initialize shows the timer only when the countdown flag is set, and Update ticks it each frame
 * while it is shown.
 */
using System;
using System.Collections;
using UnityEngine;
using Assets.Payments;

public class SpecialDealDialog : SpecialOfferDialog
{
    public CountdownTimer Timer;

    /// <summary>
    /// If an image URL is set but fails to load, no dialog is created or queued.
    /// </summary>
    public static new IEnumerator LoadSpecialDealDialog(SpecialOffer offer, System.Action onPurchaseComplete, bool showCountdown)
    {
        var UI = FindObjectOfType<UILogic>();
        SpecialDealDialog specialDealInstance = null;

        if (!string.IsNullOrEmpty(offer.ImageURL))
        {
            var www = new WWW(offer.ImageURL);
            // Yielding the WWW suspends the coroutine until the download ends, so callers must run
            // this with StartCoroutine.
            yield return www;
            if (string.IsNullOrEmpty(www.error) && www.texture != null)
            {
                specialDealInstance = UI.DialogManager.CreateDialog<SpecialDealDialog>(offer.PrefabName);
                specialDealInstance.Initialize(offer, onPurchaseComplete, www.texture, showCountdown);
            }
        }
        else
        {
            specialDealInstance = UI.DialogManager.CreateDialog<SpecialDealDialog>(offer.PrefabName);
            specialDealInstance.Initialize(offer, onPurchaseComplete, null, showCountdown);
        }

        if (specialDealInstance != null)
        {
            UI.DialogManager.Queue(specialDealInstance, false);
        }
    }

    public void Initialize(SpecialOffer offer, System.Action onPurchaseComplete = null, Texture2D offerImageOverride = null, bool SpecialDealCountdown = false)
    {
        // The base sets up package, buttons and prices; if it returns early on an unknown package,
        // the timer below is still configured.
        base.Initialize(offer, onPurchaseComplete, offerImageOverride);

        if (Timer != null && Timer.gameObject != null && SpecialDealCountdown == true)
        {
            Timer.gameObject.SetActive(true);
            // The cast assumes the user has a "SpecialDealEnd" date stored.
            Timer.SetEnd((DateTime)UserManager.Instance.User.GetDate("SpecialDealEnd"));
        }
        else if (Timer != null && Timer.gameObject != null)
        {
            // Hiding the timer here also stops Update from ticking it.
            Timer.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (Timer != null && Timer.gameObject != null && Timer.gameObject.activeSelf)
        {
            Timer.UpdateTimer();
        }
    }
}
