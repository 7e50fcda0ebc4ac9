// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true, castShadows = true, receiveShadows = true;
		Material[] m_Shared = new Material[0];
		bool m_Instanced;

		public Material sharedMaterial
		{
			get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
			set { if (m_Shared.Length == 0) m_Shared = new Material[1]; m_Shared[0] = value; m_Instanced = false; }
		}
		internal Material[] sharedMaterials { get { return (Material[])m_Shared.Clone(); } }
		// As in Unity: the first read copies the shared materials, so edits stay with this renderer.
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; m_Instanced = true; }
		}
		public Material[] materials { get { Instance(); return sharedMaterials; } }
		void Instance()
		{
			if (m_Instanced) return;
			for (int i = 0; i < m_Shared.Length; i++)
				if (m_Shared[i] != null) m_Shared[i] = new Material(m_Shared[i]) { name = m_Shared[i].name + " (Instance)" };
			m_Instanced = true;
		}
		internal override void AfterClone() { m_Shared = (Material[])m_Shared.Clone(); m_Instanced = false; }

		Bounds LocalBounds()
		{
			MeshFilter f = GetComponent<MeshFilter>();
			return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
		}
		// The world box around the mesh bounds (a point at the position when there is no mesh).
		public Bounds bounds { get { return Collider.WorldBox(LocalBounds(), transform.localToWorldMatrix); } }
		// Seen by an enabled camera (bounds inside its view and its layer in the culling mask).
		public bool isVisible
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy) return false;
				Bounds b = bounds;
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
					if (((Camera)o).Sees(b, gameObject.layer)) return true;
				return false;
			}
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public sealed class TrailRenderer : Renderer { }
	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
		bool m_Instanced;
		// As in Unity: the first read copies the shared mesh for this filter.
		public Mesh mesh
		{
			get
			{
				if (!m_Instanced && sharedMesh != null) { sharedMesh = (Mesh)Instantiate(sharedMesh); sharedMesh.name += " Instance"; }
				if (sharedMesh == null) sharedMesh = new Mesh();
				m_Instanced = true;
				return sharedMesh;
			}
			set { sharedMesh = value; m_Instanced = true; }
		}
	}
}
