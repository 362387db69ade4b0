// Stand-in for the Unity engine's Random: a seeded xorshift128 generator whose whole state can be
// saved and restored (Random.state), so a seeded run repeats.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] internal uint s0, s1, s2, s3;
        }

        static State s_State = Seeded(Environment.TickCount);

        static State Seeded(int seed)
        {
            // Spread the seed over the four words (splitmix-style) so nearby seeds differ.
            uint x = (uint)seed;
            uint Next() { unchecked { x += 0x9E3779B9u; uint z = x; z = (z ^ (z >> 16)) * 0x85EBCA6Bu; z = (z ^ (z >> 13)) * 0xC2B2AE35u; return z ^ (z >> 16); } }
            var s = new State { s0 = Next(), s1 = Next(), s2 = Next(), s3 = Next() };
            if ((s.s0 | s.s1 | s.s2 | s.s3) == 0) s.s0 = 1;
            return s;
        }

        static uint NextUInt()
        {
            unchecked
            {
                uint t = s_State.s0 ^ (s_State.s0 << 11);
                s_State.s0 = s_State.s1; s_State.s1 = s_State.s2; s_State.s2 = s_State.s3;
                s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
                return s_State.s3;
            }
        }

        public static State state { get => s_State; set => s_State = value; }
        public static void InitState(int seed) => s_State = Seeded(seed);

        /// <summary>A float in [0, 1] inclusive.</summary>
        public static float value => (NextUInt() & 0x7FFFFF) / (float)0x7FFFFF;

        /// <summary>A float in [min, max] inclusive.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>An int in [min, max) — max is exclusive; min when max &lt;= min.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            ulong span = (ulong)((long)maxExclusive - minInclusive);
            return (int)((long)minInclusive + (long)(NextUInt() % span));
        }
    }
}
