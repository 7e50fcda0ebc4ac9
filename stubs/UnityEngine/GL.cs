// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Immediate-mode drawing: nothing is drawn.
	public sealed class GL
	{
		public const int LINES = 1, QUADS = 7;
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex(Vector3 v) { }
		public static void Color(Color c) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
	}
	public sealed class Graphics
	{
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { DrawMeshNow(mesh, matrix, 0); }
		/// <summary>
		/// This stub only rejects a null mesh and draws nothing, unlike Unity, which renders the
		/// mesh.
		/// </summary>
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix, int materialIndex)
		{
			if (mesh == null) throw new ArgumentNullException("mesh");
		}
		public static void SetRenderTarget(RenderTexture rt) { }
	}
	/// <summary>
	/// These gizmo calls draw nothing in this stub.
	/// </summary>
	public sealed class Gizmos
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
