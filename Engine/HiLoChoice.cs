/*
 * Lists a player's high or low guess, with None for no guess.
 */
namespace Engine
{
    public enum HiLoChoice
    {
        Low,
        Hi,
        None
    }
}
