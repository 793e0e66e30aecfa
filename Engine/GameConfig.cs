using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Config;

namespace Engine
{
    /// <summary>
    /// Game-wide settings shared by every machine: player levels, bets, machine levels,
    /// achievements and progressive jackpots. Instance starts empty and is filled from the game
    /// config file.
    /// </summary>
    public class GameConfig
    {
        private static GameConfig instance;

        public static GameConfig Instance
        {
            get
            {
                if (instance == null)
                    instance = new GameConfig();
                return instance;
            }
            set { instance = value; }
        }

        public GameConfig()
        {
            Levels = new List<Level>();
            Bets = new List<Bet>();
            MachineLevels = new List<MachineLevel>();
            Achievements = new List<Achievement>();
            AchievementGroupRewards = new List<AchievementGroupReward>();
            ProgressiveJackpotConfigs = new List<ProgressiveJackpotConfig>();
            ManagedGameConfig = new ManagedGameConfig();
        }

        public List<Level> Levels { get; set; }

        /// <summary>
        /// Global bets; each is open from its MinLevel upwards.
        /// </summary>
        public List<Bet> Bets { get; set; }

        /// <summary>
        /// In level order, so the entry after level n is at index n.
        /// </summary>
        public List<MachineLevel> MachineLevels { get; set; }

        public List<Achievement> Achievements { get; set; }
        public List<AchievementGroupReward> AchievementGroupRewards { get; set; }
        public List<ProgressiveJackpotConfig> ProgressiveJackpotConfigs { get; set; }
        public ManagedGameConfig ManagedGameConfig { get; set; }

        public static string GetMachineXPResourceKey(string machineName)
        {
            return "MachineXP_" + machineName;
        }

        /// <summary>
        /// A progressive config belongs to the machine whose name is its Id.
        /// </summary>
        public ProgressiveJackpotConfig GetProgressiveConfigForMachine(string machineName)
        {
            return ProgressiveJackpotConfigs.Find(c => c.Id == machineName);
        }

        public bool HasProgressiveConfigForMachine(string machineName)
        {
            return GetProgressiveConfigForMachine(machineName) != null;
        }

        public List<Bet> GetBetsForLevel(int level)
        {
            return Bets.Where(b => b.MinLevel <= level).ToList();
        }

        public Level HighestLevel()
        {
            return Levels.OrderBy(l => l.LevelNum).LastOrDefault();
        }

        /// <summary>
        /// The achievements the user has not completed yet.
        /// </summary>
        public List<Achievement> GetActiveAchievements(User user)
        {
            return Achievements.Where(a => !user.Resources.ContainsKey(a.GetCompletionKey())).ToList();
        }

        public IEnumerable<Achievement> GetActiveAchievements(User user, int group)
        {
            return GetActiveAchievements(user).Where(a => a.Group == group);
        }

        /// <summary>
        /// The highest machine level whose RequiredXP for the rarity has been reached, else the
        /// first. A rarity outside the RequiredXP array reads its nearest end.
        /// </summary>
        public MachineLevel GetMachineLevelForXP(double xp, int rarity)
        {
            MachineLevel reached = MachineLevels.FirstOrDefault();
            foreach (MachineLevel level in MachineLevels)
            {
                int index = Math.Max(0, Math.Min(rarity - 1, level.RequiredXP.Length - 1));
                if (xp >= level.RequiredXP[index])
                {
                    reached = level;
                }
            }
            return reached;
        }
    }
}
