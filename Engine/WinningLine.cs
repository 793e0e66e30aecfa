/*
 * Records a payline win and finds which of its positioned symbols took part in the match.
 */
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public class WinningLine : Winning
    {
        //List of positions/symbols that makeup the payline match
        public Payline Payline { get; set; }
        public List<SymbolWithPosition> Symbols { get; set; }

        /// <summary>
        /// Keeps the line's order, and returns an empty list when Payout or Symbols is null.
        /// </summary>
        public List<SymbolWithPosition> GetWinningPaylineSymbols(bool allowWilds = true)
        {
            List<SymbolWithPosition> winningLineSymbols = new List<SymbolWithPosition>();
                        
            if (this.Payout != null && Symbols != null)
            {
                List<Symbol> matchingSymbols = this.Payout.GetMatchingSymbols();

                for (int i = 0; i < Symbols.Count; ++i)
                {
                    SymbolWithPosition lineSymbol = Symbols[i];
                    // A symbol counts if wilds are allowed and it is wild, or if its name matches
                    // one of the payout's matching symbols. With allowWilds false, a wild counts
                    // only when it is listed there by name.
                    if ((allowWilds && lineSymbol.Symbol.IsWild()) || (matchingSymbols.FirstOrDefault(m => m.Name == lineSymbol.Symbol.Name) != null))
                    {
                        winningLineSymbols.Add(lineSymbol);
                    }
                }
            }

            return winningLineSymbols;
        }
    }
}
