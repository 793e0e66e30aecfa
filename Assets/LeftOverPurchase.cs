using System.Collections.Generic;
using Engine;

/// <summary>
/// A paid store purchase not yet known to be consumed, kept in the user under its SKU so that the
/// grants can be rebuilt if the game stops before the purchase completes. Price is in cents.
/// </summary>
public class LeftOverPurchase
{
	public string Name { get; set; }
	public float Price { get; set; }
	public List<Resource> ResourceGrants { get; set; }
}
