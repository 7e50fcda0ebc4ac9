// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// time advances a fixed step per frame (Engine.Frame): 1/targetFrameRate, 1/30 s by default, times timeScale
	public sealed class Time
	{
		internal static double t, real, fixedT;
		internal static float dt;
		internal static int frames;

		public static float time { get { return (float)t; } }
		public static float deltaTime { get { return Engine.inFixed ? fixedDeltaTime : dt; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return frames; } }
		public static float realtimeSinceStartup { get { return (float)real; } }

		internal static void Reset() { t = real = fixedT = 0; dt = 0; frames = 0; timeScale = 1f; }
	}
}
