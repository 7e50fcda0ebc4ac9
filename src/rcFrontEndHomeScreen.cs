/*
 * Runs the front end's home screen. Each activation starts several managers, raises the fade
 * curtain, shows the buttons and, on first activation, starts login and registers a session with
 * metrics. Each frame, once a short countdown has run out and player settings have finished
 * loading, it logs into game services once, polls for gifts at most every ten seconds, and turns a
 * button release into a level unload or a fade to the map screen. ActivateScreen sets ticksWait
 * and UpdateVirtual counts it down. A static instance exposes the live screen to other code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class rcFrontEndHomeScreen : rcFrontEndScreen
{
    public rcFrontEnd frontEndController;
    public rcHudButton playButton = null;
    public rcHudButton mainMenuButton = null;
    public rcHudButton shopButton = null;
    public GameObject affordableShopItemsCounter;
    private TextMesh affortableShopItemsText;
    private float timeLastCheckedForGifts = 0;
    public GameObject SnowflakeDisplay;
    private bool firstTime = true;
    private int ticksWait = 0;
    private bool gameservicesAttempt = false;
    private bool loaded = false;
    private bool foundGift = false;
    /// <summary>
    /// Assigned in AwakeVirtual. Reset to null by ClearInstance and OnDestroy, so GetInstance
    /// returns null before any screen awakens or after this one is destroyed.
    /// </summary>
    private static rcFrontEndHomeScreen s_Instance = null;

    public static rcFrontEndHomeScreen GetInstance()
    {
        return s_Instance;
    }

    public static void ClearInstance()
    {
        s_Instance = null;
    }

    /// <summary>
    /// Becomes true on the first frame that passes the gate in UpdateVirtual, and never goes back
    /// to false.
    /// </summary>
    public bool IsLoaded
    {
        get
        {
            return loaded;
        }//get
    }

    protected override void AwakeVirtual()
    {
        base.AwakeVirtual();

        // The counter is optional. Without it affortableShopItemsText stays null, and
        // updateShopIcon skips all its work.
        if(affordableShopItemsCounter != null)
        {
            affortableShopItemsText = affordableShopItemsCounter.GetComponentInChildren<TextMesh>();
        }//if
        s_Instance = this;

    }//AwakeVirtual

    protected override void StartVirtual()
    {
        base.StartVirtual();
        SnowflakeDisplay = GameObject.Find("Layer_HUD/HUD Manager/SnowflakeDisplay");

        if (SnowflakeDisplay != null)
        {
            rcLogger.LogError("Found Snowflake Display", rcLogger.LogFilters.all);
        }
    }//StartVirtual

    private IEnumerator FadeToMapScreen()
    {
        yield return StartCoroutine(rcObjectMgr.fade.LowerCurtains());

        // Waits frame by frame until the curtain reports fully down, so the level 0 renderers are
        // turned off and the screen is switched only behind the fade.
        while (rcObjectMgr.fade.CurtainDown == false)
        {
            yield return null;
        }//while

        yield return StartCoroutine(RunningGameMainController.GetInstance().InternalDisableEnableLevel0Renderers(false));

        rcFrontEndMapScreen.GetInstance().ResultMap = false;
        frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.MAP, false);
    }//FadeToMapScreen

    protected override void UpdateVirtual()
    {
        // Example: ActivateScreen sets ticksWait to 5. The next five frames take the else branch
        // and count it down to 0, and the sixth frame runs this body if settings have loaded. If
        // they have not, ticksWait keeps falling below zero, which still satisfies <= 0.
        if (ticksWait <= 0 && rcObjectMgr.playerSettings.FinishedLoading == true)
        {
            base.UpdateVirtual();

            // gameservicesAttempt limits Init and Login to one call per screen object, made only
            // after the manager reports ready.
            if (gameservicesAttempt == false && rcObjectMgr.gameServicesManager.GameServicesManager.IsReady())
            {
                rcObjectMgr.gameServicesManager.GameServicesManager.Init();
                rcObjectMgr.gameServicesManager.GameServicesManager.Login();
                gameservicesAttempt = true;
            }

            #region FB Gift Check

            if (rcObjectMgr.facebookManager.IsLoggedIn && rcObjectMgr.gameDaemon.LevelLoadInProgress == false)
            {
                // timeLastCheckedForGifts starts at 0, so the first check happens once Time.time
                // passes 10 seconds. After that a check happens at most once every ten seconds.
                if (Time.time - timeLastCheckedForGifts > 10.0f)
                {
                    rcLogger.Log("Checking for gifts", rcLogger.LogFilters.all);

                    timeLastCheckedForGifts = Time.time;

                    rcObjectMgr.facebookManager.DoCheckForGifts();

                }//if

                rcObjectMgr.playerSettings.CheckedForPresents = true;

                // foundGift keeps the shop load from being triggered again on later frames while
                // Gifts is still non-empty.
                if (rcObjectMgr.facebookManager.Gifts.Count > 0 && foundGift == false)
                {
                    foundGift = true;

                    rcObjectMgr.gameDaemon.LevelToLoad = "FrontEndShop_Baked";
                    rcObjectMgr.gameDaemon.UnloadLevel(true, true, false);
                }//if
            }//if

            #endregion


            // Buttons are ignored while a level load is running. Because of the else-if chain only
            // one release is acted on per frame, in the order shop, main menu, play.
            if (rcObjectMgr.gameDaemon.LevelLoadInProgress == false)
            {
                if (shopButton.Released == true)
                {
                    rcObjectMgr.eventMgr.Fire("ID_Event_SFX_GUI_Map_Location", rcAction.AudioType.SFX, true);

                    rcObjectMgr.gameDaemon.LevelToLoad = "FrontEndShop_Baked";
                    rcObjectMgr.gameDaemon.UnloadLevel(true, true, false);
                }//if
                else 
                    if (mainMenuButton.Released == true)
                    {
                        rcObjectMgr.eventMgr.Fire("ID_Event_SFX_GUI_Map_Location", rcAction.AudioType.SFX, true);

                        rcObjectMgr.gameDaemon.LevelToLoad = "MainMenu_Baked";
                        rcObjectMgr.gameDaemon.UnloadLevel(true, true, false);
                    }//if
                    else if (playButton.Released == true)
                    {
                        // Unlike the other buttons, play does not unload the level. It fades to
                        // the map screen within the current one.
                        rcActionList myActions = rcObjectMgr.eventMgr.Fire("ID_Event_SFX_GUI_Tap_Start", rcAction.AudioType.SFX, true);
                        rcObjectMgr.eventMgr.SetVolume(myActions, 0.6f);
                        StartCoroutine(FadeToMapScreen());              
                    }//else if
            }//if

            if (loaded == false)
            {
                loaded = true;
            }//if
        }//if
        else
        {
            ticksWait -= 1;
        }//else

        // Runs every frame, including frames spent counting down ticksWait.
        updateShopIcon();
    }//UpdateVirtual

    private void updateShopIcon()
    {
        if (affordableShopItemsCounter)
        {
            int numAffordableItems = 0;

            if (numAffordableItems == 0)
            {
                affordableShopItemsCounter.SetActive(false);
            }//if
            else
            {
                affortableShopItemsText.text = numAffordableItems.ToString();
                affordableShopItemsCounter.SetActive(true);
            }//else
        }//if

    }//updateShopIcon

    private IEnumerator ActivateScreen()
    {
        // The curtain is raised only if it is down, so activating with the curtain already up
        // skips the wait.
        if (rcObjectMgr.fade.CurtainDown)
        {
            yield return StartCoroutine(rcObjectMgr.fade.RaiseCurtains());
        }//if

        playButton.gameObject.SetActive(true);
        // Main menu and shop buttons appear only after the player has seen the shop intro.
        mainMenuButton.gameObject.SetActive(rcObjectMgr.playerSettings.HasSeenShopIntro == true);
        shopButton.gameObject.SetActive(rcObjectMgr.playerSettings.HasSeenShopIntro == true);

        // Makes UpdateVirtual ignore input and gift checks for the next five frames.
        ticksWait = 5;

        // firstTime belongs to this object, so the login and session steps run again if the screen
        // is recreated. RegisteredNewSession below still limits the session event.
        if (firstTime == true)
        {
            firstTime = false;

            rcLogger.LogWarning("LoggedIntoFacebook=" + rcObjectMgr.playerSettings.LoggedIntoFacebook, rcLogger.LogFilters.all);

            if (rcObjectMgr.playerSettings.LoggedIntoFacebook == true &&
                rcObjectMgr.facebookManager.IsLoggedIn == false &&
                rcObjectMgr.facebookManager.IsLoggingIn == false)
            {
                rcObjectMgr.facebookManager.StartLogin(false);
            }//if


            if (!rcObjectMgr.playerSettings.RegisteredNewSession)
            {
                bool canUseKissmetrics = rcKISSMetrics.Init("KISSMETRICS_API_KEY");

                rcKISSMetrics.TurnKissmetricsOn(rcObjectMgr.playerSettings.MetricsEnabled);
                rcObjectMgr.playerSettings.CanUseKissMetrics = canUseKissmetrics;

                // We will track the number of sessions a user has by tracking the session-started event:
                rcKISSMetrics.SendEvent("Session Started");
                rcObjectMgr.playerSettings.RegisteredNewSession = true;
            }
        }

        yield return null;
    }//ActivateScreen

    public override void OnActivate(bool firstScreen)
    {
        // These managers are started on every activation, before the coroutine runs.
        rcObjectMgr.iapManager.Go();
        rcObjectMgr.facebookManager.Go();
        rcObjectMgr.gameServicesManager.Go();
        rcObjectMgr.achievementManager.Go();

        StartCoroutine(ActivateScreen());
    }//OnActivate

    void OnDestroy()
    {
        s_Instance = null;
    }//OnDestroy

}//rcFrontEndHomeScreen
