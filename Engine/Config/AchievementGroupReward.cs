namespace Engine.Config
{
    /// <summary>
    /// Paid once when every achievement of Group is complete. Type is "BonusBuff",
    /// "TimeAdjustment" or "Credits", and Amount is its value.
    /// </summary>
    public class AchievementGroupReward
    {
        public AchievementGroupReward()
        {
        }

        public int Group { get; set; }
        public string Type { get; set; }
        public double Amount { get; set; }
    }
}
