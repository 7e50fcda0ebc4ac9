// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Built-in layers, then the project's layers (as rcCameraController.CameraLayers numbers them).
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
			"Hud", "HudOrtho", "HudHidden", "Snowman", "SnowDog", "HightIntro", "HighVista", "LowLevels", "Obstacles" };
		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName); }
	}
}
