namespace Engine.Config
{
    /// <summary>
    /// One machine level. The arrays hold one value per machine rarity, at index rarity - 1.
    /// </summary>
    public class MachineLevel
    {
        public MachineLevel()
        {
        }

        public int Level { get; set; }
        public double[] RequiredXP { get; set; }
        public double[] LevelUpCreditReward { get; set; }
        public double[] LevelUpSpinReward { get; set; }
    }
}
