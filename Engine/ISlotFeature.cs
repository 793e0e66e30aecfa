/*
 * Declares a slot feature's two hooks, one before a spin and one after it.
 */
namespace Engine
{
    public interface ISlotFeature
    {
        void PreSpinUpdate(MachineSymbols visibleSymbols, User user);
        void PostSpinUpdate(SpinResult spin, User user);        
    }
}
