/*
 * Sells VIP membership. Init takes the first "VIPPage" package and fills the labels from the VIP
 * tier above the user's current one. The buy button hands that package to a queued
 * PurchaseExecutor, which receives OnPurchaseClose and OnPurchaseComplete. The info button hides
 * this dialog behind the VIP member dialog until that one closes. View, cancel and click each log
 * a stat with offerName "VIPBecomeMember".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VIPBecomeMemberDialog : DialogView
{
	public tk2dUIItem BuyButton;
	public tk2dUIItem CloseButton;
	public tk2dUIItem InfoButton;
	public tk2dTextMesh BonusCredits;

	public Action OnPurchaseClose;
	public Action OnPurchaseComplete;

	public tk2dTextMesh DailyBonus;
	public tk2dTextMesh CreditPurchases;
	public tk2dTextMesh Price;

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
			{ "offerName", "VIPBecomeMember" }
		}, false, 0, false);
	}

	private void InfoButton_OnClick()
	{
		int tierIndex = VIPUserEx.CalculateVIPTier(UserManager.Instance.User);
		// True when the tier the user last saw differs from the current tier.
		bool viewAm = VIPUserEx.LastSeenVIPTier(UserManager.Instance.User) != tierIndex;

		UILogic UILogicObj = (UILogic) FindObjectOfType(typeof(UILogic));
		VIPMemberDialog dialog = UILogicObj.ShowVIPMemberDialog(viewAm, new Vector3(-340f, 220, 0), "vipBecomeMember", VIPMemberDialog.AnimationType.Default, null, true); 
		if (dialog != null)
		{
			// Hidden only if the member dialog actually opened, and reactivated from that dialog's
			// close event.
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
			VIPConfig c = PlatformConstants.GetConfig<VIPConfig>();
			// Current tier plus one, so the labels describe the tier the purchase would reach.
			VIPTier nextTier = c.Tiers[VIPUserEx.CalculateVIPTier(UserManager.Instance.User) + 1];

			if (DailyBonus != null)
			{
				// Multiplier mode shows the raw value, e.g. 2 gives "2x"; otherwise the value is
				// shown as a percentage, e.g. 0.5 gives "+50%".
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
				CreditPurchases.text = "+" + Mathf.Round(nextTier.CreditBonusPercent * 100) + "%";
			}

			if (Price != null)
			{
				// Price is in cents: 499 gives "ONLY $4.99".
				Price.text = "ONLY $" + Offer.Price / 100.0f;
			}
			
			if (Offer != null && BonusCredits != null)
			{
				BonusCredits.text = "+" + Util.CreditFormat(Offer.GetGrantValue("Credits"));
			}

			StatsManager.Instance.LogEvent("offerDialogView", new Dictionary<string, object> {
				{ "offerName", "VIPBecomeMember" }
			}, false, 0, false);
		}
		else
		{
			// With no packages on the page, the labels keep their previous text and no view stat
			// is logged.
			Offer = null;
		}
	}

	private void OkButton_OnClick()
	{
		UILogic UILogicObj = (UILogic) FindObjectOfType(typeof(UILogic));
        if (UILogicObj != null)
		{
			Assets.Payments.PurchaseExecutor executor = UILogicObj.DialogManager.CreateDialog<Assets.Payments.PurchaseExecutor>("PurchaseExecutor");
			executor.Init(Offer, "VIPBecomeMember", string.Empty, true);
			executor.OnClose += OnPurchaseClose;
			executor.OnSuccess += OnPurchaseComplete;
			// The executor is queued before this dialog closes; the click stat is logged whether
			// or not UILogic was found.
			UILogicObj.DialogManager.Queue(executor, true);
		}
		
		Close();

		StatsManager.Instance.LogEvent("offerDialogClick", new Dictionary<string, object> {
			{ "offerName", "VIPBecomeMember" }
		}, false, 0, false);
	}
}
