namespace Engine
{
    /// <summary>
    /// Marks an achievement completed on the last spin; the next spin settles and removes it.
    /// </summary>
    public class AchievementCompleteBuff : Buff
    {
        public AchievementCompleteBuff()
        {
        }

        public Engine.Config.Achievement Achievement { get; set; }
    }
}
