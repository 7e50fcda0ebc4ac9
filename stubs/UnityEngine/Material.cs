// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Keeps its shader and every named property set on it; nothing is drawn.
	public class Material : Object
	{
		Dictionary<string, object> m_Props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;

		public Material(Shader shader) { this.shader = shader; name = ""; }
		// From shader source: the shader takes the name given after the word Shader.
		public Material(string contents)
		{
			System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(contents, "^\\s*Shader\\s*\"([^\"]*)\"");
			shader = Shader.Find(m.Success ? m.Groups[1].Value : "");
			name = "";
		}
		internal Material(Material source) : this(source.shader)
		{
			m_Props = new Dictionary<string, object>(source.m_Props);
			renderQueue = source.renderQueue;
			name = source.name;
		}
		internal override void AfterClone() { m_Props = new Dictionary<string, object>(m_Props); }

		T Get<T>(string p, T fallback) { object v; return m_Props.TryGetValue(p, out v) && v is T ? (T)v : fallback; }
		public bool HasProperty(string p) { return m_Props.ContainsKey(p); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string p, Color c) { m_Props[p] = c; }
		public Color GetColor(string p) { return Get(p, new Color(0f, 0f, 0f, 0f)); }
		public void SetFloat(string p, float f) { m_Props[p] = f; }
		public float GetFloat(string p) { return Get(p, 0f); }
		public void SetTexture(string p, Texture t) { m_Props[p] = t; }
		public Texture GetTexture(string p) { return Get<Texture>(p, null); }
		public void SetTextureOffset(string p, Vector2 o) { m_Props[p + "_ST.offset"] = o; }
		public Vector2 GetTextureOffset(string p) { return Get(p + "_ST.offset", Vector2.zero); }
		public void SetTextureScale(string p, Vector2 s) { m_Props[p + "_ST.scale"] = s; }
		public void SetMatrix(string p, Matrix4x4 m) { m_Props[p] = m; }
		// The pass is "ready" at once: there is no GPU to set up.
		public bool SetPass(int pass) { return true; }
	}
	public sealed class Shader : Object
	{
		// Any name finds a shader of that name.
		public static Shader Find(string name) { return new Shader { name = name }; }
		// Keywords and globals only steer drawing, and nothing is drawn or reads them back.
		public static void EnableKeyword(string k) { }
		public static void DisableKeyword(string k) { }
		public static void WarmupAllShaders() { }
		public static void SetGlobalColor(string p, Color c) { }
		public static void SetGlobalFloat(string p, float f) { }
		public static void SetGlobalVector(string p, Vector4 v) { }
		public static void SetGlobalMatrix(string p, Matrix4x4 m) { }
		public static void SetGlobalTexture(string p, Texture t) { }
	}
}
