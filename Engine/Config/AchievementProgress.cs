/*
 * Lists the two ways an achievement's progress can change: increment or reset.
 */
namespace Engine.Config
{
    public enum AchievementProgress
    {
        Increment,
        Reset
    }
}
