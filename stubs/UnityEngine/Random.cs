// Stand-in for UnityEngine.Random: a seedable xorshift128 generator; the same InitState seed
// always gives the same sequence of values.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint s_X;
        private static uint s_Y;
        private static uint s_Z;
        private static uint s_W;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            s_X = (uint)seed;
            s_Y = unchecked(s_X * 1812433253u + 1u);
            s_Z = unchecked(s_Y * 1812433253u + 1u);
            s_W = unchecked(s_Z * 1812433253u + 1u);
        }

        private static uint NextUInt()
        {
            uint t = s_X ^ (s_X << 11);
            s_X = s_Y;
            s_Y = s_Z;
            s_Z = s_W;
            s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
            return s_W;
        }

        /// <summary>
        /// A float in [0, 1], both ends included.
        /// </summary>
        public static float value
        {
            get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
        }

        /// <summary>
        /// A float in [minInclusive, maxInclusive].
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// <summary>
        /// An int in [minInclusive, maxExclusive); equal bounds give the bound, and reversed
        /// bounds give a value in (maxExclusive, minInclusive].
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                long span = (long)maxExclusive - minInclusive;
                return (int)(minInclusive + (long)(NextUInt() % (ulong)span));
            }
            if (minInclusive > maxExclusive)
            {
                long span = (long)minInclusive - maxExclusive;
                return (int)(minInclusive - (long)(NextUInt() % (ulong)span));
            }
            return minInclusive;
        }
    }
}
