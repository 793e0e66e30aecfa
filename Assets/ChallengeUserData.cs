/// <summary>
/// A user's standing in one challenge.
/// </summary>
public class ChallengeUserData
{
	public double Progress { get; set; }
	public bool Completed { get; set; }
	public bool Redeemed { get; set; }
}
