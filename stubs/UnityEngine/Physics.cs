// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// No bodies move. Rays and triggers test the colliders' world bounds.
	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);
		static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, DefaultRaycastLayers); }
		// The nearest enabled collider (triggers included, as in Unity 4) whose bounds the ray enters.
		internal static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			bool found = false;
			foreach (Collider c in Live())
			{
				float d;
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (!c.bounds.IntersectRay(ray, out d) || d > distance || (found && d >= hit.distance)) continue;
				hit = new RaycastHit { collider = c, distance = d };
				found = true;
			}
			return found;
		}

		static List<Collider> Live()
		{
			List<Collider> l = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) if (((Collider)o).enabled) l.Add((Collider)o);
			return l;
		}
		// Once a frame, after Update and before LateUpdate: sends OnTriggerEnter/OnTriggerExit to both
		// objects when the bounds of two enabled, active colliders (one a trigger) start or stop
		// overlapping; then advances animations, particles and audio sources.
		internal static void Step()
		{
			List<Collider> live = Live();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.bounds.Intersects(b.bounds))
						now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
				}
			foreach ((Collider a, Collider b) in now)
				if (!s_Touching.Contains((a, b))) Send("OnTriggerEnter", a, b);
			foreach ((Collider a, Collider b) in s_Touching)
				if (!now.Contains((a, b)) && a != null && b != null && a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
					Send("OnTriggerExit", a, b);
			s_Touching = now;

			float dt = Time.deltaTime, real = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30f;
			foreach (Object o in Object.FindObjectsOfType(typeof(Animation))) ((Animation)o).Step(dt);
			foreach (Object o in Object.FindObjectsOfType(typeof(ParticleSystem))) ((ParticleSystem)o).Step(dt);
			foreach (Object o in Object.FindObjectsOfType(typeof(AudioSource))) ((AudioSource)o).Step(real);
		}
		// The media statics back to their start (for Host.Reset).
		internal static void ResetMedia()
		{
			s_Touching.Clear();
			QualitySettings.s_Level = 2;
			LightmapSettings.lightmaps = new LightmapData[0];
			AudioListener.pause = false;
		}
		static void Send(string message, Collider a, Collider b)
		{
			Deliver(message, a, b);
			if (a != null && b != null) Deliver(message, b, a);
		}
		// to the collider's object, and to the object of the Rigidbody it belongs to (a parent's, for a compound collider)
		static void Deliver(string message, Collider c, Collider other)
		{
			c.gameObject.SendMessageInternal(message, other);
			if (c == null || other == null || c.gameObject.GetComponent<Rigidbody>() != null) return;
			for (Transform t = c.transform.parent; t != null; t = t.parent)
				if (t.gameObject.GetComponent<Rigidbody>() != null) { t.gameObject.SendMessageInternal(message, other); return; }
		}
	}
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
		public virtual Bounds bounds { get { return WorldBox(LocalBounds(), transform.localToWorldMatrix); } }
		// The world box around a local box under matrix m.
		internal static Bounds WorldBox(Bounds l, Matrix4x4 m)
		{
			Bounds w = new Bounds(m.MultiplyPoint(l.center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				w.Encapsulate(m.MultiplyPoint(l.center + Vector3.Scale(l.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
			return w;
		}
	}
	public sealed class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Bounds LocalBounds() { return new Bounds(center, size); }
	}
	public sealed class Rigidbody : Component
	{
		public bool useGravity = true, isKinematic;
	}
	public class Collision
	{
		internal Collider collider;
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}
	public struct RaycastHit
	{
		public Collider collider;
		internal float distance;
	}
}
