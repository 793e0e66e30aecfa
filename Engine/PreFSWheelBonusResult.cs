/*
 * Holds one wheel spin's outcome: the items picked this time and those eliminated before it.
 */
using System.Collections.Generic;

namespace Engine
{
    public class PreFSWheelBonusResult : SpinResult
    {
        public PreFSWheelBonusResult()
        {
        }

        public List<PreFSWheelResult> Selected { get; set; }
        public List<PreFSWheelResult> PreviouslyEliminated { get; set; }
    }
}
