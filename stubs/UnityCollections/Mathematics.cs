// Stand-in for Unity's Unity.Mathematics (float2, float3, int2, math; called members only).
#pragma warning disable CS8981 // math, float2... are Unity.Mathematics' names
using System;
using UnityEngine;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float2 : IEquatable<float2>
    {
        public float x, y;

        public float2(float x, float y) { this.x = x; this.y = y; }

        public static float2 operator +(float2 a, float2 b) => new float2(a.x + b.x, a.y + b.y);
        public static float2 operator -(float2 a, float2 b) => new float2(a.x - b.x, a.y - b.y);
        public static float2 operator *(float2 a, float2 b) => new float2(a.x * b.x, a.y * b.y);
        public static float2 operator /(float2 a, float2 b) => new float2(a.x / b.x, a.y / b.y);
        public static float2 operator *(float2 a, float b) => new float2(a.x * b, a.y * b);
        public static float2 operator *(float a, float2 b) => b * a;
        public static float2 operator /(float2 a, float b) => new float2(a.x / b, a.y / b);
        public static float2 operator -(float2 a) => new float2(-a.x, -a.y);
        public static implicit operator float2(float v) => new float2(v, v);
        public static implicit operator float2(Vector2 v) => new float2(v.x, v.y);
        public static implicit operator Vector2(float2 v) => new Vector2(v.x, v.y);

        public bool Equals(float2 o) => x == o.x && y == o.y;
        public override bool Equals(object o) => o is float2 f && Equals(f);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"float2({x}f, {y}f)";
    }

    [Serializable]
    public struct float3 : IEquatable<float3>
    {
        public float x, y, z;

        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public float3(float2 xy, float z) : this(xy.x, xy.y, z) { }

        public float2 xy { get => new float2(x, y); set { x = value.x; y = value.y; } }

        public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator *(float3 a, float3 b) => new float3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float3 operator /(float3 a, float3 b) => new float3(a.x / b.x, a.y / b.y, a.z / b.z);
        public static float3 operator *(float3 a, float b) => new float3(a.x * b, a.y * b, a.z * b);
        public static float3 operator *(float a, float3 b) => b * a;
        public static float3 operator /(float3 a, float b) => new float3(a.x / b, a.y / b, a.z / b);
        public static float3 operator -(float3 a) => new float3(-a.x, -a.y, -a.z);
        public static implicit operator float3(float v) => new float3(v, v, v);
        public static implicit operator float3(Vector3 v) => new float3(v.x, v.y, v.z);
        public static implicit operator Vector3(float3 v) => new Vector3(v.x, v.y, v.z);

        public bool Equals(float3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is float3 f && Equals(f);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"float3({x}f, {y}f, {z}f)";
    }

    [Serializable]
    public struct int2 : IEquatable<int2>
    {
        public int x, y;

        public int2(int x, int y) { this.x = x; this.y = y; }

        /// <summary>Each component truncated toward zero, as a float-to-int cast does.</summary>
        public static explicit operator int2(float2 v) => new int2((int)v.x, (int)v.y);
        public static implicit operator int2(int v) => new int2(v, v);
        public static implicit operator float2(int2 v) => new float2(v.x, v.y);
        public static int2 operator +(int2 a, int2 b) => new int2(a.x + b.x, a.y + b.y);
        public static int2 operator -(int2 a, int2 b) => new int2(a.x - b.x, a.y - b.y);
        public static int2 operator *(int2 a, int2 b) => new int2(a.x * b.x, a.y * b.y);

        public bool Equals(int2 o) => x == o.x && y == o.y;
        public override bool Equals(object o) => o is int2 i && Equals(i);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"int2({x}, {y})";
    }

    public static class math
    {
        public static int min(int a, int b) => a < b ? a : b;
        public static int max(int a, int b) => a > b ? a : b;
        public static float min(float a, float b) => a < b ? a : b;
        public static float max(float a, float b) => a > b ? a : b;
        public static double min(double a, double b) => a < b ? a : b;
        public static double max(double a, double b) => a > b ? a : b;
        public static int2 min(int2 a, int2 b) => new int2(min(a.x, b.x), min(a.y, b.y));
        public static int2 max(int2 a, int2 b) => new int2(max(a.x, b.x), max(a.y, b.y));
        public static float2 min(float2 a, float2 b) => new float2(min(a.x, b.x), min(a.y, b.y));
        public static float2 max(float2 a, float2 b) => new float2(max(a.x, b.x), max(a.y, b.y));

        /// <summary>Clamps into [a, b] componentwise: max(a, min(b, x)).</summary>
        public static int clamp(int x, int a, int b) => max(a, min(b, x));
        public static float clamp(float x, float a, float b) => max(a, min(b, x));
        public static int2 clamp(int2 x, int2 a, int2 b) => max(a, min(b, x));
        public static float2 clamp(float2 x, float2 a, float2 b) => max(a, min(b, x));
    }
}
