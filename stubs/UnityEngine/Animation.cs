// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animator : Behaviour { }
	public sealed class Animation : Behaviour, IEnumerable { public IEnumerator GetEnumerator() { yield break; } }
	public sealed class AnimationState { }
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers }
}
