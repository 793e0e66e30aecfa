/*
 * Presents the next VIP tier with its title, card art and bonuses, and sells it through the first
 * "VIPPage" package. Init reads that package and the tier above the user's current one to fill
 * labels and sprites. The buy button queues a PurchaseExecutor carrying OnPurchaseClose and
 * OnPurchaseComplete. The info button swaps this dialog for the VIP member dialog until that one
 * closes. View, cancel and click stats use offerName "VIPEducation".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VIPEducationDialog : DialogView
{
	public tk2dUIItem BuyButton;
	public tk2dUIItem CloseButton;
	public tk2dUIItem InfoButton;
	public tk2dTextMesh TitleText;
	public tk2dTextMesh DailyBonus;
	public tk2dTextMesh CreditPurchases;
	public tk2dTextMesh BonusCredits;
	public tk2dTextMesh Price;
	public tk2dSlicedSprite VIPCard;
	public tk2dSprite VIPCardIcon;

	public Action OnPurchaseClose;
	public Action OnPurchaseComplete;

	private PurchasePackage Offer;

	/// <summary>
	/// Button references are optional; only assigned ones get handlers.
	/// </summary>
	void Awake()
	{
		if (BuyButton != null)
		{
			BuyButton.OnClick += OkButton_OnClick;
		}
		if (CloseButton != null)
		{
			CloseButton.OnClick += CloseButton_OnClick;
		}
		if (InfoButton != null)
		{
			InfoButton.OnClick += InfoButton_OnClick;
		}
	}

	private void CloseButton_OnClick()
	{
		Close();

		StatsManager.Instance.LogEvent("offerDialogCancel", new Dictionary<string, object> {
			{ "offerName", "VIPEducation" }
		}, false, 0, false);
	}

	private void InfoButton_OnClick()
	{
		int tierIndex = VIPUserEx.CalculateVIPTier(UserManager.Instance.User);
		// True when the tier the user last saw differs from the current tier.
		bool viewAm = VIPUserEx.LastSeenVIPTier(UserManager.Instance.User) != tierIndex;

		UILogic UILogicObj = (UILogic) FindObjectOfType(typeof(UILogic));
		VIPMemberDialog dialog = UILogicObj.ShowVIPMemberDialog(viewAm, new Vector3(-340f, 220, 0), "vipEducation", VIPMemberDialog.AnimationType.Default, null, true); 
		if (dialog != null)
		{
			// Hidden only if the member dialog opened, and shown again from its close event.
			gameObject.SetActive(false);
			dialog.OnDialogClosed += delegate() {
				gameObject.SetActive(true);
			};
		}
	}

	public void Init()
	{
		List<PurchasePackage> offers = PlatformConstants.PurchaseManager.GetPackagesForPage("VIPPage", 1);
		if (offers != null && offers.Count > 0 )
		{
			Offer = offers[0];
			
			if (Offer != null && BonusCredits != null)
			{
				BonusCredits.text = "+" + Util.CreditFormat(Offer.GetGrantValue("Credits"));
			}

			VIPConfig c = PlatformConstants.GetConfig<VIPConfig>();
			// Current tier plus one, so every label and sprite describes the tier being sold.
			VIPTier nextTier = c.Tiers[VIPUserEx.CalculateVIPTier(UserManager.Instance.User) + 1];

			if (DailyBonus != null)
			{
				// Multiplier mode shows e.g. 2 as "2x"; otherwise e.g. 0.5 becomes "+50%".
				if (UserManager.Instance.GetDDEconStatus() != DDEconStatus.Off)
				{
					DailyBonus.text = nextTier.DailyBonusPercent + "x";
				}
				else
				{
					DailyBonus.text = "+" + 100 * nextTier.DailyBonusPercent + "%";
				}			
			}
			
			if (CreditPurchases != null)
			{
				// A fraction rounded to a whole percent: 0.25 gives "+25%".
				CreditPurchases.text = "+" + Mathf.Round(nextTier.CreditBonusPercent * 100) + "%";
			}
			
			if (Price != null)
			{
				// Price is in cents: 499 gives "ONLY $4.99".
				Price.text = "ONLY $" + Offer.Price / 100.0f;
			}
			
			if (TitleText != null)
			{
				// Text and sprite names come from the tier name: "Silver" gives "SILVER VIP!",
				// "SilverCardBg" and "Silver_small_icon", so those sprites must exist.
				TitleText.text = nextTier.Name.ToUpper() + " VIP!";
			}

			if (VIPCard != null)
			{
				VIPCard.SetSprite(nextTier.Name + "CardBg");
			}		
			
			if (VIPCardIcon != null)
			{
				VIPCardIcon.SetSprite(nextTier.Name + "_small_icon");
			}		

			StatsManager.Instance.LogEvent("offerDialogView", new Dictionary<string, object> {
				{ "offerName", "VIPEducation" }
			}, false, 0, false);
		}
		else
		{
			// With no packages, nothing is filled in and no view stat is logged.
			Offer = null;
		}
	}

	private void OkButton_OnClick()
	{
		UILogic UILogicObj = (UILogic) FindObjectOfType(typeof(UILogic));
        if (UILogicObj != null)
		{
			Assets.Payments.PurchaseExecutor executor = UILogicObj.DialogManager.CreateDialog<Assets.Payments.PurchaseExecutor>("PurchaseExecutor");
			executor.Init(Offer, "VIPEducation", string.Empty, true);
			executor.OnClose += OnPurchaseClose;
			executor.OnSuccess += OnPurchaseComplete;
			UILogicObj.DialogManager.Queue(executor, true);
		}
		
		Close();

		StatsManager.Instance.LogEvent("offerDialogClick", new Dictionary<string, object> {
			{ "offerName", "VIPEducation" }
		}, false, 0, false);
	}
}
