// Does the engine's part for NativeMesh: draws a line and a circle, then reads them back from a Mesh.
using System;
using Fennelia.MapGenerator.Utilities;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

// Capacity 30 is exactly what gets drawn: 6 vertices for the line, plus 3 for each of the circle's
// 8 sides.
var nativeMesh = new NativeMesh(30, Allocator.Persistent);
var white = new Color(1, 1, 1, 1);
nativeMesh.DrawLineBetween(new float3(0, 0, 0), new float3(4, 0, 0), white, 0.5f, 0.1f);
nativeMesh.DrawCircle(new float3(2, 0, 2), white, 1, 0.1f, 8);

var mesh = new Mesh();
nativeMesh.FillMesh(mesh);
Console.WriteLine($"vertexCount: {nativeMesh.vertexCount}, triangleCount: {nativeMesh.triangleCount}");
foreach (var vertex in mesh.vertices)
	Console.WriteLine($"{vertex.x:0.###} {vertex.y:0.###} {vertex.z:0.###}");
nativeMesh.Dispose();
