// Stand-in for UnityEngine.Random: a seedable, deterministic random source (fixed seed at start).
namespace UnityEngine
{
    public static class Random
    {
        static int _seed;
        static System.Random _random = new System.Random(0);

        public static int seed
        {
            get { return _seed; }
            set { _seed = value; _random = new System.Random(value); }
        }

        // 0..1 inclusive, as Unity.
        public static float value { get { return (float)(_random.Next(0, 16777217) / 16777216.0); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max is exclusive; when max <= min, min comes back as Unity's docs give for equal bounds.
        public static int Range(int min, int max) { return max > min ? _random.Next(min, max) : min; }
    }
}
