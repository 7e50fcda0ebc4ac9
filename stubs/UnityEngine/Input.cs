// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// fed by Host: nothing is pressed or touched unless the host or a test does it
	public sealed class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		internal static readonly List<Touch> touches = new List<Touch>();
		internal static readonly bool[] buttons = new bool[3];
		internal static Vector3 mouse;

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyDown(string name) { KeyCode k; return Enum.TryParse(name, true, out k) && down.Contains(k); }
		/// <summary>
		/// Gives 0 for every axis name, unknown ones too; Unity reads the named axis from its input
		/// settings and throws for a name that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }
		// the device lies as the game is played: landscape
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.LandscapeLeft; } }
		public static Gyroscope gyro { get; } = new Gyroscope();

		internal static void SetTouch(int fingerId, Vector2 position, bool isDown)
		{
			int i = touches.FindIndex(t => t.id == fingerId);
			if (i < 0) { if (isDown) touches.Add(new Touch { id = fingerId, pos = position, ph = TouchPhase.Began }); return; }
			var u = touches[i];
			u.delta = position - u.pos;
			if (!isDown) u.ph = TouchPhase.Ended;
			else if (u.delta != Vector2.zero) u.ph = TouchPhase.Moved;
			u.pos = position;
			touches[i] = u;
		}
		internal static void EndFrame()
		{
			down.Clear();
			touches.RemoveAll(t => t.ph == TouchPhase.Ended || t.ph == TouchPhase.Canceled);
			for (int i = 0; i < touches.Count; i++) { var u = touches[i]; u.ph = TouchPhase.Stationary; u.delta = Vector2.zero; touches[i] = u; }
		}
		internal static void Reset() { held.Clear(); down.Clear(); touches.Clear(); Array.Clear(buttons, 0, 3); mouse = Vector3.zero; }
	}
	public struct Touch
	{
		internal int id;
		internal Vector2 pos, delta;
		internal TouchPhase ph;
		public int fingerId { get { return id; } }
		public Vector2 position { get { return pos; } }
		public Vector2 deltaPosition { get { return delta; } }
		public TouchPhase phase { get { return ph; } }
	}
	public class Gyroscope
	{
		/// <summary>
		/// Always the identity rotation here; Unity reports the device's measured rotation.
		/// </summary>
		public Quaternion attitude { get { return Quaternion.identity; } }
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode
	{
		None = 0, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
}
