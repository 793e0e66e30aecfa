using System.Collections.Generic;
using System.Linq;

namespace Engine.Machine
{
    /// <summary>
    /// Chains lie on grid cells (Layout.Grid holds how many per cell). Each cell that is part of
    /// a line or scatter win breaks one of its chains.
    /// </summary>
    public class BreakingChainsSlotFeature : ISlotFeature
    {
        public BreakingChainsSlotFeature(ChainLayout layout)
        {
            Layout = layout;
        }

        public ChainLayout Layout { get; private set; }

        /// <summary>
        /// The first layout of the Chains sheet, or null when the machine has none.
        /// </summary>
        public static ChainLayout GetStartingLayout(SlotConfig config, BreakingChainsSlotFeatureParams featureParams)
        {
            return config.ChainConfigs != null && config.ChainConfigs.Count > 0 ? config.ChainConfigs[0] : null;
        }

        public void PreSpinUpdate(MachineSymbols visibleSymbols, User user)
        {
        }

        public void PostSpinUpdate(SpinResult spin, User user)
        {
            IEnumerable<SymbolWithPosition> cells = spin.Winnings.OfType<WinningLine>().SelectMany(w => w.GetWinningPaylineSymbols())
                .Concat(spin.Winnings.OfType<WinningScatter>().Where(w => w.Symbols != null).SelectMany(w => w.Symbols));

            // A cell in several wins still breaks only one chain per spin.
            foreach (var cell in cells.Select(c => new { c.x, c.y }).Distinct())
            {
                if (Layout.Grid[cell.x][cell.y] > 0)
                    Layout.Grid[cell.x][cell.y]--;
            }
        }
    }
}
