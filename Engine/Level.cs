namespace Engine
{
    /// <summary>
    /// One player level: the experience that reaches it, the quest experience rewards, and the
    /// credit bands that steer managed play.
    /// </summary>
    public class Level
    {
        public Level()
        {
        }

        public int LevelNum { get; set; }
        public double RequiredExp { get; set; }

        public double QuestSmallReward { get; set; }
        public double QuestMediumReward { get; set; }
        public double QuestLargeReward { get; set; }

        /// <summary>
        /// Credits at or below LowerBand count as low; above UpperBand as high, and above
        /// UpperBandOuter as far too high.
        /// </summary>
        public double LowerBand { get; set; }
        public double UpperBand { get; set; }
        public double UpperBandOuter { get; set; }
    }
}
