// Stand-in for the HOTween tween library: a tween that sets its target's members to their end values once its delay and duration have passed.
using System;
using System.Reflection;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
    public class Tweener : ABSTweenComponent
    {
        private readonly object m_target;
        private readonly float m_duration;
        private readonly TweenParms m_parms;
        private bool m_started;
        private bool m_applied;

        internal Tweener(object target, float duration, TweenParms parms)
        {
            m_target = target;
            m_duration = duration;
            m_parms = parms;
            loopType = parms.LoopKind;
        }

        internal override float Length
        {
            get { return m_parms.DelaySeconds + m_duration * Math.Max(m_parms.LoopCount, 1); }
        }

        /// <summary>
        /// End values are written in a single step once the delay and duration have passed, with no
        /// values in between, whereas HOTween moves the target toward them every frame.
        /// </summary>
        internal override bool Update(float elapsed)
        {
            // A tween whose target was destroyed dies with it.
            var unityTarget = m_target as UnityEngine.Object;
            if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
            {
                Kill();
                return false;
            }
            if (!m_started && elapsed >= m_parms.DelaySeconds)
            {
                m_started = true;
                if (m_parms.StartCallback != null)
                {
                    m_parms.StartCallback();
                }
            }
            if (IsKilled || elapsed < m_parms.DelaySeconds + m_duration)
            {
                return false;
            }
            if (!m_applied)
            {
                m_applied = true;
                foreach (var prop in m_parms.Props)
                {
                    SetEndValue(prop.Name, prop.EndValue, prop.IsRelative);
                }
            }
            // An endless loop keeps its end value and never completes.
            if (m_parms.LoopCount < 0 || elapsed < Length)
            {
                // With a finite loop count above one, the target stays at its end values until
                // Length has passed and the tween then completes, whereas HOTween would replay
                // every cycle.
                return false;
            }
            if (m_parms.CompleteCallback != null)
            {
                m_parms.CompleteCallback();
            }
            return true;
        }

        internal override void KillTarget(object target)
        {
            if (ReferenceEquals(m_target, target))
            {
                Kill();
            }
        }

        private void SetEndValue(string name, object endValue, bool isRelative)
        {
            var plugin = endValue as ABSTweenPlugin;
            object value = plugin != null ? plugin.EndValue : endValue;

            Type type = m_target.GetType();
            PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            FieldInfo field = property == null ? type.GetField(name, BindingFlags.Public | BindingFlags.Instance) : null;
            Type memberType = property != null ? property.PropertyType : field != null ? field.FieldType : null;
            // Members the target lacks, or cannot hold the end value (Euler angles for a
            // rotation), are left alone.
            if (memberType == null || (property != null && !property.CanWrite))
            {
                return;
            }
            if (isRelative)
            {
                object current = property != null ? property.GetValue(m_target) : field.GetValue(m_target);
                value = (dynamic)current + (dynamic)value;
            }
            if (!memberType.IsInstanceOfType(value))
            {
                if (!(value is IConvertible) || !typeof(IConvertible).IsAssignableFrom(memberType))
                {
                    return;
                }
                value = Convert.ChangeType(value, memberType);
            }

            if (property != null)
            {
                property.SetValue(m_target, value);
            }
            else
            {
                field.SetValue(m_target, value);
            }
        }
    }
}
