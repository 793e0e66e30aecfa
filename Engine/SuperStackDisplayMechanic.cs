namespace Engine
{
    /// <summary>
    /// Tells the display which symbol the super stacks show this spin.
    /// </summary>
    public class SuperStackDisplayMechanic : DisplayMechanic
    {
        public Symbol Symbol { get; set; }
    }
}
