/*
 * Polls HUD buttons each frame, except while a level is loading, to pause or resume the run,
 * switch between the pause menu and a challenges screen, or exit to the front end. Pausing sets
 * Time.timeScale to 0, pauses audio, hides notification renderers and shows the last reached
 * location; resuming undoes each of these. Exit fades the curtains down, copies run results into
 * player settings, reports the distance score, releases asset bundles, ends the game and unloads
 * the level. Update also hides the pause button during crashes and transitions.
 */
#region Using Directives

using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

#endregion

public class rcPauseDisplay : MonoBehaviour
{
	#region Object Fields

	RunningGameMainController mainController;
	rcNewLocationDisplay newLocationDisplay;
	rcPlayerDragger dragger;

	public rcHudButton pauseButton;
	public GameObject pauseScreen;
	public GameObject pauseMenu;
	
	public GameObject challengesSection;
	/// <summary>
	/// Looked up in Awake, and looked up again in Update if it is still missing when the challenges
	/// button is pressed.
	/// </summary>
	private rcFrontEndChallengesScreen challengesScreen = null;
	
	public rcHudButton resumeButton;
	public rcHudButton challengesButton;
	public rcHudButton exitButton;
	public rcNotificationDisplay notificationDisplay;
	public rcHudButton backButton;

	public bool GamePaused = false;
	/// <summary>
	/// Records the button's current renderer state so Update only toggles it when that state is out
	/// of step.
	/// </summary>
	public bool pauseButtonVisible = true;

	#endregion


	#region Protected Methods
	void Awake()
	{
		challengesScreen = challengesSection.gameObject.GetComponentInChildren<rcFrontEndChallengesScreen>();
	}

	// Use this for initialization
	void Start ()
	{
		mainController = rcObjectMgr.FindObjectOfType<RunningGameMainController>();
		dragger = rcObjectMgr.FindObjectOfType<rcPlayerDragger>();
		newLocationDisplay = rcObjectMgr.FindObjectOfType<rcNewLocationDisplay>();
	}

	void Update()
	{
		// if no loading currently going on
		if (!rcObjectMgr.gameDaemon.LevelLoadInProgress) 
		{
			// Pausing is refused while the main controller reports a crash.
			if(pauseButton.Released && !mainController.InCrash)
				ShowPauseScreen(true);
			else if (resumeButton.Released)
			{
				rcObjectMgr.eventMgr.Fire("ID_Event_SFX_GUI_Resume", rcAction.AudioType.SFX, true);

				ShowPauseScreen(false);
			}
			else if (challengesButton.Released)
			{				
				rcObjectMgr.eventMgr.FireTap();
				
				// switch screens
				pauseMenu.SetActive(false);
				backButton.gameObject.SetActive(true);
				
				challengesSection.gameObject.SetActive(true);

				if (!challengesScreen)
				{
					challengesScreen = challengesSection.gameObject.GetComponentInChildren<rcFrontEndChallengesScreen>();
				}
				challengesScreen.OnPauseActivate();

				// reposition things
				rcHUDController.GetInstance().snowflakeDisplay.Hide(0.001f);
				
				if(newLocationDisplay)
					newLocationDisplay.ShowLocation(mainController.CurrentLevel.levelName, mainController.CurrentLevel.localisedLevelName, false, true);
				
				// Slides the distance readout off almost at once and locks it hidden until the
				// back button calls ShowInPause.
				rcHUDController.GetInstance().distanceDisplay.HideInPause();
			}
			else if (backButton.Released)
			{
				rcObjectMgr.eventMgr.FireTap();
				
				// switch screens
				pauseMenu.SetActive(true);
				backButton.gameObject.SetActive(false);

				challengesScreen.OnExit();
				
				challengesSection.gameObject.SetActive(false);
				
				// reposition things
				rcHUDController.GetInstance().snowflakeDisplay.Show(-1f, 0.001f);

				if(newLocationDisplay)
					newLocationDisplay.ShowLocation(mainController.CurrentLevel.levelName, mainController.CurrentLevel.localisedLevelName, true, true);
				
				rcHUDController.GetInstance().distanceDisplay.ShowInPause();
			}
			else if (exitButton.Released)
			{
				rcObjectMgr.eventMgr.FireTap();
				// Unpausing first restores normal time and audio before the fade-out and teardown
				// begin.
				ShowPauseScreen(false);
				dragger.ResetForNewGame();
				endGame();
			}
		}
		// this is necessary to make sure that the pause button doesn't render when we're doing a 
		// transition back to the main menu to start a new game.
		if (pauseButtonVisible == mainController.InCrash || mainController.DoingTransition)
			ShowPauseButton(!mainController.InCrash && !mainController.DoingTransition);
	}


	IEnumerator FadeOutAndExit()
	{
		StartCoroutine(rcObjectMgr.fade.LowerCurtains());
		// Teardown waits until the curtain is fully down.
		while (!rcObjectMgr.fade.CurtainDown) {
			yield return null;
		}
		rcObjectMgr.playerSettings.SelectedStartLocation = rcObjectMgr.playerSettings.selectedStartLocation;
		rcObjectMgr.playerSettings.LevelsReachedThisRun = mainController.LevelsReachedThisGame.Count;
		rcObjectMgr.playerSettings.DistanceThisGame = mainController.DistanceMilesThisGame;
		rcObjectMgr.playerSettings.LevelReachedLastGame = mainController.LevelReachedLastGame;
		// this avoids the issue where when the game is left when you're in the middle of a crash... then it thinks 
		// the level reached was infact higher as we're above that level but still (best case) in the air or (worst case)
		// on the ground waiting for a respawn
		// so... now we use the month - and set that back word for word.
		rcObjectMgr.playerSettings.LocalisedLevelName = mainController.levelList[mainController.LevelReachedLastGame].localisedLevelName;
		// Stores a new list, so later changes to the controller's list are not shared with
		// settings.
		rcObjectMgr.playerSettings.LevelsReachedThisGame = new List<string>(mainController.LevelsReachedThisGame);

		// report the distance score:
		rcObjectMgr.gameServicesManager.GameServicesManager.ReportScore(rcObjectMgr.playerSettings.DistanceTravelledLastPlaysession, "snowman.distance", "LEADERBOARD_ID_PLACEHOLDER","snowman-distance");

		RunningGameMainController.GetInstance().DestroyShaderAssetBundle();
		RunningGameMainController.GetInstance().UnloadAllFogAndSkyAssetBundles();
		RunningGameMainController.GetInstance().DestroyAllObjectAssetBundles();

		// Stops the main controller's running coroutines before EndGame.
		RunningGameMainController.GetInstance().StopAllCoroutines();

		mainController.EndGame(false);

		rcObjectMgr.playerSettings.FrontEndLoadInto = rcFrontEndBase.SCREEN.HOME;
		rcObjectMgr.gameDaemon.LevelToLoad = "ChartBoost_Baked";
		rcObjectMgr.gameDaemon.UnloadLevel(true, false, false);
	}

	void endGame()
	{		
		StartCoroutine(FadeOutAndExit());
		
	}

	void ShowPauseButton(bool visible)
	{
		// Only renderers are switched; the button's GameObject stays active.
		Renderer[] buttonRenderers = pauseButton.GetComponentsInChildren<Renderer>();
		
		// turn the button components off individually
		foreach (Renderer buttonRenderer in buttonRenderers)
		{
			buttonRenderer.enabled = visible;
			
			pauseButtonVisible = visible;
		}
	}
	
	void OnEnable()
	{		
		// Each enable starts unpaused; Start has not yet run on the first enable, which is why
		// mainController and newLocationDisplay are checked before use in the resume branch.
		ShowPauseScreen(false);
	}

	void ShowPauseScreen(bool val)
	{
		if (val)
		{				
			notificationDisplay.SetRenderersOn(false);
			pauseButton.gameObject.SetActive(false);
			pauseScreen.SetActive(true);
			pauseMenu.SetActive(true);
			backButton.gameObject.SetActive(false);
			challengesSection.gameObject.SetActive(false);

			mainController.ShowFlakeCountTillStop();

			string lastLevel;
			// Uses the most recently reached level, or the current level if none has been reached
			// yet.
			if (mainController.LevelsReachedThisGame.Count > 0)
				lastLevel = mainController.LevelsReachedThisGame[mainController.LevelsReachedThisGame.Count - 1];
			else
				lastLevel = mainController.CurrentLevel.levelName;

			newLocationDisplay.ShowLocation(lastLevel, mainController.GetLocalisedName(lastLevel), true, true);

			// A timeScale of 0 freezes scaled time.
			Time.timeScale = 0f;
		
			GamePaused = true;
			rcObjectMgr.eventMgr.PauseAllPlayingAudio();
	
			rcObjectMgr.eventMgr.Fire("ID_Event_SFX_GUI_Pause", rcAction.AudioType.SFX, true);
		}
		else
		{
			notificationDisplay.SetRenderersOn(true);
			pauseButton.gameObject.SetActive(true);
			pauseScreen.SetActive(false);

			if (mainController)
				mainController.HideFlakeCountTillStop();

			Time.timeScale = 1f;
			
			if(newLocationDisplay)
				newLocationDisplay.ShowLocation(mainController.CurrentLevel.levelName, mainController.CurrentLevel.localisedLevelName, false, true);
			
			GamePaused = false;
			rcObjectMgr.eventMgr.ResumeAllPlayingAudio();
		}
	}
	#endregion	
}
