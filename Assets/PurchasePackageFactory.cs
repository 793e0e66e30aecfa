using System;
using System.Collections.Generic;
using System.Linq;
using Engine;

public static class PurchasePackageFactory
{
	/// <summary>
	/// Builds a package from its config entry: Name, PlatformId, Price and OriginalPrice in cents
	/// (OriginalPrice defaults to Price), and Modules, each with a Type key.
	/// </summary>
	public static PurchasePackage BuildPackage(Dictionary<string, object> packageData)
	{
		int price = Convert.ToInt32(packageData["Price"]);
		return new PurchasePackage
		{
			Name = packageData["Name"] as string,
			PlatformId = packageData["PlatformId"] as string,
			Price = price,
			OriginalPrice = packageData.ContainsKey("OriginalPrice") ? Convert.ToInt32(packageData["OriginalPrice"]) : price,
			Modules = ((List<object>)packageData["Modules"]).Select(module => BuildModuleData((Dictionary<string, object>)module)).ToList()
		};
	}

	/// <summary>
	/// Rebuilds an unconsumed store purchase with the exact grants recorded when it was bought.
	/// </summary>
	public static PurchasePackage BuildLeftOverPackage(string name, string sku, float price, List<Resource> grants)
	{
		return new PurchasePackage
		{
			Name = name,
			PlatformId = sku,
			Price = (int)price,
			OriginalPrice = (int)price,
			Modules = grants.Select(grant => (IModuleDataObject)new FixedCurrencyDataObject { Currency = grant.Name, Amount = (float)grant.Count }).ToList()
		};
	}

	public static IPackageModule BuildModules(List<IModuleDataObject> modules)
	{
		return new PackageModuleList(modules.Select(BuildModule).ToList());
	}

	private static IModuleDataObject BuildModuleData(Dictionary<string, object> moduleData)
	{
		string type = moduleData["Type"] as string;
		switch (type)
		{
			case FixedCurrencyDataObject.Type:
				return new FixedCurrencyDataObject
				{
					Currency = moduleData["Currency"] as string,
					Amount = Convert.ToSingle(moduleData["Amount"]),
					IncludeVIP = moduleData.ContainsKey("IncludeVIP") && Convert.ToBoolean(moduleData["IncludeVIP"])
				};
			case PiggyBankDataObject.Type:
				return new PiggyBankDataObject();
			default:
				throw new ArgumentException("Unknown package module type: " + type);
		}
	}

	/// <summary>
	/// A currency flagged IncludeVIP grows by the credit bonus of the user's VIP tier; the amount
	/// before the bonus is kept as the base.
	/// </summary>
	private static IPackageModule BuildModule(IModuleDataObject data)
	{
		if (data is PiggyBankDataObject)
		{
			return new PiggyBankModule();
		}

		var currency = (FixedCurrencyDataObject)data;
		float quantity = currency.IncludeVIP ? currency.Amount * (1f + VIPCreditBonus()) : currency.Amount;
		return new CurrencyModule(currency.Currency, quantity, currency.Amount);
	}

	/// <summary>
	/// A fraction, e.g. 0.1 for 10% more; 0 when no VIP tiers are configured.
	/// </summary>
	private static float VIPCreditBonus()
	{
		var vipConfig = PlatformConstants.GetConfig<VIPConfig>();
		if (vipConfig == null || vipConfig.Tiers.Count == 0)
		{
			return 0f;
		}
		return vipConfig.Tiers[VIPUserEx.CalculateVIPTier(UserManager.Instance.User, vipConfig.Tiers)].CreditBonusPercent;
	}
}
