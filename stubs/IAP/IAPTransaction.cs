// Stand-in for the in-app billing plugin: the result of a purchase or consume call.
public class IAPTransaction
{
    public string ProductId { get; set; }
}
