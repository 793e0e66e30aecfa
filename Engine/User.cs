using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// A player's resources, buffs and spin settings. Flags, jackpot pools and jackpot session
    /// counts are kept as resources too, so everything that changes is in Resources.
    /// </summary>
    public partial class User
    {
        private const string EXP_RESOURCE = "Exp";
        private const string WIN_POINTS_RESOURCE = "WinPoints";

        public User()
        {
            Resources = new Dictionary<string, Resource>();
            BuffManager = new BuffManager();
            UserModHistory = new List<string>();
            Stats = new UserStats();
            BetMultiplier = 1;
        }

        public Dictionary<string, Resource> Resources { get; set; }
        public BuffManager BuffManager { get; set; }
        public List<string> UserModHistory { get; set; }
        public UserStats Stats { get; set; }

        public double BetAmount { get; set; }
        public double BetMultiplier { get; set; }
        public SpinResultMode ResultMode { get; set; }

        public double Credits
        {
            get { return GetResource(Resource.DEFAULT_CREDITS_RESOURCE).Count; }
            set { GetResource(Resource.DEFAULT_CREDITS_RESOURCE).Count = value; }
        }

        public double Exp
        {
            get { return GetResource(EXP_RESOURCE).Count; }
        }

        /// <summary>
        /// The highest configured level whose RequiredExp the user's Exp has reached, else the
        /// first level; null while no levels are configured.
        /// </summary>
        public Level Level
        {
            get
            {
                List<Level> levels = GameConfig.Instance.Levels;
                if (levels == null || levels.Count == 0)
                    return null;

                double exp = Exp;
                Level reached = levels.Where(l => l.RequiredExp <= exp).OrderBy(l => l.RequiredExp).LastOrDefault();
                return reached ?? levels.OrderBy(l => l.RequiredExp).First();
            }
        }

        /// <summary>
        /// Never returns null: a missing resource is added with a count of 0.
        /// </summary>
        public Resource GetResource(string name)
        {
            Resource resource;
            if (!Resources.TryGetValue(name, out resource))
            {
                resource = new Resource { Name = name, Count = 0 };
                Resources[name] = resource;
            }
            return resource;
        }

        /// <summary>
        /// Adds the signed delta.Count to the user's resource of the same name.
        /// </summary>
        public void UpdateResource(Resource delta)
        {
            GetResource(delta.Name).Count += delta.Count;
        }

        public void UpdateResources(List<Resource> deltas)
        {
            foreach (Resource delta in deltas)
            {
                UpdateResource(delta);
            }
        }

        /// <summary>
        /// Experience for one spin: the bet (already scaled by BetMultiplier) times expMultiplier,
        /// doubled while a DoubleExpBuff is held.
        /// </summary>
        public double GetExpRewardForSpin(double bet, double expMultiplier)
        {
            double exp = bet * expMultiplier;
            if (BuffManager.ActiveBuffs.Exists(b => b is DoubleExpBuff))
            {
                exp *= 2;
            }
            return exp;
        }

        /// <summary>
        /// Win points are an allowance of credits to be won; the credits in winnings use it up,
        /// down to 0.
        /// </summary>
        public void DrainWinPoints(List<Resource> winnings)
        {
            Resource winPoints = GetResource(WIN_POINTS_RESOURCE);
            if (winPoints.Count <= 0)
                return;

            double credits = winnings.Where(r => r.Name == Resource.DEFAULT_CREDITS_RESOURCE).Sum(r => r.Count);
            if (credits > 0)
            {
                winPoints.Count = winPoints.Count > credits ? winPoints.Count - credits : 0;
            }
        }

        /// <summary>
        /// The current pool of a progressive jackpot tier, as last stored for the config.
        /// </summary>
        public double GetJackpot(string configId, string tier)
        {
            return GetResource("Jackpot_" + configId + "_" + tier).Count;
        }

        /// <summary>
        /// Bonus sessions played on the machine since the tier was last won.
        /// </summary>
        public int GetJackpotSessions(string machine, string tier)
        {
            return (int)GetResource("JackpotSessions_" + machine + "_" + tier).Count;
        }

        public bool HasFlag(string flag)
        {
            return GetResource("Flag_" + flag).Count > 0;
        }

        public void SetFlag(string flag)
        {
            GetResource("Flag_" + flag).Count = 1;
        }
    }
}
