/*
 * Draws a textured quad as an rcUIObject2D, with a shader chosen per sprite for saturation, tint
 * or a single colour channel. Awake loads the shared shaders once and gives each sprite its own
 * mesh and material. Update does nothing until a texture is set, then swaps the shader when
 * m_ShaderType changes and rebuilds the four-vertex quad only when the texture, UV rectangle,
 * origin or forced pixel size differs from the copies kept from the last build. IsObjectValid also
 * requires a texture.
 */
using UnityEngine;

[ExecuteInEditMode]
public class rcUISprite : rcUIObject2D
{
	// Public
	public Texture2D	m_Texture = null;
	public enum eShaderType { SHADER_SATURATION, SHADER_TINT, SHADER_RED, SHADER_GREEN, SHADER_BLUE, SHADER_ALPHA }
	public eShaderType	m_ShaderType = eShaderType.SHADER_SATURATION;
	[HideInInspector]
	public float		m_Saturation = 0f;
	[HideInInspector]
	public Vector2		m_UV1 = Vector2.zero;
	[HideInInspector]
	public Vector2		m_UV2 = Vector2.one;
	public Vector2		m_SpriteOrigin = Vector2.zero;
	public Vector2		m_ForcedPixelsize = Vector2.zero;
	
	// Private
	private eShaderType m_CurrentShaderType;
	private Texture2D	m_CurrentTexture = null;
	private Vector2		m_CurrentUV1 = Vector2.zero;
	private Vector2		m_CurrentUV2 = Vector2.zero;
	private Vector2		m_CurrentOrigin = Vector2.zero;
	private Vector2		m_CurrentPixelSize = Vector2.zero;

	// Static 
	private static Shader m_SaturationShader = null;
	/// <summary>
	/// Shared by every sprite and found once by the first Awake; only the saturation shader is
	/// checked, so all three are loaded together.
	/// </summary>
	private static Shader m_TintShader = null;
	private static Shader m_ChannelShader = null;

	private Vector3[] m_Verts = new Vector3[4];
	private Vector2[] m_UVs = new Vector2[4];

	/// <summary>
	/// Two triangles over vertices ordered top-left, top-right, bottom-right, bottom-left.
	/// </summary>
	private static int[] m_TriangleIndices = new int[]{0,1,2, 0,2,3};

	protected void Awake()
	{
		if( m_SaturationShader == null )
		{
			m_SaturationShader = Shader.Find("rcUI/Sprite");
			m_TintShader = Shader.Find("rcUI/SpriteTint");
			m_ChannelShader = Shader.Find("rcUI/SpriteSingleChannel");
		}
		
		// The material starts with the saturation shader, so the first Update swaps in the one
		// m_ShaderType names.
		Initialise( eType.TYPE_SPRITE );
		
		if( Mesh == null )
		{
			Mesh = new Mesh();
		}

		// Stays false until Update has a texture and builds the quad.
		MeshIsValid = false;

		Material = new Material( m_SaturationShader );
		m_CurrentShaderType = eShaderType.SHADER_SATURATION;
	}
	
	private void Update()
	{
		if( m_Texture == null )
			return;
		
		// Test shader type
		if( m_CurrentShaderType != m_ShaderType )
		{
			// Unknown values fall back to saturation; the channel shader is shared by four modes,
			// with _Mask picking which of R, G, B or A it shows.
			switch( m_ShaderType )
			{
			default:
			case eShaderType.SHADER_SATURATION:
				Material.shader = m_SaturationShader;
				break;
			case eShaderType.SHADER_TINT:	
				Material.shader = m_TintShader;
				break;
			case eShaderType.SHADER_RED:
				Material.shader = m_ChannelShader;
				Material.SetColor("_Mask", new Color(1f, 0f, 0f, 0f) );
				break;
			case eShaderType.SHADER_GREEN:
				Material.shader = m_ChannelShader;
				Material.SetColor("_Mask", new Color(0f, 1f, 0f, 0f) );
				break;
			case eShaderType.SHADER_BLUE:
				Material.shader = m_ChannelShader;
				Material.SetColor("_Mask", new Color(0f, 0f, 1f, 0f) );
				break;
			case eShaderType.SHADER_ALPHA:
				Material.shader = m_ChannelShader;
				Material.SetColor("_Mask", new Color(0f, 0f, 0f, 1f) );
				break;
			}
			
			m_CurrentShaderType = m_ShaderType;
		}
		
		// A shader change alone does not rebuild the quad; only these inputs do, and their copies
		// are updated before building.
		if( m_Texture != m_CurrentTexture || 
			m_CurrentUV1 != m_UV1 || 
			m_CurrentUV2 != m_UV2 || 
			m_CurrentOrigin != m_SpriteOrigin ||
			m_CurrentPixelSize != m_ForcedPixelsize )
		{
			m_CurrentTexture	= m_Texture;
			m_CurrentUV1		= m_UV1;
			m_CurrentUV2		= m_UV2;
			m_CurrentOrigin		= m_SpriteOrigin;
			m_CurrentPixelSize	= m_ForcedPixelsize;

			// Generate sprite Mesh
			float Width	 = Mathf.Abs(m_UV1.x - m_UV2.x);
			if( m_ForcedPixelsize.x > 0f )
			{
				Width = m_ForcedPixelsize.x / m_Texture.width;
			}

			float Height = Mathf.Abs(m_UV1.y - m_UV2.y);
			if( m_ForcedPixelsize.y > 0f )
			{
				Height = m_ForcedPixelsize.y / m_Texture.height;
			}
			
			// Cannot have 0 size quad
			if( Width <= 0f )
				Width = 0.001f;
			
			if( Height <= 0f )
				Height = 0.001f;
			
			// The origin is a fraction of the quad size measured from the top-left corner; origin
			// (0.5, 0.5) with size 0.25 by 0.5 gives x from -0.125 to 0.125 and y from 0.25 to
			// -0.25.
			float tLeft	 = m_SpriteOrigin.x * Width;
			float tTop	 = m_SpriteOrigin.y * Height;
			
			m_Verts[0] = new Vector3( -tLeft, 		 tTop, 			0 );	// Base at zero
			m_Verts[1] = new Vector3( -tLeft + Width, tTop, 			0 );	// to ensure rotations are around centre of sprite rather than arbitrary base point
			m_Verts[2] = new Vector3( -tLeft + Width, tTop - Height, 	0 );
			m_Verts[3] = new Vector3( -tLeft, 		 tTop - Height, 	0 );

			// UV y is flipped, so m_UV1 is the top-left and m_UV2 the bottom-right of the region
			// with y counted downward; the order matches the vertices above.
			m_UVs[0] = new Vector2(m_UV1.x, 1f - m_UV1.y);
			m_UVs[1] = new Vector2(m_UV2.x, 1f - m_UV1.y);
			m_UVs[2] = new Vector2(m_UV2.x, 1f - m_UV2.y);
			m_UVs[3] = new Vector2(m_UV1.x, 1f - m_UV2.y);

			Mesh.vertices  = m_Verts;
			Mesh.uv		   = m_UVs;
			Mesh.triangles = m_TriangleIndices;
			MeshIsValid = true;

			Material.mainTexture = m_Texture;
		}
	}

	public override bool IsObjectValid()
	{
		return base.IsObjectValid() && m_Texture != null;
	}
}
