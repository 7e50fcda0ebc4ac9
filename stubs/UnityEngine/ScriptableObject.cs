// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		internal static ScriptableObject CreateInstance(Type type)
		{
			var o = (ScriptableObject)Engine.New(type);
			Engine.Send(o, "Awake", null);
			Engine.Send(o, "OnEnable", null);
			return o;
		}
	}
}
