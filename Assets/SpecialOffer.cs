using System;

/// <summary>
/// A one-package offer shown when its trigger fires, at most once per cooldown. The price formats,
/// when set, take the price in dollars (e.g. "${0:0.00}").
/// </summary>
public class SpecialOffer
{
	public string Key { get; set; }
	public string ImageURL { get; set; }
	public string PrefabName { get; set; }
	public string PackageName { get; set; }
	/// <summary>
	/// A fraction, e.g. 0.5 shows as "50".
	/// </summary>
	public float PercentageDiscount { get; set; }
	public string OldPriceFormat { get; set; }
	public string NewPriceFormat { get; set; }
	/// <summary>
	/// The type name of the trigger that shows the offer, e.g. "BuyPageCancelTrigger".
	/// </summary>
	public string Trigger { get; set; }
	public float CooldownHours { get; set; }

	/// <summary>
	/// Kept in the user, so the cooldown holds across sessions; DateTime.MinValue when never viewed.
	/// </summary>
	public DateTime LastViewed
	{
		get
		{
			DateTime viewed;
			return UserManager.Instance.User.Dates.TryGetValue("OfferViewed_" + Key, out viewed) ? viewed : DateTime.MinValue;
		}
		set
		{
			UserManager.Instance.User.Dates["OfferViewed_" + Key] = value;
		}
	}
}
