/// <summary>
/// One VIP tier. The percents are fractions (0.25 is 25%); RequiredPoints is the VIPPoints
/// resource a user needs to reach the tier.
/// </summary>
public class VIPTier
{
	public string Name { get; set; }
	public double RequiredPoints { get; set; }
	public float DailyBonusPercent { get; set; }
	public float CreditBonusPercent { get; set; }
}
