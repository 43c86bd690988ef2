/*
 * Checks NativeMesh through the stub Mesh: tests size a NativeMesh, add or draw geometry, copy it
 * out with FillMesh and compare the arrays. The expectations fix its layout with no shared
 * vertices: a quad is two triangles of three fresh vertices each, a line is a flat quad, and a
 * circle is a fan of one triangle per side. Clear works only for Allocator.Persistent.
 */
using System;
using Fennelia.MapGenerator.Utilities;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;
using Xunit;

namespace Fennelia.MapGenerator.Tests
{
	public class NativeMeshTests
	{
		private static readonly float3 Up = new float3(0, 1, 0);
		private static readonly Color Red = new Color(1, 0, 0, 1);

		private static float3 P(float x, float y, float z) => new float3(x, y, z);

		/// <summary>
		/// Copies the used part into a new stub Mesh so its arrays can be compared.
		/// </summary>
		private static Mesh Fill(NativeMesh nativeMesh)
		{
			var mesh = new Mesh();
			nativeMesh.FillMesh(mesh);
			return mesh;
		}

		[Fact]
		public void AddsScaledVerticesTrianglesAndQuads()
		{
			// Scale 2 multiplies every added position, so AddVertex at (1, 2, 3) comes out as (2,
			// 4, 6); capacity 12 bounds both vertices and indices.
			var nativeMesh = new NativeMesh(12, Allocator.Temp, 2f);
			var uv = new float4(0.5f, 0.25f, 0, 1);
			float3 a = P(0, 0, 0), b = P(1, 0, 0), c = P(1, 0, 1), d = P(0, 0, 1);

			nativeMesh.AddVertex(P(1, 2, 3), Up, uv, Red);
			nativeMesh.AddTriangle(a, Up, uv, Red, b, Up, uv, Red, c, Up, uv, Red);
			nativeMesh.AddQuad(a, Up, uv, Red, b, Up, uv, Red, c, Up, uv, Red, d, Up, uv, Red);

			// Vertices are 1 + 3 + 6 = 10 but indices only 3 + 6 = 9, so triangleCount counts
			// indices, and they start at 1 because AddVertex adds none.
			Assert.Equal(new ushort[] { 10, 12, 9, 12 }, new[] { nativeMesh.vertexCount, nativeMesh.vertexCountMax, nativeMesh.triangleCount, nativeMesh.triangleCountMax });
			var mesh = Fill(nativeMesh);
			// The quad is split as a, b, c and a, c, d, each corner written anew.
			Assert.Equal(new[] { P(2, 4, 6), a, b * 2, c * 2, a, b * 2, c * 2, a, c * 2, d * 2 }, mesh.vertices);
			Assert.Equal((Up, uv, Red), (mesh.normals[0], mesh.uv[0], mesh.colors[0]));
			Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, mesh.triangles);
			nativeMesh.Dispose();
		}

		[Fact]
		public void DrawsFlatLineOfThicknessAcrossItsDirection()
		{
			var nativeMesh = new NativeMesh(6, Allocator.Temp);

			nativeMesh.DrawLineBetween(P(1, 7, 1), P(1, 7, 5), Red, 2, 0.5f);

			var mesh = Fill(nativeMesh);
			// The line runs along +z, so half the thickness, 1, is added to and subtracted from x;
			// y becomes the height 0.5, not the ends' 7.
			Assert.Equal(new[] { P(2, 0.5f, 1), P(0, 0.5f, 1), P(0, 0.5f, 5), P(2, 0.5f, 1), P(0, 0.5f, 5), P(2, 0.5f, 5) }, mesh.vertices);
			Assert.All(mesh.normals, normal => Assert.Equal(Up, normal));
			Assert.All(mesh.colors, color => Assert.Equal(Red, color));
			nativeMesh.Dispose();
		}

		//Rim point i of six, radius 1.5 around (2, 3), at height 0.25
		private static void AssertRim(int i, float3 actual)
		{
			// Four decimals absorb float cos and sin error, so i = 6 matches the point at i = 0.
			Assert.Equal(0.25f, actual.y);
			Assert.Equal(2 + 1.5f * MathF.Cos(i * MathF.PI / 3), actual.x, 4);
			Assert.Equal(3 + 1.5f * MathF.Sin(i * MathF.PI / 3), actual.z, 4);
		}

		[Fact]
		public void DrawsCircleAsFanOfSidesFromCentre()
		{
			var nativeMesh = new NativeMesh(18, Allocator.Temp);

			nativeMesh.DrawCircle(P(2, 9, 3), Red, 1.5f, 0.25f, 6);

			Assert.Equal(18, nativeMesh.triangleCount);
			var vertices = Fill(nativeMesh).vertices;
			for (int side = 0; side < 6; side++)
			{
				// Each side winds centre, rim i + 1, rim i; side 0 gives (2, 0.25, 3), (2.75,
				// 0.25, 4.299), (3.5, 0.25, 3).
				Assert.Equal(P(2, 0.25f, 3), vertices[side * 3]);
				AssertRim(side + 1, vertices[side * 3 + 1]);
				AssertRim(side, vertices[side * 3 + 2]);
			}
			nativeMesh.Dispose();
		}

		[Fact]
		public void ClearsOnlyPersistentMeshesForReuse()
		{
			var persistent = new NativeMesh(6, Allocator.Persistent);
			var temp = new NativeMesh(6, Allocator.Temp);
			persistent.DrawLineBetween(P(0, 0, 0), P(0, 0, 1), Red, 1, 0);
			temp.DrawLineBetween(P(0, 0, 0), P(0, 0, 1), Red, 1, 0);

			persistent.Clear();
			// Clearing a Temp mesh throws and leaves its counts at 6 and 6.
			Assert.Throws<InvalidOperationException>(() => temp.Clear());

			Assert.Equal((0, 0), (persistent.vertexCount, persistent.triangleCount));
			Assert.Equal((6, 6), (temp.vertexCount, temp.triangleCount));
			persistent.AddTriangle(P(5, 0, 0), Up, float4.zero, Red, P(6, 0, 0), Up, float4.zero, Red, P(6, 0, 1), Up, float4.zero, Red);
			var mesh = Fill(persistent);
			// After Clear the new triangle starts again at vertex and index 0.
			Assert.Equal(new[] { P(5, 0, 0), P(6, 0, 0), P(6, 0, 1) }, mesh.vertices);
			Assert.Equal(new[] { 0, 1, 2 }, mesh.triangles);
			persistent.Dispose();
			temp.Dispose();
		}

		[Fact]
		public void FillsMeshWithUsedPartOnly()
		{
			var nativeMesh = new NativeMesh(30, Allocator.Temp);
			nativeMesh.DrawLineBetween(P(0, 0, 0), P(1, 0, 0), Red, 1, 0);

			var mesh = Fill(nativeMesh);

			// Capacity 30 is allocated, but every stream holds only the 6 entries the line used.
			Assert.Equal(new[] { 6, 6, 6, 6, 6 }, new[] { mesh.vertices.Length, mesh.normals.Length, mesh.uv.Length, mesh.colors.Length, mesh.triangles.Length });
			nativeMesh.Dispose();
		}

		[Fact]
		public void DisposeReleasesBuffers()
		{
			var nativeMesh = new NativeMesh(6, Allocator.Persistent);

			nativeMesh.Dispose();

			Assert.Throws<ObjectDisposedException>(() => nativeMesh.AddVertex(Up, Up, float4.zero, Red));
		}
	}
}
