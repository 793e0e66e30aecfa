// Stand-in for the HOTween tween library: starts, steps and kills tweens on the engine's clock (UnityEngine.Time.time).
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        private static readonly List<ABSTweenComponent> s_running = new List<ABSTweenComponent>();

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            var tweener = new Tweener(target, duration, parms);
            tweener.Play();
            return tweener;
        }

        public static Tweener To(object target, float duration, string propName, object endValue)
        {
            return To(target, duration, new TweenParms().Prop(propName, endValue));
        }

        // Kills the given tween or sequence, or every tween of the given target.
        public static void Kill(object targetOrTween)
        {
            var component = targetOrTween as ABSTweenComponent;
            if (component != null)
            {
                component.Kill();
                return;
            }
            foreach (ABSTweenComponent running in s_running.ToArray())
            {
                running.KillTarget(targetOrTween);
            }
        }

        internal static void Add(ABSTweenComponent component)
        {
            StandInDriver.EnsureRunning();
            if (!s_running.Contains(component))
            {
                component.StartTime = Time.time;
                s_running.Add(component);
            }
        }

        internal static void Remove(ABSTweenComponent component)
        {
            s_running.Remove(component);
        }

        // Drops every tween, for a new engine world.
        internal static void Clear()
        {
            s_running.Clear();
        }

        // Called once a frame by StandInDriver.
        internal static void Step()
        {
            foreach (ABSTweenComponent component in s_running.ToArray())
            {
                if (!component.IsKilled && component.Update(Time.time - component.StartTime))
                {
                    s_running.Remove(component);
                }
            }
        }
    }
}
