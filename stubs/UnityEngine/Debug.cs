// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// one line each on Console.Out (warnings and errors prefixed), also handed to Host.LogReceived
	public sealed class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void Break() { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }

		internal static void Write(string prefix, object message)
		{
			var s = prefix + (message ?? "Null");
			Console.Out.WriteLine(s);
			Host.Log(s);
		}
	}
}
