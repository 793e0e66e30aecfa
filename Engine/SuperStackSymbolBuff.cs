namespace Engine
{
    /// <summary>
    /// The symbol shown on a SuperStack cell.
    /// </summary>
    public class SuperStackSymbolBuff : StickySymbolBuff
    {
        public SuperStackSymbolBuff()
        {
        }
    }
}
