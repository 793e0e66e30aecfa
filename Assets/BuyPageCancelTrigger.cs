/// <summary>
/// Fires when a purchase from the buy page fails or is cancelled. Offers and incentives name a
/// trigger by its type name.
/// </summary>
public class BuyPageCancelTrigger
{
}
