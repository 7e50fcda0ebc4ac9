// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
// The host's hooks (the Unity player's part, for stubs/Player and the tests): src/ calls none of them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		// every Debug line (and logged exception), as written to Console.Out
		public static event Action<string> LogReceived;
		internal static void Log(string line) { var h = LogReceived; if (h != null) h(line); }

		// the objects of a level: build runs at Application.LoadLevel*(name); Awake/OnEnable run once it returns
		public static void SetScene(string name, Action build) { Engine.scenes[name] = build; }
		// Resources.Load(path) returns asset; a GameObject becomes a prefab
		public static void RegisterResource(string path, Object asset)
		{
			Resources.reg[path] = asset;
			if (asset is GameObject) Engine.MakeAsset((GameObject)asset);
		}
		// a prefab (asset) GameObject: its components get no messages; Instantiate makes live copies
		public static GameObject Prefab(string name, GameObject parent = null)
		{
			var g = new GameObject(name, true);
			if (parent != null) { g.tr.par = parent.tr; parent.tr.kids.Add(g.tr); }
			return g;
		}
		// runs build with Awake/OnEnable held back until it returns (fields set after AddComponent are seen by Awake)
		public static void Build(Action build) { Engine.Build(build); }

		public static void Frame() { Engine.Frame(); }
		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

		// GetKeyDown is true in the next frame only
		public static void PressKey(KeyCode key) { if (Input.held.Add(key)) Input.down.Add(key); }
		public static void ReleaseKey(KeyCode key) { Input.held.Remove(key); }
		public static void SetMouse(Vector3 position, bool button0Down) { Input.mouse = position; Input.buttons[0] = button0Down; }
		// a finger: down the first time = Began, then Moved when the position changes, else Stationary; up = Ended (then gone)
		public static void Touch(int fingerId, Vector2 position, bool down) { Input.SetTouch(fingerId, position, down); }

		public static RuntimePlatform Platform { set { Application.plat = value; } }
		public static string PersistentDataPath { set { Application.persistent = value; } }
		public static bool QuitRequested { get { return Engine.quit; } }
		// OnApplicationPause(bool) / OnApplicationQuit() to every awake script of an active object
		public static void ApplicationPause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }
		public static void ApplicationQuit() { Engine.Broadcast("OnApplicationQuit", null); }

		// every object destroyed (DontDestroyOnLoad and prefabs too); scenes, resources, input, time, screen, application state
		// and LogReceived handlers back to the start
		public static void Reset()
		{
			LogReceived = null;
			Engine.Reset();
			Resources.reg.Clear();
			Input.Reset();
			Time.Reset();
			Screen.Reset();
			Application.Reset();
			Physics.ResetMedia();
			Random.seed = 0;
		}
	}
}
