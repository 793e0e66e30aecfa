namespace Engine
{
    /// <summary>
    /// The value collected for a dynamic scatter, and the name of the scatter symbol it belongs to.
    /// </summary>
    public class DynamicScatterCFState
    {
        public double ScatterValue { get; set; }
        public string Symbol { get; set; }
    }
}
