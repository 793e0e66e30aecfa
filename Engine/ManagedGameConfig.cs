namespace Engine
{
    /// <summary>
    /// Game-wide managed play settings. The band thresholds are spin counts spent outside a
    /// level's credit band before the result mode changes.
    /// </summary>
    public class ManagedGameConfig
    {
        public ManagedGameConfig()
        {
        }

        public bool NoExpOnSpin { get; set; }
        public double ManagedLowerBandThreshold { get; set; }
        public double ManagedUpperBandThreshold { get; set; }
        public int DailyChallengeRequiredNum { get; set; }
    }
}
