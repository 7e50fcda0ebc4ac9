#if !SHOW_OGRE3D_ONLY

using UnityEngine;

public class rcHudDynamicTimer : MonoBehaviour
{
	public rcHudDynamic		Seconds;
	public rcHudDynamic		Hundredths;
	public rcGradientText	Period;
	
	public float Time { set { timeCurrent = value; } }
	
	public bool Critical
	{
		get { return timeCritical; } 
		set 
		{ 
			timeCritical = value; 
			Hundredths.UseAlternateMaterial( timeCritical );
			Seconds.UseAlternateMaterial( timeCritical );
			
			Period.SetOutline( timeCritical );
			Period.SetColor( timeCritical ?  Color.red : Color.white );
			Period.SetShadowColor( timeCritical ? Color.white : Color.black );
		}
	}

	private bool		timeCritical = false;
	private float		timeCurrent = 12.04f;
	
	private void Start()
	{
	}

	private void Update() 
	{
		float time = timeCurrent % 60.0f;
		
		int secondsInt = (int)time;
		float remainder = time - secondsInt;
		float hundredths = remainder * 100;
		
		
		Seconds.Number = (int)secondsInt;
		Hundredths.Number = (int)hundredths;
	}
}
#endif
