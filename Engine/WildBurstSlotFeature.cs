/*
 * Stamps wild symbols over the visible grid before a spin and puts the covered symbols back in the
 * spin result afterwards. PreSpinUpdate draws a quantity from the weighted options and picks that
 * many different anchors by weight. It writes the replacement into every cell of the shape that
 * falls on the grid and remembers each overwritten symbol in ToSwap. PostSpinUpdate attaches the
 * display mechanic, writes the remembered symbols back and clears ToSwap, so each PreSpinUpdate
 * needs its PostSpinUpdate before the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Engine.Config;

namespace Engine
{
    public class WildBurstSlotFeature : ISlotFeature
    {
        public WildBurstSlotFeature(SlotConfig config)
        {
            this.Config = config;
            ToSwap = new List<SwappedSymbols>();
        }

        private SlotConfig Config { get; set; }

        private WildBurstDisplayMechanic DisplayMechanic { get; set; }

        private Random Rand = new Random();

        private List<SwappedSymbols> ToSwap { get; set; }

        public void PreSpinUpdate(MachineSymbols machineSymbols, User user)
        {
            // Select a number
            var options = new WeightedTable<WildBurstOption>(o => o.Weight, this.Config.WildBurstOptions);

            // A quantity of 0 clears the mechanic, so PostSpinUpdate adds nothing and leaves the
            // spin untouched.
            var option = options.Select(Rand.Next(options.Sum));
            if (option.Quantity == 0)
            {
                DisplayMechanic = null;
                return;
            }
            else
            {
                DisplayMechanic = new WildBurstDisplayMechanic();
            }

            // Find the Wild
            Symbol replacement = null;

            // An empty replacement setting means the first symbol of type Wild; otherwise symbol
            // names are compared without regard to case.
            if (String.IsNullOrEmpty(Config.WildBurstReplacementSymbol))
            {
                replacement = Config.Symbols.FirstOrDefault(s => s.Type == "Wild");
            }
            else
            {
                replacement = Config.Symbols.FirstOrDefault(s => s.Name.ToLower() == Config.WildBurstReplacementSymbol.ToLower());
            }

            if (replacement == null)
            {
                throw new Exception("No WildBurstReplacementSymbol defined in the machine tab and no wild symbol found");
            }
            DisplayMechanic.WildSymbol = replacement;
            DisplayMechanic.Shape = this.Config.WildBurstShape;

            // Find a position
            var positions = new WeightedTable<WildBurstPositionWeight>(w => w.Weight, this.Config.WildBurstPositionWeights);

            // Each anchor is removed once drawn, so a quantity of 3 uses three different anchors.
            for (int amount = 0; amount < option.Quantity; ++amount)
            {
                // To make sure we don't show the same pattern twice
                var position = positions.Select(Rand.Next(positions.Sum));
                positions.Remove(position);

                // Place the symbol(s)
                for (int y = 0; y < Config.WildBurstShape.Height; ++y)
                {
                    for (int x = 0; x < Config.WildBurstShape.Width; ++x)
                    {
                        Point point = new Point(position.X + x, position.Y + y);
                        // Cells off the shape's grid, or beyond the reel count or reel height, are
                        // skipped, so a shape near the edge is clipped: a 2x2 shape anchored on
                        // the last reel stamps only one column.
                        if (Config.WildBurstShape.Grid[x,y] && point.X < machineSymbols.Count && point.Y < machineSymbols[point.X].Count)
                        {
                            Symbol swapped = machineSymbols[point.X][point.Y];
                            machineSymbols[point.X][point.Y] = replacement;
                            // The point is stored as grid indices, reel then row, so the cell can
                            // be written back later.
                            ToSwap.Add(new SwappedSymbols { Point = point, Symbol = swapped });
                        }
                    }
                }

                // Add the point
                var anchor = new Point(position.X, position.Y);
                // The display receives the anchor, not each stamped cell.
                DisplayMechanic.Points.Add(anchor);
            }
        }

        public void PostSpinUpdate(SpinResult spin, User user)
        {
            // Show
            if (DisplayMechanic != null)
            {
                // Writing the remembered symbols into the spin puts back what the wilds replaced.
                // Last swap first, so a cell stamped by two shapes ends with its own symbol.
                spin.DisplayMechanics.Add(this.DisplayMechanic);
                foreach (var sym in Enumerable.Reverse(ToSwap))
                {
                    spin.MachineSymbols[sym.Point.X][sym.Point.Y] = sym.Symbol;
                }
            }

            // Clean up
            ToSwap.Clear();
        }

        /// <summary>
        /// One overwritten cell: its grid point and the symbol that was there before the wild.
        /// </summary>
        private class SwappedSymbols
        {
            public Symbol Symbol { get; set; }
            public Point Point { get; set; }
        }
    }
}
