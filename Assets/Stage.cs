using System.Collections.Generic;

/// <summary>
/// A step of the new-user journey; the user is in it while its conditions hold.
/// </summary>
public class Stage
{
	public int ID { get; set; }
	public List<Condition> Conditions { get; set; }
}
