using System;
using System.Collections.Generic;
using System.Globalization;

public class SaleManager
{
	private static SaleManager instance;

	public static SaleManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SaleManager();
			}
			return instance;
		}
	}

	public List<Sale> Sales { get; private set; }

	public SaleManager()
	{
		Sales = new List<Sale>();
	}

	/// <summary>
	/// The first sale whose window holds the current time, or null.
	/// </summary>
	public Sale ActiveSale
	{
		get
		{
			DateTime now = DateTime.UtcNow;
			return Sales.Find(sale => sale.Start <= now && now < sale.End);
		}
	}

	/// <summary>
	/// Replaces the sales with the config's list; Start and End are UTC dates such as
	/// "2026-12-24T18:00:00Z".
	/// </summary>
	public void ParseSales(List<object> salesData)
	{
		Sales = new List<Sale>();
		foreach (Dictionary<string, object> saleData in salesData)
		{
			Sales.Add(new Sale
			{
				Key = saleData["Key"] as string,
				PercentageDiscount = Convert.ToSingle(saleData["PercentageDiscount"]),
				TitleGraphicOverride = saleData["TitleGraphicOverride"] as string,
				Start = ParseDate(saleData["Start"] as string),
				End = ParseDate(saleData["End"] as string)
			});
		}
	}

	/// <summary>
	/// The time left, e.g. "05:09:03", with the days in front when there are any ("2d 05:09:03");
	/// empty once the sale has ended.
	/// </summary>
	public string FormatRemainingTime(Sale sale)
	{
		TimeSpan remaining = sale.End - DateTime.UtcNow;
		if (remaining <= TimeSpan.Zero)
		{
			return string.Empty;
		}
		string time = string.Format("{0:00}:{1:00}:{2:00}", remaining.Hours, remaining.Minutes, remaining.Seconds);
		return remaining.Days > 0 ? remaining.Days + "d " + time : time;
	}

	private static DateTime ParseDate(string date)
	{
		return DateTime.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
	}
}
