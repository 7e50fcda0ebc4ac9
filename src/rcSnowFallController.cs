/*
 * Draws snowfall that follows the camera, using one mesh of many quads that Awake builds once and
 * that shader globals set in each Update then place and expand. Awake packs each flake's atlas
 * cell and scale into vertex colors, and its corner index and a random variant into uv, with all
 * four corners of a quad at one point. Update wraps the camera's movement and four separately
 * falling layer offsets into the mesh volume. It then sends four offset vectors and four corner
 * expansion vectors built from the camera's right and up axes. No global is set until GameCamera
 * is assigned, because Update returns first.
 */
using UnityEngine;
using System;

public class rcSnowfallController : MonoBehaviour 
{
	/// <summary>
	/// Camera position at the previous Update; it starts at zero, so the first frame adds minus the
	/// camera position to m_PosOffset before wrapping.
	/// </summary>
	Vector3							m_LastPos;
	Vector3							m_PosOffset;
	
	Mesh							m_Mesh;
	Material						m_ParticleMaterial;
	Texture2D						m_ParticleTexture;

	public float					m_VolumeSize = 100; // Size of the falling volume
	
	/// <summary>
	/// Edge length the mesh is built with; m_VolumeSize reaches the shader only as a ratio to this
	/// value.
	/// </summary>
	float							m_MeshVolumeSize = 100;

	public float					m_FallSpeed0 = 2;	// Fall speed of layer
	public float					m_FallSpeed1 = 1;
	public float					m_FallSpeed2 = 8;
	public float					m_FallSpeed3 = 6;
	
	/// <summary>
	/// Downward drift of each layer, pulled back by one volume size whenever it drops below minus
	/// that size.
	/// </summary>
	float[]							m_SnowfallOffset = new float[4];

	public float					m_FlakeScale	 = 0.1f;
	public float					m_FlakeScaleRange= 2.0f;
	
	bool							m_CenterAroundCamera = true;
	
	public Camera GameCamera
	{
		set; get;
	}
	
	public bool CentreAroundCamera
	{
		set
		{
			m_CenterAroundCamera = value;
		}
		get
		{
			return m_CenterAroundCamera;
		}
	}

	public Transform TestTransform
	{
		set; get;
	}

	string[] m_ConstantName_snowfallExpand = new string[] 
	{
		"snowfallExpand0",
		"snowfallExpand1",
		"snowfallExpand2",
		"snowfallExpand3",
	};
	
	string[] m_ConstantName_snowfallOffset = new string[] 
	{
		"snowfallOffset0",
		"snowfallOffset1",
		"snowfallOffset2",
		"snowfallOffset3",
	};
	
	void Awake()
	{
    	Debug.Log("rcSnowfallController.Awake()");
    	
		m_ParticleMaterial = new Material(Shader.Find("Snowman/Snowfall"));

		m_ParticleTexture = (Texture2D)Resources.Load("Textures/Snowfall_Particles");

		m_ParticleMaterial.mainTexture = m_ParticleTexture;
	
		m_Mesh = new Mesh();

		MeshFilter filter = gameObject.AddComponent<MeshFilter>();
		filter.mesh = m_Mesh;

		MeshRenderer mrender = gameObject.AddComponent<MeshRenderer>();
		mrender.material = m_ParticleMaterial;

		// 16383 quads give 65532 vertices, below the 65536 that a 16-bit index buffer can address.
		int meshCount	  = 16383;// Particle count
		
		float extent = 0.5f*m_MeshVolumeSize;
		
		int textureSheetsX = 6;
		int textureSheetsY = 6;
		int iconCount = textureSheetsX*textureSheetsY;
		
		Vector2[] icons = new Vector2[iconCount];
		
		float deltaSheetX = 1.0f/(float)textureSheetsX;
		float deltaSheetY = 1.0f/(float)textureSheetsY;
		
		// Fills a 6 by 6 table of atlas cell corners; for example ic=1, @is=2 gives index 8 at
		// (2/6, 1/6).
		for(int ic=0;ic<textureSheetsY;ic++)
		{
			for(int @is=0;@is<textureSheetsX;@is++)
			{
				icons[ic*textureSheetsX+@is] = new Vector2(@is*deltaSheetX,ic*deltaSheetY);
			}
		}
		
		int vertexCount	  = meshCount * 4;

		Vector3[] vertices= new Vector3[vertexCount];
		Color  [] colors  = new Color  [vertexCount];
		Vector2[] uv	  = new Vector2[vertexCount];
		
		int cicon = 0;

		for(int i=0;i<meshCount;i++)// Create particles in a small volume
		{
			// Scale lies in [1, m_FlakeScaleRange); colorVar uses the integer overload, so it is
			// 0, 1 or 2.
			float scale = UnityEngine.Random.Range(1.0f,m_FlakeScaleRange);
			float colorVar = UnityEngine.Random.Range(0,3);

			float px = UnityEngine.Random.Range(-extent, extent);
			float py = UnityEngine.Random.Range(-extent,  extent);
			float pz = UnityEngine.Random.Range(-extent, extent);

			Vector3 partic = new Vector3(px,py,pz);
			
			// Cells are dealt in turn, so particle i uses icon i % 36.
			Vector2 ficon = icons[cicon];
			cicon = (cicon+1)%iconCount;

			// All four corners share one position, so the quad has no size until it is expanded by
			// the snowfallExpand vectors.
			vertices[i*4  ] = partic;
			vertices[i*4+1] = partic;
			vertices[i*4+2] = partic;
			vertices[i*4+3] = partic;
			
			
			// Color r and g hold each corner's atlas UV, b holds the flake scale, and alpha is
			// zero.
			colors[i*4  ] = new Color(ficon.x,ficon.y,scale,0.0f);
			colors[i*4+1] = new Color(ficon.x+deltaSheetX,ficon.y,scale,0.0f);
			colors[i*4+2] = new Color(ficon.x+deltaSheetX,ficon.y+deltaSheetY,scale,0.0f);
			colors[i*4+3] = new Color(ficon.x,ficon.y+deltaSheetY,scale,0.0f);

			// uv.x numbers the corner 0 to 3 in the same order as snowfallExpand0 to 3 in Update;
			// uv.y carries colorVar.
			uv[i*4  ] = new Vector2(0.0f,colorVar);
			uv[i*4+1] = new Vector2(1.0f,colorVar);
			uv[i*4+2] = new Vector2(2.0f,colorVar);
			uv[i*4+3] = new Vector2(3.0f,colorVar);
		}

		int elemCount = meshCount*2*3;// each particle = 2 CCW triangles
		int [] indices = new int[elemCount];
		
		for(int ielem=0;ielem<meshCount;ielem++)
		{
			int vbase = ielem*4;
			// Two triangles per quad: corners 0,1,2 and 0,2,3.
			indices[ielem*6  ] = vbase;
			indices[ielem*6+1] = vbase+1;
			indices[ielem*6+2] = vbase+2;
			
			indices[ielem*6+3] = vbase;
			indices[ielem*6+4] = vbase+2;
			indices[ielem*6+5] = vbase+3;
		}

		m_Mesh.vertices = vertices;
		m_Mesh.colors   = colors;
		m_Mesh.uv		= uv;

		m_Mesh.triangles= indices;
	
	}

	void Update()
	{
		if(GameCamera == null)
    	{
    		return;
    	}
    	
		if(m_CenterAroundCamera)
		{
			Vector3 camPos = GameCamera.transform.position;
			
			transform.position = camPos;
			
			if(TestTransform != null)
			{
				TestTransform.position = camPos;
			}
			
			// The offset moves opposite to the camera: a +3 step in x takes 0 to -3, which the
			// Repeat below wraps to 97 at the default size.
			m_PosOffset += m_LastPos - camPos;
			m_LastPos = camPos;
		}
		
		// Default sizes give 100/100 = 1; this ratio travels in snowfallExpand0.w.
		float volumeRescale = m_VolumeSize/m_MeshVolumeSize;
		
		m_PosOffset.x = Mathf.Repeat(m_PosOffset.x, m_MeshVolumeSize);
		m_PosOffset.y = Mathf.Repeat(m_PosOffset.y, m_MeshVolumeSize);
		m_PosOffset.z = Mathf.Repeat(m_PosOffset.z, m_MeshVolumeSize);
		
		// At 60 fps, layer 0 with speed 2 falls about 0.033 per frame.
		m_SnowfallOffset[0] -= Time.deltaTime*m_FallSpeed0;
		m_SnowfallOffset[1] -= Time.deltaTime*m_FallSpeed1;
		m_SnowfallOffset[2] -= Time.deltaTime*m_FallSpeed2;
		m_SnowfallOffset[3] -= Time.deltaTime*m_FallSpeed3;
		
		for(int isf=0;isf<4;isf++)
		{
			if(m_SnowfallOffset[isf] < -m_MeshVolumeSize)
			{
				m_SnowfallOffset[isf] += m_MeshVolumeSize;
			}
		}
		
		Vector4[] snowfallOffset = new Vector4[4];
		
		for(int isf=0;isf<snowfallOffset.Length;isf++)
		{
			snowfallOffset[isf] = m_PosOffset;
			// Every layer shares the camera offset and differs only in y, which is wrapped back
			// into [0, m_MeshVolumeSize).
			snowfallOffset[isf].y = Mathf.Repeat(snowfallOffset[isf].y + m_SnowfallOffset[isf], m_MeshVolumeSize);
		}
		
		// this is used for expanding the world-space quad
		
		Vector3 axisx = GameCamera.transform.right;
		Vector3 axisy = GameCamera.transform.up;
		
		Vector4[] snowfallExpand = new Vector4[4];
		
		// Corners run top-left, top-right, bottom-right, bottom-left in camera space, matching the
		// uv.x corner indices written in Awake.
		snowfallExpand[0] = -axisx + axisy;
		snowfallExpand[1] =  axisx + axisy;
		snowfallExpand[2] =  axisx + -axisy;
		snowfallExpand[3] = -axisx + -axisy;
		
		// apply scale before setting w to avoid scaling it
		for(int isf=0;isf<4;isf++)
		{
			snowfallExpand[isf]*=m_FlakeScale;
		}

		snowfallExpand[0].w = volumeRescale;
		
		for(int isf=0;isf<snowfallExpand.Length;isf++)
		{
			Shader.SetGlobalVector(m_ConstantName_snowfallExpand[isf],snowfallExpand[isf]);
		}
		
		
		for(int isf=0;isf<snowfallOffset.Length;isf++)
		{
			Shader.SetGlobalVector(m_ConstantName_snowfallOffset[isf],snowfallOffset[isf]);
		}
	}
}
