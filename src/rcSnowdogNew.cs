/*
 * Drives a helper dog that, while active, runs a set distance ahead of the player on the same
 * spline, dodges between three lanes, jumps, barks and pulls nearby snowflake pickups to itself.
 * SetActive starts a timed run and SetInactive ends it. Update measures the run with
 * timeReference, which advances only while the player's dragger is not crashed, so the lifetime,
 * lane moves and jumps pause during a crash, while snowflake attraction keeps running on
 * Time.time. In each active frame, SafestPath picks a lane from the obstacle observer's three
 * distances and may set doJump, which Update turns into the jump coroutine. LateUpdate copies the
 * player's speed and spline time after all Update calls.
 */
using UnityEngine;
using System.Collections;

public class rcSnowdogNew : MonoBehaviour 
{    
	public rcSplineFollower player;
	public rcSplineFollower thisSplineFollower;
	public rcObstacleObserver obstacleObserver;	
	public RunningGameMainController mainController;
	public GameObject snowdogMagnet;
	
	public bool isActive = false;
	public bool wasActive = false;
	
	float nextBarkTime = 0.0f;
	
	public Collider flakeCollider;
	
	float attractTime = 0.5f;
	
	private bool moving = false;
	private rcMovementSystem.horizontalPosition currentHorizontalPosition = rcMovementSystem.horizontalPosition.centre;
	
	public Renderer dogRenderer;
	public Animator animator;

	rcPlayerDragger dragger;
	
	/// <summary>
	/// Set by the most recent Start and read through GetInstance; ClearInstance resets it to null.
	/// </summary>
	private static rcSnowdogNew	s_Instance = null;
	
	private float timeReference = 0.0f;
	private float timeActivated = 0.0f;
	private float lifeTime = 0.0f;
	private bool jumping = false;
	private bool doJump = false;
	
	private float moveTime = 0.2f;
	
	public int collectedSnowflakes = 0;
	
	// GETTERS / SETTERS
	// ==============================================================================================
    public static rcSnowdogNew GetInstance()
	{
		return s_Instance;
	}
    public static void ClearInstance()
	{
		s_Instance = null;
   	}    
	// ==============================================================================================
 
	void Start () 
	{
		s_Instance = this;
		nextBarkTime = Time.time + Random.Range(0.5f, 2.0f);
		snowdogMagnet.SetActive(false);
		dragger = player.GetComponentInChildren<rcPlayerDragger>();
	}
	
	void Update () 
	{	
		// wasActive stays true from SetInactive until the following Update, as a one-frame signal.
		if(wasActive)
		{
			wasActive = false;
		}
		
		// Without a dragger, timeReference never advances.
		if(dragger != null)
		{
			if(!dragger.InCrash)
			{
				timeReference += Time.deltaTime;	
			}
		}
		
		if(isActive == true)
		{	
			// Lane change time scales inversely with speed: speedM 50 gives 0.2 s.
			moveTime = 10.0f / thisSplineFollower.speedM;	
			
			rcMovementSystem.horizontalPosition newHorizontalPosition = SafestPath(dragger.GetLane());
			
			float xPos = 0.0f;
			switch(newHorizontalPosition)
			{
			case rcMovementSystem.horizontalPosition.left:
				xPos = -3.0f;
				break;
				
			case rcMovementSystem.horizontalPosition.right:
				xPos = 3.0f;
				break;
			}
			
			// A new move waits until the previous MoveDog finishes, and the lane is recorded as
			// soon as the move starts.
			if(newHorizontalPosition != currentHorizontalPosition && !moving)
			{
				StartCoroutine(MoveDog(xPos, moveTime));
				currentHorizontalPosition = newHorizontalPosition;
			}	
			
			if(doJump && !jumping)
			{
				doJump = false;
				StartCoroutine(JumpDog());
			}
						
			// Compared on timeReference, not Time.time, so crash time does not count toward
			// lifeTime.
			if(timeReference - timeActivated > lifeTime)
			{
				SetInactive();
			}

			// The next bark comes 0.5 to 2 seconds of timeReference later.
			if(timeReference >= nextBarkTime)
			{
				rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Dog_Bark", rcAction.AudioType.SFX, this.gameObject, true);
				nextBarkTime = timeReference + Random.Range(0.5f, 2.0f);
			}
		}
	}
	
	void LateUpdate()
	{
		if(thisSplineFollower == null)
		{
			return;
		}
		
		// Speed is copied every frame, but the position is set only when both followers share a
		// spline.
		thisSplineFollower.speedM = player.speedM;
		
		if(thisSplineFollower.spline == player.spline)
		{						
			thisSplineFollower.timeM = player.timeM + mainController.snowdogDistanceInFront;
		}
	}

	// COROUTINES
	// ==============================================================================================
	
	IEnumerator JumpDogInternal(float startY, float endY, float timeToJump)
	{
		// Progress is measured on timeReference, so the lerp stalls while the player is crashed;
		// the assignment after the loop snaps to endY once factor passes 1.
		float timeToJumpInv = 1.0f / timeToJump;
		float timeStarted = timeReference;
		float factor = 0.0f;

		while(factor <= 1.0f)
		{
			float newY = Mathf.Lerp(startY, endY, factor);
			Vector3 pos = transform.localPosition;
			pos.y = newY;
			transform.localPosition = pos;

			yield return null;

			factor = (timeReference - timeStarted) * timeToJumpInv;
		}

		Vector3 pos2 = transform.localPosition;
		pos2.y = endY;
		transform.localPosition = pos2;
	}

	IEnumerator JumpDog()
	{
		jumping = true;
		animator.SetBool("jump", true);
		
		// Captured before rising, so the descent returns to the original height: the dog rises 3
		// units over moveTime, holds 0.1 s, then falls back over moveTime.
		float startY = transform.localPosition.y;

		yield return StartCoroutine(JumpDogInternal(transform.localPosition.y, transform.localPosition.y + 3.0f, moveTime));

		animator.SetBool("jump", false);

		yield return new WaitForSeconds(0.1f);

		yield return StartCoroutine(JumpDogInternal(transform.localPosition.y, startY, moveTime));

		jumping = false;
	}
	
	IEnumerator MoveDog(float newX, float timeToTake)
	{
		moving = true;
		
		float startX = transform.localPosition.x;
		float startTime = timeReference;
		float factor = 0.0f;
		
		while(factor <= 1.0f)
		{
			float x = Mathf.Lerp(startX, newX, factor);	
			Vector3 pos = transform.localPosition;
			pos.x = x;
			transform.localPosition = pos;

			yield return null;
			
			factor = (timeReference- startTime) / timeToTake;
		}

		Vector3 pos2 = transform.localPosition;
		pos2.x = newX;
		transform.localPosition = pos2;
		
		// One extra frame passes before moving is cleared, so Update cannot start another move in
		// the frame this one lands.
		yield return null;
		
		moving = false;
	}
	
	IEnumerator AttractSnowflake(rcSnowflakePickup snowflake)
	{
		// Lerps toward the dog's current position each frame, so the target follows the dog;
		// timing uses Time.time over attractTime, 0.5 s.
		Vector3 startPos = snowflake.transform.position;
		float startTime = Time.time;
		float factor = 0.0f;
		
		while(factor <= 1.0f)
		{	
			snowflake.transform.position = Vector3.Lerp(startPos, transform.position, factor);
			
			yield return null;
			
			factor = (Time.time - startTime) / attractTime;
		}	
		
		// Counting is skipped if the pickup was collected some other way in the meantime;
		// otherwise it counts in both the player settings total and collectedSnowflakes, and the
		// pickup stays pinned to the dog for 1 s.
		if(!snowflake.HasBeenCollected)
		{
			rcObjectMgr.playerSettings.SnowdogSnowflakesLastPlaysession++;
			
			snowflake.CollectedSnowflake(false, false, false);
			
			collectedSnowflakes++;
			
			startTime = Time.time;
			while(Time.time - startTime < 1.0f)
			{
				snowflake.transform.position = transform.position;
				yield return null;
			}
		}
		
		yield return null;		
	}
	
	IEnumerator AttractGoldenSnowflake(rcGoldenSnowflake snowflake)
	{
		Vector3 startPos = snowflake.transform.position;
		float startTime = Time.time;
		float factor = 0.0f;
		
		while(factor <= 1.0f)
		{	
			snowflake.transform.position = Vector3.Lerp(startPos, transform.position, factor);
			
			yield return null;
			
			factor = (Time.time - startTime) / attractTime;
		}	
		
		if(!snowflake.HasBeenCollected)
		{
			// A golden pickup adds the controller's current value to both counters, for example 5
			// each if currentGoldenSnowflakeValue is 5.
			rcObjectMgr.playerSettings.SnowdogSnowflakesLastPlaysession += mainController.currentGoldenSnowflakeValue;
			
			snowflake.Collected(false, false);
			collectedSnowflakes += mainController.currentGoldenSnowflakeValue;
			
			startTime = Time.time;
			while(Time.time - startTime < 1.0f)
			{
				snowflake.transform.position = transform.position;
				yield return null;
			}
		}
		
		yield return null;		
	}
	
	IEnumerator AttractTapSnowflake(rcTapSnowflake snowflake)
	{
		// Same flow as AttractSnowflake but for tap pickups, adding one per pickup.
		Vector3 startPos = snowflake.transform.position;
		float startTime = Time.time;
		float factor = 0.0f;
		
		while(factor <= 1.0f)
		{	
			snowflake.transform.position = Vector3.Lerp(startPos, transform.position, factor);
			
			yield return null;
			
			factor = (Time.time - startTime) / attractTime;
		}	
		
		if(!snowflake.HasBeenCollected)
		{
			rcObjectMgr.playerSettings.SnowdogSnowflakesLastPlaysession++;
			
			snowflake.CollectedSnowflake(false, false);
			
			collectedSnowflakes++;
			
			startTime = Time.time;
			while(Time.time - startTime < 1.0f)
			{
				snowflake.transform.position = transform.position;
				yield return null;
			}
		}
		
		yield return null;		
	}
	
	// ==============================================================================================	
	
	public void SetActive(float duration)
	{
		// Both clocks restart at Time.time, so the elapsed run time is timeReference minus
		// timeActivated and starts at zero.
		timeActivated = Time.time;
		timeReference = Time.time;
		
		lifeTime = duration;
		isActive = true;
		
		// Cancels a hide still pending from a recent SetInactive, so the dog stays visible.
		CancelInvoke("TurnOffRenderers");
		dogRenderer.enabled = true;
		
		flakeCollider.enabled = true;
		
		nextBarkTime = Time.time + Random.Range(0.5f, 2.0f);

		if(rcObjectMgr.showSnowflakeParticles)
		{
			snowdogMagnet.SetActive(true);
		}

		// Counts only the pickups attracted during this run.
		collectedSnowflakes = 0;
	}
	
	public void SetInactive()
	{
		isActive = false;
		
		wasActive = true;
		
		// Renderer stays visible 1 s after deactivation; calling SetActive within that second
		// cancels the pending call that would hide it.
		Invoke("TurnOffRenderers", 1.0f);
		
		flakeCollider.enabled = false;
		flakeCollider.enabled = false;
		snowdogMagnet.SetActive(false);
		
		flakeCollider.enabled = false;
	}
	
	void TurnOffRenderers()
	{
		dogRenderer.enabled = false;
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Triggers while inactive are ignored; only the first matching component type is
		// attracted, checked as regular, then golden, then tap.
		if(isActive == true)
		{
			rcSnowflakePickup snowflake = other.gameObject.GetComponent<rcSnowflakePickup>();
			
			if(snowflake != null)
			{
				StartCoroutine(AttractSnowflake(snowflake));
			}
			else
			{
				rcGoldenSnowflake goldenSnowflake = other.gameObject.GetComponent<rcGoldenSnowflake>();
				
				if(goldenSnowflake != null)
				{
					StartCoroutine(AttractGoldenSnowflake(goldenSnowflake));
				}
				else
				{
					rcTapSnowflake tapSnowflake = other.gameObject.GetComponent<rcTapSnowflake>();
					if(tapSnowflake != null)
					{
						StartCoroutine(AttractTapSnowflake(tapSnowflake));						
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the lane to head for, keeping defaultPosition (the dragger's lane) when its obstacle
	/// is more than 30 units away. Otherwise it converts distances to seconds at the current speed
	/// and prefers centre with hysteresis, then the farthest lane, with ties going to centre and
	/// then left. If the chosen lane's obstacle is reached sooner than moveTime, it sets doJump.
	/// </summary>
	public rcMovementSystem.horizontalPosition SafestPath(rcMovementSystem.horizontalPosition defaultPosition)
	{		
		// With no spline, centre is returned and doJump is left untouched.
		if(thisSplineFollower.spline == null)
		{
			return rcMovementSystem.horizontalPosition.centre;
		}
		
		float rightDistance = obstacleObserver.rightObstacleDistance;
		float centreDistance = obstacleObserver.centreObstacleDistance;
		float leftDistance = obstacleObserver.leftObstacleDistance;
		
		rcMovementSystem.horizontalPosition newPosition = rcMovementSystem.horizontalPosition.centre;
		
		bool foundDefaultPosition = false;
		
		switch(defaultPosition)
		{
		case rcMovementSystem.horizontalPosition.centre:
			if(centreDistance > 30.0f)
			{
				foundDefaultPosition = true;
			}
			break;
		case rcMovementSystem.horizontalPosition.left:
			if(leftDistance > 30.0f)
			{
				foundDefaultPosition = true;
			}
			break;
		case rcMovementSystem.horizontalPosition.right:
			if(rightDistance > 30.0f)
			{
				foundDefaultPosition = true;
			}
			break;
		}
		
		if(foundDefaultPosition)
		{
			newPosition = defaultPosition;
		}
		else
		{
			float distanceToTake = 0.0f;
			float distanceConversion = 1.0f / thisSplineFollower.speedM;
			
			float centreTime = centreDistance * distanceConversion;
			// Example at speedM 50 (moveTime 0.2): a centre obstacle 20 away is 0.4 s; from
			// centre, 0.4 > 0.3 keeps centre, but from a side lane the time must exceed 0.6, so a
			// marginal gap does not pull the dog back to centre.
			if(currentHorizontalPosition == rcMovementSystem.horizontalPosition.centre && centreTime > moveTime * 1.5f)
			{
				newPosition = rcMovementSystem.horizontalPosition.centre;
				distanceToTake = centreDistance;
			}	
			else if(currentHorizontalPosition != rcMovementSystem.horizontalPosition.centre && centreTime > moveTime * 3.0f)
			{
				newPosition = rcMovementSystem.horizontalPosition.centre;
				distanceToTake = centreDistance;
			}
			else if(leftDistance == centreDistance && centreDistance == rightDistance)
			{
				float timeToTake = centreDistance * distanceConversion;
				if(timeToTake < moveTime && !jumping)
				{
					doJump = true;
				}
				
				newPosition = rcMovementSystem.horizontalPosition.centre;
				distanceToTake = centreDistance;
			}
			else if(centreDistance >= leftDistance && centreDistance >= rightDistance)
			{
				newPosition = rcMovementSystem.horizontalPosition.centre;
				distanceToTake = centreDistance;
			}
			else if(leftDistance >= centreDistance && leftDistance >= rightDistance)
			{
				newPosition = rcMovementSystem.horizontalPosition.left;
				distanceToTake = leftDistance;
			}
			else if(rightDistance > centreDistance && rightDistance > leftDistance)
			{
				newPosition = rcMovementSystem.horizontalPosition.right;
				distanceToTake = rightDistance;
			}
			
			float timeToTakePostAdjust = distanceToTake * distanceConversion;
			// Example: 8 units at speedM 50 is 0.16 s, under 0.2, so a jump is requested; Update
			// starts it once no jump is running.
			if(timeToTakePostAdjust < moveTime && !jumping)
			{
				doJump = true;
			}
		}
		
		return newPosition;
	}
	
	/// <summary>
	/// Maps an obstacle's left, centre or right placement to a lane; null or any other value gives
	/// centre.
	/// </summary>
	public static rcMovementSystem.horizontalPosition ClassObstacle(rcGroundObstacle gobstacle)
	{
		if(gobstacle != null)
		{
			switch(gobstacle.objectLRPos)
			{
			case rcObstacleDictionary.ObstacleLRPos.centre:
				return rcMovementSystem.horizontalPosition.centre;
				
			case rcObstacleDictionary.ObstacleLRPos.left:
				return rcMovementSystem.horizontalPosition.left;
				
			case rcObstacleDictionary.ObstacleLRPos.right:
				return rcMovementSystem.horizontalPosition.right;
			}
		}
		
		return rcMovementSystem.horizontalPosition.centre;
	}
	
	// ==============================================================================================
	
	public void ManualStop()
	{
		// Puts the elapsed time exactly at lifeTime; Update deactivates only once the difference
		// exceeds it, which happens on the next frame in which timeReference advances.
		timeReference = timeActivated + lifeTime;
	}
}
