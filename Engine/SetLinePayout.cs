namespace Engine
{
    using System.Collections.Generic;
    using System;

    /// <summary>
    /// Line payout that accepts any symbol from a named set at each position.
    /// </summary>
    public class SetLinePayout : LinePayout
    {
        protected List<Symbol> SetSymbols = null;
        public SetLinePayout() : base() { }
        /// <summary>
        /// Initializes the symbols in the payout.
        /// </summary>
        /// <param name="SymbolString">Format: symbol1:symbol2</param>
        /// <param name="PossibleSymbols"></param>
        public void PopulateSet(string SymbolString, List<Symbol> PossibleSymbols)
        {
            // Unmatched names are dropped. If none match, SetSymbols[0] throws.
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
            Symbol = SetSymbols[0];
        }

        public override bool SymbolTrueMatch(Symbol candidate, int reel)
        {
            // Matching is by name only and the reel index is not used, so every reel accepts the
            // same set.
            if (SetSymbols.Find(s => s.Name == candidate.Name) != null)
            {
                return true;
            }
            return false;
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
