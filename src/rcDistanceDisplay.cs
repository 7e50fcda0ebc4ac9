/*
 * Slides the HUD distance readout horizontally between its starting x offset and targetXOffset,
 * and keeps its text in step with the snowman controller's distance this game. Show and Hide start
 * the MoveOn and MoveOff coroutines, and the movingIn and movingOut flags stop a second slide from
 * starting while one runs. The pause variants use a near-instant duration and the hideInPause
 * flag, which blocks both Show and Hide until ShowInPause clears it. Update rewrites the text only
 * when the distance has risen enough, then moves the miles label to a preset point for that text
 * length.
 */
#region Using Directives

using UnityEngine;
using System.Collections;

#endregion


public class rcDistanceDisplay : MonoBehaviour
{
	#region Object Fields

	public TextMesh text;

	[HideInInspector]
	public rcSnowmanController snowmanController = null;

	public bool onScreen = false;

	public rcHudTexture container;
	
	private float startXOffset = 0f;
	public  float targetXOffset;
	public  float moveTime = 0.75f;

	private bool movingIn = false;
	private bool movingOut = false;

	/// <summary>
	/// -1 makes the first check pass: at distance 0, 0 - (-1) = 1, which exceeds 0.1.
	/// </summary>
	private float lastDistanceDisplayed = -1f;

	private bool hideInPause = false;
	
	public GameObject textPoint3Chars;
	public GameObject textPoint4Chars;
	public GameObject textPoint5Chars;
	public GameObject textPoint6Chars;
	public GameObject milesText;
	private int currentNumChars = 0;

	#endregion

	#region Protected Methods

	void Start()
	{
		startXOffset = container.offsetFromAnchor.x;		
		snowmanController = rcSnowmanController.GetInstance();
	}

	IEnumerator MoveOn(float altMoveTime = 0f)
	{
		if (onScreen) 
			yield return null;
		
		if (altMoveTime == 0f)
			altMoveTime = moveTime;

		float timer = 0f;
		// If the container is already at the target, timer starts at 1, so the loop runs once and
		// snaps there.
		if (container.offsetFromAnchor.x == targetXOffset)
			timer = 1f;

		while (timer <= 1f)
		{
			container.offsetFromAnchor.x = Mathf.Lerp(startXOffset, targetXOffset, timer);				

			yield return null;			

			// Time.deltaTime is 0 while timeScale is 0, as it is during pause, so fixedDeltaTime
			// keeps the slide moving.
			timer += (Time.deltaTime == 0 ? Time.fixedDeltaTime : Time.deltaTime) / (altMoveTime);
		}
		yield return null;

		container.offsetFromAnchor.x = targetXOffset;

		onScreen = true;

		movingIn = false;

		currentNumChars = 0;
		// Resetting both forces the next Update to rewrite the text and place the label again.
		lastDistanceDisplayed = -1f;
	}

	IEnumerator MoveOff(float altMoveTime = 0f)
	{
		if (!onScreen) 
			yield return null;

		if (altMoveTime == 0f)
			altMoveTime = moveTime;

		float timer = 0f;
		if (container.offsetFromAnchor.x == startXOffset)
			timer = 1f;

		while (timer <= 1f)
		{
			container.offsetFromAnchor.x = Mathf.Lerp(targetXOffset, startXOffset, timer);

			yield return null;

			timer += (Time.deltaTime == 0 ? Time.fixedDeltaTime : Time.deltaTime) / (altMoveTime);
		}
		yield return null;

		container.offsetFromAnchor.x = startXOffset;

		onScreen = false;

		movingOut = false;
	}

	void Update()
	{
		// Only a rise of more than 0.1 miles refreshes the text: from 2.0, a distance of 2.05 is
		// skipped and 2.15 is shown.
		if (snowmanController.distanceMilesThisGame - lastDistanceDisplayed > 0.1f)
		{	
			lastDistanceDisplayed = snowmanController.distanceMilesThisGame;
			text.text = snowmanController.distanceMilesThisGame.ToString("0.0");
			
			// in case we've got a 'wing' on the distance
			if (text.text.Length != currentNumChars)
			{
				currentNumChars = text.text.Length;
				
				// Text lengths outside 3 to 6 leave the label where it was.
				if (currentNumChars == 3)
					milesText.transform.position = textPoint3Chars.transform.position;
				
				else if (currentNumChars == 4)
					milesText.transform.position = textPoint4Chars.transform.position;
				
				else if (currentNumChars == 5)
					milesText.transform.position = textPoint5Chars.transform.position;
				
				else if (currentNumChars == 6)
					milesText.transform.position = textPoint6Chars.transform.position;	
			}
		}		
	}
	#endregion

	#region Public Methods

	// time is an optional move duration; 0 uses the default moveTime
	public void Show(float time = 0f)
	{
		if (movingIn || hideInPause) 
			return;

		movingIn = true;
		
		StartCoroutine(MoveOn(time));
	}
	
	// time is an optional move duration; 0 uses the default moveTime
	public void Hide(float time = 0f)
	{
		if (movingOut || hideInPause) 
			return;

		movingOut = true;
		
		StartCoroutine(MoveOff(time));
	}

	public void HideInPause()
	{
		// Hide runs before the flag is set, because Hide refuses to run while hideInPause is true.
		Hide (0.001f);
		
		hideInPause = true;
	}
	
	public void ShowInPause()
	{
		hideInPause = false;
		
		Show (0.001f);
	}

	#endregion

	#region Coroutines

	IEnumerator WaitAndRemove(float time)
	{
		yield return new WaitForSeconds(time);
		
		Hide();
	}

	#endregion
}
