/*
 * Pairs a machine name with the tier at which it unlocks.
 */
namespace Engine
{
    public class VIPLoungeConfig
    {
        public string MachineName { get; set; }

        public int UnlockTier { get; set; }
    }
}
