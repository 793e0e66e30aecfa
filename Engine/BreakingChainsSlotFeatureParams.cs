/*
 * Settings handed to SlotMachine for this optional feature; IsEnabled switches it on.
 */
namespace Engine
{
    public class BreakingChainsSlotFeatureParams : ISlotFeatureParams
    {
        public bool IsEnabled { get; set; }
    }
}
