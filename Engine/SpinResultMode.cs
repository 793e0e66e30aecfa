/*
 * Defines the spin result modes (neutral, down, up) and the view types.
 */
namespace Engine
{
    public enum SpinResultMode
    {
        Neutral,
        Down,
        Up
    }

    public enum ViewType
    {
        Legacy,
        Multi,
        Simple
    }
}
