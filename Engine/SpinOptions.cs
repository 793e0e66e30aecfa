namespace Engine
{
    /// <summary>
    /// Settings for one spin. PRNG, when set, replaces the machine's own Random so a seeded run
    /// can be repeated. The CF state container carries feature state from spin to spin.
    /// </summary>
    public class SpinOptions
    {
        public SpinOptions()
        {
            ExpMultiplier = 1;
            CFStateContainer = new CFStateContainer();
        }

        public LCG PRNG { get; set; }
        public double LuckFactor { get; set; }
        public int RetryCount { get; set; }
        public double ExpMultiplier { get; set; }
        public CFStateContainer CFStateContainer { get; set; }
        public SlotMachine.ManagedMode Mode { get; set; }

        public bool Verbose { get; set; }
        public bool ManagedMode { get; set; }
        public bool IgnoreManagedBands { get; set; }
        public bool ProgressiveJackpotEnabled { get; set; }
        public bool FreeSpin { get; set; }
        public bool SimulationMode { get; set; }
    }
}
