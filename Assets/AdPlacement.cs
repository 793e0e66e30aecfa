using System.Collections.Generic;

/// <summary>
/// A point in the game where an ad may show. Networks are tried in order; Group names the
/// throttle the placement shares, and SaleCheck names a placement to try first.
/// </summary>
public class AdPlacement
{
	public string Name { get; set; }
	public string Group { get; set; }
	public List<string> Networks { get; set; } = new List<string>();
	public string SaleCheck { get; set; }
	public bool IsActive { get; set; }
	public bool IsSale { get; set; }
	public bool ShowToPayers { get; set; }
	public bool UseNetworkThrottle { get; set; }
}
