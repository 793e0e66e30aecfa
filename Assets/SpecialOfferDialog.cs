/*
 * Shows one special offer. LoadSpecialOfferDialog optionally downloads the offer image, creates
 * the dialog from the offer's prefab, initializes it and queues it. Initialize resolves the
 * package by name and fills in the discount, credits and was/now prices, either split into dollars
 * and cents or through the offer's format strings. It then plays a scale-in unless the base
 * animates, and swaps in the downloaded image. A purchase queues a PurchaseExecutor. Close records
 * LastViewed, raises OnClosed, closes, and logs a cancel.
 */
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using Engine.VIP.Data;
using UnityEngine;
using Assets.Payments;

public class SpecialOfferDialog : DialogView
{
	public event System.Action OnClosed;

	public Transform scaleRoot;

	public tk2dTextMesh PercentageDiscount;
	public tk2dUIItem CloseButton;
	public tk2dUIItem PurchaseButton;
	public tk2dTextMesh CreditAmount;
	public tk2dTextMesh WasDollarCost;
	public tk2dTextMesh WasCentCost;
	public tk2dTextMesh NowDollarCost;
	public tk2dTextMesh NowCentCost;
	public tk2dSprite OfferImage;
	public tk2dTextMesh PercentageDiscountShadow;
	public tk2dTextMesh NowDollarCostShadow;
	public tk2dTextMesh NowCentCostShadow;
	
	SpecialOffer CurrentOffer;
	System.Action ExternalOnPurchaseComplete;
	PurchasePackage Package;

	public static IEnumerator LoadSpecialOfferDialog(SpecialOffer offer)
	{
		var UI = FindObjectOfType<UILogic>();
		SpecialOfferDialog specialOfferInstance = null;
		
		// When the offer has an image URL, the dialog is created only if the download has no error
		// and yields a texture; otherwise nothing is queued.
		if (!String.IsNullOrEmpty(offer.ImageURL))
		{
			var www = new WWW(offer.ImageURL);
			yield return www;
			if (string.IsNullOrEmpty(www.error) && www.texture != null)
			{
				specialOfferInstance = UI.DialogManager.CreateDialog<SpecialOfferDialog>(offer.PrefabName);
				// No purchase callback is passed here, so dialogs loaded this way run nothing
				// extra on success.
				specialOfferInstance.Initialize(offer, null, www.texture);
			}
		}
		else
		{
			specialOfferInstance = UI.DialogManager.CreateDialog<SpecialOfferDialog>(offer.PrefabName);
			specialOfferInstance.Initialize(offer, null, null);
		}

		if (specialOfferInstance != null)
		{
            UI.DialogManager.Queue(specialOfferInstance, false);
		}
	}

	void Start()
	{
	}

	public void Initialize(SpecialOffer offer, System.Action onPurchaseComplete = null, Texture2D offerImageOverride = null)
	{
		CurrentOffer = offer;

		Package = PlatformConstants.PurchaseManager.GetPackageByName(offer.PackageName);
		if (Package == null)
        {
			Debug.LogError("Invalid package set in Special Offer: " + offer.PackageName);
			// Returning early leaves the purchase button unhooked and no view logged; the close
			// button still closes, and Close still logs a cancel for the offer.
			CloseButton.OnClick += CloseButton_OnClick;
			return;
		}

		if (PercentageDiscount != null && PercentageDiscount.gameObject != null)
		{
		    // The discount is floored, so 0.333 becomes "33" in both the label and its shadow.
		    PercentageDiscountShadow.text = PercentageDiscount.text = string.Format("{0:n0}", Mathf.Floor(CurrentOffer.PercentageDiscount * 100));
		}

        CloseButton.OnClick += CloseButton_OnClick;
		PurchaseButton.OnClick += PurchaseButton_OnClick;

        if (CreditAmount != null)
        {
            CreditAmount.text = string.Format("{0:n0}", Package.GetGrantValue("Credits"));
        }
        if (String.IsNullOrEmpty(offer.OldPriceFormat))
        {
            if (WasDollarCost != null)
            {
                // Splits the cent price: 1999 gives "$19" here and ".99" below.
                WasDollarCost.text = string.Format("${0:n0}", Mathf.Floor(Package.OriginalPrice / 100f));
            }
            if (WasCentCost != null && WasCentCost.gameObject != null)
            {
                // The "00" format pads the remainder, so a price of 1905 shows ".05".
                WasCentCost.text = string.Format(".{0:00}", (Package.OriginalPrice % 100));
            }
        }
        else
        {
            if (WasDollarCost != null)
            {
                // The offer's format receives the price in dollars, such as 19.99, and the cents
                // label is left unchanged.
                WasDollarCost.text = string.Format(offer.OldPriceFormat, Package.OriginalPrice / 100f);
            }
        }
        if (String.IsNullOrEmpty(offer.NewPriceFormat))
        {
            if (NowDollarCost != null)
            {
                NowDollarCost.text = string.Format("${0:n0}", Mathf.Floor(Package.Price / 100f));
                if (NowDollarCostShadow != null)
                {
                    NowDollarCostShadow.text = NowDollarCost.text;
                }
            }
            if (NowCentCost != null && NowCentCost.gameObject != null)
            {
                NowCentCost.text = string.Format(".{0:00}", (Package.Price % 100));
                if (NowCentCostShadow != null)
                {
                    NowCentCostShadow.text = NowCentCost.text;
                }
            }
        }
        else
        {
            if (NowDollarCost != null)
            {
                NowDollarCost.text = string.Format(offer.NewPriceFormat, Package.Price / 100f);
            }
        }

        // animateIn comes from the base class; this manual scale-in runs only when it is false.
        if (!animateIn)
        {
            Vector3 endScale = scaleRoot.localScale;
            scaleRoot.localScale = Vector3.zero;

            HOTween.To(scaleRoot, 0.5f,
                new TweenParms().Prop("localScale", endScale));
        }

		ExternalOnPurchaseComplete = onPurchaseComplete;

		if (offerImageOverride != null)
		{
			// Builds a one-sprite collection from the texture at 33 pixels per meter, anchored at
			// its center, and draws it at sorting order 3.
			tk2dSpriteCollectionData data = tk2dSpriteCollectionData.CreateFromTexture(offerImageOverride,
				tk2dSpriteCollectionSize.PixelsPerMeter(33),
				new string[] { "Image" }, new Rect[] { new Rect(0, 0, offerImageOverride.width, offerImageOverride.height) },
				new Vector2[] { new Vector2(offerImageOverride.width / 2.0f, offerImageOverride.height / 2.0f) });
			OfferImage.SetSprite(data, "Image");
			OfferImage.SortingOrder = 3;
			OfferImage.gameObject.SetActive(true);
		}

		StatsManager.Instance.LogEvent("offerDialogView", new Dictionary<string, object> { { "offerName", CurrentOffer.Key } }, false);
	}
	
	public void PurchaseButton_OnClick()
	{
		var UI = (UILogic)FindObjectOfType(typeof(UILogic));
        if (UI != null)
        {
			var executor = UI.DialogManager.CreateDialog<PurchaseExecutor>("PurchaseExecutor");
			var capturedGO = this.gameObject;
			executor.OnSuccess += () =>
			{
				if (capturedGO != null)
				{
					capturedGO.SetActive(false);
				}
                if(this.ExternalOnPurchaseComplete != null)
                {
                    this.ExternalOnPurchaseComplete();
                }
			};

            executor.OnClose += this.Close;
            // The package's name is passed where the sale dialog passes the sale key.
            executor.Init(Package, "SpecialOffer", Package.Name);

			UI.DialogManager.Queue(executor, true);
		}

		// The click is logged even when no UILogic was found.
		StatsManager.Instance.LogEvent("offerDialogClick", new Dictionary<string, object> { { "offerName", CurrentOffer.Key } }, false);
	}
    
    public override void Close()
	{
		// Stamped in UTC on every close, including the invalid-package path and a close from the
		// executor.
		CurrentOffer.LastViewed = DateTime.UtcNow;

        if (this.OnClosed != null)
        {
            this.OnClosed();
        }

        base.Close();
		
		StatsManager.Instance.LogEvent("offerDialogCancel", new Dictionary<string, object> { { "offerName", CurrentOffer.Key } }, false);
	}

    private void CloseButton_OnClick()
    {
        this.Close();
    }
}
