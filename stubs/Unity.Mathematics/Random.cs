// Stand-in for Unity.Mathematics' Random (Unity package com.unity.mathematics): a small xorshift32 generator
// held by value; its state advances inside the struct, so copies go their own way.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct Random
    {
        public uint state;

        public Random(uint seed)
        {
            if (seed == 0)
            {
                throw new ArgumentException("Seed must be non-zero");
            }
            state = seed;
            NextState();
        }

        uint NextState()
        {
            uint s = state;
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return s;
        }

        // Uniform in [0, max).
        public int NextInt(int max)
        {
            if (max < 0)
            {
                throw new ArgumentException("max must be positive");
            }
            return (int)(((ulong)NextState() * (ulong)max) >> 32);
        }
    }
}
