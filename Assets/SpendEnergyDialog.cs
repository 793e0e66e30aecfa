/*
 * Confirmation dialog for spending the resource named in ResourceConfig to unlock something. Init
 * stores the cost, stat key and callbacks, and picks eligible or "Not enough Energy!" text from
 * the balance at that moment. Buy checks the balance again when clicked. If the balance covers the
 * cost, it deducts the cost, tracks the outflow and calls onUnlock; otherwise it logs
 * "outOfEnergy" and opens the purchase dialog with onPurchaseComplete. Every Buy path ends by
 * closing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;

public class SpendEnergyDialog : DialogView
{
	public tk2dUIItem BuyButton;
	public tk2dUIItem CloseButton;
	public tk2dTextMesh Title;
	public tk2dTextMesh Body;
	public tk2dTextMesh ButtonText;

	private double m_unlockCost;
	private string m_statKey;

	Action m_onUnlock;
	Action m_onPurchaseComplete;

	/// <summary>
	/// Buttons are wired in Awake, so Init may be called any time after the dialog is instantiated.
	/// </summary>
	void Awake()
	{
		if (CloseButton != null)
		{
			CloseButton.OnClick += CloseButton_OnClick;
		}
		if (BuyButton != null)
		{
			BuyButton.OnClick += BuyButton_OnClick;
		}
	}

	private void CloseButton_OnClick()
	{
		Close();
	}

	private void BuyButton_OnClick()
	{
        ResourceConfig config = PlatformConstants.GetConfig<ResourceConfig>();
        // Without a ResourceConfig the dialog just closes, with no charge and no callback.
        if (config == null)
        {
            Close();
            return;
        }
        double currencyAmount = UserManager.Instance.User.GetResource(config.ResourceName).Count;
		// An equal balance is enough: with 50 and a cost of 30, the balance becomes 20.
		if (currencyAmount >= m_unlockCost)
		{
            UserManager.Instance.User.SetResource(config.ResourceName, currencyAmount - m_unlockCost);
            UserManager.Instance.User.Stats.TrackGenericOutflow(config.ResourceName, m_statKey, m_unlockCost);

			if (m_onUnlock != null)
			{
				m_onUnlock();
			}
		}
		else
		{
            StatsManager.Instance.LogEvent("outOfEnergy",
                new Dictionary<string, object> { { "current_wallet", currencyAmount },
                        { "attempted_spend_amount", m_unlockCost } }, false);
			var UI = FindObjectOfType<UILogic>();
			if (UI != null)
			{
				var purchaseName = config.PurchasePageName;
				UI.ShowPurchaseDialog(m_statKey, "", m_onPurchaseComplete, purchaseName);
			}
		}

		Close();
	}

	public void Init(double unlockCost, string statKey, string eligibleTitle, string eligibleBody, string ineligibleBody, Action onUnlock, Action onPurchaseComplete)
	{
		m_unlockCost = unlockCost;
		m_statKey = statKey;
		m_onUnlock = onUnlock;
		m_onPurchaseComplete = onPurchaseComplete;

        ResourceConfig config = PlatformConstants.GetConfig<ResourceConfig>();
        if (config != null && UserManager.Instance.User.GetResource(config.ResourceName).Count >= m_unlockCost)
		{
			if (Title != null)
			{
				Title.text = eligibleTitle;
			}
			if (Body != null)
			{
				Body.text = eligibleBody;
			}
			if (ButtonText != null)
			{
				// Shows the raw cost, so 30 becomes "30".
				ButtonText.text = m_unlockCost.ToString();
			}
		}
		else
		{
			if (Title != null)
			{
				Title.text = "Not enough Energy!";
			}
			if (Body != null)
			{
				// The ineligible body is a format string that receives the cost as {0}.
				Body.text = String.Format(ineligibleBody, m_unlockCost);
			}
			if (ButtonText != null)
			{
				ButtonText.text = "Buy";
			}
		}
	}
}
