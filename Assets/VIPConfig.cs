using System.Collections.Generic;

/// <summary>
/// The VIP tiers in ascending order; tier 0 is the tier every user starts in.
/// </summary>
public class VIPConfig
{
	public List<VIPTier> Tiers { get; set; } = new List<VIPTier>();
}
