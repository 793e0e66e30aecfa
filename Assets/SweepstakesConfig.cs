/// <summary>
/// The credits given for registering an email address.
/// </summary>
public class SweepstakesConfig
{
	public int EmailCollectionReward { get; set; }
}
