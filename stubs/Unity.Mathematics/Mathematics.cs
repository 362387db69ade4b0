// Stand-in for the Unity.Mathematics package: the float2/float3/float4 vectors and the math
// functions the scripts call, with the conversions to and from the engine's Vector types.
using System;
using UnityEngine;

namespace Unity.Mathematics
{
#pragma warning disable CS8981 // the package's own lower-case names
    public static class math
    {
        public static float abs(float x) => Math.Abs(x);
        public static float frac(float x) => x - (float)Math.Floor(x);
        public static float saturate(float x) => x < 0f ? 0f : x > 1f ? 1f : x;
        public static float lerp(float x, float y, float s) => x + s * (y - x);
        public static float smoothstep(float xMin, float xMax, float x)
        {
            float t = saturate((x - xMin) / (xMax - xMin));
            return t * t * (3f - 2f * t);
        }
        public static float2 min(float2 x, float2 y) => new float2(Math.Min(x.x, y.x), Math.Min(x.y, y.y));
        public static float2 max(float2 x, float2 y) => new float2(Math.Max(x.x, y.x), Math.Max(x.y, y.y));
    }

    [Serializable]
    public struct float2
    {
        public float x, y;
        public float2(float x, float y) { this.x = x; this.y = y; }
        public float2(float v) { x = v; y = v; }
        public float2(float2 xy) { x = xy.x; y = xy.y; }
        public static float2 operator +(float2 a, float2 b) => new float2(a.x + b.x, a.y + b.y);
        public static float2 operator *(float2 a, float2 b) => new float2(a.x * b.x, a.y * b.y);
        public static float2 operator *(float2 a, float b) => new float2(a.x * b, a.y * b);
        public static float2 operator /(float2 a, float2 b) => new float2(a.x / b.x, a.y / b.y);
        /// <summary>
        /// Only Vector2 to float2 converts implicitly here. The package also converts float2 back
        /// to Vector2 implicitly and turns a single float into a float2.
        /// </summary>
        public static implicit operator float2(Vector2 v) => new float2(v.x, v.y);
    }

    [Serializable]
    public struct float3
    {
        public float x, y, z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public float2 xy => new float2(x, y);
        public static implicit operator float3(Vector3 v) => new float3(v.x, v.y, v.z);
    }

    [Serializable]
    public struct float4
    {
        public float x, y, z, w;
        public float4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static implicit operator Vector4(float4 v) => new Vector4(v.x, v.y, v.z, v.w);
    }
}
