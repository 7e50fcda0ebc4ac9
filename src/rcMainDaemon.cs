/*
 * Runs level swaps for the whole game. A name queued through LevelToLoad is picked up by
 * UpdateVirtual once no unload or fade is running, and LoadLevelCoroutine then loads that scene
 * additively. UnloadLevel first clears action lists and particles, then its coroutine fades out,
 * destroys every parentless object not tagged Persistent, clears static singletons and frees
 * unused assets. The flags currentlyLoading and currentlyUnloading, plus the queued name, make up
 * LevelLoadInProgress. In the bootstrap scene, StartVirtual queues FirstLevel with a "_Baked"
 * suffix behind a loading screen.
 */
using UnityEngine;


using System.Collections;
using System.Collections.Generic;

using EndlessRunnerFrontEnd;

/// <summary>
/// The game's overseer - manages the currently loaded level and the level loading / unloading duty.
/// Following the "Dispatcher" design pattern.
/// rcMainDaemon has a single reference to the currently active level "head" object.
/// </summary>
public class rcMainDaemon : rcMonoBehaviourBase
{
    /// <summary>
    /// Write-only. The name waits here until UpdateVirtual starts the load, so it may be set while
    /// an unload is still running.
    /// </summary>
    public string LevelToLoad
    {
        set { levelToLoad = value; }
    }

    public Texture DebugMenuIcon;
    public string[] DebugMenuItems;
	
	public string FirstLevel;

	private volatile bool currentlyUnloading = false;
	private volatile bool currentlyLoading = false;
	
	/// <summary>
	/// Chooses whether fading down is followed by raising the curtains onto the loading screen, and
	/// whether the load lowers them again before revealing the level.
	/// </summary>
	protected bool showLoadingScreen = false;
	protected bool dontFade = false;
    protected bool displayLoadingScreen = false;
    private string levelToLoad = string.Empty;
    /// <summary>
    /// When false, LoadLevelCoroutine ends without the final fade, so the screen stays as the
    /// unload left it.
    /// </summary>
    protected bool removeLoadingScreen = true;
	
	/// <summary>
	/// There is no false gap between queuing and loading: StartCoroutine runs LoadLevelCoroutine up
	/// to its first yield, so currentlyLoading is set before levelToLoad is cleared.
	/// </summary>
	public bool LevelLoadInProgress { get { return levelToLoad != string.Empty || currentlyLoading || currentlyUnloading; } }

    protected override void AwakeVirtual()
    {
        base.AwakeVirtual();

        displayLoadingScreen = false;
	}

    protected override void StartVirtual()
    {
        base.StartVirtual();

        // Only the bootstrap scene queues the first level.
        if (Application.loadedLevelName == "_Main_Scene")
        {
            rcObjectMgr.SetPersistentTag();

            // we add the "_baked" suffix because all levels now being baked.
            LevelToLoad = FirstLevel + "_Baked";

            showLoadingScreen = true;
            displayLoadingScreen = true;
        }
    }

	protected override void UpdateVirtual()
    {
        base.UpdateVirtual();

        // A queued name waits until the unload coroutine and any fade up or down have finished.
        if (levelToLoad != string.Empty && !currentlyUnloading && !rcObjectMgr.fade.IsFadingDown && !rcObjectMgr.fade.IsFadingUp)
        {
			StartCoroutine(LoadLevelCoroutine(levelToLoad));
			// Clearing the name stops the next frame from starting a second load.
			levelToLoad = string.Empty;
        }
		
		// Escape is forwarded to the Chartboost binding as a back press.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Chartboost.CBBinding.onBackPressed();
		}
	}

    public void UnloadLevel(bool loadingScreen = false, bool _removeLoadingScreen = true, bool _dontFade = false)
    {
        rcObjectMgr.eventMgr.ClearActiveActionLists();
		rcParticleSystemMgr.ClearActiveParticles();
		
		showLoadingScreen = loadingScreen;
		removeLoadingScreen = _removeLoadingScreen;
		dontFade = _dontFade;
		// The coroutine is started by its name as a string.
		StartCoroutine("UnloadAdditiveLevelCoroutine");
	}
	
	private void ClearStatics()
	{
		LightmapSettings.lightmaps = new LightmapData[0];
		RenderSettings.skybox = null;
		
		rcGradientText.RemoveOutlinedFonts();
		
		rcFrontEndHomeScreen.ClearInstance();
		rcFrontEndMapScreen.ClearInstance();
		rcFrontEndShopScreen.ClearInstance();
		
		rcHUDController.ClearInstance();
		rcLevelControllerCheckpointHigh.ClearInstance();
		rcLevelControllerCheckpointLow.ClearInstance();
		rcLevelControllerLowLevel.ClearInstance();
		rcLevelControllerPresents.ClearInstance();
		rcLevelControllerRace.ClearInstance();
		rcCameraController.ClearInstance();
		rcObjectCreater.ClearInstance();
		rcPlayerDragger.ClearInstance();
		rcSnowdogNew.ClearInstance();
		rcSnowmanController.ClearInstance();
		RunningGameMainController.ClearInstance();
		
		rcGroundObstacle.ClearStatics();
		rcSnowflakePickup.ClearStatics();
		rcGoldenSnowflake.ClearStatics();
		rcObstacleLayout.ClearStatics();
	}

    private IEnumerator UnloadAdditiveLevelCoroutine()
    {
        rcLogger.Log("Unload started...");
        currentlyUnloading = true;
		
		// With dontFade set, both the fade and the loading screen are skipped.
		yield return new WaitForEndOfFrame();
		
		if(!dontFade)
		{
	        StartCoroutine(rcObjectMgr.fade.LowerCurtains());
	
	        while(rcObjectMgr.fade.IsFadingDown)
	        {
	            yield return null;
	        }
	
	        if(showLoadingScreen)
	        {
	            displayLoadingScreen = true;
	            yield return StartCoroutine(rcObjectMgr.fade.RaiseCurtains());
	        }
		}

        rcLogger.Log("Finding root level objects...");
        List<GameObject> rootObjects = new List<GameObject>();

        // Get all GameObjects that are transforms and have no parent, these are the root objects
        Transform[] transforms = (Transform[])FindObjectsOfType(typeof(Transform));
        foreach(Transform child in transforms)
        {
            // Destroying a root also destroys all of its children, so only parentless objects are
            // collected. Anything tagged Persistent survives the swap.
            if(child.parent == null && child.tag != "Persistent")
            {
                rootObjects.Add(child.gameObject);
            }
        }

        rcLogger.Log("Destroying root level objects...");
        // Destory all root level objects, this should destory all of the levels objects in their entirety
        foreach(GameObject rootObject in rootObjects)
        {
            Destroy(rootObject);
        }
        // Resets any slow-down or pause the old level left behind.
        Time.timeScale = 1.0f;

        // Destroy takes effect only at the end of the frame. This wait lets the objects go before
        // the statics that point at them are cleared.
        yield return new WaitForSeconds(0.1f);
		
		ClearStatics();

        rcLogger.Log("Removing unused textures...");
        // Deload Unused Textures
        rcHudTexture.RemoveUnusedTextures();
		
		yield return new WaitForEndOfFrame();

        rcLogger.Log("Unloading unused assets...");
        // Removed any unused assets from memory
        AsyncOperation async = Resources.UnloadUnusedAssets();
        while (!async.isDone)
        {
            yield return 0;
        }
        currentlyUnloading = false;

        // Reads the name queued for the next load. The prompt appears only once, when heading to
        // the runner level after TotalTimePlayed exceeds 600.
        if (levelToLoad == "EndlessRunnerMain_Baked" && !rcObjectMgr.playerSettings.RateAppPrompted && rcObjectMgr.playerSettings.TotalTimePlayed > 600) {
            string ratePrompt = rcStringMgr.GetString("FE_PROMPT_RATEAPP");
            string rateTitle = rcStringMgr.GetString("RATE_APP");
            EtceteraAndroid.askForReviewNow(rateTitle, ratePrompt, false);
            
			Debug.Log("rate app prompt: " + ratePrompt + rateTitle);

            rcObjectMgr.playerSettings.RateAppPrompted = true;
        }
        
        rcLogger.Log("Unload complete!");
    }

    private IEnumerator LoadLevelCoroutine(string level)
    {
        rcLogger.Log("Load started...");
        currentlyLoading = true;
		
		rcLogger.Log("Saving profile...");
		// Instance() may be null here, and then the save is skipped.
		if(ProfileManager.Instance()) {
			ProfileManager.Instance().Save();
		}
		
		if(level == "MainMenu_Baked") {
			rcHudScale.applyFadeChav = true;
		} else {
			rcHudScale.applyFadeChav = false;
		}

        rcLogger.Log("Loading level: " + level);
		float loadStart = Time.realtimeSinceStartup;
	    // Loads additively, so the Persistent objects kept by the unload stay alive.
	    AsyncOperation async = Application.LoadLevelAdditiveAsync(level);
	    while(!async.isDone)
	    {
	        yield return 0;
	    }
		float loadEnd = Time.realtimeSinceStartup;
		string debugOut = string.Format("Load complete {0}", loadEnd - loadStart);
		rcLogger.Log(debugOut);
		
		rcLogger.Log("Warming up shaders...");
        float warmupStart = Time.realtimeSinceStartup;
		// Warming up the shaders during loading keeps the first draws from stalling.
		Shader.WarmupAllShaders();
        float warmupEnd = Time.realtimeSinceStartup;
		debugOut = string.Format("Warmup complete {0}", warmupEnd - warmupStart);
        rcLogger.Log(debugOut);


        rcParticleSystemMgr.DisableAllParticles();

        // The load is not finished until player settings report loaded. For the runner level it
        // also waits for its controller to exist and to report ControllerFinishedLoading.
        while (rcObjectMgr.playerSettings.FinishedLoading == false)
        {
            yield return 0;
        }

        if (level == "EndlessRunnerMain_Baked")
        {
            while (RunningGameMainController.GetInstance() == null)
            {
                yield return new WaitForEndOfFrame();
            }

            while (RunningGameMainController.GetInstance().ControllerFinishedLoading == false)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // With the loading screen up, the curtains are lowered over it first. Without it, the
        // unload left them down already. The curtains are then raised onto the new level 0.15
        // seconds later.
        if (removeLoadingScreen)
        {
            if (showLoadingScreen)
            {
                rcLogger.Log("Lowering Curtain");
                StartCoroutine(rcObjectMgr.fade.LowerCurtains());

                while (rcObjectMgr.fade.IsFadingDown)
                {
                    yield return null;
                }
            }

            displayLoadingScreen = false;
            yield return new WaitForSeconds(0.15f);
            yield return StartCoroutine(rcObjectMgr.fade.RaiseCurtains());
        }

        currentlyLoading = false;
    }
}
