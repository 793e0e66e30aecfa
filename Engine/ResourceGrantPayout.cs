/*
 * Payout that ignores the bet, user, multiplier and options, always returning a new resource built
 * from RewardType and Amount.
 */
namespace Engine
{
	public class ResourceGrantPayout : Payout
	{
	
		public ResourceGrantPayout()
		{
		}

        public override Resource GetScaledPayout(double bet, User user, double multiplier, SpinOptions options = null)
        {
            return new Resource() { Name = RewardType, Count = Amount };
        }
    }
}
