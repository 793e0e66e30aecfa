using UnityEngine;

/// <summary>
/// The purchase executor's message panel: waiting, success or error.
/// </summary>
public class PurchaseMessageDialog : MonoBehaviour
{
	public tk2dTextMesh Message;
	public tk2dUIItem CloseButton;

	// No close button while the purchase is under way.
	public void ShowWaiting()
	{
		Show("Processing your purchase...", false);
	}

	public void ShowSuccess()
	{
		Show("Thank you for your purchase!", true);
	}

	public void ShowError(string sku)
	{
		Show("The purchase of " + sku + " could not be completed.", true);
	}

	private void Show(string message, bool closable)
	{
		gameObject.SetActive(true);
		if (Message != null)
		{
			Message.text = message;
		}
		if (CloseButton != null)
		{
			CloseButton.gameObject.SetActive(closable);
		}
	}
}
