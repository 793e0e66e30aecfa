/*
 * Defines the callback for a resource change, which receives the old and new values.
 */
namespace Engine
{
    public delegate void ResourceChangedDelegate(double oldValue, double newValue); 
}
