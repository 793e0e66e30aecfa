/*
 * Pairs a sweetener configuration with the machine that produces its reward. CanSpin checks that
 * the user holds at least one unit of the bet resource. Spin deducts one unit through
 * UpdateResource with a count of -1, then returns whatever the machine's GetResult yields. Spin
 * does not call CanSpin itself, so callers check first.
 */
using System;

namespace Engine
{
	public class PurchaseSweetenerMachine
	{
		private PurchaseSweetenerBaseConfig config;
        private PurchaseSweetenerBaseMachine machine;

        public PurchaseSweetenerMachine(PurchaseSweetenerBaseConfig purchaseSweetenerConfig, PurchaseSweetenerBaseMachine purchaseSweetenerMachine)
		{
			config = purchaseSweetenerConfig;
            machine = purchaseSweetenerMachine;
        }

        public PurchaseSweetenerBaseConfig Config { get { return config; } }
        public PurchaseSweetenerBaseMachine Machine { get { return machine; } } 

        public bool CanSpin(User user)
        {
            Resource resource = user.GetResource(Config.BetResourceName);

            if (resource.Count < 1)
                return false;

            return true;
        }

        public PurchaseSweetenerReward Spin(User user)
        {
            user.UpdateResource(new Resource() { Name = Config.BetResourceName, Count = -1 });

            return Machine.GetResult();
        }
    }
}
