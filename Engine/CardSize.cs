/*
 * Lists the size categories a card can take, including Empty.
 */
namespace Engine
{
    public enum CardSize
    {
        Empty,
        Single,
        Tall,
        Big,
        Deluxe,
        DeluxeSmall
    }
}
