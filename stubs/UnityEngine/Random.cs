// Stand-in for Unity's UnityEngine.Random: a pseudo-random source computed for real.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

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
