using System.Collections.Generic;

/// <summary>
/// A piggy bank the user can break open with a purchase; it is on offer while its conditions hold.
/// </summary>
public class PiggyBank
{
	public string Name { get; set; }
	public List<Condition> Conditions { get; set; }
}
