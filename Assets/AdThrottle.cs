/// <summary>
/// The least time between two ads of a placement group or network, in minutes.
/// </summary>
public class AdThrottle
{
	public string Name { get; set; }
	public double ThrottleTime { get; set; }

	/// <summary>
	/// The key in User.Dates of the last ad shown under this throttle.
	/// </summary>
	public string GetThrottleDateKey()
	{
		return "AdThrottle_" + Name;
	}
}
