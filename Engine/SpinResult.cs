/*
 * Holds what one spin produced as plain settable properties. The constructor creates the four
 * lists that gather winnings, display mechanics, respin landings and flush effects, so code can
 * add to them at once; every other property starts null, 0 or false until something assigns it.
 */
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// The outcome of a spin: the visible grid, its winnings, and what the view should play.
    /// </summary>
    public class SpinResult
    {
        public SpinResult()
        {
            Winnings = new List<Winning>();
            DisplayMechanics = new List<DisplayMechanic>();
            RespinSymbolLanding = new List<RespinData>();
            FlushVFXResults = new List<FlushVFXResult>();
        }

        public List<Winning> Winnings { get; set; }
        public List<DisplayMechanic> DisplayMechanics { get; set; }
        public List<RespinData> RespinSymbolLanding { get; set; }
        public List<FlushVFXResult> FlushVFXResults { get; set; }

        /// <summary>
        /// PositionShifts, FinalPositions and the two achievement lists are not created by the
        /// constructor, so they stay null on any result that never assigns them.
        /// </summary>
        public List<int> PositionShifts { get; set; }
        public List<int> FinalPositions { get; set; }
        public MachineSymbols MachineSymbols { get; set; }
        public bool IsLockedReelsLastSpin { get; set; }

        public Resource SpinCost { get; set; }
        public double SpinExp { get; set; }
        public MachineLevelUp MachineLevelUp { get; set; }
        public List<Engine.Config.Achievement> CompletedAchievements { get; set; }
        public List<Engine.Config.AchievementGroupReward> CompletedGroupAchievements { get; set; }

        public AnticipationResults AnticipationResults { get; set; }
        public HypeResults HypeResults { get; set; }

        /// <summary>
        /// Null when no multi scatter jackpot was won.
        /// </summary>
        public MultiScatterJackpotResult MultiScatterJackpotResult { get; set; }
    }
}
