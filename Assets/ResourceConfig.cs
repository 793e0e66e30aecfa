/// <summary>
/// The secondary currency (such as "Energy") and the purchase page that sells it.
/// </summary>
public class ResourceConfig
{
	public string ResourceName { get; set; }
	public string PurchasePageName { get; set; }
}
