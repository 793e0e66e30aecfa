using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// GetFeature and AddFeature only accept ISlotFeature implementations, such as
    /// WildBurstSlotFeature.
    /// </summary>
    public interface ISlotMachine
    {
        /// <summary>
        /// Returns the specifications of the machine
        /// </summary>
        SlotConfig Config { get; }

        /// <summary>
        /// Returns the bet resource name that the slot uses.
        /// </summary>
        string GetBetResourceName();

        /// <summary>
        /// Returns the bets available for a specific level
        /// </summary>
        List<Bet> GetBetsForLevel(int level);

        /// <summary>
        /// Returns whether the user can spin this machine
        /// </summary>
        bool CanSpin(double bet, User user);

        /// <summary>
        /// Performs a spin
        /// </summary>
        Spin Spin(double bet, User user, SpinOptions options);

        /// <summary>
        /// Returns the winning given the position indexes for each reel
        /// </summary>
        Winning[] GetWinningsForStop(List<int> finalPosition);

        /// <summary>
        /// Returns the name of the machine
        /// </summary>
        string GetMachineIdentifier();

        /// <summary>
        /// Returns a feature from the machine 
        /// </summary>
        T GetFeature<T>() where T : ISlotFeature;

        /// <summary>
        /// Adds a feature to the machine
        /// </summary>
        void AddFeature(ISlotFeature feature);
    }
}
