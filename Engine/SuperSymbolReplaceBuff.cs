namespace Engine
{
    /// <summary>
    /// One cell under a super symbol, holding the true symbol it stands for.
    /// </summary>
    public class SuperSymbolReplaceBuff : StickySymbolBuff
    {
        public SuperSymbolReplaceBuff()
        {
        }
    }
}
