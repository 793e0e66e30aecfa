using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One row of the FlushVFX sheet. A flush is a reel whose every enabled visible cell shows
    /// Symbol; each such reel gets a spawn datum covering its enabled rows.
    /// </summary>
    public class FlushVFXConfig
    {
        public FlushVFXConfig(Symbol symbol, string scatterBackground, string upIndicator)
        {
            Symbol = symbol;
            ScatterBackground = scatterBackground;
            UpIndicator = upIndicator;
            FlushSpawnData = new List<FlushSpawnDatum>();
        }

        public Symbol Symbol { get; private set; }
        public string ScatterBackground { get; private set; }
        public string UpIndicator { get; private set; }

        /// <summary>
        /// Data of the last CalculateFlush. Each call makes a new list, so a result that keeps the
        /// previous one is not changed.
        /// </summary>
        public List<FlushSpawnDatum> FlushSpawnData { get; private set; }

        /// <summary>
        /// Cells disabled on the payline do not count. Returns true when at least one reel is a
        /// flush.
        /// </summary>
        public bool CalculateFlush(MachineSymbols symbols, int rows, Payline payline)
        {
            FlushSpawnData = new List<FlushSpawnDatum>();

            for (int x = 0; x < symbols.Count; x++)
            {
                int top = -1;
                int bottom = -1;
                bool flush = true;
                for (int y = 0; y < rows && y < symbols[x].Count; y++)
                {
                    if (payline != null && payline.DisabledMask[x][y])
                        continue;

                    Symbol s = symbols[x][y];
                    if (s == null || s.Name != Symbol.Name)
                    {
                        flush = false;
                        break;
                    }

                    if (top < 0)
                        top = y;
                    bottom = y;
                }

                if (flush && top >= 0)
                {
                    FlushSpawnData.Add(new FlushSpawnDatum(Symbol, x, top, bottom - top + 1, 1));
                }
            }

            return FlushSpawnData.Count > 0;
        }
    }
}
