// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Immediate-mode GUI: nothing is drawn, and no GUI event reaches a control here.
	public class GUI
	{
		public static Color color = Color.white;
		public static void DrawTexture(Rect position, Texture image) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, Texture image) { return false; }
	}
	public sealed class GUIStyle
	{
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public GUIStyleState normal = new GUIStyleState();
	}
	public sealed class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}
}
