using UnityEngine;

/// <summary>
/// The lobby's buy buttons.
/// </summary>
public class PurchaseUILogic : MonoBehaviour
{
	public tk2dUIItem[] BuyButtons;

	// Shows or hides every buy button.
	public void ToggleBuyButtons(bool show)
	{
		if (BuyButtons == null)
		{
			return;
		}
		foreach (tk2dUIItem button in BuyButtons)
		{
			if (button != null)
			{
				button.gameObject.SetActive(show);
			}
		}
	}
}
