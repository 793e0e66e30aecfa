/// <summary>
/// The AdMob interstitial ids; a non-empty PlacementIdVariant is used instead of PlacementId.
/// </summary>
public class AdMobConfig
{
	public string PlacementId { get; set; }
	public string PlacementIdVariant { get; set; }
}
