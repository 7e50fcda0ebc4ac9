// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// These fields only hold values, and setting text builds no mesh, unlike Unity.
	/// </summary>
	public sealed class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public float characterSize = 1f, lineSpacing = 1f, offsetZ, tabSize = 4f;
		public int fontSize;
	}
	public sealed class Font : Object { public Material material; }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public sealed class GUIText : Behaviour { }
}
