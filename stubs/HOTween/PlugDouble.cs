// Stand-in for the HOTween tween library: the plugin that tweens a double member.
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
    public class PlugDouble : ABSTweenPlugin
    {
        public PlugDouble(double endValue) : base(endValue)
        {
        }
    }
}
