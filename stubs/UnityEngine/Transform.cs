// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each transform keeps a local position, rotation and scale, a parent link and a child list.
	/// Every world value (position, rotation, lossyScale and the matrices) is worked out on each
	/// read by walking up through the parents, and world setters convert back through the parent's
	/// inverse.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform par;
		internal readonly List<Transform> kids = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 position
		{
			get { return par == null ? lp : par.TransformPoint(lp); }
			set { lp = par == null ? value : par.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return par == null ? lr : par.rotation * lr; }
			set { lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
		}
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } }
		public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Matrix4x4 localToWorldMatrix
		{
			get { var m = Matrix4x4.TRS(lp, lr, ls); return par == null ? m : par.localToWorldMatrix * m; }
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		// like Unity's parent setter: the world pose is kept
		public Transform parent { get { return par; } set { Engine.SetParent(this, value); } }
		public Transform root { get { var t = this; while (t.par != null) t = t.par; return t; } }
		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int index) { return kids[index]; }
		public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }
		internal Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				Transform next = null;
				foreach (var k in t.kids) if (k.go.objName == part) { next = k; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = lp + lr * Vector3.Scale(ls, p);
			return par == null ? v : par.TransformPoint(v);
		}
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			if (par != null) p = par.InverseTransformPoint(p);
			var v = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(v.x / ls.x, v.y / ls.y, v.z / ls.z);
		}
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
		internal void Rotate(Vector3 eulerAngles, Space relativeTo) { Turn(Quaternion.Euler(eulerAngles), relativeTo); }
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) lr = lr * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		void Turn(Quaternion q, Space relativeTo) { if (relativeTo == Space.Self) lr = lr * q; else rotation = q * rotation; }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
		}
	}
	public enum Space { World, Self }
}
