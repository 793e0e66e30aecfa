/// <summary>
/// A local notification that a trigger schedules, to come DelayMinutes after the trigger fires.
/// </summary>
public class Incentive
{
	public string Key { get; set; }
	/// <summary>
	/// The type name of the trigger, e.g. "BuyPageSuccessTrigger".
	/// </summary>
	public string Trigger { get; set; }
	public float DelayMinutes { get; set; }
}
