using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Payments;
using Engine;

/// <summary>
/// The store's packages, the pages that show them, and the payment platform of the platform the
/// game runs on.
/// </summary>
public class PurchaseManager
{
	private readonly PaymentPlatform m_platform;

	public PurchaseManager()
	{
		Packages = new List<PurchasePackage>();
		Pages = new Dictionary<string, PackageDisplaySet>();

		switch (Util.GetPromoPlatform())
		{
			case Platform.IOS:
				m_platform = new IOSPaymentPlatform();
				break;
			case Platform.Web:
			case Platform.WebGL:
				m_platform = new FacebookPaymentPlatform();
				break;
			default:
				m_platform = new GooglePaymentPlatform();
				break;
		}
	}

	public List<PurchasePackage> Packages { get; private set; }
	public Dictionary<string, PackageDisplaySet> Pages { get; private set; }

	/// <summary>
	/// Replaces the packages with the config's list (see PurchasePackageFactory.BuildPackage) and
	/// asks the store for their products.
	/// </summary>
	public void ParsePackages(List<object> packagesData)
	{
		Packages = packagesData.Select(package => PurchasePackageFactory.BuildPackage((Dictionary<string, object>)package)).ToList();
		RetryInitPackages();
	}

	/// <summary>
	/// Replaces the pages with the config's: page name to a list of entries with PackageName,
	/// Priority and optional Conditions.
	/// </summary>
	public void ParsePages(Dictionary<string, object> pagesData)
	{
		Pages = new Dictionary<string, PackageDisplaySet>();
		foreach (var page in pagesData)
		{
			Pages[page.Key] = new PackageDisplaySet(((List<object>)page.Value).Cast<Dictionary<string, object>>().Select(entry => new DisplayPackage(
				entry["PackageName"] as string,
				Convert.ToInt32(entry["Priority"]),
				entry.ContainsKey("Conditions") ? Condition.ParseConditions(entry["Conditions"] as List<object>, "on package page " + page.Key) : new List<Condition>())));
		}
	}

	/// <summary>
	/// Once the config (with its experiments) and the user are loaded: the platform's start work,
	/// such as consuming purchases left over from an earlier session.
	/// </summary>
	public void DoGameStartActions()
	{
		m_platform.DoGameStartActions();
	}

	public PurchaseAttempt Purchase(PurchasePackage package, string source, string detail)
	{
		var attempt = new PurchaseAttempt { Package = package, Source = source, Detail = detail };
		m_platform.Purchase(attempt);
		return attempt;
	}

	public PurchasePackage GetPackageByName(string name)
	{
		return Packages.Find(package => package.Name == name);
	}

	public PurchasePackage GetPackageByPlatformId(string platformId)
	{
		return Packages.Find(package => package.PlatformId == platformId);
	}

	/// <summary>
	/// The page's valid packages, cheapest first, at most count of them (-1 for all); an unknown
	/// page has none. The package last bought is found by its price (the LastPurchase resource).
	/// </summary>
	public List<PurchasePackage> GetPackagesForPage(string page, int count)
	{
		PackageDisplaySet displaySet;
		if (!Pages.TryGetValue(page, out displaySet))
		{
			return new List<PurchasePackage>();
		}

		double lastPrice = UserManager.Instance.User.GetResource("LastPurchase").Count;
		DisplayPackage lastBought = displaySet.PotentialPackages.Find(entry =>
		{
			PurchasePackage package = GetPackageByName(entry.PackageName);
			return lastPrice > 0 && package != null && package.Price == lastPrice;
		});
		return displaySet.GetValidPackages(count, lastBought != null ? lastBought.PackageName : string.Empty)
			.Select(entry => GetPackageByName(entry.PackageName)).ToList();
	}

	/// <summary>
	/// Asks the store for the products of all packages; the platform calls it again when an
	/// answer comes back empty.
	/// </summary>
	public void RetryInitPackages()
	{
		m_platform.InitPackages(Packages.Select(package => package.PlatformId).ToArray());
	}
}
