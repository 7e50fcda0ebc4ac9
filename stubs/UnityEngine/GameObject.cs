// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal readonly Transform tr;
		internal bool self = true, asset, keep;

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			objName = name;
			this.asset = asset;
			tr = new Transform();
			tr.go = this;
			comps.Add(tr);
			(asset ? Engine.assets : Engine.live).Add(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// The getter is internal in this stub, so code outside its assembly can set tag but not
		/// read it; Unity's GameObject.tag can be read publicly.
		/// </summary>
		public string tag { internal get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy
		{
			get { for (var t = tr; t != null; t = t.par) if (!t.go.self) return false; return true; }
		}
		public void SetActive(bool value) { Engine.SetActive(this, value); }

		public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }
		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }
		public Component AddComponent(string className) { var t = Engine.TypeByName(className); return t == null ? null : Engine.AddComponent(this, t); }

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in comps) if (c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() where T : Component { return (T[])GetComponents(typeof(T)); }
		internal Component[] GetComponents(Type type)
		{
			var l = new List<Component>();
			foreach (var c in comps) if (type.IsInstanceOfType(c)) l.Add(c);
			return Engine.Typed<Component>(l, type);
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		internal Component GetComponentInChildren(Type type)
		{
			var a = GetComponentsInChildren(type, false);
			return a.Length > 0 ? a[0] : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return (T[])GetComponentsInChildren(typeof(T), includeInactive); }
		internal Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var l = new List<Component>();
			Collect(this, type, includeInactive, l);
			return Engine.Typed<Component>(l, type);
		}
		static void Collect(GameObject g, Type type, bool inactive, List<Component> l)
		{
			if (!inactive && !g.activeInHierarchy) return;
			foreach (var c in g.comps) if (type.IsInstanceOfType(c)) l.Add(c);
			foreach (var k in g.tr.kids) Collect(k.go, type, inactive, l);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		/// <summary>
		/// This shortcut is internal in this stub, while Unity declares GameObject.particleSystem
		/// public.
		/// </summary>
		internal ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		// finds an active object by name, or by path: "/A/B" from a root, "A/B" anywhere
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			foreach (var g in Engine.live)
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				var t = g.tr;
				int i = parts.Length - 1;
				for (; i >= 0 && t != null && t.go.objName == parts[i]; i--) t = t.par;
				if (i < 0 && (!rooted || t == null)) return g;
			}
			return null;
		}

		// calls the named method on each MonoBehaviour of this object (with the argument when the method takes one)
		internal void SendMessageInternal(string method, object arg)
		{
			foreach (var c in comps.ToArray()) if (c is MonoBehaviour && !c.destroyed) Engine.Send((MonoBehaviour)c, method, arg);
		}
	}
}
