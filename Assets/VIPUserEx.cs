using System.Collections.Generic;
using Engine;

public static class VIPUserEx
{
	public const string VIP_POINTS_RESOURCE = "VIPPoints";

	/// <summary>
	/// The tier from the configured VIPConfig, or 0 when there is none.
	/// </summary>
	public static int CalculateVIPTier(User user)
	{
		VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
		return config == null ? 0 : CalculateVIPTier(user, config.Tiers);
	}

	/// <summary>
	/// The index of the highest tier whose RequiredPoints the user's VIP points reach, else 0.
	/// </summary>
	public static int CalculateVIPTier(User user, List<VIPTier> tiers)
	{
		double points = user.GetResource(VIP_POINTS_RESOURCE).Count;
		int tier = 0;
		for (int i = 0; i < tiers.Count; i++)
		{
			if (points >= tiers[i].RequiredPoints)
			{
				tier = i;
			}
		}
		return tier;
	}

	public static int LastSeenVIPTier(User user)
	{
		return user.VIP.LastSeenTier;
	}
}
