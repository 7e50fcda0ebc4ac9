/*
 * Draws the meshes under m_TestObject into a 1024-square render texture before each camera render.
 * It uses an orthographic, top-down projection centred on m_PlacementCamera's position and
 * publishes it as the global matrix shadowMatNew. Awake builds the material, texture and mesh list
 * that OnPreRender then reuses every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class rcShadowRenderTest : MonoBehaviour
{
	private bool m_IsD3D;
	private List<Mesh> m_Meshes = new List<Mesh>();

	private Material m_ViewRenderTextureMat;
	public GameObject m_TestObject;

	private Material m_ShadowMaterial;
	private RenderTexture m_RenderTexture;
	private Texture m_RtTexture;

	public Camera m_PlacementCamera;
	public float m_OrthoSize = 10f;

	private int m_Flip;

	private void InitTestStuff()
	{
		m_ViewRenderTextureMat = (Material) Resources.Load("ViewRenderTexture");
		m_ViewRenderTextureMat.mainTexture = m_RtTexture;
	}

	private void Awake()
	{
		// The result is only passed to rcMath.FixProjectionMatrixForD3D when the projection is
		// built.
		m_IsD3D = SystemInfo.graphicsDeviceVersion.IndexOf("Direct3D") > -1;

		m_ShadowMaterial = new Material(Shader.Find("Snowman/Shadow"));

		var renderTextureSize = 1024;
		m_RenderTexture = new RenderTexture(renderTextureSize, renderTextureSize, 0, RenderTextureFormat.Default);
		m_RtTexture = m_RenderTexture;

		var meshFilters = m_TestObject.GetComponentsInChildren<MeshFilter>();
		foreach (var meshFilter in meshFilters)
		{
			m_Meshes.Add(meshFilter.mesh);
		}

		InitTestStuff();
		rcLogger.LogWarning("Num meshes: " + m_Meshes.Count, rcLogger.LogFilters.all);
	}

	private void OnPreRender()
	{
		Graphics.SetRenderTarget(m_RenderTexture);
		GL.Clear(true, true, Color.grey, 0.0f);
		m_ShadowMaterial.SetPass(0);

		var pos = m_PlacementCamera.gameObject.transform.position;
		// Maps a world point to (x-px, y-py, pz-z), placing it relative to the placement camera
		// with z flipped; the 90 degree X rotation then turns the view.
		var worldToShadowCam = Matrix4x4.TRS(new Vector3(-pos.x, -pos.y, pos.z), Quaternion.identity, new Vector3(1,
			1, -1));
		var viewMat = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(90, 0, 0), Vector3.one) * worldToShadowCam;

		// Half-extent of the ortho box: m_OrthoSize 10 covers -5 to 5 on both axes.
		var dist = 0.5f * m_OrthoSize;
		var unityMat = Matrix4x4.Ortho(-dist, dist, -dist, dist, 0.1f, 1000f);
		var mat = rcMath.FixProjectionMatrixForD3D(unityMat, m_IsD3D);

		var worldToShadow = mat * viewMat;

		Shader.SetGlobalMatrix("shadowMatNew", worldToShadow);

		foreach (var mesh in m_Meshes)
		{
			Graphics.DrawMeshNow(mesh, Matrix4x4.identity);
		}

		// Restores the back buffer and this camera's view matrix before the camera's own render.
		Graphics.SetRenderTarget(null);
		camera.ResetWorldToCameraMatrix();
		m_Flip++;
	}
}
