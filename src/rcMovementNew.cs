/*
 * Moves a runner character sideways between three lanes and up through jumps timed by distance
 * travelled, and handles getting on and off a motorbike. UpdateManual turns per-touch samples into
 * swipes and maps a swipe to a lane shift or a jump. It then works out jump height from the
 * distance covered since jumpMetersStart, and DoPositionUpdate places the snowman and bike models
 * beside the spline follower. Lane changes flow through currentHPosition and SetGoalLRPos into
 * goalLRPos, which is eased toward every frame. Crash, bike and reset paths cancel jumps by
 * setting jumpMetersStart far behind the current distance, and timed steps run as coroutines
 * started on the dragger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class rcMovementNew : rcMovementSystem
{
	/// <summary>
	/// Per-touch gesture state, updated from TouchEntry samples; velocity is in screen pixels per
	/// second of the step passed to UpdateManual.
	/// </summary>
	public class Swipe
	{
		public Vector2 startPos;

		public Vector2 currentPos;

		public Vector2 velocity;

		public bool isActive;

		public bool ignore;

		public bool moved;

		public bool finished;
	}

	private const float toDotsPerMetre = 39.37008f;

	/// <summary>
	/// Snowman and bike keep separate heights so the snowman can sink onto the bike (-0.8) while
	/// the bike stays level or tilts on its own.
	/// </summary>
	private float currentUpPosSnowman;

	private float currentUpPosBike;

	/// <summary>
	/// Lateral target in metres along the follower's right axis: -laneWidth, 0 or +laneWidth.
	/// </summary>
	protected float goalLRPos;

	private float jumpProgression;

	private float timeCrashed;

	private rcActionList motorbikeAudioHandle;

	private rcMotorbikeTrigger currentTrigger;

	private bool approachingBike;

	/// <summary>
	/// Indexed by touch slot, matching the order of the touchEntries array.
	/// </summary>
	private rcMovementNew.Swipe[] swipesPotential = new rcMovementNew.Swipe[11];

	/// <summary>
	/// Arms a slot when its touch begins; it is cleared once any swipe acts, so one held touch can
	/// trigger at most one move until a new touch begins.
	/// </summary>
	private bool[] swipesActual = new bool[11];

	/// <summary>
	/// Lane held before the last HorizontalShift, restored by BounceBack.
	/// </summary>
	public rcMovementSystem.horizontalPosition preSwipeHorizontalPosition = rcMovementSystem.horizontalPosition.unknown;

	private float laneWidth = 3f;

	/// <summary>
	/// Distance at which the current jump began; -10000 puts the elapsed distance far past
	/// jumpDuration, so no jump is in progress.
	/// </summary>
	private float jumpMetersStart = -10000f;

	/// <summary>
	/// Seconds after a crash before UpdateCrashed starts lowering the snowman.
	/// </summary>
	private float crashVertialPause = 1.2f;

	private rcSplineFollower splineFollower
	{
		get
		{
			return this.dragger.snowmanController.SplineFollower;
		}
	}

	public rcMovementNew(rcPlayerDragger playerdragger) : base(playerdragger)
	{
		for (int i = 0; i < this.swipesPotential.Length; i++)
		{
			this.swipesPotential[i] = new rcMovementNew.Swipe();
		}
		for (int j = 0; j < this.swipesActual.Length; j++)
		{
			this.swipesActual[j] = false;
		}
	}

	public override void ResetPosition()
	{
	}

	private void SetHorizontalGoal(int amount)
	{
	}

	public override void UpdateManual(float zDT, TouchEntry[] touchEntries, bool canDrag, bool autoMove, bool forceCentre)
	{
		base.UpdateManual(zDT, touchEntries, canDrag, autoMove, forceCentre);
		// A zero step would make the swipe velocity below a division by zero, so the fixed step is
		// used instead.
		if (zDT == 0f)
		{
			zDT = Time.fixedDeltaTime;
		}
		for (int i = 0; i < touchEntries.Length; i++)
		{
			TouchEntry touchEntry = touchEntries[i];
			if (touchEntry.inUse)
			{
				rcMovementNew.Swipe swipe = this.swipesPotential[i];
				swipe.isActive = touchEntry.inUse;
				// Began resets the swipe and arms its slot; later phases only mark movement or
				// end, and every phase refreshes velocity from the previous sample.
				if (touchEntry.phase == TouchPhase.Began)
				{
					swipe.startPos = touchEntry.position;
					swipe.currentPos = touchEntry.position;
					swipe.velocity = Vector2.zero;
					swipe.ignore = false;
					swipe.moved = false;
					swipe.finished = false;
					this.swipesActual[i] = true;
				}
				else if (touchEntry.phase == TouchPhase.Moved)
				{
					swipe.moved = true;
				}
				else if (touchEntry.phase == TouchPhase.Ended)
				{
					swipe.finished = true;
				}
				swipe.velocity = (touchEntry.position - swipe.currentPos) / zDT;
				swipe.currentPos = touchEntry.position;
			}
		}
		// Swipes are read only during normal play; in auto-move, forced centre, crash or front
		// end, every armed slot is cleared instead so old touches cannot fire later.
		if (!autoMove && !forceCentre && !this.dragger.InCrash && this.mainController != null && this.mainController.CurrentLevelController != null && this.mainController.currentLevelInfo.levelType != RunningGameMainController.LevelType.FrontEnd)
		{
			// Distance thresholds are fractions of the screen, e.g. 0.1 on a 1080-pixel-wide
			// screen needs 108 pixels of sideways travel.
			float num = this.dragger.swipeLateralDistanceThresholdPercent * (float)Screen.width;
			float num2 = this.dragger.swipeJumpDistanceThresholdPercent * (float)Screen.height;
			float swipeLateralVelocityThreshold = this.dragger.swipeLateralVelocityThreshold;
			float swipeJumpVelocityThreshold = this.dragger.swipeJumpVelocityThreshold;
			bool flag = false;
			for (int j = 0; j < this.swipesActual.Length; j++)
			{
				if (this.swipesActual[j])
				{
					rcMovementNew.Swipe swipe2 = this.swipesPotential[j];
					// flag stops a second touch from acting in the same update; swipes are ignored
					// while motorbiking.
					if (swipe2.isActive && !swipe2.ignore && !flag && !this.motorbiking)
					{
						Vector2 vector = swipe2.currentPos - swipe2.startPos;
						bool flag2 = false;
						bool flag3 = false;
						// A lateral swipe needs both enough speed this step and enough total
						// travel from the start point; the same test with negated values detects a
						// left swipe.
						if (swipe2.moved && swipe2.velocity.x > swipeLateralVelocityThreshold && vector.x > num)
						{
							flag3 = true;
						}
						else if (swipe2.moved && swipe2.velocity.x < -swipeLateralVelocityThreshold && vector.x < -num)
						{
							flag2 = true;
						}
						bool flag4 = false;
						if (this.mainController.CurrentLevelController.enableJump && swipe2.moved && swipe2.velocity.y > swipeJumpVelocityThreshold && vector.y > num2)
						{
							flag4 = true;
						}
						// Left is tested before right and both before jump, so a diagonal swipe
						// that passes both tests becomes a lane change; each shift is refused at
						// the edge lane.
						if (flag2 && this.currentHPosition > rcMovementSystem.horizontalPosition.left)
						{
							if (!this.mainController.GameOnPauseMenu)
							{
								rcActionList rcActionList = rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Move_Short", rcAction.AudioType.SFX, true);
								rcObjectMgr.eventMgr.SetVolume(rcActionList, 0.7f);
							}
							this.HorizontalShift(-1);
							flag = true;
						}
						else if (flag3 && this.currentHPosition < rcMovementSystem.horizontalPosition.right)
						{
							if (!this.mainController.GameOnPauseMenu)
							{
								rcActionList rcActionList2 = rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Move_Short", rcAction.AudioType.SFX, true);
								rcObjectMgr.eventMgr.SetVolume(rcActionList2, 0.7f);
							}
							this.HorizontalShift(1);
							flag = true;
						}
						else if (flag4 && this.currentVPosition < rcMovementSystem.verticalPosition.jump)
						{
							// The swipe is consumed even when the jump is refused because the
							// previous jump has not covered jumpDuration yet.
							flag = true;
							if (this.snowmanController.unrecordedDistanceThisGame - this.jumpMetersStart > (float)this.dragger.jumpDuration)
							{
								rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Move_Jump", rcAction.AudioType.SFX, true);
								this.dragger.StartCoroutine(this.TriggerJumpAnim());
								this.jumpMetersStart = this.snowmanController.unrecordedDistanceThisGame;
								rcObjectMgr.playerSettings.TotalJumps++;
							}
						}
					}
				}
				if (flag)
				{
					for (int k = 0; k < this.swipesActual.Length; k++)
					{
						this.swipesActual[k] = false;
					}
				}
			}
		}
		else
		{
			for (int l = 0; l < this.swipesActual.Length; l++)
			{
				this.swipesActual[l] = false;
			}
		}
		// A jump requested elsewhere through doJump starts here by stamping the current distance.
		if (this.doJump && !this.jumping)
		{
			this.jumpMetersStart = this.snowmanController.unrecordedDistanceThisGame;
			this.doJump = false;
		}
		if (autoMove)
		{
			this.currentHPosition = this.SafestPath(true, (float)this.dragger.jumpDuration, rcMovementSystem.horizontalPosition.centre, true);
			this.SetGoalLRPos();
		}
		if (forceCentre)
		{
			this.currentHPosition = rcMovementSystem.horizontalPosition.centre;
			this.SetGoalLRPos();
		}
		// Jump height follows distance, not time: with jumpDuration 10 and a start at 100, a
		// distance of 104 gives progression 0.4.
		if (this.snowmanController.unrecordedDistanceThisGame - this.jumpMetersStart >= 0f && this.snowmanController.unrecordedDistanceThisGame - this.jumpMetersStart < (float)this.dragger.jumpDuration)
		{
			this.jumpProgression = (this.snowmanController.unrecordedDistanceThisGame - this.jumpMetersStart) / (float)this.dragger.jumpDuration;
			this.currentUpPosSnowman = this.JumpProgressionToHeightFactor(this.jumpProgression, 1f - this.dragger.prejumpFactor, this.dragger.prejumpFactor) * this.dragger.jumpHeight;
			this.currentUpPosBike = this.currentUpPosSnowman;
			this.jumping = true;
		}
		else if (this.motorbiking && !this.jumping)
		{
			// While the snowman moves onto the bike, MoveSnowmanToBike owns the bike height;
			// otherwise the bike eases toward 0.23 off-centre on matching scenes, closing about a
			// tenth of the gap per frame at 60 fps.
			if (!this.approachingBike)
			{
				bool flag5 = this.mainController.CurrentLevel.sceneName.Contains("Rural") || this.mainController.CurrentLevel.sceneName.Contains("Artic");
				float num3 = (this.CurrentHPosition != rcMovementSystem.horizontalPosition.centre && flag5) ? 0.23f : 0f;
				this.currentUpPosBike += (num3 - this.currentUpPosBike) * Time.deltaTime * 10f;
			}
		}
		else
		{
			// Not reached while motorbiking, so the lowered snowman height from mounting is kept
			// for the whole ride.
			this.currentUpPosSnowman = 0f;
			this.jumpProgression = 0f;
			this.jumping = false;
		}
		this.DoPositionUpdate();
	}

	/// <summary>
	/// Rises over the first rampOff of the jump, holds 1, and falls over the last part past rampOn;
	/// the first test wins if the ranges overlap. With prejumpFactor 0.2, progression 0.1 and 0.9
	/// both map to SigmoidCurve(0.5) = 0.5.
	/// </summary>
	private float JumpProgressionToHeightFactor(float progression, float rampOn, float rampOff)
	{
		if (progression > 1f * rampOn)
		{
			return this.SigmoidCurve(1f - (progression - 1f * rampOn) / (1f * rampOff));
		}
		if (progression < 1f * rampOff)
		{
			return this.SigmoidCurve(progression / (1f * rampOff));
		}
		return 1f;
	}

	/// <summary>
	/// Logistic curve centred on 0.5 with steepness 6; it gives about 0.047 at 0 and 0.953 at 1, so
	/// the jump starts and ends with a small step rather than exactly at 0 and 1.
	/// </summary>
	public float SigmoidCurve(float x)
	{
		float num = 0f;
		float num2 = 6f;
		x -= 0.5f;
		num = Mathf.Exp(-x * num2);
		return 1f / (1f + num);
	}

	private void DoPositionUpdate()
	{
		// Easing rate per second grows with speed, at least 5 and at most 8.5 on the bike: at
		// speed 20 it is 6, which closes about 10% of the lane gap per 60 fps frame.
		float d = Mathf.Max(this.splineFollower.speedM * 0.3f, 5f);
		if (this.motorbiking)
		{
			d = Mathf.Min(d, 8.5f);
		}
		// Cross(up, forward) points to the follower's right, so positive lateral offsets mean the
		// right lane.
		Vector3 normalized = Vector3.Cross(Vector3.up, this.splineFollower.transform.forward).normalized;
		this.currentLRPos += (this.goalLRPos - this.currentLRPos) * d * Time.deltaTime;
		Vector3 vector = normalized * this.currentLRPos + Vector3.up * this.currentUpPosSnowman;
		// The model's current offset from its centre marker is added back so that offset is kept
		// when the model is placed.
		Vector3 vector2 = this.dragger.CurrentSnowmanModel.transform.position - this.dragger.CurrentSnowmanCentrePos.transform.position;
		this.dragger.CurrentSnowmanModel.transform.position = this.splineFollower.transform.position + vector2 + vector;
		Vector3 vector3 = normalized * this.currentLRPos + Vector3.up * this.currentUpPosBike;
		Vector3 vector4 = this.dragger.CurrentBikeModel.transform.position - this.dragger.CurrentBikeCentrePos.transform.position;
		this.dragger.CurrentBikeModel.transform.position = this.splineFollower.transform.position + vector4 + vector3;
	}

	/// <summary>
	/// Callers check the lane bounds first; the enum is stepped by one, so order in the enum is
	/// left, centre, right.
	/// </summary>
	public void HorizontalShift(int plusOrMinus)
	{
		this.preSwipeHorizontalPosition = this.currentHPosition;
		rcObjectMgr.snowmanTutorialManager.Swiped = true;
		if (plusOrMinus > 0)
		{
			this.currentHPosition = (rcMovementSystem.horizontalPosition)((int)(this.currentHPosition + 1));
			if (RunningGameMainController.GetInstance().InVista)
			{
				this.dragger.StartCoroutine(this.TriggerBarrelRoll(true));
			}
		}
		else if (plusOrMinus < 0)
		{
			this.currentHPosition = (rcMovementSystem.horizontalPosition)((int)(this.currentHPosition - 1));
			if (RunningGameMainController.GetInstance().InVista)
			{
				this.dragger.StartCoroutine(this.TriggerBarrelRoll(false));
			}
		}
		this.SetGoalLRPos();
	}

	/// <summary>
	/// The unknown position matches no case and leaves the current goal unchanged.
	/// </summary>
	private void SetGoalLRPos()
	{
		switch (this.currentHPosition)
		{
		case rcMovementSystem.horizontalPosition.left:
			this.goalLRPos = -this.laneWidth;
			break;
		case rcMovementSystem.horizontalPosition.right:
			this.goalLRPos = this.laneWidth;
			break;
		case rcMovementSystem.horizontalPosition.centre:
			this.goalLRPos = 0f;
			break;
		}
	}

	public override float GetJumpProgression()
	{
		return this.jumpProgression;
	}

	/// <summary>
	/// Moves the start so progression becomes 1 minus its old value; with prejumpFactor 0.2, a jump
	/// at 0.9 on the way down restarts at 0.1 at the same height and rises again.
	/// </summary>
	public override void DoBounceJump()
	{
		float num = 1f - this.jumpProgression;
		this.jumpMetersStart = this.snowmanController.unrecordedDistanceThisGame - num * (float)this.dragger.jumpDuration;
		rcLogger.LogWarning("jumpMetersStart=" + this.jumpMetersStart, rcLogger.LogFilters.all);
	}

	/// <summary>
	/// 1 at the goal lane, 0 a full lane away; 1.5 m short of the goal gives 0.5.
	/// </summary>
	public override float GetLaneProgression()
	{
		return 1f - Mathf.Abs((this.currentLRPos - this.goalLRPos) / this.laneWidth);
	}

	public override void BounceBack()
	{
		this.currentHPosition = this.preSwipeHorizontalPosition;
		this.SetGoalLRPos();
	}

	/// <summary>
	/// Only the snowman height settles, at a rate of 3 per second, once the pause has passed.
	/// </summary>
	public override void UpdateCrashed(float zDT)
	{
		if (Time.time - this.timeCrashed > this.crashVertialPause)
		{
			this.currentUpPosSnowman += (0f - this.currentUpPosSnowman) * 3f * Time.deltaTime;
		}
		this.DoPositionUpdate();
	}

	public override void ReactToCrash()
	{
		base.ReactToCrash();
		rcLogger.Log("Reacting to crash", rcLogger.LogFilters.all);
		// Any jump in progress is cancelled before the obstacle distances are refreshed.
		this.jumpMetersStart = -10000f;
		this.obstacleObserver.SetObstaclesDirty();
		float centreObstacleDistance = this.obstacleObserver.centreObstacleDistance;
		float rightObstacleDistance = this.obstacleObserver.rightObstacleDistance;
		float leftObstacleDistance = this.obstacleObserver.leftObstacleDistance;
		// When every lane is blocked within 7.5, the player gets 1.5 seconds of invincibility and
		// a fresh jump from the current distance.
		if (centreObstacleDistance < 7.5f && rightObstacleDistance < 7.5f && leftObstacleDistance < 7.5f)
		{
			rcLogger.Log(string.Concat(new object[]
			{
				"Emergency respawn jump; c.dist: ",
				centreObstacleDistance,
				", r.dist: ",
				rightObstacleDistance,
				", l.dist: ",
				leftObstacleDistance,
				", l.dist: "
			}), rcLogger.LogFilters.all);
			this.dragger.InvicibilityTimer(1.5f);
			this.jumpMetersStart = this.snowmanController.unrecordedDistanceThisGame;
		}
		// Read by UpdateCrashed to delay the height reset.
		this.timeCrashed = Time.time;
	}

	public override void MoveToSafePos()
	{
		// Lane chosen by SafestPath, with one second of invincibility to cover the move.
		this.currentHPosition = this.SafestPath(false, (float)this.dragger.jumpDuration, rcMovementSystem.horizontalPosition.centre, false);
		this.dragger.InvicibilityTimer(1f);
		this.SetGoalLRPos();
	}

	public override void InitBike()
	{
		// Set before anything else so UpdateManual stops handling swipes and uses the bike height
		// branch from the next update.
		this.motorbiking = true;
		// The loop sound handle is kept so EndBikeRide can stop it.
		this.motorbikeAudioHandle = rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Motorbike_Loop", rcAction.AudioType.SFX, true);
		rcLogger.LogWarning("Init Bike", rcLogger.LogFilters.all);
		this.dragger.StartCoroutine(this.InitialiseBikeCoroutine());
	}

	public override void EndBikeRide()
	{
		rcLogger.Log("EndBikeRide", rcLogger.LogFilters.all);
		this.dragger.CurrentBikeModel.SetActive(false);
		this.dragger.CurrentSnowmanModel.GetComponent<rcTurnOffRenderers>().TurnOnRenderers();
		this.dragger.SetAnimationBoolFor(this.dragger.CurrentSnowmanAnimator, "takeoff", 0.2f);
		this.dragger.CurrentSnowmanAnimator.SetBool("bike", false);
		this.dragger.autoAvoid = false;
		this.dragger.StartCoroutine(this.MoveSnowmanOffBike());
		rcObjectMgr.eventMgr.Stop(this.motorbikeAudioHandle);
		rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Motorbike_Stop_Rev", rcAction.AudioType.SFX, true);
		this.motorbiking = false;
	}

	/// <summary>
	/// Captures the dragger's current trigger, then runs the mount movement and a slowdown to 0.2
	/// time scale side by side.
	/// </summary>
	private IEnumerator InitialiseBikeCoroutine()
	{
		this.currentTrigger = this.dragger.currentTrigger;
		this.jumpMetersStart = -10000f;
		this.dragger.SetAnimationBoolFor(this.dragger.CurrentSnowmanAnimator, "bike", 0.2f);
		this.dragger.StartCoroutine(this.MoveSnowmanToBike(this.currentTrigger));
		this.dragger.StartCoroutine(this.ChangeTimeScale(0.2f, 0.1f));
		yield return new WaitForEndOfFrame();
		yield break;
	}

	private void doBarrelRoll(bool right)
	{
	}

	/// <summary>
	/// Holds the animator bool true until the end of the frame, then clears it, so it works as a
	/// one-shot trigger.
	/// </summary>
	private IEnumerator TriggerBarrelRoll(bool right)
	{
		if (right)
		{
			this.dragger.CurrentSnowmanAnimator.SetBool("barrelRollRight", true);
		}
		else
		{
			this.dragger.CurrentSnowmanAnimator.SetBool("barrelRollLeft", true);
		}
		yield return new WaitForEndOfFrame();
		if (right)
		{
			this.dragger.CurrentSnowmanAnimator.SetBool("barrelRollRight", false);
		}
		else
		{
			this.dragger.CurrentSnowmanAnimator.SetBool("barrelRollLeft", false);
		}
		yield return null;
	}

	/// <summary>
	/// Picks one of two jump animations at even odds.
	/// </summary>
	private IEnumerator TriggerJumpAnim()
	{
		float r = UnityEngine.Random.Range(0f, 100f);
		if (r > 50f)
		{
			this.dragger.CurrentSnowmanAnimator.SetInteger("jumpChoice", 0);
		}
		else
		{
			this.dragger.CurrentSnowmanAnimator.SetInteger("jumpChoice", 1);
		}
		this.dragger.CurrentSnowmanAnimator.SetBool("jump", true);
		yield return new WaitForSeconds(0.1f);
		// Plays the animation at jumps per second: speed 20 with jumpDuration 10 gives 2x.
		this.dragger.CurrentSnowmanAnimator.speed = this.splineFollower.speedM / (float)this.dragger.jumpDuration;
		float jumpProgression = 0f;
		// Ends once the jump is 90% done; a cancelled jump makes the elapsed distance huge, which
		// also ends the loop.
		while (jumpProgression < 0.9f)
		{
			jumpProgression = (this.snowmanController.unrecordedDistanceThisGame - this.jumpMetersStart) / (float)this.dragger.jumpDuration;
			yield return null;
		}
		this.dragger.CurrentSnowmanAnimator.SetBool("jump", false);
		this.dragger.CurrentSnowmanAnimator.speed = 1f;
		yield break;
	}

	/// <summary>
	/// Time.time is scaled, so at time scale 0.2 the 0.5-second sink lasts about 2.5 real seconds.
	/// </summary>
	private IEnumerator MoveSnowmanToBike(rcMotorbikeTrigger trigger)
	{
		this.approachingBike = true;
		float timeToTake = 0.5f;
		float timeStarted = Time.time;
		this.jumpMetersStart = -10000f;
		float startUpPos = this.currentUpPosSnowman;
		float endUpPos = -0.8f;
		float factor = 0f;
		while (factor <= 1f)
		{
			this.currentUpPosSnowman = Mathf.Lerp(startUpPos, endUpPos, factor);
			this.currentUpPosBike = 0f;
			yield return null;
			factor = (Time.time - timeStarted) / timeToTake;
			// While the trigger is behind the bike on z, each frame moves it 60% of the way to the
			// bike at bike height and copies the bike's rotation.
			if (this.currentTrigger != null && this.currentTrigger.transform.position.z < this.dragger.CurrentBikeModel.transform.position.z)
			{
				Vector3 newPos = this.currentTrigger.transform.position + (this.dragger.CurrentBikeModel.transform.position - this.currentTrigger.transform.position) * 0.6f;
				newPos.y = this.dragger.CurrentBikeModel.transform.position.y;
				this.currentTrigger.transform.position = newPos;
				this.currentTrigger.transform.rotation = this.dragger.CurrentBikeModel.transform.rotation;
			}
		}
		// The loop can stop just short of 1, so the end height is set exactly.
		this.currentUpPosSnowman = endUpPos;
		this.dragger.CurrentBikeModel.SetActive(true);
		this.dragger.CurrentSnowmanModel.GetComponent<rcTurnOffRenderers>().TurnOffRenderers();
		this.dragger.StartCoroutine(this.ChangeTimeScale(1f, 0.1f));
		this.dragger.SetAnimationBoolFor(this.dragger.CurrentBikeAnimator, "landing", 0.2f);
		if (this.currentTrigger != null)
		{
			this.currentTrigger.Collected();
			this.currentTrigger = null;
		}
		// Time scale, renderers and animations switch only after the sink ends, and
		// approachingBike is cleared last so UpdateManual resumes bike height easing.
		this.dragger.autoAvoid = true;
		this.approachingBike = false;
		rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Motorbike_Start_Rev", rcAction.AudioType.SFX, true);
		yield break;
	}

	/// <summary>
	/// Raises the snowman back to 0 over 0.5 seconds and cancels any jump.
	/// </summary>
	private IEnumerator MoveSnowmanOffBike()
	{
		float timeToTake = 0.5f;
		float timeStarted = Time.time;
		this.jumpMetersStart = -10000f;
		float startUpPos = this.currentUpPosSnowman;
		float endUpPos = 0f;
		float factor = 0f;
		while (factor <= 1f)
		{
			this.currentUpPosSnowman = Mathf.Lerp(startUpPos, endUpPos, factor);
			yield return null;
			factor = (Time.time - timeStarted) / timeToTake;
		}
		this.currentUpPosSnowman = endUpPos;
		yield break;
	}

	/// <summary>
	/// The time scale moves from its current value to the new one over timeToTake seconds of
	/// Time.time, which itself slows as the scale drops.
	/// </summary>
	private IEnumerator ChangeTimeScale(float newTimeScale, float timeToTake)
	{
		float timeToTakeInv = 1f / timeToTake;
		float timeStarted = Time.time;
		float startTimeScale = Time.timeScale;
		float factor = 0f;
		while (factor <= 1f)
		{
			Time.timeScale = Mathf.Lerp(startTimeScale, newTimeScale, factor);
			yield return null;
			factor = (Time.time - timeStarted) * timeToTakeInv;
		}
		Time.timeScale = newTimeScale;
		yield break;
	}

	public override void ReturnToDefault()
	{
		base.ReturnToDefault();
		this.currentHPosition = rcMovementSystem.horizontalPosition.centre;
		// Uses a larger sentinel than elsewhere; both put any jump far out of range.
		this.jumpMetersStart = -100000f;
		this.motorbiking = false;
		// Undoes the mount only if the bike is showing.
		if (this.dragger.CurrentBikeModel.activeSelf)
		{
			this.dragger.CurrentBikeModel.SetActive(false);
			this.dragger.CurrentSnowmanModel.GetComponent<rcTurnOffRenderers>().TurnOnRenderers();
			this.dragger.SetAnimationBoolFor(this.dragger.CurrentSnowmanAnimator, "takeoff", 0.2f);
			this.dragger.CurrentSnowmanAnimator.SetBool("bike", false);
		}
		this.SetGoalLRPos();
	}

	/// <summary>
	/// Cancels any jump and lerps the snowman height to the given value over timeToTake seconds.
	/// </summary>
	public override IEnumerator MoveSnowmanUp(float height, float timeToTake)
	{
		float timeStarted = Time.time;
		this.jumpMetersStart = -10000f;
		float startUpPos = this.currentUpPosSnowman;
		float endUpPos = height;
		float factor = 0f;
		while (factor <= 1f)
		{
			this.currentUpPosSnowman = Mathf.Lerp(startUpPos, endUpPos, factor);
			yield return null;
			factor = (Time.time - timeStarted) / timeToTake;
		}
		this.currentUpPosSnowman = endUpPos;
		yield break;
	}
}
