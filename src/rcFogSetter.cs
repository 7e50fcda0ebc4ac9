/*
 * Pushes global fog, sky fade, sky cubemap and depth-effect shader constants after clamping the
 * inspector values, and animates a stepped scribble time every frame. Constants are resent each
 * frame only in the editor or when DynamicUpdate is set, otherwise just at Start.
 */
using UnityEngine;



[ExecuteInEditMode]
public class rcFogSetter :  MonoBehaviour
{
	public bool DynamicUpdate { get; set; } 
	
	public Cubemap 	skyCube;
	
	public float distanceStart = 100.0f;
	public float distanceEnd = 300.0f;
	public Color32 distanaceColor = Color.cyan;
	
	public float skyFadeStart = 100000.0f;
	public float skyFadeEnd = 100001.0f;
	
	public float scribbleSpeed = 1.5f;	
	
	public float depthEffectEnd = 10.0f;
	public Color32 depthEffectColor = Color.magenta;
	
	void Awake()
	{
		Shader.EnableKeyword("RC_SIMPLE_OFF");
		Shader.DisableKeyword("RC_SIMPLE_ON");
	}
	
	// Use this for initialization
	void Start () {
		SetConstants();
	}
	
	// Update is called once per frame
	void Update () {

		if(Application.isEditor || DynamicUpdate)
		{
			SetConstants();
		}
		
		
		float scribbleTime = Mathf.Repeat(Time.time*scribbleSpeed,1);
		// Wrapped time in [0,1) becomes one of five steps 0, 0.333, 0.666, 0.999, 1.332; e.g.
		// Time.time 1.0 at speed 1.5 gives 0.5, floor 2, so 0.666.
		float scaledTime = Mathf.Floor(scribbleTime * 4.999f) * 0.333f ;
		Shader.SetGlobalFloat("scribbleTime_",scaledTime);

	}
	
	private void SetConstants()
	{
		distanceStart = Mathf.Max (0,distanceStart);
		// The clamps write back to the public fields and keep end at least one unit past start:
		// start -5, end 0 becomes 0 and 1.
		distanceEnd = Mathf.Max (distanceStart + 1,distanceEnd);
		// distance fog
		Shader.SetGlobalVector("fogSettings", new Vector4(-1.0f, distanceStart , distanceEnd , -1.0f)); 
		Shader.SetGlobalColor("fogCol", distanaceColor);

		skyFadeStart = Mathf.Max (0,skyFadeStart);
		skyFadeEnd = Mathf.Max (skyFadeStart + 1,skyFadeEnd);	
		Shader.SetGlobalVector("skyFadeSettings", new  Vector4(skyFadeStart, skyFadeEnd, 0.0f, 0.0f));

		if(skyCube != null)
		{
			Shader.SetGlobalTexture("_SkyCube", skyCube);
		}
		
		depthEffectEnd = Mathf.Max(0,depthEffectEnd);		
		// depth effect
		Shader.SetGlobalVector("depthEffect", new Vector4(-1.0f, 0.0f, depthEffectEnd, -1.0f)); 
		Shader.SetGlobalColor("depthEffectCol", depthEffectColor);
	}
}
