using System;
using System.Collections.Generic;

/// <summary>
/// The platform configs that the game config holds, one of each type, and the purchase manager.
/// </summary>
public static class PlatformConstants
{
	/// <summary>
	/// The app id sent to the receipt validators.
	/// </summary>
	public const string APP_PREFIX = "slots";

	private static readonly Dictionary<Type, object> s_configs = new Dictionary<Type, object>();
	private static PurchaseManager s_purchaseManager;

	public static PurchaseManager PurchaseManager
	{
		get
		{
			if (s_purchaseManager == null)
			{
				s_purchaseManager = new PurchaseManager();
			}
			return s_purchaseManager;
		}
	}

	/// <summary>
	/// The loaded config of that type, or null when the game config has none.
	/// </summary>
	public static T GetConfig<T>() where T : class
	{
		object config;
		return s_configs.TryGetValue(typeof(T), out config) ? (T)config : null;
	}

	/// <summary>
	/// Replaces every config with the given ones.
	/// </summary>
	public static void SetConfigs(IEnumerable<object> configs)
	{
		s_configs.Clear();
		foreach (object config in configs)
		{
			s_configs[config.GetType()] = config;
		}
	}
}
