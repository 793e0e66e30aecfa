/*
 * Names the three kinds of wheel move that FindPositionWithinRange searches for.
 */
namespace Engine
{
    public enum StepType
    {
        Standard,
        WithinDeath,
        Death
    }
}
