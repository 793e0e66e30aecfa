using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One purchase of a package, pending until the payment platform answers. Only the first answer
/// counts, so a package is never granted twice.
/// </summary>
public class PurchaseAttempt
{
	public enum PurchaseState
	{
		Pending,
		Complete,
		Failed
	}

	public PurchasePackage Package { get; set; }
	public string Source { get; set; }
	public string Detail { get; set; }
	public PurchaseState State { get; private set; }
	/// <summary>
	/// What TriggerComplete granted, built before the grant; null until then.
	/// </summary>
	public IPackageModule Granted { get; private set; }

	/// <summary>
	/// Grants the package, saves the user and logs the purchase with the grants' stats.
	/// </summary>
	public void TriggerComplete()
	{
		if (State != PurchaseState.Pending)
		{
			return;
		}

		IPackageModule module = Granted = Package.BuildModule();
		module.Grant();
		UserManager.Instance.Save(true);

		Dictionary<string, object> stats = module.SendStats();
		stats["sku"] = Package.PlatformId;
		stats["price"] = Package.Price;
		stats["source"] = Source;
		stats["detail"] = Detail;
		StatsManager.Instance.LogEvent("purchase", stats);

		State = PurchaseState.Complete;
	}

	public void TriggerError(string error)
	{
		if (State != PurchaseState.Pending)
		{
			return;
		}

		Debug.Log("Purchase of " + Package.PlatformId + " failed: " + error);
		StatsManager.Instance.LogEvent("purchaseFailed", new Dictionary<string, object> { { "sku", Package.PlatformId }, { "source", Source }, { "error", error } });
		State = PurchaseState.Failed;
	}
}
