// Stand-in for the Unity engine: yielded by a coroutine to wait, checking once a frame, while the predicate holds.
using System;

namespace UnityEngine
{
    public sealed class WaitWhile
    {
        internal readonly Func<bool> Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            Predicate = predicate;
        }
    }
}
