/*
 * Sets terrain shader globals: scribble texture and constants, a 3D colour cube built from a 2D
 * strip, fog, sky fade, depth effect and a white shadow texture. Awake builds the neutral cube and
 * the white texture; Update, only in the editor, rebuilds the graded cube when flagged, then
 * pushes every constant group. ScreenCaptureMode swaps in neutral values: zero scribble shadow and
 * snow, the unchanged cube, and fog and sky fade pushed to 10000.
 */
using UnityEngine;
using System.Collections.Generic; // Needed to use Lists


[ExecuteInEditMode]
public class rcSrcTerrainSetter :  MonoBehaviour
{

	
	public bool ScreenCaptureMode = false;
	
	public Texture2D m_ScribbleTex;
	
	public Texture2D m_ColorCubeTexSrc;
	/// <summary>
	/// When set, the next editor Update rebuilds the cube from m_ColorCubeTexSrc and clears the
	/// flag.
	/// </summary>
	public bool m_ColorCubeRebuild;
	Texture3D m_DstColorCube3D;
	Texture3D m_DstColorCube3D_NoChange;
	
	public float m_ScribbleScale = 10.0f;
	public float m_ScribbleShadowIntensity = 1.0f;
	public float m_ScribbleSnowIntensity = 0.2f;	
	public float m_ScribbleShadowOffset = -0.5f;
	
	Texture2D m_WhiteTex;
	
	public Cubemap 	skyCube;
	
	public float fogStart = 100.0f;
	public float fogEnd = 300.0f;
	public Color32 fogColor = Color.cyan;
	public float skyFadeStart = 100000.0f;
	public float skyFadeEnd = 100001.0f;
	float scribbleSpeed = 1.5f;

	public float depthEffectEnd = 10.0f;
	public Color32 depthEffectColor = Color.magenta;

	public float m_ShadowRadius= 100.0f;
	public float m_ShadowNear= 1.0f;
	public float m_ShadowFar= 100.0f;
	
	void Awake()
	{
		Shader.EnableKeyword("RC_SIMPLE_OFF");
		Shader.DisableKeyword("RC_SIMPLE_ON");

		// Forcing the flag makes the first editor Update build the graded cube.
		m_ColorCubeRebuild = true;
		
	
		ScreenCaptureMode = false;

		 Texture2D  m_ColorCubeTexSrc_NoChange = (Texture2D)Resources.LoadAssetAtPath ("Assets/Art/ColorCubes/ColorCube_NoChange.png", typeof(Texture2D));
		 m_DstColorCube3D_NoChange = BuildColorCube3D (m_ColorCubeTexSrc_NoChange);
		
		// An all-white 32x32 texture bound as shadowTex0; point filtering and clamping keep every
		// lookup white.
		m_WhiteTex = new Texture2D (32,32, TextureFormat.ARGB32, false);
		for(int y=0; y < 32; y++)
		{
			for(int x=0; x<32 ; x++)
			{
				m_WhiteTex.SetPixel(x,y, Color.white );
			}
		}
			
			m_WhiteTex.wrapMode = TextureWrapMode.Clamp;
			m_WhiteTex.filterMode = FilterMode.Point;
		
			m_WhiteTex.Apply();
	}
	
	void Update () {
		if(Application.isEditor  )
		{ 
			// Unity's implicit bool check skips the rebuild while no source is assigned, leaving
			// the flag set for later.
			if(m_ColorCubeRebuild && m_ColorCubeTexSrc)
			{
				m_DstColorCube3D = BuildColorCube3D(m_ColorCubeTexSrc);
				m_ColorCubeRebuild = false;
			}
			
			
			SetConstants();
			SetConstantsFog();
			SetConstantsDepthEffect();
			SetConstantsShadow();
		} 
	}
	
	public Vector4 ScribbleConstants 
	{
		get 
		{
			// Scale is divided by 100, so the default 10 becomes 0.1 in x.
			return new Vector4(m_ScribbleScale/100.0f, m_ScribbleShadowOffset, m_ScribbleShadowIntensity, m_ScribbleSnowIntensity ); 
		}
	}
	
	public Texture2D ScribbleTex
	{
		get 
		{
			return m_ScribbleTex;
		}
	}
	
	public Texture3D ColorCubeTex
	{
		get 
		{
			return m_DstColorCube3D; 
		}
	}
	
	
	void SetConstants()
	{
		// Clamped to [0,1] and written back before ScribbleConstants reads them.
		m_ScribbleShadowIntensity = Mathf.Clamp01(m_ScribbleShadowIntensity);
		m_ScribbleSnowIntensity = Mathf.Clamp01(m_ScribbleSnowIntensity);
		Vector4 scribbleConstants = ScribbleConstants;
		
		if(m_ScribbleTex != null)
		{
			Shader.SetGlobalTexture("scribbleTex_", m_ScribbleTex);
		}
		if(ScreenCaptureMode)
		{
			scribbleConstants.z = 0.0f; 
			scribbleConstants.w = 0.0f; 
		}
			Shader.SetGlobalVector("scribbleConstants_", scribbleConstants);
		
		
		// In capture mode the neutral cube is bound; otherwise the built cube only if one exists,
		// else the previous global stays.
		if(ScreenCaptureMode)
	    {
			Shader.SetGlobalTexture("colorCubeTex3D_", m_DstColorCube3D_NoChange);
		}
		else if(m_DstColorCube3D)
		{
			Shader.SetGlobalTexture("colorCubeTex3D_", m_DstColorCube3D);
		}
			
				

				Shader.SetGlobalTexture("shadowTex0",m_WhiteTex );
				Shader.SetGlobalVector("shadowOffsetAndScale",Vector4.one );

					
				

				// Gives 0, 0.333, 0.666, 0.999 or 1.332, each held about 0.13 s at speed 1.5.
				float scribbleTime = Mathf.Repeat(Time.time*scribbleSpeed,1);
				float scaledTime = Mathf.Floor(scribbleTime * 4.999f) * 0.333f ;
				Shader.SetGlobalFloat("scribbleTime_",scaledTime);
		
		
	}
	

	void SetConstantsShadow()
	{
		
	}

	void SetConstantsDepthEffect()
	{	
		depthEffectEnd = Mathf.Max(0,depthEffectEnd);		

		Shader.SetGlobalVector("depthEffect", new Vector4(-1.0f, 0.0f, depthEffectEnd, -1.0f)); 
		Shader.SetGlobalColor("depthEffectCol", depthEffectColor);
	}
	
	
	void SetConstantsFog()
	{
		// Used as both start and end in capture mode so fog and sky fade begin at 10000; fogCol
		// and _SkyCube are left untouched then.
		float never = 10000.0f;
		
		if(ScreenCaptureMode)
		{
			Shader.SetGlobalVector("fogSettings", new Vector4(-1.0f, never , never , -1.0f)); 
		}
		else
		{
			fogStart = Mathf.Max (0,fogStart);
			// Written back so fogEnd stays at least fogStart + 1; start 50, end 20 becomes 50 and
			// 51.
			fogEnd = Mathf.Max (fogStart + 1,fogEnd);
			// distance fog
			Shader.SetGlobalVector("fogSettings", new Vector4(-1.0f, fogStart , fogEnd , -1.0f)); 
			Shader.SetGlobalColor("fogCol", fogColor);
		}

		if(ScreenCaptureMode)
		{
			Shader.SetGlobalVector("skyFadeSettings", new  Vector4(never, never, 0.0f, 0.0f));
		}
		else
		{
			skyFadeStart = Mathf.Max (0,skyFadeStart);
			skyFadeEnd = Mathf.Max (skyFadeStart + 1,skyFadeEnd);	
			Shader.SetGlobalVector("skyFadeSettings", new  Vector4(skyFadeStart, skyFadeEnd, 0.0f, 0.0f));
		
			if(skyCube != null)
			{
				Shader.SetGlobalTexture("_SkyCube", skyCube);
			}
		}

	}
	
	/// <summary>
	/// Reads 32 side-by-side 32x32 slices, slice z in columns z*32 to z*32+31, so the source needs
	/// at least 1024 columns and 32 rows.
	/// </summary>
	Texture3D BuildColorCube3D(Texture2D zSrcCube3D)
	{
		
		rcLogger.LogWarning("REBUILD COLOR CUBE 3D", rcLogger.LogFilters.all);
		int width = 32;
		int height = 32;
		int depth = 32;

			Texture3D cube3d = new Texture3D (width,height,depth, TextureFormat.ARGB32, false);

			Color[] colors = new Color[width*height*depth];
			int srcHeight = zSrcCube3D.height;

			for(int z=0; z<32; z++)
			{
				for(int y=0; y<32; y++)
				{
					for(int x=0; x<32; x++)
					{
						// Reading row srcHeight - y - 1 into row 31 - y keeps the top 32 source
						// rows upright; indices follow SetPixels order, x then y then z, e.g. x=3,
						// y=0, z=2 reads (67, srcHeight-1) into colors[3043].
						colors[z*32*32 + (31- y) *32 + x] = zSrcCube3D.GetPixel(x + z*32 , (srcHeight -y -1 ));
					}
				}
			}


			cube3d.SetPixels(colors);
		
			cube3d.wrapMode = TextureWrapMode.Clamp;
			cube3d.filterMode = FilterMode.Bilinear;
			cube3d.Apply();
		
		return cube3d;
		
	}
	

	/// <summary>
	/// Copies the top 32 rows of the first 1024 columns into a 1024x32 texture in the same
	/// orientation, forcing alpha to 1.
	/// </summary>
	Texture2D BuildColorCube2D(Texture2D zSrcCube3D)
	{
		
		rcLogger.LogWarning("REBUILD COLOR CUBE", rcLogger.LogFilters.all);
		// output 1024x32
		int width = 1024;
		int height = 32;
		Texture2D cube2d = new Texture2D (width,height, TextureFormat.ARGB32, false);
		int srcHeight = zSrcCube3D.height;
		
		for(int y=0; y<32; y++)
		{
			for(int x=0; x<width ; x++)
			{
				Color col = zSrcCube3D.GetPixel(x,(srcHeight-y-1));
				col.a = 1.0f;
				cube2d.SetPixel(x, 31 - y, col );
			}
		}
		
		cube2d.wrapMode = TextureWrapMode.Clamp;
		cube2d.filterMode = FilterMode.Point;
		cube2d.Apply();
		return cube2d;		
	}
	
}
