using UnityEngine;
using System.Collections;

// Used with the presents level
// Displays a check point progress bar
public class rcProgressBar : MonoBehaviour {
	// the snowman that moves along the progress bar
	public GameObject Snowman;
	// the background texture
	public rcHudTexture ProgressBarBackground;
	// the texture that consists of the progress bar, width grows towards the snowman
	public rcHudTexture ProgressBar;
	// speed that the progress bar grows
	public float ProgressionSpeed = 50f;
	
	// the position to center the background around
	private Vector2 screenPos;
	// tied to the texture on the background, is the number of units between the left end point and the
	// right end point of the progress bar
	private float distanceBetweenPoints;
	// tied to the texture, is the max width of the progress bar
	private float maxV;
	
	/// <summary>
	/// Order matters here: maxV must be read from the texture before ResetProgress zeroes m_UV2.x,
	/// or the bar could never grow.
	/// </summary>
	void Awake() {
		distanceBetweenPoints = ProgressBarBackground.gameObject.renderer.bounds.size.x;
		Debug.Log("distanceBetweenPoints=" + distanceBetweenPoints);
		
		maxV = ProgressBar.m_UV2.x;
		
		ResetProgress();
				
		screenPos = new Vector2(ProgressBar.screenExtent.x, ProgressBar.screenExtent.y);
	}
	
	// Empties the progress bar and moves the snowman to the origin point
	public void ResetProgress() {
		ProgressBar.m_UV2.x = 0;
		// The snowman starts at the bar's left edge, nudged 0.1 units along negative z so it sits
		// off the bar's plane.
		Snowman.transform.position = new Vector3(ProgressBar.transform.position.x, ProgressBar.transform.position.y, ProgressBar.transform.position.z - 0.1f);
	}
	
	// Run the animation to fill up the progress bar
	/// <param name="progressionPercent">
	/// A <see cref="System.Single"/>: percentage passed in passed through to what the new fill state
	/// of the progress bar is supposed to be
	/// </param>
	public void DoProgressAnimation(float progressionPercent) {
		StartCoroutine(ProgressAnimation(progressionPercent));
	}
	
	private IEnumerator ProgressAnimation(float progressionPercent) {
		// Example: bar at x=2, width 4, 50 percent gives a target x of 2 + 4 * 0.5 = 4.
		float desiredPosition = ProgressBar.transform.position.x + (distanceBetweenPoints * (progressionPercent  / 100));
		
		// this loop runs until the snowman arrives at the desired position
		while (Snowman.transform.position.x < desiredPosition) {
			float previousX = Snowman.transform.position.x;
			Snowman.transform.position = Vector3.Lerp(Snowman.transform.position, new Vector3(desiredPosition, Snowman.transform.position.y, Snowman.transform.position.z), ProgressionSpeed * Time.deltaTime);
			if (Time.deltaTime > 0 && Snowman.transform.position.x <= previousX) {
				Snowman.transform.position = new Vector3(desiredPosition, Snowman.transform.position.y, Snowman.transform.position.z);
			}
			
			// The bar is pinned every frame to the screen position captured in Awake.
			ProgressBar.screenExtent.x = screenPos.x;
			ProgressBar.screenExtent.y = screenPos.y;
			
			// The fill eases toward the target UV width, e.g. maxV 1 at 25 percent gives 0.25;
			// Lerp clamps t at 1, so a large speed snaps.
			ProgressBar.m_UV2.x = Mathf.Lerp(ProgressBar.m_UV2.x, maxV * (progressionPercent / 100), ProgressionSpeed * Time.deltaTime);
			
			yield return null;
		}
		
		yield return null;
	}
}
