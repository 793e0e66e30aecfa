// Stand-in for the Unity engine: the game clock, which Runtime advances by a fixed step each frame.
namespace UnityEngine
{
    public static class Time
    {
        internal const double Step = 1.0 / 30.0;

        // Seconds since Runtime.Reset, kept as a double so that many small steps do not drift.
        internal static double s_now;

        public static float time
        {
            get { return (float)s_now; }
        }

        public static float deltaTime
        {
            get { return (float)Step; }
        }
    }
}
