using System;

namespace Engine
{
    /// <summary>
    /// Play statistics kept with the user.
    /// </summary>
    public class UserStats
    {
        public UserStats()
        {
        }

        public int HighRollerTotalSpins { get; set; }
        public int HighRollerTierSpins { get; set; }
        public DateTime? HighRollerTierStartDate { get; set; }
    }
}
