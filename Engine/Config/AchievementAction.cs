/*
 * Names the player actions an achievement can track, each with a fixed number.
 */
namespace Engine.Config
{
    public enum AchievementAction
    {
        Spin = 0,
        Collect = 1,
        Win = 2,
        FreeSpin = 3,
        FiveOfKind = 4,
        BigWin = 5,
        MegaWin = 6,
        EpicWin = 7
    }
}
