/*
 * Supplies the configuration that names the resource spent per purchase sweetener spin, and a base
 * machine whose GetResult returns null unless overridden.
 */
namespace Engine
{
	public class PurchaseSweetenerBaseConfig : MachineConfig
	{
		public PurchaseSweetenerBaseConfig()
		{
		}

        public string BetResourceName { get; set; }
	}

    public class PurchaseSweetenerBaseMachine
    {
        public PurchaseSweetenerBaseMachine() { }

        public virtual PurchaseSweetenerReward GetResult() { return null; }
    }
}
