/// <summary>
/// The Lifestreet web ad ids.
/// </summary>
public class LifestreetConfig
{
	public string SiteId { get; set; }
	public string SlotId { get; set; }
	public string AdKey { get; set; }
}
