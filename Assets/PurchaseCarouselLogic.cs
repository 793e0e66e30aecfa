using Assets.Payments;
using UnityEngine;

/// <summary>
/// A purchase banner of the lobby carousel: clicking it buys its package.
/// </summary>
public class PurchaseCarouselLogic : MonoBehaviour
{
	public PurchasePackage PurchasePackage;

	void Start()
	{
		tk2dUIItem button = GetComponent<tk2dUIItem>();
		if (button != null)
		{
			button.OnClick += Button_OnClick;
		}
	}

	private void Button_OnClick()
	{
		UILogic ui = FindObjectOfType<UILogic>();
		if (ui == null || PurchasePackage == null)
		{
			return;
		}
		PurchaseExecutor executor = ui.DialogManager.CreateDialog<PurchaseExecutor>("PurchaseExecutor");
		if (executor != null)
		{
			executor.Init(PurchasePackage, "LobbyCarousel");
			ui.DialogManager.Queue(executor, true);
		}
	}
}
