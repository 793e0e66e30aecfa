using System.Linq;

namespace Engine.Machine
{
    /// <summary>
    /// Fills a trophy bar per MachineProgression row: each landed trophy symbol adds one to the
    /// user resource GetProgressKey names, and a bar of NumTrophies starts over once full. Credits
    /// winnings are multiplied by the multiplier of the furthest multi-trophy location (a percent
    /// of the bar) that the bar has reached.
    /// </summary>
    public class MachineProgressionFeature : ISlotFeature
    {
        public MachineProgressionFeature(SlotConfig config)
        {
            Config = config;
        }

        private SlotConfig Config { get; set; }

        public static string GetProgressKey(string machineName, string symbolName)
        {
            return "MachineProgression_" + machineName + "_" + symbolName;
        }

        public void PreSpinUpdate(MachineSymbols visibleSymbols, User user)
        {
        }

        public void PostSpinUpdate(SpinResult spin, User user)
        {
            if (Config.MachineProgressionConfigs == null)
                return;

            foreach (MachineProgressionConfig trophy in Config.MachineProgressionConfigs.Where(t => t.NumTrophies > 0))
            {
                Resource progress = user.GetResource(GetProgressKey(Config.Name, trophy.SymbolName));
                progress.Count += spin.MachineSymbols.Sum(reel => reel.Count(s => s.Name == trophy.SymbolName));

                double percent = progress.Count * 100 / trophy.NumTrophies;
                double reached = -1;
                double multiplier = 1;
                for (int i = 0; i < trophy.MultiTrophyLocations.Count; i++)
                {
                    if (percent >= trophy.MultiTrophyLocations[i] && trophy.MultiTrophyLocations[i] > reached)
                    {
                        reached = trophy.MultiTrophyLocations[i];
                        multiplier = trophy.MultiTrophyMultipliers[i];
                    }
                }

                foreach (Winning w in spin.Winnings.Where(w => w.Payout.RewardType == "Credits"))
                {
                    w.Multiplier *= multiplier;
                }

                if (progress.Count >= trophy.NumTrophies)
                    progress.Count = 0;
            }
        }
    }
}
