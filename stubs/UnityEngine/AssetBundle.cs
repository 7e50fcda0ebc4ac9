// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// Bundle files cannot be read here: a file that exists gives a bundle with no assets in it,
	// a missing one gives null, as Unity's CreateFromFile does.
	public sealed class AssetBundle : Object
	{
		public Object mainAsset { get { return null; } }
		public static AssetBundle CreateFromFile(string path)
		{
			return path != null && File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
		}
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { done = true }; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}
	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get { return null; } }
	}
	// Reads file:// URLs and plain paths at once; anything else is not found (there is no network).
	public sealed class WWW : IDisposable
	{
		readonly string url;
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
			if (!url.Contains("://") || url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				if (File.Exists(path)) { bytes = File.ReadAllBytes(path); return; }
			bytes = new byte[0];
			error = "not found";
		}
		// A bundle for the fetched file (holding no assets), or null when nothing was fetched.
		AssetBundle m_Bundle;
		public AssetBundle assetBundle { get { return error != null ? null : m_Bundle ?? (m_Bundle = new AssetBundle { name = Path.GetFileName(url) }); } }
		public void Dispose() { }
	}
}
