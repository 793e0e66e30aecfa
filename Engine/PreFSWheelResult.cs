/*
 * One wheel slot: its bet multiplier, its base and retrigger weights, and its position among the
 * loaded rows.
 */
using System;

namespace Engine
{
	public class PreFSWheelResult
	{
		public float BetMultiplier;
        public float Weight;
        public float WeightForRetriggers;
        public int Index;

        public PreFSWheelResult()
        {

        }

    }
}
