// Stand-in for the in-app billing plugin: a Google Play purchase still owned (not yet consumed).
public class GooglePurchase
{
    public string productId;
    // The purchase data and its signature, for receipt verification.
    public string originalJson;
    public string signature;
}
