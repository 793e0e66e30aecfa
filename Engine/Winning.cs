/*
 * A base win record: a payout and a multiplier that starts at 1.
 */
namespace Engine
{
    public class Winning
    {
        public Winning()
        {
            Multiplier = 1;
        }

        public Payout Payout { get; set; }

        public double Multiplier { get; set; }
    }
}
