// Shared scene-building helpers: the engine stand-in plays the scenes the tests build here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Scene
{
	// one data folder a test process: ProfileManager keeps the profile path it made first
	public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
	public static List<string> Log = new List<string>();

	// a fresh engine, as in a new process: no objects, no profile, the system prefabs registered
	public static void Reset()
	{
		Host.Reset();
		Log = new List<string>();
		Host.LogReceived += Log.Add;
		if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
		Directory.CreateDirectory(DataFolder);
		Host.PersistentDataPath = DataFolder;
		GooglePlayDownloader.ExpansionFolder = Path.Combine(DataFolder, "obb");
		Player.RegisterSystemPrefabs();
		// before the field is touched: its static constructor needs the GameDaemon prefab
		typeof(rcObjectMgr).GetField("playerSettingsInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		// a new process makes the HUD cameras and the buttons' touch hooks again
		typeof(rcHudManager).GetField("inited", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
	}

	// Reset, then the profile as the main scene starts it: a GameData object whose ProfileManager holds the settings
	public static PlayerSettings Profile()
	{
		Reset();
		UnityEngine.Object.Instantiate(Resources.Load("SystemPrefabs/GameData"));
		// the daemon's first frame starts the profile (ProfileManager.Init)
		rcMainDaemon daemon = rcObjectMgr.gameDaemon;
		Host.Frame();
		return rcObjectMgr.playerSettings;
	}

	// a scene object with a component whose inspector fields are set by setup before Awake runs
	public static T Add<T>(string name, Action<T> setup = null, GameObject parent = null) where T : Component
	{
		T c = null;
		Host.Build(() =>
		{
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.parent = parent.transform;
			c = go.AddComponent<T>();
			if (setup != null) setup(c);
		});
		return c;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}
}
