namespace Engine
{
    /// <summary>
    /// One payline: Mask marks the cells on the line and DisabledMask the cells that never count.
    /// </summary>
    public class Payline
    {
        public Payline(int reels, int rows)
        {
            Mask = new MachineMask(reels, rows);
            DisabledMask = new MachineMask(reels, rows);
        }

        public MachineMask Mask { get; set; }

        public MachineMask DisabledMask { get; set; }

        /// <summary>
        /// The symbols under the mask, reel by reel from left to right (top to bottom within a
        /// reel).
        /// </summary>
        public PaylineSymbols GetMaskedLine(MachineSymbols symbols)
        {
            PaylineSymbols line = new PaylineSymbols();
            line.Payline = this;

            for (int x = 0; x < Mask.Count && x < symbols.Count; x++)
            {
                for (int y = 0; y < Mask[x].Count && y < symbols[x].Count; y++)
                {
                    if (Mask[x][y])
                    {
                        line.Add(new SymbolWithPosition() { Symbol = symbols[x][y], x = x, y = y });
                    }
                }
            }

            return line;
        }
    }
}
