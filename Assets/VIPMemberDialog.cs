using UnityEngine;

/// <summary>
/// Shows the user's VIP tier and its perks; UILogic.ShowVIPMemberDialog opens it.
/// </summary>
public class VIPMemberDialog : DialogView
{
	public enum AnimationType
	{
		// Scales in when shown.
		Default,
		// Appears at once.
		None
	}

	public tk2dTextMesh TierName;
	public tk2dTextMesh DailyBonus;
	public tk2dTextMesh CreditPurchases;
	// Marks a tier the user has not seen before.
	public GameObject NewTierBadge;
	public tk2dUIItem CloseButton;

	void Awake()
	{
		if (CloseButton != null)
		{
			CloseButton.OnClick += Close;
		}
	}

	public void Init(bool viewAm, Vector3 position, AnimationType animation)
	{
		transform.localPosition = position;
		animateIn = animation == AnimationType.Default;
		if (NewTierBadge != null)
		{
			NewTierBadge.SetActive(viewAm);
		}

		VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
		if (config == null || config.Tiers == null)
		{
			return;
		}
		int tierIndex = VIPUserEx.CalculateVIPTier(UserManager.Instance.User, config.Tiers);
		if (tierIndex < 0 || tierIndex >= config.Tiers.Count)
		{
			return;
		}
		VIPTier tier = config.Tiers[tierIndex];

		if (TierName != null)
		{
			TierName.text = tier.Name;
		}
		if (DailyBonus != null)
		{
			// As in the VIP offer dialogs: a multiplier under DDEcon, a percentage otherwise.
			if (UserManager.Instance.GetDDEconStatus() != DDEconStatus.Off)
			{
				DailyBonus.text = tier.DailyBonusPercent + "x";
			}
			else
			{
				DailyBonus.text = "+" + 100 * tier.DailyBonusPercent + "%";
			}
		}
		if (CreditPurchases != null)
		{
			CreditPurchases.text = "+" + Mathf.Round(tier.CreditBonusPercent * 100) + "%";
		}
	}
}
