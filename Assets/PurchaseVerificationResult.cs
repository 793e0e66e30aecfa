/// <summary>
/// What a receipt validator said of a purchase: Unknown when it could not be asked.
/// </summary>
public enum PurchaseVerificationResult
{
	Unknown,
	Real,
	Fake
}
