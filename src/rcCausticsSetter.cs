/*
 * Drives global caustics shader values, in edit mode too: scrolls the texture offset, optionally
 * cycles 32 preloaded animation frames, and pushes tiling and intensity constants every frame.
 */
using UnityEngine;


[ExecuteInEditMode]
public class rcCausticsSetter :  MonoBehaviour
{
	public float intensityUp ;
	
	public float scale= 0.2f;
	public float speed = 0.2f;
	public float intensity = 1.0f;
	
	public bool textureAnimations;
	public float textureAnimationSpeed= 50.0f;
	public Texture2D texture;
	private Texture2D[] texAnims= new Texture2D[32];
	
	private float offset;	
	private float offsetAnim;	
	
	void Awake()
	{
		Shader.SetGlobalTexture("_CausticsTex", texture);
		for (int i=0; i<32; i++)
		{
			// "d3" pads the index to three digits, so frames load as caust000 to caust031.
			string tmpName = "Caustics/caust" + i.ToString("d3");
			texAnims[i] = (Texture2D)Resources.Load(tmpName);
		}		
	}
	// Use this for initialization
	void Start () {
		SetConstants();
	}
	
	void Update () {
		SetConstants();
		
		offset+=Time.deltaTime*speed;
		offset = Mathf.Repeat(offset,1);

		// Advances textureAnimationSpeed frames per second, wrapped to [0,32); at 50 a full cycle
		// takes 0.64 s, and truncation in SetConstants gives indices 0 to 31.
		offsetAnim += Time.deltaTime*textureAnimationSpeed;
		offsetAnim = Mathf.Repeat(offsetAnim,32.0f);
		
	}
	
	private void SetConstants()
	{
		if(textureAnimations)
		{
			int index = (int)offsetAnim;
			Shader.SetGlobalTexture("_CausticsTex", texAnims[index]);
		}

		Shader.SetGlobalVector("_CausticsTex_ST", new Vector4(scale,scale,offset,offset)); 				
		Shader.SetGlobalVector("_CausticsConsts", new Vector4(intensity/3.0f, intensityUp, 0.0f , 0.0f)); 	
		
	}
}
