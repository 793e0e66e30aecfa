namespace Engine.Machine
{
    /// <summary>
    /// The lobby prize wheel. Its spins are held as the user resource named SpinAmountKey.
    /// </summary>
    public class LobbyWheelMachine
    {
        public const string SpinAmountKey = "LobbyWheelSpins";
    }
}
