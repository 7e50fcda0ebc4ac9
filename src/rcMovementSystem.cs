using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using rcUtils;

/// <summary>
/// Base lane movement for the player. Virtual members here are empty hooks for derived systems.
/// Scene references are read through the dragger on every access, so the dragger must be set before
/// any update runs.
/// </summary>
public class rcMovementSystem {
	

	////main protected or public shared vars

	//movement bounds

	public Vector2 movementBounds = new Vector2(-1, -1);
	
	//laneDisplacement
	
	public Vector3 laneDisplacement = Vector3.zero;
	
	//dragger
	
	protected rcPlayerDragger dragger;
	
	////Doesn't really vary (yet)
	
	protected float draggingTimer = -0.075f; //made it negative to allow more time for inital tap

	protected float returnWait = 999f; //set a really long wait to begin with so that it's actually dependent on how long you tapped for, works better that way

	protected Vector3 fingerDownWantedPosition;

	/// <summary>
	/// Setting this while a cooldown is running restarts that cooldown at the new length. Each
	/// processed tap resets tapCoolDown to this value, and while it counts down the last tap keeps
	/// being replayed.
	/// </summary>
	public float ReturnWait {
		set{ 
			returnWait = value; 
			if (tapCoolDown > 0){ 
				tapCoolDown = returnWait; //update the current tapcooldown so that it's most up to date
			}
		}
		get{ 
				return returnWait;
			}
	}
	
	protected Vector3 centreOffsetLocal = new Vector3 ();

	//actually used
	
	protected float tapCoolDown = 0f; 
	
	//stored tap
	
	protected Vector2 tapCoolDownTap = new Vector2 ();
	
	protected float snapBackSpeed = 0.25f;

	protected Vector3 lastDraggingScreenPos3D = new Vector3();

	protected float stoppedDraggingTime = 0f;

	protected float timeToSnapBack = 0.5f;

	protected bool isDraging = false;

	protected Vector3 touchToCentreWorld = new Vector3 ();

	protected Vector3 touchToCentreLocal = new Vector3 ();

	protected Vector3 goalPosition = new Vector3 ();
	
	protected Vector3 preswipePosition = new Vector3 (-1, 0, 0);
	
	public Vector3 GoalPosition{ get { return goalPosition; } }
	
	public Vector3 PreswipePosition{ get { return preswipePosition; } }
	
	protected rcLevelControllerPresents presentsController;
	
	protected int tapReactionChoice;
	
	protected float currentLRPos;
	
	public float crashCountdown;
	
	public float speedBoostCountdown;
	
	public bool motorbiking;
	
	public bool jumping;
	
	
	
	//import variables
	
	protected Transform transform {
		get {
			return dragger.transform;
		}
	}
	
	protected bool canTapPresents {
		get {
			return dragger.canTapPresents;
		}
	}
	
	protected RunningGameMainController mainController {
		get{
			return dragger.mainController;
		}
	}
	
	protected bool safemode{ get { return dragger.safemode; } }
	
	protected float horizontalSpeedMetersPerSec {
		get {
			return dragger.horizontalSpeedMetersPerSec;
		}
	}

	protected rcSnowmanController snowmanController{
		get{
			return dragger.snowmanController;
		}
	}
	
	protected Transform baseObject {
		get {
			return dragger.baseObject;
		}
	}

	protected GameObject centrePos {
		get{
			return dragger.CurrentSnowmanCentrePos; 
		}
	}
		
	protected Camera gameplayCamera {
		get {
			return dragger.gameplayCamera;
		}
	}
	
	protected rcObstacleObserver obstacleObserver{
		get{
			return dragger.obstacleObserver;
		}
	}
	
	protected float moveTime = 0.3f; //time taken to move from lane to lane
	
	public enum horizontalPosition{
		unknown = -1,
		left = 0,
		centre = 1,
		right = 2}
	;
	
	public enum verticalPosition{
		duck = 0,
		center = 1,
		jump = 2}
	;
	
	
	
	protected horizontalPosition currentHPosition = horizontalPosition.centre; //record which horizontal position we're close to
	public horizontalPosition CurrentHPosition{ get { return currentHPosition; } }
	protected horizontalPosition previousHPosition = horizontalPosition.centre; //where were we previously?
	public horizontalPosition PreviousHPosition{ get { return previousHPosition; } }
	protected verticalPosition currentVPosition = verticalPosition.center; //record the current vertical position
	public verticalPosition CurrentVPosition{ get { return currentVPosition; } }
	
	public rcMovementSystem(rcPlayerDragger playerdragger)
	{

		dragger = playerdragger;

		// With a snapback time of 0.5, Time.time would have to be below -9.5 to lerp, so the first
		// frames place the player directly over the base.
		stoppedDraggingTime = -10f; //default to something in the past, ensures we initialise properly
		snapBackSpeed = 2.5f; //just default. Initialise may change the value
	}
	
	
	public virtual void InitBike()
	{
		
	}
	
	public virtual void EndBikeRide()
	{
		
	}
	
	public virtual IEnumerator MoveSnowmanUp(float height, float timeToTake)
	{
		yield return null;
	}
	
	public virtual void ResetPosition()
	{
		
	}
	//update phase 2, bounce-back
	
	public virtual void ReturnToDefault()
	{
	
	}
	
	public virtual float GetLaneProgression()
	{
		return 0f;
	}

	public virtual void BounceBack()
	{
	
	}
	
	public virtual float GetJumpProgression()
	{
		return 0f;
	}
	
	public virtual void DoBounceJump()
	{
		
	}
	
	//update crashed seperate from Manual, deals with physics simulation 

	public virtual void UpdateCrashed(float zDT)
	{
	
	}

	public virtual void UpdateManual(float zDT, TouchEntry[] touchEntries, bool canDrag, bool autoMove, bool forceCentre)
	{
		// Refreshed every frame, before any touch handling, so TouchUpdate works from the current
		// offset.
		centreOffsetLocal = centrePos.transform.position-transform.position; //the centreoffset, the difference between the baseobject and the actual player, gets updated here

		// Taps are ignored while the game is paused (timeScale 0) or when no finger is down.
		if (rcObjectMgr.touchTracker.ActiveTouchCount > 0 && Time.timeScale > 0f) {
			CheckSnowflakeTaps (touchEntries);
		}
	}

	
	
	//accesible by derived classes
	
	protected void TouchUpdate(float zDT, Vector2[] touches, bool canDrag) {

 		//set the centreoffsetworldspace
 		
		Vector3 centreOffsetWorld = baseObject.TransformDirection(centreOffsetLocal);

		// Dragging is only allowed in flying mode.
		if (snowmanController.MovementMode != rcSnowmanController.SnowmanMovementMode.flying) {
			canDrag = false;
		}

		// Clearing the cooldown makes the no-drag case go straight to snapback instead of
		// replaying a stale tap.
		if (!canDrag) {
			tapCoolDown = 0;
		}

		//if there's any touch input grab the position and save it
		//we use first touch for movement control to keep things simple
		if (touches.Length > 0 && dragger.isEnabled && canDrag && CurrentTapIsUseable(touches[0])) {
			// The first touch is stored so it can be replayed after release.
			Vector2 touch = tapCoolDownTap = touches[0];
			ProcessTap (touch, centreOffsetWorld, true);
			tapCoolDown = returnWait;
		} else {
			//if we don't have a touch
			//if our cooldown is greater than zero, update position using previous tap, to prevent
			//it snapping back to centre on release
			if (tapCoolDown > 0){
				// With the timer at 0, the replayed tap moves the player by a factor of 0 unless a
				// derived UpdateDraggerTimer raises it. isDraging stays set, so snapback waits
				// until the cooldown ends.
				draggingTimer = 0;
				tapCoolDown -= Time.deltaTime;
				ProcessTap (tapCoolDownTap, centreOffsetWorld, false);
			}
			
				//otherwise tap contorl has stopped
			else {
				tapCoolDownTap = Vector2.zero;
				
				//snap back to centre
				
				if (isDraging) {
					// This runs once per release, because InitialiseSnapback clears isDraging.
					InitialiseSnapback (false);
				}
				
				//do the slow snap back over time, either slowly lerping back into position or returning once we reach it

				//if we're returning to default position
				if (Time.time < stoppedDraggingTime + timeToSnapBack) {
					Vector3 oldPos = transform.position;
					// frac goes from 0 to 1 across the snapback window. Each frame lerps from the
					// current position, so the approach tightens as it nears the end.
					float frac = (Time.time - stoppedDraggingTime) / timeToSnapBack;
					Vector3 snapPos = new Vector3();
					if ( (crashCountdown > 0) && snowmanController != null ) {
						snapPos = Vector3.Lerp(oldPos, baseObject.transform.position - centreOffsetWorld, Easing.EaseOut(frac, EasingType.Sine));
					} else {
						snapPos = Vector3.Lerp(oldPos, baseObject.transform.position-centreOffsetWorld, 
						                            
						                       Easing.EaseOut(frac, EasingType.Sine));
					}
					transform.position = snapPos;
				}
				else if ( (crashCountdown > 0) && snowmanController != null ) {
					//we are now out of snapback time, so put us directly in the centre
					transform.position = baseObject.transform.position-centreOffsetWorld;
				}
				//otherwise place us over the base object in the centre
				else {
					transform.position =  baseObject.transform.position-centreOffsetWorld;
				}
			}
		}

		// Published only after the position for this frame is final.
		dragger.playerToBase = baseObject.transform.position - transform.position;
		
	}
	
	
	//you might return false here if you're doing a tap-reaction process instead of positioning
	//by default simply do it
	
	public virtual bool CurrentTapIsUseable(Vector2 tap) {

		return true;
	}
	
	/// <summary>
	/// Snapback time is distance over speed. For example, 5 units at speed 2.5 takes 2 s, or 20 s
	/// with slowDown. A distance of 0 gives 0 s, so the player is placed directly. snapBackSpeed
	/// must be above 0.
	/// </summary>
	public void InitialiseSnapback(bool slowDown) {
		stoppedDraggingTime = Time.time;
		// Reset to the same negative start the field uses, so the next drag again begins with a
		// delay.
		draggingTimer = -0.075f;
		Vector3 toCentre = baseObject.transform.position - transform.position;
		float dist = toCentre.magnitude; //since we start from the position we currently are
		timeToSnapBack = (dist) / (snapBackSpeed * (slowDown ? 0.1f : 1f));

		isDraging = false;
	}
	
	public virtual void MoveToSafePos() {
		
	}
	
	public virtual void ReactToCrash(){
		
	}

	protected void ProcessTap(Vector2 touchPos, Vector3 centreOffsetWorld, bool increaseDragTimer, bool clearY = false) {
		
		//get the distance of the playerBase from the camera
		float distanceFromCamera = (baseObject.position - gameplayCamera.transform.position).magnitude;
		//drag us there
		
		//assume we're being touched so cancel any crash
		crashCountdown = 0f; //place here because of ReactToCrash shouldn't be allowed to pause us

		//actually touchpos will match input touch screenposition

		Vector3 touchScreenPos = new Vector3(touchPos.x, touchPos.y, 0 );
		
				//drag
				
				if (!isDraging) {
					// The first touch only arms dragging. Position changes start on the next
					// processed tap.
					if (CanStartDragging (gameplayCamera, touchScreenPos)) {
					
						isDraging = true;
					}
				}
		
				else {
		
					// The timer is only advanced while below 4.
					if (draggingTimer < 4) {
						UpdateDraggerTimer(increaseDragTimer);
					}
		
					fingerDownWantedPosition = rcUtils.CameraUtils.GetInputWorldSpacePositionCameraAligned(gameplayCamera, touchScreenPos, distanceFromCamera);
					
					// Screen x as a fraction. Touches off screen can fall outside 0..1, which the
					// clamp below handles.
					float frac = (float)((float)touchScreenPos.x / (float)Screen.width);
					
					//playerbase will get modified by speedbooster, we don't want that here.
				
					//so instead convert the input directly to a world space lane pos
		
					Vector3 input = fingerDownWantedPosition-centreOffsetWorld;
					
					// Subtracts the parent position only, so this assumes an unrotated parent.
					goalPosition = input-transform.parent.position;
					
					// x comes from the screen fraction, not from the world projection. With
					// bounds.x = 2, the left edge maps to -2, the middle to 0 and the right edge
					// to 2.
					goalPosition.x = -movementBounds.x + (movementBounds.x * 2f * frac);
					
					if (clearY)
						goalPosition.y = transform.localPosition.y; //don't attempt to change the height of the player
					//now we need to restrict to left and right bounds
					
					if (movementBounds.x > 0){
						
						if (goalPosition.x > movementBounds.x){
							
							goalPosition.x = movementBounds.x;
						}
						
						if (goalPosition.x < -movementBounds.x){
							
							goalPosition.x = -movementBounds.x;
						}
					}
					
					if (movementBounds.y > 0){
						
						if (goalPosition.y > movementBounds.y){
							
							goalPosition.y = movementBounds.y;
						}
						
						if (goalPosition.y < -movementBounds.y){
							
							goalPosition.y = -movementBounds.y;
						}
					}
		
					//update rel position, per sec RELATIVE ONLY
					transform.localPosition = transform.localPosition + (goalPosition-transform.localPosition) * horizontalSpeedMetersPerSec * Time.deltaTime * Mathf.Max(draggingTimer, 0);
					
					Vector3 fingerDownPosition = transform.localPosition;
					
					// Only lateral and vertical offset is kept. Forward motion belongs to the base
					// object.
					fingerDownPosition.z = 0;
					
					transform.localPosition = fingerDownPosition;
		
				}
		
	}
	
	public virtual void UpdateDraggerTimer(bool increaseDragTimer) {
		
	}
	
	/// <summary>
	/// Only touches that just began are checked. The first touch that hits a handled object ends
	/// the whole call, so any later touches this frame are not checked.
	/// </summary>
	protected void CheckSnowflakeTaps(TouchEntry[] touchEntries) {

		foreach(TouchEntry tochEntry in touchEntries){

			if (tochEntry.phase == TouchPhase.Began){
				
				var ray = this.gameplayCamera.ScreenPointToRay((Vector3)tochEntry.position);
				
				Debug.DrawRay(this.gameplayCamera.transform.position,ray.direction*100);
				
				RaycastHit hit;
				
				//first try to raycast
				
				if (Physics.Raycast(ray, out hit, 200.0f)) {
					Debug.DrawRay( ray.origin, ray.direction );
					
					// Checked in this order: pickup snowflake, snowman section, tap snowflake,
					// present.
					rcSnowflakePickup s = hit.collider.gameObject.GetComponent<rcSnowflakePickup>();
					
					if (s != null) {
						
						if (!s.HasBeenCollected) {
							
							if (motorbiking == false) {
								s.CollectedSnowflake(true, true, false);
							
							}

							else {
								//don't play snowman sound
								s.CollectedSnowflake(false,true, false);
								// On the motorbike the snowman sound is suppressed and the tap is
								// counted separately.
								rcObjectMgr.playerSettings.MotorbikeSnowflakesLastPlaysession += 1;
							}
							rcObjectMgr.snowmanTutorialManager.Tapped = true;
						}
						
						return;
						
					} else {
						
						rcSnowmanSectionTap r = hit.collider.gameObject.GetComponent<rcSnowmanSectionTap>();
						
						//OK let's check for a tap on an empty section of snowman
						if (r != null) {
							
							switch (r.sectionType) {
								
							case rcSnowmanSectionTap.SnowmanSection.billy:
								
								// Skipped while a bool coroutine is running, so the choice counter
								// only advances when a reaction actually plays.
								if (!dragger.inSetBoolCoroutine){
									dragger.CurrentSnowmanAnimator.SetInteger("tapReactionChoice", tapReactionChoice);
									// All sections share this counter. Billy and snowman wrap
									// after 1, the other snowman after 2.
									tapReactionChoice++;
									if (tapReactionChoice > 1) {
										tapReactionChoice = 0;
									}
									dragger.SetAnimationBoolFor(dragger.CurrentSnowmanAnimator, "tapReactionBilly", 0.5f);
								}

								break;
								
							case rcSnowmanSectionTap.SnowmanSection.otherSnowman:
								
								if (!dragger.inSetBoolCoroutine){
									dragger.CurrentSnowmanAnimator.SetInteger("tapReactionChoice", tapReactionChoice);
									tapReactionChoice++;
									if (tapReactionChoice > 2) {
										tapReactionChoice = 0;
									}
									dragger.SetAnimationBoolFor(dragger.CurrentSnowmanAnimator, "tapReaction", 0.5f);
								}
								
								break;
								
							case rcSnowmanSectionTap.SnowmanSection.snowman:
								
								if (!dragger.inSetBoolCoroutine){
									dragger.CurrentSnowmanAnimator.SetInteger("tapReactionChoice", tapReactionChoice);
									tapReactionChoice++;
									if (tapReactionChoice > 1) {
										tapReactionChoice = 0;
									}
									dragger.SetAnimationBoolFor(dragger.CurrentSnowmanAnimator, "tapReaction", 0.5f);
								}
								
								break;	
								
							}
							
							return;
							
						}
						
						else {
							
							rcTapSnowflake t = hit.collider.gameObject.GetComponent<rcTapSnowflake>();
							
							if (t != null) {
								
								if (!t.HasBeenCollected) {
									t.CollectedSnowflake(true, true);
									rcObjectMgr.snowmanTutorialManager.Tapped = true;
								}
								
								return;
								
							} else {
								
								rcPresent p = hit.collider.gameObject.GetComponent<rcPresent>();
								
								// Without canTapPresents, a present hit falls through and the loop
								// moves on to the next touch.
								if (canTapPresents) {
									
									if (p != null) {	
										if (!p.collected) {
											p.Collected();
										}
										return;
									}
								
								}
							
							}
						}
						
					}
				
				}
							
			}
				
		}

	}



	//override this if you don't want to allow dragging (e.g. thing you're doing is hurt based for instance)

	public virtual bool CanStartDragging(Camera camera, Vector3 InputScreenSpacePosition){
		return true;
	}
	

	
	//////--------------------------
	//////obstacle avoider functions
	//////--------------------------
	
	//helper for below function, returns left right centre
	
	public static horizontalPosition ClassObstacle(rcGroundObstacle gobstacle){
			
		// A null obstacle, or a position not listed here, counts as centre.
		if (gobstacle){
					
			switch (gobstacle.objectLRPos){
						
					case rcObstacleDictionary.ObstacleLRPos.centre:
						return horizontalPosition.centre;
						
					case rcObstacleDictionary.ObstacleLRPos.left:
						return horizontalPosition.left;
						
					case rcObstacleDictionary.ObstacleLRPos.right:
						return horizontalPosition.right;
						
			}
		
		}
		
		return horizontalPosition.centre;
		
	}
	
	////---
	////final version, this uses an obstacleobserver
	////it uses the obstacle observers values
	////and also considers snowflakes
	////---
	
	//workout where we're going next for safety
	public horizontalPosition SafestPath(bool aimForSnowflakes, float jumpDistance, horizontalPosition defaultPosition = horizontalPosition.unknown, bool considerSpeed = false) {
		
		// Besides the returned lane, this call resets and sets doJump and the nearest obstacle
		// fields.
		doJump = false;
		
		rcSplineFollower follower = dragger.snowmanController.SplineFollower;
		
		horizontalPosition safestLane = obstacleObserver.safestPosition;
		
		float distToRight = obstacleObserver.rightObstacleDistance;
		float distToCentre = obstacleObserver.centreObstacleDistance;
		float distToLeft = obstacleObserver.leftObstacleDistance;
		
		nearestRightObstacle = obstacleObserver.nearestRightObstacle;
		nearestLeftObstacle = obstacleObserver.nearestLeftObstacle;
		nearestCentreObstacle = obstacleObserver.nearestCentreObstacle;
		
		bool keepGoing = true;
		
		// Seconds per metre. At speedM 20 this is 0.05, so an obstacle 30 ahead is 1.5 s away.
		float timeToObstacle = 1f / follower.speedM;
		
		
		
		rcSnowflakePickup snowFlakePickupToRight = obstacleObserver.nearestSnowflakeRight;
		rcSnowflakePickup snowFlakePickupToCentre = obstacleObserver.nearestSnowflakeCentre;
		rcSnowflakePickup snowFlakePickupToLeft = obstacleObserver.nearestSnowflakeLeft;
		
		float distToSnowFlakeRight = obstacleObserver.nearestSnowflakeDistanceRight; 
		float distToSnowFlakeCentre = obstacleObserver.nearestSnowflakeDistanceCentre; 
		float distToSnowFlakeLeft = obstacleObserver.nearestSnowflakeDistanceLeft; 
		
		

		// Snowflakes beyond 40 are ignored. 999.9 marks a missing one, so it never wins a nearest
		// comparison.
		if (distToSnowFlakeRight > 40f)
			snowFlakePickupToRight = null;

		if (distToSnowFlakeCentre > 40f)
			snowFlakePickupToCentre = null;

		if (distToSnowFlakeLeft > 40f)
			snowFlakePickupToLeft = null;

		if (snowFlakePickupToRight == null) {

			distToSnowFlakeRight = 999.9f;

		}

		if (snowFlakePickupToCentre == null) {
			
			distToSnowFlakeCentre = 999.9f;
			
		}

		if (snowFlakePickupToLeft == null) {
			
			distToSnowFlakeLeft = 999.9f;
			
		}

		
		bool nearEnd = false;
		
		switch (defaultPosition){
			
		case horizontalPosition.centre:
			if (distToCentre > 30f)
				nearEnd = true;
			break;
			
		case horizontalPosition.left:
			if (distToLeft > 30f)
				nearEnd = true;
			break;
			
		case horizontalPosition.right:
			if (distToRight > 30f)
				nearEnd = true;
			break;
		}
		
		horizontalPosition defaultChoice = safestLane;
		if (nearEnd && defaultPosition != horizontalPosition.unknown)
			defaultChoice = defaultPosition;
		safestLane = defaultChoice;

		if (aimForSnowflakes) {
			
			//try to find snowflake
			if (snowFlakePickupToRight != null || snowFlakePickupToCentre != null || snowFlakePickupToLeft != null) {
				
				
				
				//pick safestChoice to select a snowflake path
	
				float distanceToSafePath = 999f;
				// Keep the current side lane if its snowflake is within 20. Otherwise take the
				// strictly nearest snowflake on the right or left, and send ties and everything
				// else to centre.
				rcGroundObstacle nearestSafeObstacle = null;
				rcObstacleDictionary.ObstacleLRPos nearestSafeObstacleLRPos = rcObstacleDictionary.ObstacleLRPos.centre;
				
				
				//first check if we are already in one of their lanes

                if (currentHPosition == horizontalPosition.right && snowFlakePickupToRight != null && distToSnowFlakeRight < 20f)
				{
					
					safestLane = horizontalPosition.right;
					distanceToSafePath = distToRight;
					nearestSafeObstacle = nearestRightObstacle;
					nearestSafeObstacleLRPos = rcObstacleDictionary.ObstacleLRPos.right;
				}

                else if (currentHPosition == horizontalPosition.left && snowFlakePickupToLeft != null && distToSnowFlakeLeft < 20f)
				{
					
					safestLane = horizontalPosition.left;
					distanceToSafePath = distToLeft;
					nearestSafeObstacle = nearestLeftObstacle;
					nearestSafeObstacleLRPos = rcObstacleDictionary.ObstacleLRPos.left;
				}
				
				//not...
				else if (snowFlakePickupToRight != null && distToSnowFlakeRight < distToSnowFlakeLeft && distToSnowFlakeRight < distToSnowFlakeCentre) {
				
					safestLane = horizontalPosition.right;
					distanceToSafePath = distToRight;
					nearestSafeObstacle = nearestRightObstacle;
					nearestSafeObstacleLRPos = rcObstacleDictionary.ObstacleLRPos.right;
				}
			
				else if (snowFlakePickupToLeft != null && distToSnowFlakeLeft < distToSnowFlakeCentre && distToSnowFlakeLeft < distToSnowFlakeRight) {
				
					safestLane = horizontalPosition.left;
					distanceToSafePath = distToLeft;
					nearestSafeObstacle = nearestLeftObstacle;
					nearestSafeObstacleLRPos = rcObstacleDictionary.ObstacleLRPos.left;
				}
				
				else {
				
					safestLane = horizontalPosition.centre;
					distanceToSafePath = distToCentre;
					nearestSafeObstacle = nearestCentreObstacle;
					nearestSafeObstacleLRPos = rcObstacleDictionary.ObstacleLRPos.centre;
				}
				
				
				//if the snowflake comes before the obstacle on the picked path we can stop looking
				if (Mathf.Min(Mathf.Min(distToSnowFlakeRight, distToSnowFlakeCentre),distToSnowFlakeLeft) <= distanceToSafePath) {
					// Compares the nearest snowflake in any lane against the obstacle in the
					// picked lane. When it is closer, the obstacle checks below are skipped.
					keepGoing = false;
				
					//if we're already near the obstacle, do a jump over it
					
					if (distanceToSafePath <= jumpDistance*0.5f) {			
						//do jump
						doJump = true;
						// Removed from the observer so the same obstacle does not trigger another
						// jump.
						obstacleObserver.RemoveObstacle(nearestSafeObstacle, nearestSafeObstacleLRPos);
					}
						
					
				}
			}
			
		}
		
		if (keepGoing) {
			
			//do we need to jump?
			
			float dist = 0f;
			
			
			
			//consider speed
			//if we are in the centre lane already, stay in the centre lane unless one of the other lanes is clear to move to
			//otherwise we're in a lane that takes a long time to move away from. In this case, move back to centre first
			
			float toBusy = distToCentre * timeToObstacle;
			
			// With moveTime 0.3, stay in centre while its obstacle is more than 0.45 s away. From
			// a side lane, go back to centre when it is more than 0.9 s away.
			if (considerSpeed && currentHPosition == horizontalPosition.centre && toBusy > moveTime*1.5f) {
				//use centre
				safestLane = horizontalPosition.centre;
				dist = distToCentre;

			} else if (considerSpeed && currentHPosition != horizontalPosition.centre && toBusy > moveTime*3f) {
				//use centre
				safestLane = horizontalPosition.centre;
				dist = distToCentre;

			}
			
			else if (distToLeft == distToCentre && distToCentre == distToRight){
				//if all are equal it doesn't matter which we choose, use the centre
				dist = distToCentre;
				if (dist <= jumpDistance*0.5f) {
					if (!jumping){
						doJump = true;}
				}
				safestLane = horizontalPosition.centre;
				dist = distToCentre;
			
			} else if (distToLeft < 17.5f && distToCentre < 17.5f && distToRight < 17.5f) {
					// When every lane has an obstacle within 17.5, the lane with the nearest one
					// is chosen and a jump is forced. Ties go left, then centre.
					if (distToLeft <= distToCentre && distToLeft <= distToRight) {
						
						safestLane = horizontalPosition.left;
						doJump = true;
						dist = distToLeft; 
					}
					else if (distToCentre <= distToRight) {
						
						safestLane = horizontalPosition.centre;
						dist = distToCentre;  doJump = true;
					}
					else {
						
						safestLane = horizontalPosition.right;
						dist = distToRight;
						doJump = true; 
					}
				}
			
				//the rest
			
			//if between you and the obstacle to the left, centre or right, choose the one
			//that is larger as this nearest obstacle - this is the
			//safest option, to choose a lane where the obstacle is as far away as possible
			//if all are equal this will choose the centre to make it back as easy as possible
			
			else if (distToCentre >= distToLeft && distToCentre >= distToRight) {
				
				safestLane = horizontalPosition.centre;
				dist = distToCentre;
			}

			else if (distToLeft >= distToCentre && distToLeft >= distToRight) {
				
				safestLane = horizontalPosition.left;
				dist = distToLeft;
				}
			else if (distToRight > distToCentre && distToRight > distToLeft) {
				
				safestLane = horizontalPosition.right;
				dist = distToRight;
			}
			
			// This can only add a jump. One already set above stays set even while jumping.
			if (dist <= jumpDistance*0.5f && !jumping) {
				doJump = true;
			}
		}
		
		return safestLane;
	}
	
	//this is the old way it was done, which would often overlook obstacles
	public horizontalPosition OldSafestPath() {
		
		if (dragger.currentSpline == (rcSpline)null) {
			return horizontalPosition.centre;
		}
		
		// Obstacles are gathered from the spline's grandparent, so that hierarchy depth must hold.
		rcGroundObstacle[] menuObstacles = dragger.currentSpline.gameObject.transform.parent.parent.GetComponentsInChildren<rcGroundObstacle>();
		
		
		// 999 stands for an empty lane.
		float distToRight = 999f, distToCentre = 999f, distToLeft = 999f;
		foreach (rcGroundObstacle obstacle in menuObstacles) {
			// The +5 keeps obstacles up to 5 units behind the player in the count.
			float dist =  obstacle.gameObject.transform.position.z - transform.position.z + 5;
			
			if (dist > 0){
		
			switch(ClassObstacle(obstacle)){
					
				case horizontalPosition.centre:
		
					if (dist < distToCentre)
						distToCentre = dist;
				
					break;
					
				case horizontalPosition.left:
		
					if (dist < distToLeft)
						distToLeft = dist;
					break;
					
				case horizontalPosition.right:
	
					if (dist < distToRight)
						distToRight = dist;
		
					break;
					
			}
			
			}
			
		}
		
		//if between you and the obstacle to the left, centre or right, choose the one
		//that is larger as this nearest obstacle - this is the
		//safest option, to choose a lane where the obstacle is as far away as possible
		//if all are equal this will choose the centre to make it back as easy as possible
		//otherwise we will choose between the left or the right if one is free
		
		if (distToCentre >= distToLeft && distToCentre >= distToRight) {
			
			return horizontalPosition.centre;
		
		} else if (distToLeft >= distToCentre && distToLeft >= distToRight) {
			
			return horizontalPosition.left;
			
			
		} else if (distToRight > distToCentre && distToRight > distToLeft) {
			
			return horizontalPosition.right;
		
		} else {
			return horizontalPosition.centre;
		
		}
		

	}
	
	public virtual void DoSomeOnGUI(){
		
	}

	public virtual void OnPostRenderGUI(){

	}
	
	//Obstcle checker variables
	protected bool doJump = false;
	
	/// <summary>
	/// Filled by SafestPath on every call.
	/// </summary>
	protected rcGroundObstacle nearestCentreObstacle = null;
	protected rcGroundObstacle nearestLeftObstacle = null;
	protected rcGroundObstacle nearestRightObstacle = null;
	
	//to help with obstacle checks
	
	protected Transform lastObstacleLayoutChecked = null;
	
	
}
