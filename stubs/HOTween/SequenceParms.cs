// Stand-in for the HOTween tween library: a sequence's settings.
namespace Holoville.HOTween
{
    public class SequenceParms
    {
        internal TweenCallback CompleteCallback;

        public SequenceParms OnComplete(TweenCallback callback)
        {
            CompleteCallback = callback;
            return this;
        }
    }
}
