/*
 * Pairs a replay count with a chance value as plain settable doubles.
 */
namespace Engine
{
	public class ReplayPayout
	{
		public ReplayPayout()
		{
		}

		public double ReplayCount { get; set; }

		public double Chance { get; set; }
	}
}
