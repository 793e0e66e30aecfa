namespace Engine
{
    /// <summary>
    /// Base of the data a spin hands to the display about special mechanics.
    /// </summary>
    public class DisplayMechanic
    {
    }
}
