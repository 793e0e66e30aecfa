namespace Engine
{
    /// <summary>
    /// A super symbol of Size cells square coming down on reel ReelIndex.
    /// </summary>
    public class SuperSymbolAnticipationResult
    {
        public Symbol Symbol { get; set; }
        public int ReelIndex { get; set; }
        public int Size { get; set; }
    }
}
