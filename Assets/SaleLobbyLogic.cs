using UnityEngine;

/// <summary>
/// The sale banner of the lobby carousel: its button opens the sale page while a sale runs.
/// </summary>
public class SaleLobbyLogic : MonoBehaviour
{
	public tk2dUIItem SaleButton;

	void Start()
	{
		if (SaleButton != null)
		{
			SaleButton.OnClick += SaleButton_OnClick;
		}
	}

	private void SaleButton_OnClick()
	{
		UILogic ui = FindObjectOfType<UILogic>();
		if (ui == null || SaleManager.Instance.ActiveSale == null)
		{
			return;
		}
		SaleDialog dialog = ui.DialogManager.CreateDialog<SaleDialog>("SaleDialog");
		if (dialog != null)
		{
			ui.DialogManager.Queue(dialog, true);
		}
	}
}
