using System.Collections.Generic;
using Engine;

/// <summary>
/// One part of what a purchase package grants.
/// </summary>
public interface IPackageModule
{
	double GetGrantValue(string resourceName);
	void Grant();
	/// <summary>
	/// Records the grant in the analytics and returns the stats it adds to the purchase event.
	/// </summary>
	Dictionary<string, object> SendStats();
	List<Resource> CalculateResourceGrants();
}
