namespace Engine
{
    /// <summary>
    /// How likely a managed spin is to give Type in each result mode.
    /// </summary>
    public class SpinResultWeights
    {
        public ResultType Type { get; set; }
        public float DownWeight { get; set; }
        public float NeutralWeight { get; set; }
        public float UpWeight { get; set; }
    }
}
