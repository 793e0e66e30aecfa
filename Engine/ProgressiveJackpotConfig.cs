/*
 * Holds the settings for a three-tier progressive jackpot: minimum bet, per-tier caps, reset
 * delays with deviations, and win chances. ProgressiveJackpotMachine reads Id, MinBet, the caps,
 * the chances and EnableScale. A tier whose cap is zero or less pays nothing even when its roll
 * hits. The three chances share a single roll in the order grand, major, mini, so their sum is the
 * chance that any tier hits. The cap-time constants are in seconds.
 */
namespace Engine
{
	public class ProgressiveJackpotConfig
	{
        public const double MiniJackpotCapTime = 3600; // 1 hour
        public const double MajorJackpotCapTime = 86400; // 1 day
        public const double GrandJackpotCapTime = 604800; // 1 week

        public ProgressiveJackpotConfig()
        {
        }

        public string Id { get; set; }

        public long MinBet { get; set; }

	    public long MiniJackpotCap { get; set; }

	    public long MiniResetDelay { get; set; }

	    public long MiniResetStandardDeviation { get; set; }

	    public long MajorJackpotCap { get; set; }

	    public long MajorResetDelay { get; set; }

	    public long MajorResetStandardDeviation { get; set; }

	    public long GrandJackpotCap { get; set; }

	    public long GrandResetDelay { get; set; }

	    public long GrandResetStandardDeviation { get; set; }

        public float MiniWinChance { get; set; }

        public float MajorWinChance { get; set; }

        public float GrandWinChance { get; set; }

        public float ResourceFlyoutChance { get; set; }

        public bool EnableScale { get; set; }
	}
}
