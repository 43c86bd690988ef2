// Stand-in for Unity.Mathematics: the vector types and functions that NativeMesh calls.
using System;

namespace Unity.Mathematics
{
	public struct float3
	{
		public float x, y, z;

		public float3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static float3 operator +(float3 a, float3 b) => new float3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static float3 operator *(float3 a, float b) => new float3(a.x * b, a.y * b, a.z * b);
	}

	public struct float4
	{
		public static readonly float4 zero = new float4();

		public float x, y, z, w;

		public float4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	}

	public static class math
	{
		public const float PI = MathF.PI;

		public static float3 normalize(float3 v) => v * (1f / MathF.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z));
		public static float cos(float x) => MathF.Cos(x);
		public static float sin(float x) => MathF.Sin(x);
	}
}
