// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// a fixed size, 1280 x 720 landscape unless SetResolution changes it
	public sealed class Screen
	{
		internal static int w = 1280, h = 720;
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; }
		public static Resolution currentResolution { get { return new Resolution { width = w, height = h }; } }
		// nothing here turns the screen or lets it sleep, and nothing reads these back
		public static ScreenOrientation orientation { set { } }
		public static int sleepTimeout { set { } }
		internal static void Reset() { w = 1280; h = 720; }
	}
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public struct Resolution
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}
	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
	}
}
