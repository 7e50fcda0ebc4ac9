// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		internal static RuntimePlatform plat = RuntimePlatform.Android;
		internal static string persistent, level = "";

		public static string unityVersion { get { return "4.2.2f1"; } }
		public static RuntimePlatform platform { get { return plat; } }
		/// <summary>
		/// Fixed here: isEditor is always false and isPlaying always true, whereas Unity reports
		/// where and whether it is playing.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// The host program's base directory here, without a trailing separator, not the player's
		/// data folder as in Unity.
		/// </summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static string persistentDataPath
		{
			get
			{
				var p = persistent ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "UnityPlayer");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static int targetFrameRate { internal get; set; } = -1;
		// nothing loads in the background here
		public static ThreadPriority backgroundLoadingPriority { set { } }
		public static string loadedLevelName { get { return level; } }

		// a load asked for during a frame happens at the end of that frame, otherwise at once
		public static void LoadLevel(string name) { Engine.RequestLoad(name, false, null); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			var op = new AsyncOperation();
			Engine.RequestLoad(levelName, true, op);
			return op;
		}
		public static void Quit() { Engine.quit = true; }

		internal static void Reset() { plat = RuntimePlatform.Android; persistent = null; level = ""; targetFrameRate = -1; }
	}
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
}
