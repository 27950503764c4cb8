// Stand-in for Unity's UnityEngine.Random: a pseudo-random source computed for real.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Random = new System.Random();

        // Unity's seed setter: the same seed gives the same draws (the tests start each game with one).
        public static void InitState(int seed)
        {
            s_Random = new System.Random(seed);
        }

        public static float Range(float min, float max)
        {
            return min + (float)s_Random.NextDouble() * (max - min);
        }

        // Integer range: min inclusive, max exclusive (min when max <= min).
        public static int Range(int min, int max)
        {
            return max <= min ? min : s_Random.Next(min, max);
        }
    }
}
