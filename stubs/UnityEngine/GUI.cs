// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI { }
	public sealed class GUIStyle { }
	public sealed class Event { }
	public enum EventType { MouseDown = 0, MouseUp = 1, Repaint = 7, Layout = 8 }
}
