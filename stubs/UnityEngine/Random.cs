// Stand-in for the Unity engine: random numbers.
namespace UnityEngine
{
    public static class Random
    {
        public static float Range(float min, float max)
        {
            return min + (float)System.Random.Shared.NextDouble() * (max - min);
        }

        // max is excluded; an empty range gives min.
        public static int Range(int min, int max)
        {
            return max <= min ? min : System.Random.Shared.Next(min, max);
        }
    }
}
