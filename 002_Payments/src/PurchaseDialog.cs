using System;
using UnityEngine;

/// <summary>
/// The purchase page dialog for one page of packages, opened by UILogic.ShowPurchaseDialog.
/// </summary>
public class PurchaseDialog : DialogView
{
	public tk2dUIItem CloseButton;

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
	}
}
