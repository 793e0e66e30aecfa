using System;
using System.Collections.Generic;

public class SpecialOfferManager
{
	private static SpecialOfferManager instance;

	public static SpecialOfferManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SpecialOfferManager();
			}
			return instance;
		}
	}

	public List<SpecialOffer> Offers { get; private set; }

	public SpecialOfferManager()
	{
		Offers = new List<SpecialOffer>();
	}

	/// <summary>
	/// Replaces the offers with the config's list; ImageURL, the price formats and CooldownHours
	/// may be left out.
	/// </summary>
	public void ParseOffers(List<object> offersData)
	{
		Offers = new List<SpecialOffer>();
		foreach (Dictionary<string, object> offerData in offersData)
		{
			Offers.Add(new SpecialOffer
			{
				Key = offerData["Key"] as string,
				ImageURL = OptionalString(offerData, "ImageURL"),
				PrefabName = offerData["PrefabName"] as string,
				PackageName = offerData["PackageName"] as string,
				PercentageDiscount = Convert.ToSingle(offerData["PercentageDiscount"]),
				OldPriceFormat = OptionalString(offerData, "OldPriceFormat"),
				NewPriceFormat = OptionalString(offerData, "NewPriceFormat"),
				Trigger = offerData["Trigger"] as string,
				CooldownHours = offerData.ContainsKey("CooldownHours") ? Convert.ToSingle(offerData["CooldownHours"]) : 0f
			});
		}
	}

	/// <summary>
	/// The first offer for the trigger whose cooldown since it was last viewed has passed, or null.
	/// </summary>
	public SpecialOffer GetActiveOffer<TTrigger, TParams>(TParams triggerParams) where TParams : TriggerParams
	{
		return Offers.Find(offer => offer.Trigger == typeof(TTrigger).Name && DateTime.UtcNow - offer.LastViewed >= TimeSpan.FromHours(offer.CooldownHours));
	}

	private static string OptionalString(Dictionary<string, object> data, string key)
	{
		return data.ContainsKey(key) ? data[key] as string : null;
	}
}
