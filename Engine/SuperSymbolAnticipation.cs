using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// Anticipates a super symbol placed this spin whose art or true symbol is one of Symbols.
    /// </summary>
    public class SuperSymbolAnticipation : Anticipation
    {
        public SuperSymbolAnticipation() { }

        /// <summary>
        /// Teased misses are anticipated too, since a tease should look like a hit until it
        /// lands. Super symbols left of StartOnReel are not anticipated.
        /// </summary>
        public bool IsAnticipated(MachineSymbols symbols, List<Buff> buffs, out int reel, out int size)
        {
            SuperSymbolVisualBuff buff = buffs.OfType<SuperSymbolVisualBuff>().FirstOrDefault(b => b.X >= StartOnReel && (Symbols.Contains(b.SuperSymbol) || Symbols.Contains(b.TrueSymbol)));
            reel = buff != null ? buff.X : -1;
            size = buff != null ? buff.Size : 0;
            return buff != null;
        }
    }
}
