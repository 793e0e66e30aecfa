using System;

namespace Engine.Machine
{
    /// <summary>
    /// Awards the jackpot of the largest MatchCount reached by one scatter win, for bets of at
    /// least MinBet. With EnableScale the jackpot grows with the bet, as in
    /// ProgressiveJackpotMachine.
    /// </summary>
    public class MultiScatterJackpotMachine
    {
        public MultiScatterJackpotMachine(MultiScatterJackpotConfig inConfig)
        {
            Config = inConfig;
        }

        public MultiScatterJackpotConfig Config { get; private set; }

        public MultiScatterJackpotResult CalculateIfWinAMultiScatterJackpot(User user, SpinResult result, SlotConfig config)
        {
            if (user.BetAmount < Config.MinBet)
                return null;

            MultiScatterJackpotResult won = null;
            foreach (Winning w in result.Winnings)
            {
                WinningScatter scatter = w as WinningScatter;
                if (scatter == null || scatter.Symbols == null)
                    continue;

                for (int i = 0; i < Config.MatchCounts.Count; i++)
                {
                    if (scatter.Symbols.Count >= Config.MatchCounts[i] && (won == null || Config.MatchCounts[i] > Config.MatchCounts[won.JackpotIndex]))
                    {
                        won = new MultiScatterJackpotResult { JackpotIndex = i, MatchCount = scatter.Symbols.Count, Symbol = w.Payout.Symbol };
                    }
                }
            }

            return won;
        }

        public WinningJackpot CalculateJackpotWin(User user, SpinResult result)
        {
            MultiScatterJackpotResult won = result.MultiScatterJackpotResult;
            if (won == null)
                return null;

            // Example: a jackpot of 500 with MinBet 100 and a bet of 300 pays 1500.
            double scale = Config.EnableScale && Config.MinBet > 0 ? Math.Max(1, user.BetAmount / Config.MinBet) : 1;
            return new WinningJackpot(Config.Jackpots[won.JackpotIndex], won.MatchCount, won.Symbol, scale, "MultiScatterJackpot");
        }
    }
}
