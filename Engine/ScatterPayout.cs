namespace Engine
{
    using System.Collections.Generic;

    /// <summary>
    /// Scatter pays on a set of symbols found anywhere on the visible grid, not along a line.
    /// </summary>
    public class ScatterPayout : Payout
    {
        public string ScatterGroup { get; set; }
        protected List<Symbol> SetSymbols;

        public ScatterPayout()
            : base()
        {
        }

        /// <summary>
        /// Initializes the symbols in the payout.
        /// </summary>
        /// <param name="SymbolString">Format: symbol1:symbol2</param>
        /// <param name="PossibleSymbols"></param>
        public void PopulateSet(string SymbolString, List<Symbol> PossibleSymbols)
        {
            // Names in SymbolString that match no entry in PossibleSymbols are dropped without
            // error.
            SetSymbols = new List<Symbol>();
            var parts = SymbolString.Split(':');
            foreach (var part in parts)
            {
                var symbol = PossibleSymbols.Find(s => s.Name == part);
                if (symbol != null)
                {
                    SetSymbols.Add(symbol);
                }
            }
            // The first resolved name becomes the representative Symbol. If no name resolved,
            // indexing the empty list throws.
            Symbol = SetSymbols[0];
        }

        /// <summary>
        /// Gets the list of symbol matches if the machine symbols contains a match otherwise returns null.
        /// </summary>
        /// <param name="symbols">The machine symbols (will be 2 dimensional, 9x2, 9x13)</param>
        /// <param name="payline"></param>
        /// <returns></returns>
        public List<SymbolWithPosition> GetScatterMatches(MachineSymbols symbols, Payline payline = null)
        {
            List<SymbolWithPosition> matches = new List<SymbolWithPosition>();
            int x = 0;
            foreach (var reel in symbols)
            {
                int y = 0;
                foreach (var visibleSymbol in reel)
                {
                    // Matching is by name, so any symbol in the set counts. Null cells are
                    // skipped.
                    if (visibleSymbol != null && SetSymbols.Find(s => s.Name == visibleSymbol.Name) != null)
                    {
                        var m = new SymbolWithPosition();
                        m.Symbol = visibleSymbol;
                        m.x = x;
                        m.y = y;
                        // mask check
                        if (payline != null && payline.DisabledMask[x][y])
                        {
                            y++;
                            continue;
                        }
                        matches.Add(m);
                    }
                    y++;
                }
                x++;
            }

            // Pays only on exactly Count hits. One more or one fewer returns null.
            if (matches.Count == Count)
            {
                return matches;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Override of base get matching symbols, this is used to determine what symbols count for both scatter (a hype thing)
        /// Also used for wildcurrency rolls.
        /// </summary>
        /// <returns></returns>
        public override List<Symbol> GetMatchingSymbols()
        {
            return SetSymbols;
        }
    }
}
