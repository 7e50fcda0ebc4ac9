/*
 * Runs the high-altitude hoop course. Hoops register through RegisterCheckpoint and report pickups
 * through CheckpointCollected; both update the HUD count, and CheckpointCollected also picks a
 * sound. GetReady resets the counts and sets the award from the difficulty. ManualStart sets up
 * the HUD, camera, wind and tutorial, pauses the game timer and calls Initialise. TransitionOver
 * swaps the farthest hoop on the player's spline for a gold one. ManualUpdate then checks the
 * trails each frame and settles the course once, as lost or won, and ManualEnd hides the hoop
 * display and resumes the timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class rcLevelControllerCheckpointHigh : rcLevelControllerBase 
{
	/// <summary>
	/// Filled in ManualStart from the section's children. ManualUpdate and TransitionOver both read
	/// it, so they rely on ManualStart having run first.
	/// </summary>
	public rcCheckpointTrail[] checkpointTrails = null;
	private rcHUDController hudController;
	private rcSplineFollower playerFollower;
	/// <summary>
	/// Stays false until Initialise finds a spline on the player. Until then ManualUpdate retries
	/// Initialise every frame and skips all course checks.
	/// </summary>
	private bool initialised = false;
	/// <summary>
	/// Snowflakes given on a win, set in GetReady as difficulty times 25.
	/// </summary>
	private int award = 0;
	private int numCheckpoints = 0;
	private int numCheckpointsCollected = 0;
	/// <summary>
	/// Set only in TransitionOver; ManualUpdate reads its collected flag to decide a win.
	/// </summary>
	private rcCheckpointHigh goldCheckpoint = null;
	public float CheckpointFlyAwayDistance = 20.0f;
	public float CheckpointFlyAwayRate = 0.8f;
	/// <summary>
	/// Hoops made to fly away when the course is lost. TransitionOver swaps the replaced hoop for
	/// the gold one in this list.
	/// </summary>
	private List<rcCheckpointHigh> checkpoints = new List<rcCheckpointHigh>();
	
	public Vector3 cameraDisplacement = new Vector3(0, 2f, -5f);

	/// <summary>
	/// Set in AwakeVirtual so hoops can reach this controller through GetInstance. GetInstance
	/// returns null before that and after ClearInstance.
	/// </summary>
	private static rcLevelControllerCheckpointHigh s_Instance = null;

	public static rcLevelControllerCheckpointHigh GetInstance()
	{
		return s_Instance;
	}
	
	public static void ClearInstance()
	{
		s_Instance = null;
	}
	
	protected override void AwakeVirtual()
	{
		s_Instance = this;
	}

	#region Overrides Base
	protected override void StartVirtual ()
	{
		base.StartVirtual ();
		mainController = rcObjectMgr.FindObjectOfType (typeof(RunningGameMainController)) as RunningGameMainController;
	}
	
	public override void GetReady(int difficultyLevel)
	{
		numCheckpoints = 0;
		numCheckpointsCollected = 0;
		checkpoints.Clear ();

		// On the player's first course the difficulty drops by two, kept within 1 to 5. A level of
		// 4 becomes 2, so the award is 50 rather than 100; a level of 1 stays 1.
		if(rcObjectMgr.playerSettings.TotalCheckpointCourseDone == 0)
		{
			difficultyLevel = Mathf.Clamp(difficultyLevel - 2, 1, 5);																// Reduce the difficulty for the first course.
		}
		
		award = difficultyLevel * 25;
		
		
		hudController = rcHUDController.GetInstance();

		nextNoteIndex = 1;
		rcNotificationDisplay.PushNotification(new rcBaseNotification ("TUT_FLY_THROUGH_HOOPS", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);
	}
	
	public override bool NeedsTutorialsLoaded()
	{
		return !rcObjectMgr.playerSettings.CheckpointTutorialCompleted;
	}
	
	public override void ManualStart(rcSplineFollower player, int levelDurationSecs)
	{
		base.ManualStart(player, levelDurationSecs);

		rcShadowController.S_Enable (false);

		rcLogger.LogWarning ("Firing vista sfc", rcLogger.LogFilters.all);

		rcObjectMgr.eventMgr.Fire ("ID_Event_SFX_Vista_Transition", rcAction.AudioType.SFX, true);

		missedACheckpoint = false;
		gotAllCheckpoints = false;
		snowflakesAwarded = false;
		timeLevelStart = Time.time;
		
		// Trails are gathered afresh on each start from the current section.
		checkpointTrails = section.transform.GetComponentsInChildren<rcCheckpointTrail>();

		hudController.respawnDisplay.gameObject.SetActive(false);
		hudController.pauseDisplay.gameObject.SetActive(true);
		hudController.checkpointsDisplay.gameObject.SetActive(true);
		
		ClearCheckpointsHud();

		rcCameraController cameraController = rcCameraController.GetInstance();
		
		cameraController.SetNewCameraMode (new rcCameraController.CamerModeFixedPoint (cameraDisplacement), 2f);

		mainController.StartPlayingWind (RunningGameMainController.WindAmbience.high);

		rcObjectMgr.snowmanTutorialManager.StartCheckpointTutorial(true);

		// Initialise returns early if the player has no spline yet; ManualUpdate then retries it.
		Initialise(player);

		mainController.InVista = true;
		timerStarted = false;
		// The game timer is held while the course runs; ManualEnd restarts it.
		mainController.GameTimer.PauseTimer ();
	}

	public void RegisterCheckpoint(rcCheckpointHigh checkpoint)
	{
		// Each registration raises the total shown on the HUD, so the displayed total grows as
		// hoops appear.
		numCheckpoints++;
		hudController.checkpointsDisplay.SetPresentsNumber(numCheckpointsCollected, numCheckpoints);
		checkpoints.Add(checkpoint);
	}

	private int nextNoteIndex = 1;

	public void CheckpointCollected()
	{
		numCheckpointsCollected++;
		hudController.checkpointsDisplay.SetPresentsNumber(numCheckpointsCollected, numCheckpoints);

		// This hoop plays the note drawn on the previous call, which is 1 for the first hoop after
		// GetReady. The next note is drawn now from 1 to 4, because the integer Random.Range
		// excludes its top value.
		int index = nextNoteIndex;
		nextNoteIndex = UnityEngine.Random.Range (1, 5);

		// The last six hoops play a fixed rising sequence instead. With 12 hoops, the 7th gives 6
		// - (12 - 7) = 1 and the 12th gives 6.
		if(numCheckpointsCollected >= numCheckpoints - 5)
		{
			int presentNum = 6 - (numCheckpoints - numCheckpointsCollected);
			rcObjectMgr.eventMgr.Fire ("ID_Event_SFX_Checkpoint_" + presentNum, rcAction.AudioType.SFX, true);
		}
		else
		{
			rcObjectMgr.eventMgr.Fire ("ID_Event_SFX_Checkpoint_" + index, rcAction.AudioType.SFX, true);
		}
	}

	public void ClearCheckpointsHud()
	{
		hudController.checkpointsDisplay.SetPresentsNumber(0, numCheckpointsCollected);
	}
	
	private void Initialise(rcSplineFollower player)
	{
		// Without a spline there is nothing to follow, so initialised stays false and neither the
		// movement bounds nor the camera focus are set.
		if(player.spline == null)
		{
			rcLogger.LogWarning("player.spline == null", rcLogger.LogFilters.all);
			return;
		}
		
		playerFollower = player;

		playerFollower.GetComponentInChildren<rcPlayerDragger> ().SetNewMovementBounds (new Vector2 (mainController.laneWidthHigh, 2), 7.5f);

		rcCameraController.GetInstance ().cameraFocusAmount = 1.0f;

		initialised = true;
	}
	
	private bool snowflakesAwarded = false;
	private bool missedACheckpoint = false;
	private bool gotAllCheckpoints = false;

	public override void ManualUpdate(rcSplineFollower player)
	{
		base.ManualUpdate(player);

		if(!initialised)
		{
			Initialise(player);
		}
		else
		{
			// Course checks run only once trails exist; with an empty array the course is never
			// settled here.
			if(checkpointTrails.Length > 0)
			{
				if (!snowflakesAwarded)
				{
					int nextNumCheckpointsCollected = 0;
					int numTrailsOnPlayerSpline = 0;
					foreach(rcCheckpointTrail trail in checkpointTrails)
					{
						// A lost trail on the player's spline marks the course missed and ends the
						// scan. Trails on other splines are ignored.
						if(trail.spline == player.spline && trail.status == rcCheckpointTrail.GameStatus.lost)
						{
							rcLogger.Log("Missed Checkpoint", rcLogger.LogFilters.all);
							missedACheckpoint = true;
							break;
						}
						
						if(trail.spline == player.spline)
						{
							numTrailsOnPlayerSpline++;
						}
						
						if(trail.spline == player.spline && trail.status == rcCheckpointTrail.GameStatus.won)
						{
							nextNumCheckpointsCollected++;
						}
					}

					// A win needs every trail on the player's spline won, and also the gold hoop
					// collected. goldCheckpoint is set only in
					// TransitionOver, so that must run before this point.
					if(nextNumCheckpointsCollected == numTrailsOnPlayerSpline && goldCheckpoint.collected)
					{
						rcLogger.Log("Got all checkpoints. Length=" + checkpointTrails.Length, rcLogger.LogFilters.all);
						gotAllCheckpoints = true;
					}
				}

				// The lost branch runs before the won branch and sets snowflakesAwarded. A frame
				// that sees both a miss and a full set therefore counts as lost.
				if(!snowflakesAwarded && (missedACheckpoint || debugSkip))
				{
					snowflakesAwarded = true;

					rcLogger.LogWarning("CHECKPOINT OVER: LOST", rcLogger.LogFilters.all);

					rcKISSMetrics.SendEventWithParams("Finished Checkpoint High", "Finished Checkpoint High", "FAIL");

					mainController.StartPlayingMusic(RunningGameMainController.Music.LOW_FLYING);
					mainController.StartPlayingWind();

					rcNotificationDisplay.PushNotification(new rcBaseNotification("EVENT_RESULT_CHECKPOINT_LOST", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);

					mainController.InVista = false;
					// Completed courses are counted on a loss as well as a win. Once the count is
					// above zero, GetReady stops easing the difficulty.
					rcObjectMgr.playerSettings.TotalCheckpointCourseDone++;

					// Every hoop in the list flies away, including the gold one once
					// TransitionOver has added it.
					foreach(rcCheckpointHigh checkpoint in checkpoints)
					{
						checkpoint.StartFlyAway();
					}
				}

				if(!snowflakesAwarded && gotAllCheckpoints)
				{
					mainController.SnowflakeAward(award, true, true, false);
					rcObjectMgr.playerSettings.CheckpointSnowflakesEarnedThisTurn += award;
					
					snowflakesAwarded = true;

					rcLogger.LogWarning("CHECKPOINT OVER: WON", rcLogger.LogFilters.all);
					
					rcNotificationDisplay.PushNotification(new rcBaseNotification("EVENT_RESULT_CHECKPOINT_WON", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);

					rcKISSMetrics.SendEventWithParams("Finished Checkpoint High", "Finished Checkpoint High", "PASS");

					mainController.InVista = false;

					mainController.StartPlayingMusic(RunningGameMainController.Music.LOW_FLYING);
					mainController.StartPlayingWind();

					rcObjectMgr.eventMgr.Fire ("ID_Event_SFX_Success_Large_1", rcAction.AudioType.SFX, true);
					
					rcObjectMgr.playerSettings.TotalCheckpointCourseWins++;
					rcObjectMgr.playerSettings.TotalCheckpointCourseDone++;

					// A win on one named level sets a one-off player flag.
					if (this.mainController.currentLevelInfo.levelName == "NorthumberlandEvent") {
						rcLogger.LogError ("Player Won Angel of the North Event", rcLogger.LogFilters.all);
						rcObjectMgr.playerSettings.HasWonAngelOfTheNorth = 1;
					}

					rcLogger.Log ("Number Of events collected = " + numCheckpointsCollected + " out of " + numCheckpoints, rcLogger.LogFilters.all);
				}
			}
		}
	}
	
	public override void ManualEnd (rcSplineFollower player)
	{
		hudController.checkpointsDisplay.gameObject.SetActive(false);
		timerStarted = true;
		mainController.GameTimer.playTimer ();
	}
	
	public override bool HasFinished(rcSplineFollower player)
	{
		if (playerFollower != null)
		{
			// The course ends once the player is past 81 percent of the spline. Before Initialise
			// has stored the follower it never ends.
			return playerFollower.GetSplineProgress () > 0.81f;
		}
		else
		{
			return false;
		}
	}
	
	public override bool IsHigh()
	{
		return true;
	}
	#endregion

	/// <summary>
	/// Finds the hoop with the greatest distance across the trails on the player's spline and puts
	/// a gold hoop in its place, taking the same position, scale and parent. The gold hoop then
	/// takes the old hoop's place in the list used when hoops fly away.
	/// </summary>
	public override void TransitionOver ()
	{
		base.TransitionOver ();

		rcCheckpointHigh target = null;
		rcCheckpointTrail trail = null;
		float distance = 0;

		foreach (rcCheckpointTrail checkpoints in checkpointTrails) {
			// Without a stored follower, every trail is searched.
			if (playerFollower != null && checkpoints.spline != playerFollower.spline) continue;
			foreach (rcCheckpointHigh check in checkpoints.Pickups) {
				// The comparison is strict and starts from 0. Ties keep the first hoop found, and
				// a hoop whose distance is 0 or less is never picked.
				if (distance < check.distance) {
					distance = check.distance;
					target = check;
					trail = checkpoints;
				}
			}
		}

		trail.RemoveCheckpoint (target);
		// The replaced hoop no longer counts toward the total.
		numCheckpoints--;

		// The gold hoop comes from the first final prefab. Its Initialise runs after its position
		// is set and before its scale and parent are copied.
		GameObject obj = mainController.objectCreater.GetObjectFromPrefab (mainController.collectablePrefabs.checkpointHighFinalPrefabs [0]);
		goldCheckpoint = obj.GetComponent<rcCheckpointHigh> ();
		goldCheckpoint.transform.position = target.transform.position;
		goldCheckpoint.Initialise ();
		goldCheckpoint.transform.localScale = target.transform.localScale;
		goldCheckpoint.transform.parent = target.transform.parent;
		checkpoints.Remove (target);
		checkpoints.Add (goldCheckpoint);
		// The old hoop is hidden rather than returned or destroyed.
		target.gameObject.SetActive (false);
	}
}
