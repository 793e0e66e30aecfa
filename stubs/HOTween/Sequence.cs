// Stand-in for the HOTween tween library: tweens, intervals and callbacks run one after another.
using System.Collections.Generic;

namespace Holoville.HOTween
{
    public class Sequence : ABSTweenComponent
    {
        // Each part starts when the parts before it have finished.
        private readonly List<(float At, ABSTweenComponent Tween, TweenCallback Callback)> m_parts = new List<(float, ABSTweenComponent, TweenCallback)>();
        private readonly TweenCallback m_onComplete;
        private float m_length;
        private int m_next;

        public Sequence()
        {
        }

        public Sequence(SequenceParms parms)
        {
            m_onComplete = parms.CompleteCallback;
        }

        internal override float Length
        {
            get { return m_length; }
        }

        // The tween stops running by itself and runs as part of this sequence.
        public void Append(ABSTweenComponent tween)
        {
            HOTween.Remove(tween);
            m_parts.Add((m_length, tween, null));
            m_length += tween.Length;
        }

        public void AppendInterval(float duration)
        {
            m_length += duration;
        }

        public void AppendCallback(TweenCallback callback)
        {
            m_parts.Add((m_length, null, callback));
        }

        internal override bool Update(float elapsed)
        {
            while (m_next < m_parts.Count)
            {
                var part = m_parts[m_next];
                if (elapsed < part.At)
                {
                    return false;
                }
                if (part.Tween != null)
                {
                    // Each appended tween reaches its end values in one jump when its time is up,
                    // because the tweens here do not interpolate, whereas HOTween animates them
                    // across their place in the sequence.
                    if (!part.Tween.IsKilled && !part.Tween.Update(elapsed - part.At))
                    {
                        return false;
                    }
                }
                else
                {
                    part.Callback();
                }
                m_next++;
                if (IsKilled)
                {
                    return false;
                }
            }
            if (elapsed < m_length)
            {
                return false;
            }
            if (m_onComplete != null)
            {
                m_onComplete();
            }
            return true;
        }

        internal override void KillTarget(object target)
        {
            foreach (var part in m_parts)
            {
                if (part.Tween != null)
                {
                    part.Tween.KillTarget(target);
                }
            }
        }
    }
}
