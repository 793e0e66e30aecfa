namespace Engine
{
    /// <summary>
    /// The machine level a spin reached, and the rewards granted for the levels gained.
    /// </summary>
    public class MachineLevelUp
    {
        public Engine.Config.MachineLevel Level { get; set; }
        public double GrantedWheelSpins { get; set; }
        public double GrantedCredits { get; set; }
    }
}
