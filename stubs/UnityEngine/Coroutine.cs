// Stand-in for the Unity engine: a running coroutine. Yielding it waits until it has finished.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal bool Done;
        // The routine and the nested IEnumerators it is running, innermost on top.
        private readonly Stack<IEnumerator> m_running = new Stack<IEnumerator>();
        // What the routine waits for; null when it can go on.
        private Func<bool> m_ready;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Routine = routine;
            MethodName = methodName;
            m_running.Push(routine);
        }

        // Runs the routine until it waits for something not yet there, or ends.
        internal void Step()
        {
            while (!Done)
            {
                if (m_ready != null)
                {
                    if (!m_ready())
                    {
                        return;
                    }
                    m_ready = null;
                }
                IEnumerator current = m_running.Peek();
                bool more;
                try
                {
                    more = current.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    Done = true;
                    return;
                }
                if (Done)
                {
                    return;
                }
                if (!more)
                {
                    m_running.Pop();
                    Done = m_running.Count == 0;
                }
                else if (current.Current is IEnumerator)
                {
                    m_running.Push((IEnumerator)current.Current);
                }
                else
                {
                    m_ready = ReadyWhen(current.Current);
                }
            }
        }

        private static Func<bool> ReadyWhen(object yielded)
        {
            int frame = Runtime.Frame;
            if (yielded is WaitForSeconds)
            {
                double end = Time.s_now + ((WaitForSeconds)yielded).Seconds;
                return () => Runtime.Frame > frame && Time.s_now >= end - 1e-6;
            }
            if (yielded is WaitWhile)
            {
                Func<bool> predicate = ((WaitWhile)yielded).Predicate;
                return () => !predicate();
            }
            if (yielded is Coroutine)
            {
                var other = (Coroutine)yielded;
                return () => other.Done;
            }
            if (yielded is AsyncOperation)
            {
                var operation = (AsyncOperation)yielded;
                return () => operation.isDone;
            }
            if (yielded is WWW)
            {
                // A request finishes as soon as it is made.
                return () => true;
            }
            // null, or anything else: the next frame.
            return () => Runtime.Frame > frame;
        }
    }
}
