/*
 * Writes the granted module's Credits and VIPPoints values into the panel's texts, skipping any
 * text left unassigned.
 */
using UnityEngine;

/// <summary>
/// The purchase executor's success panel, showing what the package granted.
/// </summary>
public class PurchaseCelebrationDialog : MonoBehaviour
{
	public tk2dTextMesh CreditsText;
	public tk2dTextMesh VIPPointsText;
	public tk2dUIItem CloseButton;

	public void SetData(IPackageModule granted)
	{
		if (CreditsText != null)
		{
			CreditsText.text = "+" + Astro.Util.CreditFormat(granted.GetGrantValue("Credits"));
		}
		if (VIPPointsText != null)
		{
			double vipPoints = granted.GetGrantValue("VIPPoints");
			// With no VIP points granted the line is hidden, though its text is still set.
			VIPPointsText.gameObject.SetActive(vipPoints > 0);
			// Grouped with no decimals, so 1500 shows as "+1,500 VIP" in an English culture.
			VIPPointsText.text = string.Format("+{0:n0} VIP", vipPoints);
		}
	}
}
