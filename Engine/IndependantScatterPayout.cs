namespace Engine
{
    /// <summary>
    /// Pays once for every single cell that shows the symbol, wherever it lands.
    /// </summary>
    public class IndependantScatterPayout : Payout
    {
        public IndependantScatterPayout() : base() { }

        public string ScatterGroup { get; set; }

        public bool ScatterMatch(Symbol candidate)
        {
            return Symbol != null && candidate != null && candidate.Name == Symbol.Name;
        }
    }
}
