using System.Collections.Generic;
using Engine;

/// <summary>
/// A package on sale in the store; prices are in cents. Its grants come from its modules, built
/// afresh on each use so they follow the user's VIP tier and piggy bank.
/// </summary>
public class PurchasePackage
{
	public string Name { get; set; }
	/// <summary>
	/// The store's SKU.
	/// </summary>
	public string PlatformId { get; set; }
	public int Price { get; set; }
	/// <summary>
	/// The price before a sale or offer, shown struck through.
	/// </summary>
	public int OriginalPrice { get; set; }
	public List<IModuleDataObject> Modules { get; set; }

	public double GetGrantValue(string resourceName)
	{
		return BuildModule().GetGrantValue(resourceName);
	}

	public List<Resource> CalculateAllResourcesGranted()
	{
		return BuildModule().CalculateResourceGrants();
	}

	public IPackageModule BuildModule()
	{
		return PurchasePackageFactory.BuildModules(Modules);
	}
}
