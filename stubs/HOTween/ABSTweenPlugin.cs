// Stand-in for the HOTween tween library: a plugin end value, for value types the library does not tween by itself.
namespace Holoville.HOTween.Plugins.Core
{
    public abstract class ABSTweenPlugin
    {
        internal readonly object EndValue;

        protected ABSTweenPlugin(object endValue)
        {
            EndValue = endValue;
        }
    }
}
