/*
 * Defines the wheel's first-use tutorial kinds and the kinds of reward a wheel slot can grant.
 */
namespace Engine.Config
{
    public enum WheelFTUEType
    {
        Wheel,
        BonusGame
    }

    public enum WheelRewardType
    {
        BonusGame = 0,
        SmallCredit,
        MediumCredit,
        LargeCredit,
        MassiveCredit,
        PlayerXP,
        PlayerXP2,
        FreeSpin
    }
}
