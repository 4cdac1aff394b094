// Stand-in for Unity's Unity.Mathematics (float2, float3, int2, math; called members only).
#pragma warning disable CS8981 // math, float2... are Unity.Mathematics' names
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float2
    {
        public float x, y;

        public float2(float x, float y) { this.x = x; this.y = y; }

        public static float2 operator +(float2 a, float2 b) => new float2(a.x + b.x, a.y + b.y);
        public static float2 operator /(float2 a, float b) => new float2(a.x / b, a.y / b);
    }

    [Serializable]
    public struct float3
    {
        public float x, y, z;

        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public float2 xy => new float2(x, y);

        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator *(float3 a, float b) => new float3(a.x * b, a.y * b, a.z * b);
    }

    [Serializable]
    public struct int2
    {
        public int x, y;

        public int2(int x, int y) { this.x = x; this.y = y; }

        /// <summary>Each component truncated toward zero, as a float-to-int cast does.</summary>
        public static explicit operator int2(float2 v) => new int2((int)v.x, (int)v.y);
    }

    public static class math
    {
        public static double max(double a, double b) => a > b ? a : b;

        /// <summary>Clamps into [a, b] componentwise: max(a, min(b, x)).</summary>
        public static int2 clamp(int2 x, int2 a, int2 b)
            => new int2(Math.Max(a.x, Math.Min(b.x, x.x)), Math.Max(a.y, Math.Min(b.y, x.y)));
    }
}
