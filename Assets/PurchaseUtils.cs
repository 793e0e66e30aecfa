using System;

public static class PurchaseUtils
{
	/// <summary>
	/// Grants are whole units; credits of 100 or more go to the nearest hundred, so a bonus
	/// percentage still gives a round amount (e.g. 52,350 becomes 52,400).
	/// </summary>
	public static float RoundCurrencyGrant(string currency, float amount)
	{
		if (currency == "Credits" && amount >= 100f)
		{
			return (float)Math.Round(amount / 100f, MidpointRounding.AwayFromZero) * 100f;
		}
		return (float)Math.Round(amount, MidpointRounding.AwayFromZero);
	}
}
