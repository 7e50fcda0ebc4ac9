// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// what the host registered under a path, else for a TextAsset the file Resources/<path>.txt beside the program
	public sealed class Resources
	{
		internal static readonly Dictionary<string, Object> reg = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			if (reg.TryGetValue(path, out o)) return systemTypeInstance.IsInstanceOfType(o) ? o : null;
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) || !File.Exists(file)) return null;
			return reg[path] = new TextAsset { objName = Path.GetFileName(path), txt = File.ReadAllText(file) };
		}
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var l = new List<Object>();
			foreach (var kv in reg)
				if ((kv.Key == path || kv.Key.StartsWith(path + "/")) && systemTypeInstance.IsInstanceOfType(kv.Value)) l.Add(kv.Value);
			return Engine.Typed(l, systemTypeInstance);
		}
		/// <summary>
		/// Always gives null here, while in the Unity editor this loads the asset stored at that
		/// project path.
		/// </summary>
		public static Object LoadAssetAtPath(string assetPath, Type type) { return null; }
		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.FindAll(type, true, false); }
		/// <summary>
		/// Unloads nothing and reports done at once, while Unity frees unused assets over later
		/// frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}
	public class TextAsset : Object
	{
		internal string txt;
		public string text { get { return txt; } }
	}
}
