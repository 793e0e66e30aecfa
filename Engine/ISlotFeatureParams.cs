namespace Engine
{
    /// <summary>
    /// Marks the settings handed to SlotMachine for its optional features.
    /// </summary>
    public interface ISlotFeatureParams
    {
    }
}
