/// <summary>
/// Fires when a purchase from the buy page has completed. Offers and incentives name a trigger by
/// its type name.
/// </summary>
public class BuyPageSuccessTrigger
{
}
