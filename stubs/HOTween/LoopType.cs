// Stand-in for the HOTween tween library: how a looping tween repeats.
namespace Holoville.HOTween
{
    public enum LoopType
    {
        Restart,
        Yoyo
    }
}
