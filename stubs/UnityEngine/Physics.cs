// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Physics { }
	public class Collider : Component { }
	public sealed class BoxCollider : Collider { }
	public sealed class SphereCollider : Collider { }
	public sealed class Rigidbody : Component { }
	public class Collision { }
	public struct RaycastHit { }
}
