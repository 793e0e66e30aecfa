namespace Engine
{
    /// <summary>
    /// One row of the paytable screen. Experiment and Variant limit it to an experiment variant.
    /// </summary>
    public class PaytableEntry
    {
        public string Type { get; set; }
        public Symbol Symbol { get; set; }
        public string Image { get; set; }
        public string Text { get; set; }
        public string Experiment { get; set; }
        public int Variant { get; set; }
    }
}
