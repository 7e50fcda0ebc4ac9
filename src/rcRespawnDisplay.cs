using UnityEngine;
using System.Collections;
using System.Collections.Generic;

///
/// The in-game display for respawning, whether that's a Life restart, Continue restart or real
/// respawn.
/// Note that this is different from the [#rcSnowflakeDisplay] which is always visible during gameplay.
/// 
public class rcRespawnDisplay : MonoBehaviour
{
    private RunningGameMainController mainController;
    private rcPlayerDragger dragger;

    /// <summary>
    /// Fetches the dragger again if it was not found in Awake or has been destroyed.
    /// </summary>
    private rcSnowmanController snowController
    {
        get
        {
            if (dragger == null)
                dragger = rcPlayerDragger.GetInstance();

            return dragger.snowmanController;
        }
    }

    /// Display of text for respawning
    public TextMesh respawnText;

    /// Display of the continue options
    public GameObject continueDisplay;

    /// The display of the countin options
    public GameObject countInDisplay;

    /// The number 1 for the countdown
    public rcHudTexture countIn1;

    /// The number 2 for the countdown
    public rcHudTexture countIn2;

    /// The number 3 for the countdown
    public rcHudTexture countIn3;


    /// The progress bar on the respawn screen.
    /// 
    /// This is a detailed and exciting bar that shows how far your current run was, trying to
    /// encourage you that you did well and should practice that level to get a high score on
    /// it.
    public rcProgressBar progressBar;

    /// Did we do the progressbar animation?
    private bool startedProgressionAnimation;

    /// The YES button
    public rcHudButton yesButton;

    /// The NO button
    public rcHudButton noButton;

    /// The text to show on the NO button. Depending on what is happening, this can be
    /// different.
    public rcHudText noText;


    /// A list of the textures for the lives to show on this display
    public List<rcHudTexture> lives;

    /// A list of the textures for the dead flags to show on this display, when lives are used
    public List<rcHudTexture> deads;

    /// Since we don't want the moving the finger to press the buttons, wait for a quiet period before
    /// starting.
    private int ignoreTicks;

    /// How long are we showing the countdown for 1-2-3 before starting the game?
    private float countDown;
    
    /// Internal states this display can be in
    private enum RespawnDisplayMode
    {
        /// Did we die with lives left?
        continueQuestion,
        
        /// Are we in the countdown display?
        countin,
        
        /// Are we done?
        finished
    }
    
    /// Which mode are we up to?
    private RespawnDisplayMode internalMode = RespawnDisplayMode.continueQuestion;

    // This gets changed in the ChangeMode() method based on the current setup
    private int continueCost = 100;

    /// Do we want to show a string always saying the description for the first time?
    public rcString firstTimeText;

    /// <summary>
    /// While true, UpdateContinueQuestion still runs the progress animation and snowflake display
    /// but ignores both buttons. Set after the exit starts; cleared by StartProcess.
    /// </summary>
    public bool noUpdate;
    
    /// Find all the objects and get ready to start
    private void Awake()
    {
        mainController = rcObjectMgr.FindObjectOfType<RunningGameMainController>();
        dragger = rcPlayerDragger.GetInstance();
    }

    /// Set the various displays depending on which version we're going to show
    private void Start()
    {
        // Important: set this to TRUE in case we previously set it to FALSE
        firstTimeText.gameObject.SetActive(true);

        startedProgressionAnimation = false;

        countIn1.gameObject.SetActive(false);
        countIn2.gameObject.SetActive(false);
        countIn3.gameObject.SetActive(false);
    }

    public void ResetProgressBar()
    {
        progressBar.ResetProgress();
    }
    /// Kick off the respawn when we get the nod to go from the game
    public void StartProcess()
    {
        // Don't set the snowman meshes to visible yet, since we don't want that to show while
        // the player decides what to do
        //
        // Don't call mainController.PrepareForRespawn, since we don't want the other displays
        // to stop yet.
        ChangeMode(RespawnDisplayMode.continueQuestion);
        mainController.PlayWindSounds(false);
        
        mainController.CurrentLevelController.PauseTimer();

        noUpdate = false;
    }

    /// Change to a new mode for the display
    /// 
    /// This also sets the countdown to 3 if we've changed to the countin mode.
    private void ChangeMode(RespawnDisplayMode newMode)
    {
        // Set this so that we don't pick up a buttonDown press in the new mode
        ignoreTicks = 5;

        // ignoreTicks above makes Update skip the next 5 frames after any mode change.
        switch (newMode)
        {
            case RespawnDisplayMode.continueQuestion:
                bool lifeToSpend = true;

                continueDisplay.gameObject.SetActive(true);
                countInDisplay.gameObject.SetActive(false);

                // On screens 600 pixels tall or less the bar is hidden, and UpdateContinueQuestion
                // then skips its animation because the bar is not active.
                if(Screen.height <= 600)
                {
                    progressBar.gameObject.SetActive(false);
                }
                else
                {
                    progressBar.gameObject.SetActive(true);
                }

                // Work out the situation
                rcLogger.Log("deathsThisRun=" + mainController.DeathsThisRun);

                // Three cases: no lives left offers only Next; the first continue (NumContinues 0)
                // is free; every later one costs snowflakes.
                if (mainController.Lives == 0)
                {
                    // Run out of lives
                    firstTimeText.Key = "GAME_OVER_PROMPT";
                    respawnText.GetComponent<rcString>().Key = "GAME_OVER";
                    yesButton.gameObject.SetActive(false);
                    noText.SetText(rcStringMgr.GetString("FE_NEXT"));
                }
                else if (rcObjectMgr.playerSettings.NumContinues == 0)
                {
                    //It's free! (This time)
                    lifeToSpend = false;

                    continueCost = 0;
                    rcLogger.LogWarning("mainController.DeathsThisRun--");
                    // The free continue takes this death off the run count, so it does not raise
                    // the price of later continues.
                    mainController.DeathsThisRun--;

                    yesButton.gameObject.SetActive(true);
                    respawnText.GetComponent<rcString>().Key = "FE_TITLE_CONTINUE";
                    firstTimeText.Key = "FE_TITLE_CONTINUE_FIRST_TIME";
                    noText.SetText(rcStringMgr.GetString("FE_BUTTON_NO"));
                }
                else
                {
                    // Resume the game.  Look up the continue cost
                    continueCost = 200 * mainController.DeathsThisRun;
                    
                    yesButton.gameObject.SetActive(true);
                    respawnText.GetComponent<rcString>().Key = "FE_TITLE_CONTINUE";
                    
                    if (continueCost > rcObjectMgr.playerSettings.TotalSnowflakeCount)
                    {
                        yesButton.disabled = true;
                    }
                    else
                    {
                        yesButton.disabled = false;
                    }
                    
                    firstTimeText.Parameters = new string[]{continueCost.ToString()};
                    firstTimeText.Key = "FE_TITLE_CONTINUE_01";
                    noText.SetText(rcStringMgr.GetString("FE_BUTTON_NO"));
                }

                // lives and deads are parallel, so deads must be at least as long as lives. Icon n
                // (from 1) shows a life when Lives >= n and a dead flag otherwise. With Lives 2
                // and three icons, that gives two lives and one flag. A free continue hides both.
                int livesDone = 1;
                foreach (rcHudTexture gfx in lives)
                {
                    if (lifeToSpend)
                    {
                        if (mainController.Lives >= livesDone)
                        {
                            gfx.gameObject.SetActive(true);
                            deads[livesDone - 1].gameObject.SetActive(false);
                        }
                        else
                        {
                            gfx.gameObject.SetActive(false);
                            deads[livesDone - 1].gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        gfx.gameObject.SetActive(false);
                        deads[livesDone - 1].gameObject.SetActive(false);
                    }

                    livesDone++;
                }

                break;
            
            case RespawnDisplayMode.countin:
                snowController.PreRespawn();

                // Seconds of 3-2-1 shown before the respawn.
                countDown = 3f;
                
                continueDisplay.gameObject.SetActive(false);
                countInDisplay.gameObject.SetActive(true);
                break;
        }
        
        internalMode = newMode;
    }

    /// Called when a purchase is complete.
    private void purchaseComplete(bool result)
    {
    }

    
    private void UpdateContinueQuestion()
    {
        // Before any real update starts, kick off the progress bar animation

        if (!startedProgressionAnimation)
        {
            if (progressBar.gameObject.activeInHierarchy)
                progressBar.DoProgressAnimation(mainController.GetSectionCompletePercentage());

            startedProgressionAnimation = true;
        }

        // Show the current snowflake count
        if (mainController.ShowingShowflakeDisplay == false)
        {
            mainController.ShowFlakeCountTillStop();
        }

        if (noUpdate)
        {
            return;
        }

        if (yesButton.gameObject.activeInHierarchy && yesButton.JustReleased)
        {
            rcObjectMgr.eventMgr.FireTap();
            ignoreTicks = 5;

            // Affordability is checked again here because the disabled state set in ChangeMode may
            // no longer match the current total.
            if (rcObjectMgr.playerSettings.TotalSnowflakeCount >= continueCost)
            {
                // Yeah!  we can buy a continue!
                rcLogger.Log("Hit yes " + mainController.DeathsThisRun);
                ChangeMode(RespawnDisplayMode.countin);
                rcLogger.LogWarning("Continue cost:" + continueCost.ToString());
                rcLogger.LogWarning("Total SNowflake count before spend:" + rcObjectMgr.playerSettings.TotalSnowflakeCount.ToString());
                mainController.SpendSnowflake(continueCost, false);
                rcLogger.LogWarning("Total SNowflake count after spend:" + rcObjectMgr.playerSettings.TotalSnowflakeCount.ToString());
                // Counted even for the free continue, so after the first one, later deaths take
                // the paid branch.
                rcObjectMgr.playerSettings.NumContinues++;

                // Only a paid continue uses up a life.
                if (continueCost > 0)
                {
                    mainController.Lives--;
                }

                // Start the timer up again
                mainController.CurrentLevelController.ContinueTimer();
            }
            else
            {
                rcLogger.Log("Can't afford to continue, so don't");
            }
        }
        else if (noButton.JustReleased)
        {
            rcObjectMgr.eventMgr.FireTap();
            endGame();
        }
    }

    /// Exit the world if we are out of the game.
    /// 
    /// This will cause the results screen to load.
    private IEnumerator FadeOutAndExit()
    {
        this.StartCoroutine(rcObjectMgr.fade.LowerCurtains());
        while (!rcObjectMgr.fade.CurtainDown)
        {
            yield return null;
        }

        //Save off the levels that were reached from the last run.
        rcObjectMgr.playerSettings.SelectedStartLocation = rcObjectMgr.playerSettings.selectedStartLocation;
        rcObjectMgr.playerSettings.LevelsReachedThisRun = mainController.LevelsReachedThisGame.Count;
        rcObjectMgr.playerSettings.DistanceThisGame = mainController.DistanceMilesThisGame;
        rcObjectMgr.playerSettings.LevelReachedLastGame = mainController.LevelReachedLastGame;
        // LevelReachedLastGame must be a valid index into levelList.
        rcObjectMgr.playerSettings.LocalisedLevelName = mainController.levelList[mainController.LevelReachedLastGame].localisedLevelName;
        rcObjectMgr.playerSettings.LevelsReachedThisGame = new List<string>(mainController.LevelsReachedThisGame);
        
        // Also report score
        rcObjectMgr.gameServicesManager.GameServicesManager.ReportScore(rcObjectMgr.playerSettings.DistanceTravelledLastPlaysession,
                                                     "snowman.distance",
                                                     "YOUR_LEADERBOARD_ID",
                                                     "snowman-distance");
        mainController.EndGame(true);
        snowController.PreRespawn();
        
        dragger.ResetForNewGame();

        rcObjectMgr.gameDaemon.LevelToLoad = "Results_Baked";

        rcObjectMgr.gameDaemon.UnloadLevel(true, true, false);

        // Set after the unload starts so the continue question handles no further taps while the
        // level goes.
        noUpdate = true;
        startedProgressionAnimation = false;
    }

    private void endGame()
    {
        StartCoroutine(FadeOutAndExit());
    }


    ///
    /// Update the countin display, including checking if it's time to start the game
    /// 
    private void UpdateCountIn()
    {
        countDown -= Time.deltaTime;

        // The cast truncates toward zero: 2.4 shows 3, 1.5 shows 2, 0.3 shows 1, and -0.2 gives 0,
        // so all three digits are hidden.
        int whichToShow = (int)(countDown + 1);
        countIn1.gameObject.SetActive(whichToShow == 1 ? true : false);
        countIn2.gameObject.SetActive(whichToShow == 2 ? true : false);
        countIn3.gameObject.SetActive(whichToShow == 3 ? true : false);
        
        if (countDown <= 0)
        {
            snowController.Respawn();
            
            // Reset this so that the next time we lose, we'll show a progress bar if needed
            startedProgressionAnimation = false;
            mainController.HideFlakeCountTillStop();
        }
        else
        {
            if (mainController.ShowingShowflakeDisplay == false)
            {
                mainController.ShowFlakeCountTillStop();
            }
        }
    }

    private void Update()
    {
        // Don't pick up the click to shoot the snowman when changing stages in the respawn display
        if (ignoreTicks <= 0)
        {
            switch (internalMode)
            {
                case RespawnDisplayMode.continueQuestion:
                    UpdateContinueQuestion();
                    break;
                
                case RespawnDisplayMode.countin:
                    UpdateCountIn();
                    break;
            }
        }
        else
        {
            ignoreTicks--;
        }
    }
}
