using UnityEngine;

/// <summary>
/// Keeps a MeshFilter and MeshRenderer on its object and fills the mesh with text geometry from an
/// rcUIFont, also in edit mode. Update compares text, font, kerning and anchor with the values from
/// the last build and rebuilds the mesh only when one differs or no material exists; a font change
/// also swaps in a new material from the font and assigns it to the renderer. Fill and outline
/// colours are written to the material every frame, so colour changes need no rebuild.
/// </summary>
[ExecuteInEditMode]
public class rcUIText3D : MonoBehaviour 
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
		// Missing components are added, so Update can count on both; the filter then receives a
		// fresh mesh.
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
		// No font or empty text leaves the previous mesh and colours untouched.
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
					// In edit mode Destroy is not permitted, so the old material is freed
					// immediately with DestroyImmediate.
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
			
			// The shared mesh goes in by ref together with the cached buffers; CreateMesh may
			// replace it, so the result is assigned back to the filter.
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
		// Nulling the cached font makes the next Update rebuild the material and mesh.
		m_CurrentFont = null;
	}
}
