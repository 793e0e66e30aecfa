namespace Engine
{
    /// <summary>
    /// A symbol together with the grid cell it sits in: x is the reel and y the row.
    /// </summary>
    public class SymbolWithPosition
    {
        public SymbolWithPosition()
        {
        }

        public Symbol Symbol { get; set; }
        public int x { get; set; }
        public int y { get; set; }
    }
}
