// Stand-in for the in-app billing plugin: a Google Play purchase still owned (not yet consumed).
public class GooglePurchase
{
    public string productId;
}
