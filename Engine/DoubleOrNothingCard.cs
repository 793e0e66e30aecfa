/*
 * Defines card suits and card colors for double or nothing, each with a None member.
 */
namespace Engine
{
    public enum DoubleOrNothingCard
    {
        Heart,
        Club,
        Spade,
        Diamond,
        None
    }

    public enum DoubleOrNothingColor
    {
        Red,
        Black,
        None
    }
}
