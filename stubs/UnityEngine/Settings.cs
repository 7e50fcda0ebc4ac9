// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity reads level names from the project's quality settings, but here they are a fixed six,
	/// the level starts at 2, and SetQualityLevel clamps the index and ignores
	/// applyExpensiveChanges.
	/// </summary>
	public sealed class QualitySettings
	{
		internal static int s_Level = 2;
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return s_Level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
	}
	public sealed class RenderSettings { public static Material skybox; }
	public sealed class LightmapSettings { public static LightmapData[] lightmaps = new LightmapData[0]; }
	public sealed class LightmapData { public Texture2D lightmapFar, lightmapNear; }
	// An Android phone.
	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "samsung GT-I9300"; } }
		public static string graphicsDeviceVersion { get { return "OpenGL ES 2.0"; } }
	}
	// Memory numbers from the .NET garbage collector, and sizes reckoned from the asset's data.
	public sealed class Profiler
	{
		public static uint GetMonoUsedSize() { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); }
		public static uint GetMonoHeapSize() { return (uint)Math.Min(Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false)), uint.MaxValue); }
		public static int GetRuntimeMemorySize(Object o)
		{
			Texture2D t = o as Texture2D;
			if (t != null) return t.width * t.height * 4 * (t.mipmapCount > 1 ? 4 : 3) / 3;
			Mesh m = o as Mesh;
			if (m != null) return m.vertexCount * 36 + m.triangles.Length * 2;
			return o != null ? 256 : 0;
		}
	}
}
