// Stand-in for Unity.Mathematics' math (Unity package com.unity.mathematics): the static functions the game
// calls on floats and float3s.
using System;

#pragma warning disable CS8981 // Unity.Mathematics names its types in lower case.

namespace Unity.Mathematics
{
    public static class math
    {
        public const float PI = 3.14159265358979323846f;

        public static float min(float a, float b) => MathF.Min(a, b);
        public static float max(float a, float b) => MathF.Max(a, b);
        public static float pow(float x, float y) => MathF.Pow(x, y);
        public static float length(float3 v) => MathF.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
        public static float distance(float3 a, float3 b) => length(b - a);

        // Unclamped: t outside [0, 1] extrapolates.
        public static float3 lerp(float3 a, float3 b, float t) => a + (b - a) * t;
    }
}
