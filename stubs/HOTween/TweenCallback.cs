// Stand-in for the HOTween tween library: a tween's start and completion callback.
namespace Holoville.HOTween
{
    public delegate void TweenCallback();
}
