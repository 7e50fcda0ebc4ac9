/*
 * Runs the ordinary low-altitude level. ManualStart sets up the HUD, music, shadows, tutorial and
 * player movement. HasFinished ends the level after its duration or, when an event is queued,
 * after timeBeforeEvent. ManualEnd remembers how long was played before an event so the next
 * ManualStart can shorten the level by that much. ManualUpdate shows HUD parts as tutorials
 * complete, holds the level clock during tutorials and retires registered pickups once the player
 * has passed them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class rcLevelControllerLowLevel : rcLevelControllerBase 
{
	protected rcHUDController hudController = null;
	
	/// <summary>
	/// Carry the time spent before a queued event from ManualEnd to the next ManualStart.
	/// </summary>
	private bool doingEvent = false;
	private float durationGone = 0;

	private bool snowflakesDisplayed = false;
	private bool distanceDisplayed = false;

	private static rcLevelControllerLowLevel s_Instance = null;

	private List<rcPickup> activePickups;

	public static rcLevelControllerLowLevel GetLowLevelInstance()
	{
		return s_Instance;
	}
	
	public static void ClearInstance()
	{
		s_Instance = null;
	}

	protected override void AwakeVirtual()
	{
		activePickups = new List<rcPickup> ();
		s_Instance = this;
	}

	#region Overrides Base
	protected override void StartVirtual ()
	{
		base.StartVirtual ();
		hudController = rcHUDController.GetInstance ();
		mainController = rcObjectMgr.FindObjectOfType (typeof(RunningGameMainController)) as RunningGameMainController;
	}
	
	public override bool NeedsTutorialsLoaded()
	{
		return !rcObjectMgr.playerSettings.RunningTutorialCompleted || !rcObjectMgr.playerSettings.JumpTutorialCompleted || !rcObjectMgr.playerSettings.MotorbikeTutorialCompleted || !rcObjectMgr.playerSettings.SnowdogTutorialCompleted;
	}
	
	public override void ManualStart(rcSplineFollower player, int levelDurationSecs)
	{
		base.ManualStart(player, levelDurationSecs);

		rcShadowController.S_Enable (true);

		rcLogger.LogWarning("rcLevelControllerLowLevel::ManualStart. queuedEvent=" + queuedEvent, rcLogger.LogFilters.all);
		
		durationSecs = levelDurationSecs;
		if(doingEvent)
		{
			// An event-shortened duration is raised to at least 20 seconds. A 90-second level
			// interrupted at 50 resumes with 40, and one interrupted at 80 gets 20.
			durationSecs -= (int)durationGone;
			
			if(durationSecs < 20)
			{
				durationSecs = 20;
			}
		}

		if(hudController == null)
		{
			hudController = rcHUDController.GetInstance ();
		}

		hudController.respawnDisplay.gameObject.SetActive(false);

		// HUD parts whose tutorials are already done appear now; the rest appear later from
		// ManualUpdate.
		if(rcObjectMgr.playerSettings.SwipeTutorialCompleted)
		{
			snowflakesDisplayed = true;
			hudController.snowflakeDisplay.Show (-1, 0);
		}

		if(rcObjectMgr.playerSettings.RunningTutorialCompleted)
		{
			hudController.distanceDisplay.Show (0);
			mainController.ShowFirstLocation ();

			distanceDisplayed = true;
		}
		
		hudController.pauseDisplay.gameObject.SetActive(true);
		hudController.presentsDisplay.gameObject.SetActive(false);
		hudController.checkpointsDisplay.gameObject.SetActive(false);

		mainController.StartPlayingMusic (RunningGameMainController.Music.LOW_FLYING);
		mainController.StartPlayingWind ();

		rcObjectMgr.snowmanTutorialManager.StartRunningTutorial();
		
		timeLevelStart = Time.time;

		rcPlayerDragger playerDragger = player.GetComponentInChildren<rcPlayerDragger> ();
		playerDragger.SetNewMovementBounds (new Vector2 (3, 2), 15f);
		playerDragger.hasGameStarted = true;


		rcCameraController.GetInstance ().cameraFocusAmount = 0.0f;
		//Just in case we come back late from another level.
		rcCameraController.GetInstance ().AddVisibleLayers (rcCameraController.CameraLayers.Obstacles);
	}
	
	public override void ManualUpdate(rcSplineFollower player)
	{
		base.ManualUpdate(player);

		if(!snowflakesDisplayed && rcObjectMgr.playerSettings.SwipeTutorialCompleted)
		{
			snowflakesDisplayed = true;
			hudController.snowflakeDisplay.Show (-1, 0);
		}

		if(!distanceDisplayed && rcObjectMgr.playerSettings.RunningTutorialCompleted)
		{
			hudController.distanceDisplay.Show (0);
			mainController.ShowFirstLocation ();
			
			distanceDisplayed = true;
		}

		// While a tutorial blocks spawning or the running tutorial is unfinished, the start time
		// follows the clock. Neither minDuration nor the duration counts down in that time.
		if(rcObjectMgr.playerSettings.TutorialBlockingObstacleSpawning ||
		   rcObjectMgr.playerSettings.TutorialBlockingOffTrackSnowflakesSpawning ||
		   rcObjectMgr.playerSettings.TutorialBlockingTrackSnowflakesSpawning ||
		   !rcObjectMgr.playerSettings.RunningTutorialCompleted)
		{
			timeLevelStart = Time.time;
		}



		if (activePickups != null)
		{
			List<rcPickup> pickupsToRemove = new List<rcPickup>();
			
			foreach (rcPickup pickup in activePickups)
			{
				// A local z below -5 means the pickup is more than 5 units behind the player.
				Vector3 localPos = player.transform.worldToLocalMatrix.MultiplyPoint3x4(pickup.transform.position);
				
				if (localPos.z < -5.0f)
				{
					if (mainController.currentLevelInfo.levelName.Contains("Blackpool"))
					{
						rcObjectMgr.playerSettings.TotalPowerupMissedInBlackPool++;
					}
					
					// Removal waits until the loop ends, because changing activePickups during
					// foreach would throw.
					pickupsToRemove.Add(pickup);
					
					pickup.Passed();
				}
			}
			
			if (pickupsToRemove.Count > 0)
			{
				foreach (rcPickup pickup in pickupsToRemove)
				{
					activePickups.Remove(pickup);
				}
			}
			
			pickupsToRemove.Clear();
		}		
	}
	
	public override void ManualEnd (rcSplineFollower player)
	{
		base.ManualEnd(player);
		
		if(queuedEvent)
		{
			doingEvent = true;
			durationGone = Time.time - timeLevelStart;
		}
		else
		{
			doingEvent = false;
			durationGone = 0;
		}
	}
	
	public override bool HasFinished(rcSplineFollower player)
	{
		if ((Time.time - timeLevelStart) < minDuration)
		{
			return false;
		}

		// After minDuration the level ends when a queued event's timeBeforeEvent is reached, when
		// the full duration is reached, or on debugSkip.
		return (queuedEvent && ((Time.time - timeLevelStart) >= timeBeforeEvent)) || ((Time.time - timeLevelStart) >= durationSecs || debugSkip);
	}

	public void RegisterPickup(rcPickup pickup)
	{
		activePickups.Add (pickup);
	}

	public void DestroySFX()
	{
		// Calls Passed on every active pickup but leaves them all in the list.
		foreach (rcPickup pickup in activePickups) {
			pickup.Passed();
		}
	}
	
	public override bool IsHigh()
	{
		return false;
	}
	#endregion
}
