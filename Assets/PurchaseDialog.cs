using System;
using System.Collections.Generic;
using Assets.Payments;
using UnityEngine;

/// <summary>
/// The purchase page dialog for one page of packages, opened by UILogic.ShowPurchaseDialog: a slot
/// for each of the page's packages, cheapest first, whose buy button runs PurchaseExecutor.
/// </summary>
public class PurchaseDialog : DialogView
{
	public tk2dUIItem CloseButton;
	// One slot per index; slots past the page's packages are hidden.
	public tk2dUIItem[] BuyButtons;
	public tk2dTextMesh[] CreditAmount;
	public tk2dTextMesh[] Price;

	public string PageName { get; private set; }
	public string Source { get; private set; }
	public string Detail { get; private set; }

	// Runs once a purchase from the page completes.
	private Action m_onComplete;

	void Awake()
	{
		if (CloseButton != null)
		{
			CloseButton.OnClick += Close;
		}
	}

	public void Init(string pageName, string source, string detail, Action onComplete)
	{
		PageName = pageName;
		Source = source;
		Detail = detail;
		m_onComplete = onComplete;

		List<PurchasePackage> packages = PlatformConstants.PurchaseManager.GetPackagesForPage(pageName, BuyButtons.Length);
		for (int i = 0; i < BuyButtons.Length; i++)
		{
			bool shown = i < packages.Count;
			BuyButtons[i].gameObject.SetActive(shown);
			CreditAmount[i].gameObject.SetActive(shown);
			Price[i].gameObject.SetActive(shown);
			if (!shown)
			{
				continue;
			}

			PurchasePackage package = packages[i];
			// The package's first grant: credits, or e.g. energy on EnergyPage.
			CreditAmount[i].text = Util.CreditFormat(package.CalculateAllResourcesGranted()[0].Count);
			// Prices are in cents, so 499 shows as "$4.99".
			Price[i].text = string.Format("${0:0.00}", package.Price / 100f);
			BuyButtons[i].OnClick += () => Buy(package);
		}
	}

	private void Buy(PurchasePackage package)
	{
		UILogic ui = FindObjectOfType<UILogic>();
		PurchaseExecutor executor = ui.DialogManager.CreateDialog<PurchaseExecutor>("PurchaseExecutor");
		if (executor == null)
		{
			return;
		}
		executor.Init(package, Source, Detail);
		executor.OnSuccess += m_onComplete;
		ui.DialogManager.Queue(executor, true);
	}
}
