// Stand-in for the HOTween tween library: a tween's settings, built fluently.
using System.Collections.Generic;

namespace Holoville.HOTween
{
    public class TweenParms
    {
        internal readonly List<(string Name, object EndValue, bool IsRelative)> Props = new List<(string, object, bool)>();
        internal float DelaySeconds;
        internal int LoopCount = 1;
        internal LoopType LoopKind;
        internal TweenCallback StartCallback;
        internal TweenCallback CompleteCallback;

        public TweenParms Prop(string propName, object endValue)
        {
            return Prop(propName, endValue, false);
        }

        public TweenParms Prop(string propName, object endValue, bool isRelative)
        {
            Props.Add((propName, endValue, isRelative));
            return this;
        }

        public TweenParms Delay(float delay)
        {
            DelaySeconds = delay;
            return this;
        }

        /// <summary>
        /// The ease type is dropped, since tweens here jump to their end values, whereas HOTween
        /// shapes the motion along the chosen curve.
        /// </summary>
        public TweenParms Ease(EaseType easeType)
        {
            return this;
        }

        // -1 loops forever.
        public TweenParms Loops(int loops)
        {
            LoopCount = loops;
            return this;
        }

        public TweenParms Loops(int loops, LoopType loopType)
        {
            // The loop type is only stored, and the tween still jumps to its end values once,
            // whereas HOTween replays each cycle, from the start for Restart or backwards for
            // Yoyo.
            LoopKind = loopType;
            return Loops(loops);
        }

        public TweenParms OnStart(TweenCallback callback)
        {
            StartCallback = callback;
            return this;
        }

        public TweenParms OnComplete(TweenCallback callback)
        {
            CompleteCallback = callback;
            return this;
        }
    }
}
