// Stand-in for the in-app billing plugin: a store product.
public class IAPProduct
{
    public string productId;
}
