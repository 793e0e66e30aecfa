// Stand-in for the HOTween tween library: easing curves (tweens jump to their end values, so the curve is not used).
namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInOutSine,
        EaseOutElastic,
        EaseInOutElastic
    }
}
