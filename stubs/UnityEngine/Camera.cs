// Stands in for the Unity engine (UnityEngine): only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f, depth;
		/// <summary>
		/// Field of view, clip planes and rect are internal here, so src/ cannot set them, unlike
		/// Unity, where they are public properties.
		/// </summary>
		internal float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public bool orthographic;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		public RenderTexture targetTexture;
		internal Rect rect = new Rect(0f, 0f, 1f, 1f);
		/// <summary>
		/// Once set, the aspect stays fixed for this camera; Unity's ResetAspect, which returns it
		/// to the pixel ratio, has no counterpart here.
		/// </summary>
		float? m_Aspect;

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}
		// The camera rendering right now: none, nothing renders here.
		public static Camera current { get { return null; } }
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}
		public float aspect
		{
			internal get { return m_Aspect ?? (pixelHeight > 0 ? pixelRect.width / pixelRect.height : 1f); }
			set { m_Aspect = value; }
		}

		internal Matrix4x4 projectionMatrix
		{
			get
			{
				if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
				float w = orthographicSize * aspect;
				return Matrix4x4.Ortho(-w, w, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
			}
		}
		// Camera space looks down -z: the transform's inverse (without scale), z flipped.
		internal Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}
		// the view always follows the transform: there is no custom matrix to drop
		public void ResetWorldToCameraMatrix() { }
		Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint(p);
			Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
			float w = clip.w == 0f ? 1e-7f : clip.w;
			return new Vector3(clip.x / w * 0.5f + 0.5f, clip.y / w * 0.5f + 0.5f, -c.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
		// z is the distance in front of the camera.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Matrix4x4 inv = projectionMatrix.inverse;
			float nx = v.x * 2f - 1f, ny = v.y * 2f - 1f;
			Vector4 a = inv * new Vector4(nx, ny, -1f, 1f), b = inv * new Vector4(nx, ny, 1f, 1f);
			Vector3 pa = new Vector3(a.x / a.w, a.y / a.w, a.z / a.w), pb = new Vector3(b.x / b.w, b.y / b.w, b.z / b.w);
			float t = pb.z == pa.z ? 0f : (-v.z - pa.z) / (pb.z - pa.z);
			return cameraToWorldMatrix.MultiplyPoint(pa + (pb - pa) * t);
		}
		Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 a = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), b = ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane));
			return new Ray(a, b - a);
		}
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
		// Nothing is drawn; the call is accepted.
		public void Render() { }

		// True when any corner or the centre of b lies in the view of this camera.
		internal bool Sees(Bounds b, int layer)
		{
			if (!enabled || (cullingMask & (1 << layer)) == 0) return false;
			for (int i = 0; i < 9; i++)
			{
				Vector3 p = i == 8 ? b.center : b.center + Vector3.Scale(b.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 v = WorldToViewportPoint(p);
				if (v.z >= nearClipPlane && v.z <= farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
			}
			return false;
		}
	}
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public sealed class Skybox : Behaviour { public Material material; }
	/// <summary>
	/// A light with no members: Unity's Light has colour, intensity and range, none of which exist
	/// here.
	/// </summary>
	public sealed class Light : Behaviour { }
}
