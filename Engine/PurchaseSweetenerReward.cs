/*
 * Reward type returned by purchase sweetener machines; it adds no data of its own.
 */
namespace Engine
{
	public class PurchaseSweetenerReward
{
	public PurchaseSweetenerReward()
	{
	}
}
}
