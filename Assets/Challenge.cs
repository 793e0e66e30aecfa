/// <summary>
/// One challenge from the config: reach Target of its Goal to earn Reward credits. Repeatable
/// challenges are the daily ones; their progress starts again each day.
/// </summary>
public class Challenge
{
	public const string SpinsGoal = "Spins";
	public const string WinsGoal = "Wins";
	public const string PurchasesGoal = "Purchases";

	public string Key { get; set; }
	public bool Repeatable { get; set; }

	/// <summary>
	/// What counts: SpinsGoal (spins made), WinsGoal (credits won) or PurchasesGoal (purchases).
	/// </summary>
	public string Goal { get; set; }
	public double Target { get; set; }
	public double Reward { get; set; }

	/// <summary>
	/// The machine whose spins count; empty for any machine.
	/// </summary>
	public string Machine { get; set; }

	public string Description
	{
		get
		{
			switch (Goal)
			{
				case WinsGoal:
					return "Win " + Util.CreditFormat(Target) + " credits";
				case PurchasesGoal:
					return Target == 1 ? "Make a purchase" : "Make " + Target + " purchases";
				default:
					return "Spin " + Target + " times";
			}
		}
	}
}
