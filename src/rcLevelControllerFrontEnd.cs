/*
 * Drives the front-end menu level. It hides the in-game HUD, opens the menu screen saved in player
 * settings, plays menu music and moves the player at a fixed speed. Once loading has finished,
 * ManualUpdate switches between three fixed camera points every ten seconds. When the menu reports
 * that a game start was chosen, it resets the run, starts the game at the selected start location
 * and marks the level finished.
 */
using UnityEngine;
using System.Collections.Generic;

public class rcLevelControllerFrontEnd : rcLevelControllerBase
{
	private float startTime = 0;
	protected rcHUDController hudController = null;
	private List<Vector3> possibleCameraPoints = new List<Vector3>();
	private Vector3 currentCameraPoint = Vector3.zero;
	private bool finished = false;
	private float snowmanSpeed = 15.0f;
	private bool firstCameraChange = false;

#region Overrides Base
	protected override void StartVirtual()
	{
		base.StartVirtual();
		// Three points side by side at the same height and distance. None of them is zero, so a
		// zero point only means that no point has been chosen yet.
		possibleCameraPoints.Add(new Vector3(-1.0f, 0.0f, 3.0f));
		possibleCameraPoints.Add(new Vector3(0.0f, 0.0f, 3.0f));
		possibleCameraPoints.Add(new Vector3(1.0f, 0.0f, 3.0f));
		currentCameraPoint = Vector3.zero;
		mainController = rcObjectMgr.FindObjectOfType(typeof(RunningGameMainController)) as RunningGameMainController;
		hudController = rcHUDController.GetInstance();
		rcCameraController.GetInstance().RemoveVisibleLayers(rcCameraController.CameraLayers.Obstacles);
		startTime = Time.time;
		rcObjectMgr.eventMgr.StopAllPlayingAudio ();
	}
	
	public override bool NeedsTutorialsLoaded()
	{
		return false;
	}
	
	public override void ManualStart(rcSplineFollower player, int levelDurationSecs)
	{
		rcLogger.Log("rcLevelControllerFrontEnd::ManualStart", rcLogger.LogFilters.all);

		rcShadowController.S_Enable (false);

		base.ManualStart(player, levelDurationSecs);
		
		hudController.respawnDisplay.gameObject.SetActive(false);
		mainController.HideFlakeCountTillStop ();
		hudController.pauseDisplay.gameObject.SetActive(false);
		hudController.presentsDisplay.gameObject.SetActive(false);
		hudController.checkpointsDisplay.gameObject.SetActive(false);
		
		if(hudController.frontEnd != null)
		{
			hudController.frontEnd.gameObject.SetActive(true);
			hudController.frontEnd.ChangeScreen(rcObjectMgr.playerSettings.FrontEndLoadInto, false);
		}

		mainController.StartPlayingMusic (RunningGameMainController.Music.FRONT_END);
		mainController.StartPlayingWind ();

		player.speedM = snowmanSpeed;

		firstCameraChange = true;
		finished = false;
	}

	public override void ManualUpdate(rcSplineFollower player)
	{
		base.ManualUpdate(player);

		if(!finished && rcObjectMgr.playerSettings.FinishedLoading)
		{
			float timeInLevel = Time.time - startTime;
			
			// The first pass changes the camera at once because currentCameraPoint is still zero.
			// After that only the ten-second timer triggers a change, and the random pick may
			// repeat the current point.
			if(timeInLevel > 10.0f || currentCameraPoint == Vector3.zero)
			{
				currentCameraPoint = possibleCameraPoints[UnityEngine.Random.Range(0, possibleCameraPoints.Count)];
				rcCameraController rccamera = player.GetComponent<rcCameraController>();
				// The first change snaps with no blend; later changes blend over 5.
				rccamera.SetNewCameraMode(new rcCameraController.CamerModeFixedPoint(currentCameraPoint), firstCameraChange ? 0f : 5f);
				rcLogger.Log("Changing camera to " + currentCameraPoint, rcLogger.LogFilters.all);
				startTime = Time.time;
				firstCameraChange = false;
			}
			
	
			if(hudController.frontEnd != null && hudController.frontEnd.StartGameSelected)
			{
				mainController.SetSnowflake(0);
				mainController.NumGamesStarted++;
				mainController.ResetDistance();
				mainController.ChallengeManager.ActivateChallenges();
				mainController.StartGame();
				mainController.SetNextLevel(rcObjectMgr.playerSettings.selectedStartLocation);
				rcLogger.Log ("SelectedStartLocation=" + rcObjectMgr.playerSettings.selectedStartLocation, rcLogger.LogFilters.all);
				hudController.frontEnd.StartGameSelected = false;
				finished = true;
				hudController.frontEnd.gameObject.SetActive(false);
				
				// The final shot uses the centre point.
				currentCameraPoint = possibleCameraPoints[1];
				rcCameraController rccamera = player.GetComponent<rcCameraController>();
				rccamera.SetNewCameraMode(new rcCameraController.CamerModeFixedPoint(currentCameraPoint), firstCameraChange ? 0 : 1);
				rcLogger.Log("Changing final camera", rcLogger.LogFilters.all);

				// Picking a start location whose name contains a given city sets a player flag.
				if (rcObjectMgr.playerSettings.selectedStartLocation.Contains ("London")) {
					rcObjectMgr.playerSettings.HasUsedTicketToLondon = 1;
				}
			}
		}
	}
	
	public override void ManualEnd (rcSplineFollower player)
	{
	}

	public override bool HasFinished(rcSplineFollower player)
	{
		return finished || debugSkip;
	}

	public override bool ShouldLoadNextScene()
	{
		return false;
	}

	public override bool IsHigh()
	{
		return true;
	}
	#endregion
}
