using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// The pre-free-spin wheel results already won, which later rolls skip.
    /// </summary>
    public class PreFSWheelBonusCFState
    {
        public PreFSWheelBonusCFState()
        {
            EliminatedResults = new List<PreFSWheelResult>();
        }

        public List<PreFSWheelResult> EliminatedResults { get; set; }
    }
}
