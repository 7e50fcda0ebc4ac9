/*
 * Turns a string into mesh text for an rcUIObject2D using an rcUIFont, also in edit mode. Update
 * rebuilds only when the text, font, kerning or anchor differs from the copies kept from the last
 * build, or no material exists; a font change replaces the material with a new one from the font.
 * Each rebuild also recomputes the size read through TextSize.
 */
using UnityEngine;

[ExecuteInEditMode]
public class rcUIText2D : rcUIObject2D
{
	// Public
	public	string			m_Text = "2D Text";
	public	rcUIFont		m_Font;	
	public	Color			m_OutlineColor = Color.black;
	public	bool			m_EnableKerning = true;
	public	TextAnchor		m_AnchorPoint = TextAnchor.MiddleCenter;

	// Variables
	private string			m_CurrentText = "";
	private TextAnchor		m_CurrentAnchor = TextAnchor.MiddleCenter;
	private rcUIFont		m_CurrentFont = null;
	private bool			m_CurrentKerning = true; 
	private Vector3[]		m_Verts = null;
	private Vector2[]		m_UVs = null;
	private Vector4[]		m_Channels = null;
	private Vector2			m_Size = Vector2.zero;

	private void Awake()
	{
		Initialise( eType.TYPE_TEXT );
		
		if( Mesh == null )
		{
			Mesh = new Mesh();
		}
		
		MeshIsValid = false;
	}
	
	private void Update()
	{
		// With no font or empty text nothing is rebuilt and the previous mesh and size remain.
		if( m_Font == null || string.IsNullOrEmpty(m_Text))
			return;

		if( m_Text != m_CurrentText || m_Font != m_CurrentFont || m_EnableKerning != m_CurrentKerning || m_CurrentAnchor != m_AnchorPoint || Material == null )
		{
			if( m_Font != m_CurrentFont )
			{
				// Delete old material
				if( Material != null )
				{
					if( Application.isPlaying )
					{
						Destroy( Material );
					}
					else
					{
						DestroyImmediate( Material );
					}
				}

				Material = m_Font.CreateMaterial();
			}
			
			m_CurrentText = m_Text;
			m_CurrentFont = m_Font;
			m_CurrentKerning = m_EnableKerning;
			m_CurrentAnchor = m_AnchorPoint;
			
			Mesh mesh = Mesh;
			
			// MeshIsValid takes whatever CreateMesh reports, so a failed build marks the object
			// invalid.
			MeshIsValid = m_Font.CreateMesh( m_CurrentText, m_AnchorPoint, m_CurrentKerning, ref mesh, ref m_Verts, ref m_UVs, ref m_Channels );

			// Calculate key values for text 
			m_Size 		= m_Font.CalculateSize (m_CurrentText, m_CurrentKerning);
		}
	}

	// ********************************************************
	public void RefreshFont()
	{
		// Forces the next Update to treat the font as changed, recreating the material and
		// rebuilding.
		m_CurrentFont = null;
	}
	
	public Vector2 TextSize
	{
		get { return m_Size; }
		// Assignments are discarded; the size only changes on a rebuild.
		set { }
	}
}
