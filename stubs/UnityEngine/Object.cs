// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		int id = ++lastId;
		internal string objName = "";
		internal bool destroyed;

		public string name
		{
			get { var c = this as Component; return c != null && (object)c.go != null ? c.go.objName : objName; }
			set { var c = this as Component; if (c != null && (object)c.go != null) c.go.objName = value; else objName = value; }
		}
		public HideFlags hideFlags { internal get; set; }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// MEDIA overrides this so that an instantiated asset (or a cloned component) owns its own arrays.
		internal virtual void AfterClone() { }
		internal Object RawClone() { var o = (Object)MemberwiseClone(); o.id = ++lastId; return o; }

		static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool la = Alive(a), lb = Alive(b); return la && lb ? ReferenceEquals(a, b) : la == lb; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static Object Instantiate(Object original) { return Engine.Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, true, position, rotation); }
		/// <summary>
		/// Any game object, or a component's object, is marked to be kept, child or not; Unity
		/// keeps only root objects and warns when given a child.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target is Component ? ((Component)target).go : null);
			if ((object)go != null) go.keep = true;
		}
		public static Object FindObjectOfType(Type type) { var a = Engine.FindAll(type, false, true); return a.Length > 0 ? a[0] : null; }
		public static Object[] FindObjectsOfType(Type type) { return Engine.FindAll(type, false, false); }
	}
	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
}
