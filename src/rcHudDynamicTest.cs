#if !SHOW_OGRE3D_ONLY

using UnityEngine;

public class rcHudDynamicTest : MonoBehaviour
{
	public rcHudDynamic counter;
	public rcHudDynamicTracker tracker;
	public rcHudDynamicTimer timer;
	
	private int count;
	private int numerator;
	private int denominator;
	
	private void Start()
	{
		count = 0;
		
		denominator = 1;
	}

	private void Update() 
	{		
		if(counter != null) {
			counter.Number = count++;
		}
		
		if(tracker != null) {
			if(Time.frameCount % 60 == 0) {
				denominator++;
			}
			
			if(Time.frameCount % 120 == 0) {
				numerator++;
			}
			
			tracker.Numerator = numerator;
			tracker.Denominator = denominator;
		}
		
		if(timer != null) {
			timer.Time = Time.time;
			
			if(Time.time > 5 && !timer.Critical) {
				timer.Critical = true;
			}
		}
	}
}
#endif
