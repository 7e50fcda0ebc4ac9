/*
 * Draws a top-down shadow map into a 256×256 render texture covering a 50×50 unit window that
 * follows the snowman. It publishes the map, its view-projection and its offset as global shader
 * values. Callers register casters through the static S_Add methods: obstacles and presents become
 * meshes projected along the light, and snowflakes become blob quads. Before the main camera
 * renders, the camera hook calls PreRender; Process recentres the window and culls stale entries,
 * then each caster is drawn with DrawMeshNow. While disabled, every registered caster is cleared
 * on each render and the snowman's own blob is skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class rcShadowController : MonoBehaviour
{
	/// <summary>
	/// Cached state of one mesh caster. pos and rot are refreshed from trans on each render, and
	/// offsetZ from the previous render decides culling.
	/// </summary>
	private class sShadowHardEdged
	{
		public Vector3 pos;
		public Vector3 scale;
		public Quaternion rot;
		public Mesh mesh;
		public Bounds boundsWS;
		public float offsetZ;
		public Transform trans;
		public MeshRenderer meshRenderer;
	}

	private class sShadowSnowflake
	{
		public Vector3 pos;
		public float offsetZ;
		public GameObject transGO;
	}

	private enum eType
	{
		Obstacle,
		Snowflake,
		Present
	};

	/// <summary>
	/// World size of the window; half of it, 25, is the reach used for the ortho bounds and the
	/// culling limits.
	/// </summary>
	private float m_ShadowScaleX = 50;
	private float m_ShadowScaleZ = 50;
	/// <summary>
	/// Texels per side; over 50 units each texel covers about 0.195 units.
	/// </summary>
	private float m_ResX = 256;
	private float m_ResZ = 256;

	private bool m_IsD3D;
	
	private List<sShadowHardEdged> m_ShadowsHardEdged = new List<sShadowHardEdged>();
	private List<sShadowSnowflake> m_ShadowsSnowflakes = new List<sShadowSnowflake>();
	
	/// <summary>
	/// Defaults to false, so shadows are cleared every frame until S_Enable(true).
	/// </summary>
	private bool m_Enabled;
	
	private Material m_OpaqueMaterial;
	private Material m_AlphaTexMaterial;
	
	private Mesh m_QuadMesh;
	private Texture2D m_BlobTex;

	private Vector3 m_ShadowDir;

	private Transform m_Snowman;

	private int m_DropCount = 0;
	private Vector3 m_DropPos;
	
	/// <summary>
	/// Set by the last instance to run Awake; the static entry points do nothing while it is null.
	/// </summary>
	private static rcShadowController m_Us;

	private Camera m_MainCamera;
	private rcShadowCameraHook m_Hook;

	private RenderTexture m_RenderTexture = null;
	private Texture m_RtTexture;

	/// <summary>
	/// Added to a world position to reach window space, snapped to fixed steps by Process.
	/// </summary>
	private Vector3 m_CurOffset;

	public int dbgNumObstaclesRendered = 0;
	public int dbgNumSnowflakesRendered = 0;
	
	void InitTestStuff()
	{
	}
	
	void Awake()
	{
		m_Us = this;

		m_IsD3D = SystemInfo.graphicsDeviceVersion.IndexOf("Direct3D") > -1;
		
		m_OpaqueMaterial = new Material(Shader.Find("Snowman/ShadowOpaque"));
		m_AlphaTexMaterial = new Material(Shader.Find("Snowman/ShadowAlphaTex"));
		
		m_QuadMesh = MakeQuadMesh(true);
		
		m_BlobTex = (Texture2D) Resources.Load("Textures/Shadowblob_Snowflake");

		GameObject snowmanGO = GameObject.Find("/Layer_Gameplay/Snowman");
		if (snowmanGO != null)
		{
			m_Snowman = snowmanGO.transform;
		}

		m_MainCamera = GameObject.Find("/Layer_Gameplay/Main Camera").camera;
		// The hook makes this controller's PreRender run before the main camera draws.
		m_Hook = m_MainCamera.gameObject.AddComponent<rcShadowCameraHook>();
		m_Hook.ShadowController = this;

		int resX = (int)m_ResX;
		int resZ = (int)m_ResZ;

		// A depth of 0 requests no depth buffer; Clamp makes lookups past the edge repeat the
		// border texels.
		m_RenderTexture = new RenderTexture(resX, resZ, 0, RenderTextureFormat.Default);
		m_RenderTexture.wrapMode = TextureWrapMode.Clamp;
		m_RenderTexture.Create();
		m_RtTexture = (Texture) m_RenderTexture;

		// Used when the scene has no directional light at that path; either way it is normalised
		// to unit length.
		m_ShadowDir = new Vector3(1, -1, 1);
		GameObject lightGO = GameObject.Find("/Layer_LightsAndFog/Directional light");
		if (lightGO)
		{
			Light light = lightGO.GetComponent<Light>();
			if (light)
			{
				m_ShadowDir = light.transform.forward;
			}
		}
		m_ShadowDir.Normalize();

		InitTestStuff();
	}
	
	void Process()
	{
		Vector3 curPos = m_Snowman.position;
		
		if (m_DropCount == 0)
		{
			m_DropPos = curPos;
			++m_DropCount;
		}

		float dropThreshhold = m_ShadowScaleZ * 0.5f - 5;
		Vector3 delta = curPos - m_DropPos;
		if ((delta.z > (dropThreshhold)) || (Mathf.Abs(delta.z) > 1000))
		{
		}

		m_DropPos = curPos;
		++m_DropCount;
		
		float invX = 1/m_ShadowScaleX;
		float invZ = 1/m_ShadowScaleZ;

		// Without the next line, the snowman would land at the window centre, (25, 25). The shift
		// moves it to z = 5, leaving 45 units of window ahead of it.
		m_CurOffset = -m_DropPos + new Vector3(m_ShadowScaleX * 0.5f, 0, m_ShadowScaleZ * 0.5f);

		m_CurOffset -= new Vector3(0, 0, m_ShadowScaleZ * 0.5f - 5); // NEW - bias +5 in z direction, so we dont keep blitting something that's directly under camera (and is mostly wasted)

		// 256 × 0.5 / 50 = 2.56, so the floor snaps the offset to steps of 1/2.56 ≈ 0.39 units,
		// which is two texels. For example, 10.3 × 2.56 = 26.37, which floors to 26 and gives
		// 10.156.
		float orthoXth = (m_ResX * 0.5f * invX);
		float orthoZth = (m_ResZ * 0.5f * invZ);

		float floorOffX = Mathf.Floor(m_CurOffset.x * orthoXth);
		float floorOffZ = Mathf.Floor(m_CurOffset.z * orthoZth);

		m_CurOffset.x += (floorOffX/orthoXth) - m_CurOffset.x;
		m_CurOffset.z += (floorOffZ/orthoZth) - m_CurOffset.z;

		// Packs the offset in x and y, and the inverse window size 1/50 = 0.02 in z and w.
		Shader.SetGlobalVector("shadowOffsetAndScale", new Vector4(m_CurOffset.x, m_CurOffset.z, invX, invZ));

		// offsetZ comes from the previous PreRender, so entries added since then still hold 0 and
		// survive. Anything past 30 is dropped.
		float offsetToRemoveAt = m_ShadowScaleZ * 0.5f + 5;
		
		m_ShadowsHardEdged.RemoveAll(delegate(sShadowHardEdged a)
		                             {
			return (a.offsetZ > (offsetToRemoveAt));
		});
		              
		m_ShadowsSnowflakes.RemoveAll(delegate(sShadowSnowflake a)
		                              {
			return (a.offsetZ > (offsetToRemoveAt));
		});

		m_ShadowsSnowflakes.RemoveAll(delegate(sShadowSnowflake a)
		                              {
			return (a.transGO == null) || (a.transGO.activeInHierarchy == false);
		});
		
		// Drops casters whose object is gone or inactive, or whose renderer is disabled.
		m_ShadowsHardEdged.RemoveAll(delegate(sShadowHardEdged a)
		                             {
			return (a.meshRenderer == null) || (a.meshRenderer.enabled == false) || (a.trans == null) || (a.trans.gameObject.activeInHierarchy == false);
		});
	}
	
	public void PreRender()
	{
		// A disabled controller still runs the rest of PreRender, leaving a map of plain white.
		if (m_Enabled == false)
		{
			ClearShadows();
		}
		
		Process();
		
		Graphics.SetRenderTarget(m_RenderTexture);
		// White is the cleared value; casters draw over it.
		GL.Clear(true, true, Color.white, 0.0f);
		
		Vector3 offsetLightSpace = new Vector3(0, 10, 0);
		Matrix4x4 lightTrans;

		Matrix4x4 toLightSpace = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(90, 0, 0), Vector3.one);
		
		lightTrans = Matrix4x4.TRS(new Vector3(-offsetLightSpace.x, -offsetLightSpace.y,  offsetLightSpace.z), Quaternion.identity, new Vector3(1, 1, -1));

		// The view never moves, because each caster is placed relative to the window through
		// shadowWorldMat.
		Matrix4x4 shadowViewMatTest = toLightSpace * lightTrans;
		
		float halfXSize = 0.5f * m_ShadowScaleX;
		float halfZSize = 0.5f * m_ShadowScaleZ;
		// The ±25 bounds match the window, so window x and z from 0 to 50 fill the texture.
		Matrix4x4 shadowProjMat = Matrix4x4.Ortho(-halfXSize, halfXSize, -halfZSize, halfZSize, 0.1f, 1000.0f);

		shadowProjMat = rcMath.FixProjectionMatrixForD3D(shadowProjMat, m_IsD3D); 

		Matrix4x4 shadowViewProjMat = shadowProjMat * shadowViewMatTest;
		
		Shader.SetGlobalMatrix("shadowViewProjMat", shadowViewProjMat);
		Shader.SetGlobalTexture("shadowTex0", m_RtTexture);
		// w = 0 marks a direction rather than a point.
		Vector4 shadowTexLightDir = new Vector4(m_ShadowDir.x, m_ShadowDir.y, m_ShadowDir.z, 0);

		dbgNumObstaclesRendered = 0;
		dbgNumSnowflakesRendered = 0;

		// render obstacles...

		float drawFrontThreshhold = m_ShadowScaleZ * 0.5f + 5;

		for (int i = 0; i < m_ShadowsHardEdged.Count; ++i)
		{
			sShadowHardEdged shadow = m_ShadowsHardEdged[i];

			if (shadow.trans != null)
			{
				shadow.rot = shadow.trans.rotation;
				shadow.pos = shadow.trans.position;
			}
			
			// Ignoring snapping, delta.z is 25 minus the caster's window z. A caster at the
			// snowman has window z 5, so delta.z is 20 and it is drawn. A caster 12 units behind
			// has window z −7 and delta.z 32, so it is skipped and removed by the next Process.
			Vector3 delta = -m_CurOffset - shadow.pos;
			delta += new Vector3(m_ShadowScaleX * 0.5f, m_ShadowScaleZ * 0.5f, m_ShadowScaleZ * 0.5f);
			delta.y = 0;
			shadow.offsetZ = delta.z;

			// The 30 limit is half the window plus a 5 unit margin, applied on both sides.
			bool drawFront = Mathf.Abs(delta.z) < drawFrontThreshhold;
			if (drawFront)
			{
				dbgNumObstaclesRendered++;
			}

			if (drawFront)
			{
				Matrix4x4 mat = Matrix4x4.TRS(-delta, shadow.rot, shadow.scale);

				Matrix4x4 projMat;

				// boundsWS was captured in Add, while pos is current, so the plane sits at the
				// registration-time bounds bottom relative to the current pivot.
				float planeY = (shadow.boundsWS.min.y - shadow.pos.y);

				rcMath.MatrixProjectOnPlane(new Plane(Vector3.up, new Vector3(0, planeY, 0)), shadowTexLightDir, out projMat);

				// The plane projection along the light is applied after the object's own
				// transform.
				mat = projMat * mat;

				// DrawMeshNow gets identity, so shadowWorldMat alone places the mesh; every
				// submesh is drawn with the same pass.
				Shader.SetGlobalMatrix("shadowWorldMat", mat);
				
				m_OpaqueMaterial.SetPass(0);
				for (int subMesh = 0; subMesh < shadow.mesh.subMeshCount; ++subMesh)
				{
					Graphics.DrawMeshNow(shadow.mesh, Matrix4x4.identity, subMesh);
				}
			}
		}
		
		// render snowflakes

		float drawFrontThreshhold2 = m_ShadowScaleZ * 0.5f + 5;

		Shader.SetGlobalTexture("shadowTex", m_BlobTex);

		Vector3 scale = Vector3.one * 1;

		for (int i = 0; i < m_ShadowsSnowflakes.Count; ++i)
		{
			sShadowSnowflake shadow = m_ShadowsSnowflakes[i];
			
			if (shadow.transGO != null)
			{
				shadow.pos = shadow.transGO.transform.position;
			}

			Vector3 delta = -m_CurOffset - shadow.pos;
			delta += new Vector3(m_ShadowScaleX * 0.5f, m_ShadowScaleZ * 0.5f, m_ShadowScaleZ * 0.5f);
			delta.y = 0;
			shadow.offsetZ = delta.z;

			bool drawFront = Mathf.Abs(delta.z) < drawFrontThreshhold2;
			if (drawFront)
			{
				dbgNumSnowflakesRendered++;
			}

			if (drawFront)
			{
				// The centred quad from Awake at scale 1 gives a 1×1 unit blob with no rotation.
				Matrix4x4 mat = Matrix4x4.TRS(-delta, Quaternion.identity, scale);
				
				Shader.SetGlobalMatrix("shadowWorldMat", mat);
				
				m_AlphaTexMaterial.SetPass(0);
				Graphics.DrawMeshNow(m_QuadMesh, Matrix4x4.identity);
			}
		}
		
		if (m_Enabled)
		{
			//render snowman shadow...
			SkinnedMeshRenderer[] smrs = m_Snowman.GetComponentsInChildren<SkinnedMeshRenderer>();
			if (smrs.Length > 0)
			{
				Shader.SetGlobalTexture("shadowTex", m_BlobTex);
				
				Transform trans = smrs[0].gameObject.transform;
				Vector3 pos = trans.position;
				Quaternion rot = trans.rotation;

				Vector3 scaleAdditive = new Vector3(1.5f, 0.0f, 2.5f);
				
				Vector3 delta = -m_CurOffset - pos;
				delta += new Vector3(m_ShadowScaleX * 0.5f, m_ShadowScaleZ * 0.5f, m_ShadowScaleZ * 0.5f);
				delta.y = 0;
				
				Matrix4x4 mat = Matrix4x4.TRS(-delta, rot, scaleAdditive);

				Shader.SetGlobalMatrix("shadowWorldMat", mat);
				m_AlphaTexMaterial.SetPass(0);
				Graphics.DrawMeshNow(m_QuadMesh, Matrix4x4.identity);
			}
		}

		// Restores the default target so the camera draws to its own output.
		Graphics.SetRenderTarget(null);
	}
	
	private void ClearShadows()
	{
		m_ShadowsHardEdged.Clear();
		m_ShadowsSnowflakes.Clear();
	}
	
	private void Enable(bool zValue)
	{
		m_Enabled = zValue;
	}
	
	/// <summary>
	/// Obstacles and presents add one entry per MeshFilter under the object, reading the
	/// MeshRenderer on the same object. Snowflakes add a single blob from the first MeshFilter.
	/// With no MeshFilter only a warning is logged, and adding an object twice registers it twice.
	/// </summary>
	private void Add(GameObject zGO, eType zType)
	{
		MeshFilter[] meshFilters = zGO.GetComponentsInChildren<MeshFilter>();
		if (meshFilters.Length == 0)
		{
			Debug.LogWarning("ERROR - Whilst adding shadow, expecting shadow caster to have atleast 1 MeshFilter! | GO Name: " + zGO.name, zGO);
		}

		if (zType == eType.Snowflake)
		{
			if (meshFilters.Length > 0)
			{
				Transform transform = meshFilters[0].gameObject.transform;
				
				sShadowSnowflake shadow = new sShadowSnowflake();
				shadow.pos = transform.position;
				shadow.transGO = meshFilters[0].gameObject;

				if (shadow.transGO.activeSelf == false)
				{
					Debug.LogError("ERROR - Whilst adding snowflake shadow, expecting game object to be active!");
				}
				
				m_ShadowsSnowflakes.Add(shadow);
			}
		}
		else if (zType == eType.Obstacle || zType == eType.Present)
		{
			foreach (MeshFilter mf in meshFilters)
			{
				Transform transform = mf.gameObject.transform;
				
				MeshRenderer mr = mf.GetComponent<MeshRenderer>();
				Bounds boundsWS = mr.bounds;
				
				sShadowHardEdged shadow = new sShadowHardEdged();
				shadow.pos = transform.position;
				shadow.scale = transform.lossyScale;
				shadow.rot = transform.rotation;
				shadow.mesh = mf.sharedMesh;
				shadow.boundsWS = boundsWS;
				shadow.trans = transform;
				shadow.meshRenderer = mr;

				m_ShadowsHardEdged.Add(shadow);
			}
		}
	}
	
	/// <summary>
	/// A unit quad in the XZ plane with upward normals and zero tangents. Centred, its corners sit
	/// at ±0.5, and its v coordinate runs from 0 to −1.
	/// </summary>
	public Mesh MakeQuadMesh(bool zOriginInCenter)
	{
		// +z is "up"
		
		Vector3[] vertices = new Vector3[]
		{
			new Vector3(0, 0,  1),
			new Vector3(1, 0,  1),
			new Vector3(0, 0,  0),
			new Vector3(1, 0, 0),
		};
		
		if (zOriginInCenter)
		{
			for (int i = 0; i < 4; ++i)
			{
				vertices[i] -= new Vector3(0.5f, 0, 0.5f);
			}
		}

		int[] triangles = new int[]
		{
			0, 1, 2,
			1, 3, 2,
		};
		
		Vector3[] normals = new Vector3[]
		{
			Vector3.up,
			Vector3.up,
			Vector3.up,
			Vector3.up,
		};
		
		Vector2[] texCoords = new Vector2[]
		{
			new Vector2(0, 0),
			new Vector2(1, 0),
			new Vector2(0, -1),
			new Vector2(1, -1),
		};

		Vector2[] texCoords2 = new Vector2[]
		{
			new Vector2(0, 0),
			new Vector2(1, 0),
			new Vector2(0, -1),
			new Vector2(1, -1),
		};

		Vector4[] tangents = new Vector4[]
		{
			new Vector4(),
			new Vector4(),
			new Vector4(),
			new Vector4()
		};

		Mesh mesh = new Mesh();
		
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = texCoords;
		mesh.uv2 = texCoords2;
		mesh.tangents = tangents;
		mesh.triangles = triangles;
		
		return mesh;
	}
	
	/// <summary>
	/// Every static entry point is a no-op until an instance has run Awake.
	/// </summary>
	public static void S_Enable(bool zValue)
	{
		if (m_Us != null)
		{
			m_Us.Enable(zValue);
		}
	}

	public static void S_AddObstacle(GameObject zGO)
	{
		if (m_Us != null)
		{
			m_Us.Add(zGO, eType.Obstacle);
		}
	}
	
	public static void S_AddSnowflake(GameObject zGO)
	{
		if (m_Us != null)
		{
			m_Us.Add(zGO, eType.Snowflake);
		}
	}
	
	public static void S_AddPresent(GameObject zGO)
	{
		if (m_Us != null)
		{
			m_Us.Add(zGO, eType.Present);
		}
	}
}
