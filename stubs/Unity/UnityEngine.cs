// Stand-in for UnityEngine: Color, and a Mesh that only keeps the ranges it is handed; it renders nothing.
using System;
using Unity.Collections;
using Unity.Mathematics;

namespace UnityEngine
{
	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public enum MeshTopology
	{
		Triangles
	}

	public class Mesh
	{
		public float3[] vertices { get; private set; }
		public float3[] normals { get; private set; }
		//UV channel 0; the other channels are not kept
		public float4[] uv { get; private set; }
		public Color[] colors { get; private set; }
		public int[] triangles { get; private set; }

		private static T[] Copy<T>(NativeArray<T> data, int start, int length) where T : struct
		{
			var copy = new T[length];
			for (int i = 0; i < length; i++)
				copy[i] = data[start + i];
			return copy;
		}

		public void SetVertices(NativeArray<float3> data, int start, int length) => vertices = Copy(data, start, length);
		public void SetNormals(NativeArray<float3> data, int start, int length) => normals = Copy(data, start, length);
		public void SetColors(NativeArray<Color> data, int start, int length) => colors = Copy(data, start, length);

		public void SetUVs(int channel, NativeArray<float4> data, int start, int length)
		{
			if (channel == 0)
				uv = Copy(data, start, length);
		}

		/// <summary>
		/// Topology and submesh are ignored here and the indices replace one triangles array,
		/// unlike Unity, which stores them as the given submesh with that topology.
		/// </summary>
		public void SetIndices(NativeArray<ushort> data, int start, int length, MeshTopology topology, int submesh)
		{
			triangles = Array.ConvertAll(Copy(data, start, length), index => (int)index);
		}
	}
}
