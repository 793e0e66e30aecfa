namespace Engine
{
    /// <summary>
    /// Tells the view which symbol the SuperStack cells of reel ReelIndex show.
    /// </summary>
    public class SuperStackVisualBuff : Buff
    {
        public SuperStackVisualBuff()
        {
        }

        public int ReelIndex { get; set; }
        public Symbol StackedSymbol { get; set; }
    }
}
