using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// The visible grid, one ReelSymbols per reel, indexed [reel][row].
    /// </summary>
    public class MachineSymbols : List<ReelSymbols>
    {
        public MachineSymbols()
        {
        }
    }
}
