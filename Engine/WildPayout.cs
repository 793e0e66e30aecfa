/*
 * Holds a wild's payout multiplier with its regular and mystery chances.
 */
namespace Engine
{
    public class WildPayout
    {
        public double Multiplier { get; set; }

        public double Chance { get; set; }

        public double MysteryChance { get; set; }
    }
}
