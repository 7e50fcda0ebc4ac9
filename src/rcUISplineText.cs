/*
 * Keeps a MeshFilter and MeshRenderer on its object and fills the mesh with text geometry from an
 * rcUIFont, also in edit mode. Update compares text, font, kerning and anchor against copies of
 * their last-built values and rebuilds the mesh only when one differs or no material exists yet; a
 * font change also replaces the material with a fresh one from the font. Fill and outline colours
 * are pushed to the material every frame. Position, Scale and Rotation wrap local position, local
 * scale and world rotation.
 */
using UnityEngine;

[ExecuteInEditMode]
public class rcUISplineText : MonoBehaviour 
{
	public string m_Text = "3D Text";
	public rcUIFont m_Font;
	public Color m_Color = Color.white;
	public Color m_OutlineColor = Color.black;
	public TextAnchor m_AnchorPoint = TextAnchor.MiddleCenter;
	public bool m_EnableKerning = true;

	// Variables
	private Transform m_Transform;
	private string m_CurrentText = "";
	private TextAnchor m_CurrentAnchor = TextAnchor.MiddleCenter;
	private rcUIFont m_CurrentFont = null;
	private bool m_CurrentKerning = true; 
	private Material m_Material = null;
	private Vector3[] m_Verts = null;
	private Vector2[] m_UVs = null;
	private Vector4[] m_Channels = null;
	private MeshFilter m_MeshFilter = null;
	private MeshRenderer m_MeshRenderer = null;

	// ********************************************************
	// Properties

	public Vector3 Position	
	{ 
		get { return m_Transform.localPosition; }
		set { m_Transform.localPosition = value; }
	}
	
	
	public Vector3 Scale	
	{ 
		get { return m_Transform.localScale; }
		set { m_Transform.localScale = value; }
	}
	
	
	public Vector3 Rotation	
	{ 
		get { return m_Transform.rotation.eulerAngles; }
		set { m_Transform.rotation = Quaternion.Euler(value); }
	}

	// ********************************************************
	// Member Methods
	
	void Awake()
	{
		m_Transform = transform;
		// Components are looked up by name and added when absent, so Update can assume both exist;
		// the filter then gets its own new mesh.
		m_MeshFilter = GetComponent("MeshFilter") as MeshFilter;
		if( m_MeshFilter == null )
		{
			m_MeshFilter = gameObject.AddComponent("MeshFilter") as MeshFilter;
		}
		
		m_MeshFilter.mesh = new Mesh();
		
		m_MeshRenderer = GetComponent("MeshRenderer") as MeshRenderer;
		if( m_MeshRenderer == null )
		{
			m_MeshRenderer = gameObject.AddComponent("MeshRenderer") as MeshRenderer;
		}
	}
	
	void Update()
	{
		// With no font or empty text Update stops here, leaving the last built mesh and colours as
		// they were.
		if( m_Font == null )
			return;

		if (string.IsNullOrEmpty (m_Text))
			return;
				
		if( m_Text != m_CurrentText || m_Font != m_CurrentFont || m_EnableKerning != m_CurrentKerning || m_CurrentAnchor != m_AnchorPoint || m_Material == null )
		{
			if( m_Font != m_CurrentFont )
			{
				// Delete old material
				if( m_Material != null )
				{
					// Destroy is not allowed outside play mode, so edit-mode runs free the old
					// material immediately instead.
					if( Application.isPlaying )
					{
						Destroy( m_Material );
					}
					else
					{
						DestroyImmediate( m_Material );
					}
				}
				
				m_Material = m_Font.CreateMaterial();
				
				m_MeshRenderer.material = m_Material;
			}

			m_CurrentText = m_Text;
			m_CurrentFont = m_Font;
			m_CurrentKerning = m_EnableKerning;
			m_CurrentAnchor = m_AnchorPoint;
			
			// CreateMesh takes the mesh and the vertex, UV and channel buffers by ref, so it may
			// replace any of them; the mesh is written back to the filter afterwards.
			Mesh kMesh = m_MeshFilter.sharedMesh;
			
			m_Font.CreateMesh( m_CurrentText, m_AnchorPoint, m_CurrentKerning, ref kMesh, ref m_Verts, ref m_UVs, ref m_Channels );
	
			m_MeshFilter.sharedMesh = kMesh;
		}		

		m_Material.color = m_Color;
		m_Material.SetColor( "_OutlineColor", m_OutlineColor );
	}

	// ********************************************************
	public void RefreshFont()
	{
		// Clearing the cached font makes the next Update see a font change, recreating the
		// material and rebuilding the mesh.
		m_CurrentFont = null;
	}
}
