/// <summary>
/// The Google Play store key that billing starts with.
/// </summary>
public class GooglePaymentConfig
{
	public string StoreKey { get; set; }
}
