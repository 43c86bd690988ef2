/*
 * Builds mesh geometry in Unity native arrays and then copies it into a UnityEngine.Mesh.
 * Positions, normals, uv0 and colors are parallel arrays that share one vertex counter, and
 * indices sit in their own array with a separate counter. The shape helpers all go through
 * AddTriangle, which writes three vertices and three indices. Callers construct the mesh, add
 * shapes, call FillMesh, and then call Dispose.
 */
using System;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace Fennelia.MapGenerator.Utilities
{
	public struct NativeMesh : IDisposable
	{
		/// <summary>
		/// Slots 0 to 3 hold the vertex count, vertex capacity, index count and index capacity.
		/// Keeping the counts in a native buffer means copies of this struct share them.
		/// </summary>
		private NativeArray<ushort> _data;
		private NativeArray<float3> _vertices;
		private NativeArray<ushort> _triangles;
		private NativeArray<float3> _normals;
		private NativeArray<float4> _uv0;
		private NativeArray<Color> _colors;

		private readonly Allocator _allocator;

		/// <summary>
		/// Only positions are scaled, in AddVertex. Normals, UVs and colors are stored as given.
		/// </summary>
		private readonly float _scale;

		public ushort vertexCount
		{
			get { return _data[0]; }
			private set { _data[0] = value; }
		}

		public ushort vertexCountMax
		{
			get { return _data[1]; }
			private set { _data[1] = value; }
		}

		/// <summary>
		/// This counts indices, not triangles. For example, one AddQuad adds six vertices and
		/// raises this to 6.
		/// </summary>
		public ushort triangleCount
		{
			get { return _data[2]; }
			private set { _data[2] = value; }
		}

		public ushort triangleCountMax
		{
			get { return _data[3]; }
			private set { _data[3] = value; }
		}

		public NativeMesh(ushort maxVertices, Allocator allocator, float scale = 1.0f)
		{
			_allocator = allocator;
			_scale = scale;
			// The index array gets the same length as the vertex array. Each AddTriangle consumes
			// three slots in each, so both fill at the same rate.
			var maxTriangles = maxVertices;

			//Generic data, used to save current vertex/triangle count
			_data = new NativeArray<ushort>(4, allocator, NativeArrayOptions.ClearMemory);
			//List of vertices, this has to be used
			_vertices = new NativeArray<float3>(maxVertices, allocator, NativeArrayOptions.ClearMemory);
			//Indices
			_triangles = new NativeArray<ushort>(maxTriangles, allocator, NativeArrayOptions.ClearMemory);
			//Vertex normals, if needed
			_normals = new NativeArray<float3>(maxVertices, allocator, NativeArrayOptions.ClearMemory);
			_uv0 = new NativeArray<float4>(maxVertices, allocator, NativeArrayOptions.ClearMemory);
			//Vertex colors, if needed
			_colors = new NativeArray<Color>(maxVertices, allocator, NativeArrayOptions.ClearMemory);

			//Reset vertex count
			vertexCount = 0;
			vertexCountMax = maxVertices;

			//Reset triangle count
			triangleCount = 0;
			triangleCountMax = maxTriangles;
		}

		public void Clear()
		{
			// Only the counters are reset. Old data stays in the arrays but is overwritten by
			// later adds, and FillMesh reads only up to the counts.
			if (_allocator != Allocator.Persistent)
				throw new InvalidOperationException("You should not clear a mesh with non persistent allocator!");
			
			vertexCount = 0;
			triangleCount = 0;
		}
		
		/// <summary>
		/// Writes the vertex at the current vertexCount slot of all four parallel arrays, then
		/// advances the count.
		/// </summary>
		public void AddVertex(float3 position, float3 normal, float4 uv0, Color color)
		{
			_vertices[vertexCount] = position * _scale;
			_normals[vertexCount] = normal;
			_uv0[vertexCount] = uv0;
			_colors[vertexCount] = color;
			
			vertexCount++;
		}
		
		public void AddIndices(ushort vertexIndex)
		{
			_triangles[triangleCount] = vertexIndex;
			triangleCount++;
		}
		
		public void AddTriangle(
			float3 p0, float3 n0, float4 uv0, Color c0,
			float3 p1, float3 n1, float4 uv1, Color c1,
			float3 p2, float3 n2, float4 uv2, Color c2
		) {
			// The count is read before the AddVertex calls so the indices refer to the three new
			// vertices. For example, if the count is 6, the indices are 6, 7 and 8.
			var startVertexIndex = vertexCount;
			
			AddVertex(p0, n0, uv0, c0);
			AddVertex(p1, n1, uv1, c1);
			AddVertex(p2, n2, uv2, c2);
			
			AddIndices(startVertexIndex);
			AddIndices((ushort)(startVertexIndex + 1));
			AddIndices((ushort)(startVertexIndex + 2));
		}

		/// <summary>
		/// Splits the quad along the diagonal p0–p2. The shared corners p0 and p2 are written
		/// twice, so a quad costs six vertices.
		/// </summary>
		public void AddQuad(
			float3 p0, float3 n0, float4 uv0, Color c0,
			float3 p1, float3 n1, float4 uv1, Color c1,
			float3 p2, float3 n2, float4 uv2, Color c2,
			float3 p3, float3 n3, float4 uv3, Color c3
		) {
			AddTriangle(
				p0, n0, uv0, c0,
				p1, n1, uv1, c1,
				p2, n2, uv2, c2
			);
			AddTriangle(
				p0, n0, uv0, c0,
				p2, n2, uv2, c2,
				p3, n3, uv3, c3
			);
		}

		public void DrawLineBetween(float3 from, float3 to, Color color, float thickness, float depthOffset)
		{
			var dir = math.normalize(to - from);
			// Rotates dir by 90 degrees in the XZ plane. The y component of dir is dropped.
			var perpendicularDir = new float3(dir.z, 0, -dir.x);
			
			// Corners sit half the thickness to each side of the endpoints, with y taken from
			// depthOffset. For example, from (0,0,0) to (2,0,0) with thickness 1 gives p0
			// (0,d,-0.5), p1 (0,d,0.5), p2 (2,d,-0.5) and p3 (2,d,0.5).
			float3 p0 = new float3(from.x + perpendicularDir.x * thickness / 2  , depthOffset, from.z + perpendicularDir.z * thickness / 2);
			float3 p1 = new float3(from.x - perpendicularDir.x * thickness / 2, depthOffset, from.z - perpendicularDir.z * thickness / 2);
			float3 p2 = new float3(  to.x + perpendicularDir.x * thickness / 2  , depthOffset, to.z + perpendicularDir.z * thickness / 2);
			float3 p3 = new float3(  to.x - perpendicularDir.x * thickness / 2, depthOffset, to.z - perpendicularDir.z * thickness / 2);
			
			float3 normal = new float3(0, 1, 0);

			AddTriangle(
				p0, normal, float4.zero, color,
				p1, normal, float4.zero, color,
				p3, normal, float4.zero, color
			);
			AddTriangle(
				p0, normal, float4.zero, color,
				p3, normal, float4.zero, color,
				p2, normal, float4.zero, color
			);
		}
		
		public void DrawCircle(float3 position, Color color, float radius, float depthOffset, int sides)
		{
			// With sides = 4, each step is π/2.
			float progressPerStep = 1f / sides; 
			float radianProgressPerStep = progressPerStep * 2 * math.PI;
			position.y = depthOffset;

			float3 GetCirclePosition(int index)
			{
				float circleRadian = radianProgressPerStep * index;
				return position + new float3(math.cos(circleRadian) * radius, 0, math.sin(circleRadian) * radius);
			}
			
			float3 normal = new float3(0, 1, 0);
			
			for (int i = 0; i < sides; i++)
			{
				float3 p0 = GetCirclePosition(i);
				// When i is sides−1, the angle reaches 2π and lands on the first point, closing
				// the fan around the centre.
				float3 p1 = GetCirclePosition(i + 1);

				AddTriangle(
					position, normal, float4.zero, color,
					p1, normal, float4.zero, color,
					p0, normal, float4.zero, color
				);
			}
		}
		
		/// <summary>
		/// Copies only the used ranges, [0, vertexCount) for vertices and [0, triangleCount) for
		/// indices, into submesh 0.
		/// </summary>
		public void FillMesh(Mesh mesh)
		{
			//Assign vertices
			mesh.SetVertices(_vertices, 0, vertexCount);
			//Assign normals
			mesh.SetNormals(_normals, 0, vertexCount);
			//Assign UV0
			mesh.SetUVs(0, _uv0, 0, vertexCount);
			//Assign colors
			mesh.SetColors(_colors, 0, vertexCount);
			//Assign indices
			mesh.SetIndices(_triangles, 0, triangleCount, MeshTopology.Triangles, 0);
		}

		/// <summary>
		/// Struct copies share these buffers, so only one copy should be disposed.
		/// </summary>
		public void Dispose()
		{
			_data.Dispose();
			_vertices.Dispose();
			_triangles.Dispose();
			_normals.Dispose();
			_uv0.Dispose();
			_colors.Dispose();
		}
	}
}
