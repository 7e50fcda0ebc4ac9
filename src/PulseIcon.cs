using UnityEngine;

public class PulseIcon : MonoBehaviour
{
	///local vars
	public bool allowXScale = true;
	public bool allowYScale = true;
	public bool allowZScale = false;
	
	public float pulseTime = 2;
	public float minScale = 0.85f;
	private float scale = 1.0f;
	public float maxScale = 1.15f;

	private float pulseTimer = 0.0f;
	/// <summary>
	/// Starts at 0 so the first Update always writes a scale.
	/// </summary>
	private float oldScale = 0.0f;

	private bool scaleUp = true;

	public bool PulseActive = false;
	public bool isBig = false;


 void Update()
 {
	if (PulseActive) {

		//if we are scaling up, increment the pulse timer and check for
		//the max time.
		if ( scaleUp == true ){
			//increment the pulse timer
			pulseTimer += Time.deltaTime;
			if ( pulseTimer >= pulseTime ){
				pulseTimer = pulseTime;
				scaleUp = false;
			}
		} else {
			//otherwise, we're scaling down so we decrement the
			//pulse timer.

			pulseTimer -= Time.deltaTime;
			if ( pulseTimer <= 0 ){
				//check for overlapping timer.
				pulseTimer = 00.0f;
				scaleUp = true;
			}

		}


		// Timer runs from 0 to pulseTime and back, so one full pulse takes 2 * pulseTime; with
		// defaults, 4 seconds from 0.85 to 1.15 and back.
		scale = Mathf.Lerp(minScale, maxScale, (pulseTimer/pulseTime));

		if (isBig) {
			// Shifts the range up by maxScale - 1, e.g. 0.85 to 1.15 becomes 1.0 to 1.3.
			scale = scale + (maxScale-1);		
		}
	}else {
			scale = isBig ? maxScale : 1;
	
	}

	// Writes localScale only on change; axes that are not allowed stay at 1.
	if ( scale != oldScale ){

		//apply the changes to the gameobject scale
		transform.localScale = new Vector3(allowXScale?scale:1, allowYScale?scale:1, allowZScale?scale:1);
		oldScale=scale;
	}
	
} 

public void MakeBig()
{
	isBig = true;
}

public void MakeNormal()
{
	isBig = false;
}

}
