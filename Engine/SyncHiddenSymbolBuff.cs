namespace Engine
{
    /// <summary>
    /// The symbol revealed under a SyncHidden cell.
    /// </summary>
    public class SyncHiddenSymbolBuff : StickySymbolBuff
    {
        public SyncHiddenSymbolBuff()
        {
        }
    }
}
