// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable { public IEnumerator GetEnumerator() { yield break; } }
	public enum Space { World, Self }
}
