using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class RunningGameMainController : MonoBehaviour
{
    /// <summary>
    /// Per-level settings edited in the inspector. levelName is the key that GetLevelInfo,
    /// SetNextLevel, FindNextLevel and the start-level search match against, and each of them takes
    /// the first match in list order, so duplicate names hide the later entries.
    /// </summary>
    [System.Serializable]
    public class LevelInfo
    {
        public string levelName;
        public string localisedLevelName;
        public string reachedLevelName;
        public string sceneName;
		/// <summary>
		/// Passed to the level controller's ManualStart as the level's length, and summed per
		/// location in setUpLocationTimeDictionary.
		/// </summary>
		public int durationSecs = 120;
		public RunningGameMainController.LevelType levelType;
		/// <summary>
		/// ReachedNewLevel counts, announces and unlocks a location only for levels with this flag
		/// set.
		/// </summary>
		public bool canStartAt;
		/// <summary>
		/// Checked by CanSpawnPickup and CanSpawnMotorbike; clearing it stops timed pickups in this
		/// level, but spawnCelebrationTile still overrides it.
		/// </summary>
		public bool canSpawnPickups = true;
		
		/// <summary>
		/// Any value other than NONE makes FindNextLevel send the game to eventLevelName once; HIGH
		/// also lets MainUpdateLoop force blank tiles as the event gets close.
		/// </summary>
		public enum EventType
		{
			NONE = 0,	
			LOW,
			HIGH
		}
		public EventType eventType;
		
		public string eventLevelName;
		
		/// <summary>
		/// Not set in the inspector: GetNextLevelController writes it when it rolls between race or
		/// presents and checkpoint, and PlaceNewSection reads it to pick the checkpoint or the
		/// race/presents pattern list.
		/// </summary>
		bool isCheckpoint;
		
		/// <summary>
		/// Bundle name under AssetBundles/ANDROID/SkyBox, loaded by ChangeFog. When two consecutive
		/// levels name different bundles, two blank tiles are queued so the sky change has room.
		/// </summary>
		public string fogAndSkyAssetBundle;
		/// <summary>
		/// Used in place of fogAndSkyAssetBundle by MoveToNextLevelController when it is set and no
		/// event is queued for the level.
		/// </summary>
		public string fogAndSkyAssetBundlePostEvent;
		/// <summary>
		/// FindNextLevel picks one of these at random. The array must hold at least one name,
		/// because an empty array makes the index lookup throw.
		/// </summary>
		public string[] followOnLevelNames;
		/// <summary>
		/// Groups sub-levels into one location. It keys TotalLocationTimeDictionary, and
		/// ReachedNewLevel compares it with the previous location to tell whether the player has
		/// entered a new one.
		/// </summary>
		public ParentLevel parentLevel;
		
		
		public bool IsCheckpoint 
		{
			get{ return isCheckpoint; }
			set{ isCheckpoint = value; }
		}
    }

    public Camera cam;
    public Material SkyboxBlendingMaterial;
    /// <summary>
    /// Taken from cam in Start. Blend_Skydome writes the cubemaps and the _Blend value on its
    /// material.
    /// </summary>
    private Skybox skybox;

	/// <summary>
	/// -1 means no earlier level scene is waiting to be unloaded; CleanupSection unloads
	/// levelList[previousLevel] and resets this to -1. nextLevel is the levelList index that
	/// FindNextLevel or SetNextLevel chose.
	/// </summary>
	int previousLevel = -1;
	int nextLevel = 1;
	
	/// <summary>
	/// Start looks this up by levelName; when it is empty or matches nothing, the game starts at
	/// index 0.
	/// </summary>
	public string startLevel;
    public List<LevelInfo> levelList;
    public LevelInfo currentLevelInfo;

	/// <summary>
	/// Index into levelList. StreamLevelCoroutine or the same-scene branch of MainUpdateLoop
	/// advances it as soon as the next level is ready, which is before the player physically
	/// reaches that level's sections.
	/// </summary>
	private int currentLevel;

    /// <summary>
    /// Target length in seconds of a DoNewTransition. The camera's spline speed is also derived
    /// from it, as spline length divided by (totalTransitionTime + 1).
    /// </summary>
    public float totalTransitionTime = 13f;
    public float takeOffTransitionHeight;
    public float takeOffTransitionTime;
    public rcPlayerDragger dragger;
	
	//debug
	public bool forceRace = false;
	public bool forceCheckpoint = false;
	public bool forcePresent = false;
	public bool forceNoEvent = false;
	
	/// <summary>
	/// 0 means no pickup chain is running. SnowflakeSoundUpdate resets the chain once 0.5 s pass
	/// without a pickup.
	/// </summary>
	float timeLastSnowflakePickup = 0f;
	bool snowflakeChainSound = true;
	/// <summary>
	/// Numeric suffixes added to the pickup and tap sound event names, running from 1 up to
	/// maxSnowflakeSound; see SnowflakeCollected.
	/// </summary>
	int nextSnowflakeSound = 1;
	int nextTapSnowflakeSound = 1;
	int maxSnowflakeSound = 10;
	
	/// <summary>
	/// Fog blend times passed by MoveToNextLevelController: 10 s when entering a low level and 1 s
	/// when entering a high one.
	/// </summary>
	float lowLevelFogChangeTime = 10f;
	float highLevelFogChangeTime = 1f;
	
	int numGameStarted;
	int levelReachedLastGame;
	List<string> levelsReachedThisGame = new List<string>();
	
	/// <summary>
	/// True when FindNextLevel has routed the next level to an event level. It is copied onto each
	/// level controller and decides which fog bundle MoveToNextLevelController loads.
	/// </summary>
	bool queuedEvent;

	/// <summary>
	/// Object-bundle bookkeeping keyed by the section object's name. assetBundlesInUse decides in
	/// CleanupSection whether a removed section is queued for DestroyObjectAssetBundle or parked by
	/// FakeDestroyObject.
	/// </summary>
	private Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();
	List<string> assetBundlesInUse = new List<string>();
	SortedDictionary<string, float> timeLastUsedAssetBundle = new SortedDictionary<string, float>();
	List<string> permanantSectionsInUse = new List<string>();
	
	/// <summary>
	/// Placed sections, oldest first. sectionPlayerIsIn indexes the one under the player; it is -1
	/// until the player first gets a spline, and RemoveOldestSection lowers it by one to keep the
	/// two aligned.
	/// </summary>
	List<rcSectionInfo> newPlacedSections = new List<rcSectionInfo>();
	/// <summary>
	/// reservedSections holds a section's root object while its obstacles are being removed in
	/// CleanupSection.
	/// </summary>
	List<GameObject> placedSections = new List<GameObject>();
	List<GameObject> reservedSections = new List<GameObject>();
	int sectionPlayerIsIn = -1;
	/// <summary>
	/// Head start in spline time given to playerSnowdog over the player whenever both are put on a
	/// new spline.
	/// </summary>
	public float snowdogDistanceInFront;
	
	/// <summary>
	/// DEBUG_CURRENTLEVEL is the location whose time GetSectionCompletePercentage reports.
	/// DEBUG_PREVIOUSLEVEL is what ReachedNewLevel compares a level's parentLevel against.
	/// </summary>
	ParentLevel DEBUG_CURRENTLEVEL;
	ParentLevel DEBUG_PREVIOUSLEVEL;
	
	/// <summary>
	/// Built once in Awake: the total seconds of all sub-levels that make up each location.
	/// </summary>
	public Dictionary<ParentLevel, float> TotalLocationTimeDictionary = new Dictionary<ParentLevel, float>();

	public rcGameTimer GameTimer = new rcGameTimer();
	
	/// <summary>
	/// Indexed with difficultyLevel - 1, because difficultyLevel counts from 1. The last entry's
	/// endSpeed becomes maxSpeed, which WindUpdate divides by.
	/// </summary>
	public DifficultyInfo[] difficultySettings;
	public int startDifficultyLevel = 1;
	
	
	/// <summary>
	/// Sums durationSecs of each location's sub-levels, looked up by name. Every name listed here
	/// must exist in levelList, because GetLevelInfo returns null and reading durationSecs from it
	/// throws. A second call would throw on the duplicate Add keys. For example, three London
	/// sub-levels at the default 120 s give London 360.
	/// </summary>
	private void setUpLocationTimeDictionary()
	{
		TotalLocationTimeDictionary.Add(ParentLevel.Hastings, GetLevelInfo("Hastings").durationSecs);

		
		float timeSum = 0;
		timeSum += GetLevelInfo("HomeCounties").durationSecs;
		
		TotalLocationTimeDictionary.Add(ParentLevel.HomeCounties, timeSum);
		
		
		timeSum = 0;
		timeSum += GetLevelInfo("LondonSouth").durationSecs 
			+ GetLevelInfo("LondonCentre").durationSecs 
			+ GetLevelInfo("LondonNorth").durationSecs ;
		
		TotalLocationTimeDictionary.Add(ParentLevel.London, timeSum);
		
		
		timeSum = 0;
		timeSum += GetLevelInfo("Wessex").durationSecs;

		TotalLocationTimeDictionary.Add(ParentLevel.Wessex, timeSum);
		
		
		timeSum = 0;
		timeSum += GetLevelInfo("Midlands").durationSecs;
		TotalLocationTimeDictionary.Add(ParentLevel.Midlands, timeSum);
		
		
		timeSum = 0;
		timeSum += GetLevelInfo("BlackpoolSouth").durationSecs 
			+ GetLevelInfo("BlackpoolCentre").durationSecs
			+ GetLevelInfo("BlackpoolNorth").durationSecs;

			
		TotalLocationTimeDictionary.Add(ParentLevel.Blackpool, timeSum);
		
		
		
		timeSum = 0;
		timeSum += GetLevelInfo("Yorkshire").durationSecs;
		
		TotalLocationTimeDictionary.Add(ParentLevel.Yorkshire, timeSum);
		
		
		timeSum = 0;
		timeSum += GetLevelInfo("Northumberland").durationSecs;
		
		TotalLocationTimeDictionary.Add(ParentLevel.Northumberland, timeSum);
		
		
		
		timeSum = 0;
		timeSum += GetLevelInfo("NewcastleSouth").durationSecs 
			+ GetLevelInfo("NewcastleCentre").durationSecs 
			+ GetLevelInfo("NewcastleNorth").durationSecs ;
		
		TotalLocationTimeDictionary.Add(ParentLevel.Newcastle, timeSum);
		
		
		
		timeSum = 0;
		timeSum += GetLevelInfo("ScottishBorders").durationSecs;
		
		TotalLocationTimeDictionary.Add(ParentLevel.ScottishBorders, timeSum);
		
		
		timeSum = 0;
		timeSum += GetLevelInfo("EdinburghSouth").durationSecs 
			+ GetLevelInfo("EdinburghCentre").durationSecs;
		
		TotalLocationTimeDictionary.Add(ParentLevel.Edinburgh, timeSum);
		
		
		
		timeSum = 0;
		// NorthSea is stored straight from its own level. timeSum was just zeroed, so ArcticCircle
		// below gets only its own duration.
		TotalLocationTimeDictionary.Add(ParentLevel.NorthSea, GetLevelInfo("NorthSea").durationSecs);
		
		timeSum += GetLevelInfo("ArcticCircle").durationSecs;
		TotalLocationTimeDictionary.Add(ParentLevel.ArcticCircle, timeSum);
		
		timeSum = 0;
		
		timeSum += GetLevelInfo("NorthPole").durationSecs;
		TotalLocationTimeDictionary.Add(ParentLevel.NorthPole, timeSum);
		
		timeSum = 0;
	}
	
	/// <summary>
	/// Percentage of the current location completed: GameTimer.SectionTime divided by the
	/// location's total seconds, times 100, clamped to 0..96. Example: 180 s into a 360 s location
	/// gives 50; 400 s gives 111, which is clamped to 96. Before any location is set,
	/// DEBUG_CURRENTLEVEL holds ParentLevel.NONE, which is not a key, so the method returns 0.
	/// </summary>
	public float GetSectionCompletePercentage()
	{
		if( TotalLocationTimeDictionary.ContainsKey(DEBUG_CURRENTLEVEL) )
		{
			return Mathf.Clamp(  ( GameTimer.SectionTime / TotalLocationTimeDictionary[DEBUG_CURRENTLEVEL] ) * 100 , 0 , 96);
		}
		
		return 0;
	
	}
	
	
	/// <summary>
	/// Linear search by levelName. Returns the first match, or null when nothing matches.
	/// </summary>
	private LevelInfo GetLevelInfo(string name)
	{
		foreach( LevelInfo info in levelList)
		{
			if(info.levelName == name)
				return info;
		}
		
		return null;
	}
	
	
	public int NumGamesStarted
	{
		get { return numGameStarted; }
		set { numGameStarted = value; }
	}
	
	/// <summary>
	/// Set in ReachedNewLevel to the levelList index of the last location reached, except index 0.
	/// </summary>
	public int LevelReachedLastGame
	{
		get { return levelReachedLastGame; }
	}
	
	public List<string> LevelsReachedThisGame
	{
		get { return levelsReachedThisGame; }
		set { levelsReachedThisGame = value; }
	}
	
	public Dictionary<string, AssetBundle> AssetBundles
	{
		get { return assetBundles; }
	}
	
	public List<string> AssetBundlesInUse
	{
		get { return assetBundlesInUse; }
	}
	
	public SortedDictionary<string, float> TimeLastUsedAssetBundle
	{
		get { return timeLastUsedAssetBundle; }
	}
	
	public List<string> PermanantSectionsInUse
	{
		get { return permanantSectionsInUse; }
	}
	
	/// <summary>
	/// Root object of the oldest placed section. There must be at least one section placed, or
	/// indexing the empty list throws.
	/// </summary>
	public GameObject CurrentSection
	{
		get { return newPlacedSections[0].transform.parent.gameObject; }
	}
	
    /// <summary>
    /// Camera spline used during a transition into a race; the opponent spline carries the race bot
    /// through the same transition.
    /// </summary>
    public rcSpline raceTransSpline;
    public rcSpline raceOppTransSpline;
	/// <summary>
	/// Seconds after the transition's new section is created before the player jumps onto it. The
	/// fog shrink in DoNewTransition runs for two seconds less than this.
	/// </summary>
	float transitionJumpPoint = 7f;
	
	int gameSnowflakeCount = 0;
	
	/// <summary>
	/// SnowflakeAward shows the snowflake counter whenever the stored total sits on a multiple of
	/// this step.
	/// </summary>
	public int snowflakeReminderStep = 100;
	
	public int GameSnowflakeCount
	{
		get { return gameSnowflakeCount; }
		set { gameSnowflakeCount = value; }
	}
	
	int gameSnowdogFlakeCount = 0;
	public int GameSnowdogFlakeCount
	{
		get { return gameSnowdogFlakeCount; }
	}

    public float startZ;
    public float lookAheadDistance;

    public rcSplineFollower player;
    public rcSplineFollower playerSnowdog;
	rcSnowdogNew playerSnowdogNew;
    /// <summary>
    /// Counts from 1. Update raises it while time at the current level exceeds that level's
    /// durationSecs, up to difficultySettings.Length.
    /// </summary>
    private int difficultyLevel = 1;
    private float timeAtDifficultyLevel = 0.0f;

    /// <summary>
    /// These read from snowmanController, which is assigned in Start, so they can only be used
    /// after Start has run.
    /// </summary>
    public int GameNumberRespawn
    {
        get { return snowmanController.numberOfRespawnThisGame; }
    }

    public float DistanceThisGame
    {
        get { return snowmanController.distanceThisGame; }
    }

    public float DistanceMilesThisGame
    {
        get { return snowmanController.distanceMilesThisGame; }
    }

    public float DistanceOnMotorbikeThisGame
    {
        get { return snowmanController.distanceOnMotorbikeThisGame; }
    }

    public float DistanceWithoutCrashThisGame
    {
        get { return snowmanController.DistanceWithoutCrashThisGame; }
    }

    public float DistanceWithoutSnowflakesThisGame
    {
        get { return distanceWithoutSnowflakesThisGame; }
    }

    /// <summary>
    /// Longest distance covered without a snowflake this game. UpdateChallengesData raises it from
    /// DistanceThisGame minus lastSnowflakeDistance, and SnowflakeAward moves lastSnowflakeDistance
    /// forward.
    /// </summary>
    private float distanceWithoutSnowflakesThisGame = 0.0f;
    private float lastSnowflakeDistance = 0.0f;
    /// <summary>
    /// Snapshot of TotalJumps taken in SetSnowflake; LastGameJumps is the running total minus this.
    /// </summary>
    private int totalJumpsAtStart = 0;

    public int DifficultyLevel
    {
        get { return difficultyLevel; }
    }

    /// <summary>
    /// Two fog/sky slots, each holding settings, bundle and name. Keeping the previous set loaded
    /// lets ChangeFog swap back to it without reloading.
    /// </summary>
    private rcLevelFogAndSky currentFogAndSkySettings;
    private AssetBundle currentFogAndSkySettingsAssetBundle = null;
    private string currentFogAndSkySettingsName = string.Empty;
    private rcLevelFogAndSky previousFogAndSkySettings;
    private AssetBundle previousFogAndSkySettingsAssetBundle = null;
    private string previousFogAndSkySettingsName = string.Empty;

    /// <summary>
    /// Section manager of the level being left. MainUpdateLoop uses it to extend the old level
    /// while a transition plays, and UnloadLevel clears it.
    /// </summary>
    private LevelSectionManager oldSectionManager;
    private LevelSectionManager sectionManager;
    private AsyncOperation levelStreamingAsync;

    /// <summary>
    /// nextLevelController is filled when the next level is ready, promoted in
    /// MoveToNextLevelController, and then cleared.
    /// </summary>
    private rcLevelControllerBase currentLevelController;
    private rcLevelControllerBase nextLevelController;
    private rcFogSetter fogSetter;

    public rcLevelControllerBase CurrentLevelController
    {
        get { return currentLevelController; }
    }

    /// <summary>
    /// Set once the current controller has finished while sections are being placed, which stops
    /// further finish-triggered placements; StreamLevelCoroutine clears it when the next section
    /// manager takes over.
    /// </summary>
    private bool transitionedToNewLevel;
    private rcObjectList obstaclePatterns;
    private rcObjectList racePatterns;
    private rcObjectList checkpointPatternsHigh;
    private rcObjectList checkpointPatternsLow;
    private rcObjectList presentPatternsLow;

    /// <summary>
    /// lastSectionInfo marks the final section of the outgoing level. Passing it switches level
    /// controllers, and cleaning it up unloads the previous scene.
    /// </summary>
    private float nextSectionNearZ;
    private GameObject lastGameObject;
    private rcSectionInfo lastSectionInfo;

    private GameObject startOfTransitionGameObject;

    /// <summary>
    /// Set while MainUpdateLoop or DoNewTransition is creating and placing a section;
    /// DoNewTransition waits for it to clear before it places its own section.
    /// </summary>
    private bool placingNewSection = false;
	
	bool tutorialLayerLoaded = false;
	
	
	/// <summary>
	/// Set after the first section is placed in PlaceNewSection.
	/// </summary>
	bool controllerFinishedLoading = false;
	public bool ControllerFinishedLoading
	{ get { return controllerFinishedLoading; } }
	
	
   	/// <summary>
   	/// Keeps the UpdateBot coroutine running while a race transition moves the bot.
   	/// </summary>
   	private bool updatingBot = false;
	
	private rcGameDaemon gameDaemon;
    /// <summary>
    /// Pair of flags for the scene swap: nextLevelStreamed stops MainUpdateLoop from streaming
    /// twice, and previousLevelUnloaded stops CleanupSection from unloading twice.
    /// </summary>
    private bool previousLevelUnloaded;
    private bool nextLevelStreamed;
    /// <summary>
    /// While true, MainUpdateLoop and Update skip placement, spline handover, section removal and
    /// controller updates, because the player's spline is being replaced.
    /// </summary>
    private bool justJumped = false;
    private bool restartingGame = false;

    private GameObject shaderObj = null;
	AssetBundle shaderAssetBundle = null;

    public rcNewLocationDisplay newLocationDisplay;

    /// <summary>
    /// Section type of the previous manager. A difference from the new type, or a new type of HIGH,
    /// makes MainUpdateLoop start a transition.
    /// </summary>
    private LevelSectionManager.SectionType oldSectionType;
    

	public float motorbikeSpeedFactor;
	public float boostSpeedIncrease;
	public float slowSpeedIncrease;

    private bool doingTransition = false;

    public bool DoingTransition
    {
        get { return doingTransition; }
    }

    private float timeFinished = 0f;
	/// <summary>
	/// Number of upcoming sections to place without obstacles. PlaceNewSection lowers it on every
	/// call, so it can go below zero; obstacles are placed while it is at or below zero.
	/// </summary>
	private int blankTileCount = 0;

    public rcChallengeManager ChallengeManager { get { return challengeManager; } }
    private rcChallengeManager challengeManager;

    private rcLevelControllerBase controllerRunning;
    private rcLevelControllerBase controllerVista;
    private rcLevelControllerBase controllerRace;
    private rcLevelControllerBase controllerCheckpointHigh;
    private rcLevelControllerBase controllerCheckpointLow;
    private rcLevelControllerBase controllerFrontEnd;
    private rcLevelControllerBase controllerPresents;

    private rcSnowmanController snowmanController;
    private rcHUDController hudController;

    /// <summary>
    /// True from StartStreamNewLevel until StreamLevelCoroutine finishes. While it is true, placed
    /// sections keep moving lastSectionInfo forward.
    /// </summary>
    private bool levelLoadInProgress = false;
    /// <summary>
    /// Cleared during DoNewTransition so Update does not overwrite the speed set by the ChangeSpeed
    /// coroutines.
    /// </summary>
    private bool allowSpeedChanges = true;

	public bool InVista = false;
    private int deathsThisRun = 0;
    private int lives = 3;

    private int groundCollisionCount;
    private int obstacleCollisionCount;

    public int snowdogLevel1Radius = 5;
    public int snowdogLevel2Radius = 10;
    public int snowdogLevel3Radius = 15;
    public int snowdogLevel4Radius = 20;

    public int snowdogLevel1Duration = 5;
    public int snowdogLevel2Duration = 10;
    public int snowdogLevel3Duration = 15;
    public int snowdogLevel4Duration = 20;

    public int motorbikeLevel1Duration = 5;
    public int motorbikeLevel2Duration = 10;
    public int motorbikeLevel3Duration = 15;
    public int motorbikeLevel4Duration = 20;

    public int motorbikeLevel1Speed = 5;
    public int motorbikeLevel2Speed = 10;
    public int motorbikeLevel3Speed = 15;
    public int motorbikeLevel4Speed = 20;

    public int goldenSnowflake1Value = 25;
    public int goldenSnowflake2Value = 50;
    public int goldenSnowflake3Value = 75;
    public int goldenSnowflake4Value = 100;

    /// <summary>
    /// Map the player's upgrade level to the inspector value for it. Levels 1 to 4 pick the
    /// matching field; any other level falls back to the level-1 value.
    /// </summary>
    public int currentSnowdogRadius { get { switch (rcObjectMgr.playerSettings.CurrentSnowdogRadiusLevel)
    { case 1: return snowdogLevel1Radius; case 2: return snowdogLevel2Radius; case 3: return snowdogLevel3Radius; case 4: return snowdogLevel4Radius; default: return snowdogLevel1Radius; } } }
    public int currentSnowdogDuration { get { switch (rcObjectMgr.playerSettings.CurrentSnowdogDurationLevel)
    { case 1: return snowdogLevel1Duration; case 2: return snowdogLevel2Duration; case 3: return snowdogLevel3Duration; case 4: return snowdogLevel4Duration; default: return snowdogLevel1Duration; } } }
    public int currentMotorbikeDuration { get { switch (rcObjectMgr.playerSettings.CurrentMotorbikeDurationLevel)
    { case 1: return motorbikeLevel1Duration; case 2: return motorbikeLevel2Duration; case 3: return motorbikeLevel3Duration; case 4: return motorbikeLevel4Duration; default: return motorbikeLevel1Duration; } } }
    public int currentMotorbikeSpeed { get { switch (rcObjectMgr.playerSettings.CurrentMotorbikeSpeedLevel) { case 1: return motorbikeLevel1Speed; case 2: return motorbikeLevel2Speed; case 3: return motorbikeLevel3Speed;
        case 4: return motorbikeLevel4Speed; default: return motorbikeLevel1Speed; } } }
    public int currentGoldenSnowflakeValue { get { switch (rcObjectMgr.playerSettings.CurrentGoldenSnowflakeLevel)
    { case 1: return goldenSnowflake1Value; case 2: return goldenSnowflake2Value; case 3: return goldenSnowflake3Value; case 4: return goldenSnowflake4Value; default: return goldenSnowflake1Value; } } }

    /// <summary>
    /// Assigned in Awake; ClearInstance sets it back to null.
    /// </summary>
    private static RunningGameMainController s_Instance = null;
    public static RunningGameMainController GetInstance() 
	{ 
		return s_Instance; 
	}

    public static void ClearInstance()
    {
        s_Instance = null;
    }


    /// <summary>
    /// Setting for the current level index.
    /// </summary>
    public LevelInfo CurrentLevel
    {
        get { return levelList[currentLevel]; }
    }
    public rcPlayerDragger playerDragger { get { return dragger; } }

    public bool InCrash
    {
        get{ return dragger.InCrash; }
    }
	
	public bool GameOnPauseMenu
	{
		get{ return hudController.pauseDisplay.GamePaused; }
	}

    public bool RestartingGame { get { return restartingGame; } }

    public int DeathsThisRun
    {
        get { return deathsThisRun; }
        set { deathsThisRun = value; }
    }

    public int Lives
    {
        get { return lives; }
        set { lives = value; }
    }

    public rcSnowflakeDisplay GetSnowflakeDisplay
    {
        get { return hudController.snowflakeDisplay; }
    }
	
	
    // Use this for initialization
    void Start()
    {
        // Start runs after every Awake has run, so the singletons and scene objects it looks up
        // already exist.
        rcLogger.Log("RunningGameMainController.Start()", rcLogger.LogFilters.all);
		
		playerSnowdogNew =	playerSnowdog.gameObject.GetComponentInChildren<rcSnowdogNew>();
		// The snowdog follower starts inactive.
		playerSnowdogNew.SetInactive();

        rcFrontEndMapScreen.GetInstance().ResultMap = false;
		
		
		// The scene must contain each of these objects by exact name; a missing one makes the
		// GetComponent call throw.
		controllerRunning = GameObject.Find("LevelController_Running").GetComponent<rcLevelControllerBase>();
		controllerVista = GameObject.Find("LevelController_Vista").GetComponent<rcLevelControllerBase>();
		controllerRace = GameObject.Find("LevelController_Race").GetComponent<rcLevelControllerBase>();
		controllerCheckpointHigh = GameObject.Find("LevelController_CheckpointHigh").GetComponent<rcLevelControllerBase>();
		controllerCheckpointLow = GameObject.Find("LevelController_CheckpointLow").GetComponent<rcLevelControllerBase>();
		controllerFrontEnd = GameObject.Find("LevelController_FrontEnd").GetComponent<rcLevelControllerBase>();
		controllerPresents = GameObject.Find("LevelController_Presents").GetComponent<rcLevelControllerBase>();

        hudController = rcObjectMgr.FindObjectOfType<rcHUDController>();

        showDebugText = false;

        challengeManager = GameObject.Find("ChallengeManager").GetComponent<rcChallengeManager>();

		celebrationTiles = GameObject.Find("CelebrationTiles").GetComponent<rcObstaclePatternsList>();
		obstaclePatterns = GameObject.Find("ObstaclePatterns").GetComponent<rcObjectList>();
		racePatterns = GameObject.Find("RacePatterns").GetComponent<rcObjectList>();
		checkpointPatternsHigh = GameObject.Find("CheckpointPatternsHigh").GetComponent<rcObjectList>();
		checkpointPatternsLow = GameObject.Find("CheckpointPatternsLow").GetComponent<rcObjectList>();
		presentPatternsLow = GameObject.Find("PresentPatternsLow").GetComponent<rcObjectList>();
		
        gameDaemon = rcObjectMgr.FindObjectOfType<rcGameDaemon>();
		fogSetter = GameObject.Find("Fog_setter").GetComponent<rcFogSetter>();
		
		
		// Starts at index 0 unless startLevel names an entry in levelList.
		currentLevel = 0;
		
		if (!string.IsNullOrEmpty(startLevel))
		{
			for (int i = 0; i < levelList.Count; i++)
			{
				if (levelList[i].levelName == startLevel)
				{
					currentLevel = i;
					break;
				}
			}
		}
		
        // StreamLevelCoroutine waits 0.5 s before it does anything, so snowmanController, assigned
        // on the next line, is set before the coroutine reads it.
        StartStreamNewLevel(levelList[currentLevel], true);
        snowmanController = rcSnowmanController.GetInstance();

        fogSetter.DynamicUpdate = true;
		
        difficultyLevel = startDifficultyLevel;
        timeAtDifficultyLevel = 0.0f;
		
		skybox = cam.GetComponent<Skybox>();
		
		levelLoadInProgress = false;
		
		
		// Overwrites any dragger assigned in the inspector with the singleton instance.
		dragger = rcPlayerDragger.GetInstance();
		
        challengeManager.Init(false);
		// WindUpdate divides player speed by this, so difficultySettings must hold at least one
		// entry.
		maxSpeed = difficultySettings[difficultySettings.Length - 1].endSpeed;

		// Empty objects at this controller's position that the wind noise and gust events play on.
		windNoiseObject = new GameObject("WindNoise");
        windNoiseObject.transform.position = gameObject.transform.position;

		windGustObject = new GameObject("WindGust");
        windGustObject.transform.position = gameObject.transform.position;

        StartCoroutine(LoadShaderAssetBundle());

		// MainUpdateLoop places sections and moves between levels; DestroyingLoop works through
		// queued section destruction.
		StartCoroutine( MainUpdateLoop() );
        StartCoroutine(DestroyingLoop());

        // One-time welcome prompt shown as a native Android alert. The flag is kept in
        // playerSettings so the prompt does not appear again.
        if (!rcObjectMgr.playerSettings.IntroWarningPrompted)
        {
            string okString = rcStringMgr.GetString("FE_BUTTON_OK");
            string welcomeString = rcStringMgr.GetString("WELCOME");
            string iapWarningString = rcStringMgr.GetString("FE_PROMPT_IAPWARNING_ANDROID");
            EtceteraAndroid.showAlert(welcomeString, iapWarningString, okString);
            Debug.Log(string.Empty + okString + welcomeString);
           
            rcObjectMgr.playerSettings.IntroWarningPrompted = true;
        }
    }

    /// <summary>
    /// Destroys the shader instance and unloads its bundle; passing true to Unload also unloads the
    /// assets loaded from it.
    /// </summary>
    public void DestroyShaderAssetBundle()
    {
        Destroy(shaderObj);
        if(shaderAssetBundle != null)
        {
            shaderAssetBundle.Unload(true);
        }
    }

    /// <summary>
    /// Loads the Shaders bundle from streaming assets. If the path holds a URL scheme (Android
    /// packs streaming assets inside the archive), it goes through WWW; otherwise it reads the file
    /// directly. The main asset is instantiated under this object and left inactive until
    /// DestroyShaderAssetBundle removes it.
    /// </summary>
    private IEnumerator LoadShaderAssetBundle()
    {
        string assetBundlePath = Application.streamingAssetsPath + "/AssetBundles/ANDROID/Shaders.unity3d";

        AssetBundle assetBundle = null;
		
		if (assetBundlePath.Contains("://"))
		{
			WWW www = new WWW(assetBundlePath);
			yield return www;
			assetBundle = www.assetBundle;
			www.Dispose();
		}
		else
		{
			assetBundle = AssetBundle.CreateFromFile(assetBundlePath);
		}
		
        shaderAssetBundle = assetBundle;
        yield return null;
        
        shaderObj = (GameObject)Instantiate(assetBundle.mainAsset);

        shaderObj.transform.parent = gameObject.transform;

        shaderObj.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Loads a bundle by name from the AssetBundles/ANDROID root, using the same URL-or-file rule,
    /// and instantiates its main asset under this object.
    /// </summary>
    private IEnumerator LoadFogAndSkyAssetBundle(string assetBundleName)
    {
        string assetBundlePath = Application.streamingAssetsPath + "/AssetBundles/ANDROID/" + assetBundleName + ".unity3d";

        AssetBundle assetBundle = null;
		
		if (assetBundlePath.Contains("://"))
		{
			WWW www = new WWW(assetBundlePath);
			yield return www;
			assetBundle = www.assetBundle;
			www.Dispose();
		}
		else
		{
			assetBundle = AssetBundle.CreateFromFile(assetBundlePath);
		}
		
        yield return null;
        
        GameObject fogAndSkyObj = (GameObject)Instantiate(assetBundle.mainAsset);

        fogAndSkyObj.transform.parent = gameObject.transform;

        yield return null;
    }

    /// <summary>
    /// Runs before Start: it sets up player settings, registers the singleton and adds optional
    /// shadow and snowfall controllers under the scene root.
    /// </summary>
    void Awake()
    {
        rcObjectMgr.playerSettings.Startup();
        s_Instance = this;

        if (rcObjectMgr.useDynamicShadows)
        {
            GameObject shadowObj = new GameObject("ShadowController");
            shadowObj.transform.parent = transform.root;
            shadowObj.transform.localPosition = Vector3.zero;
            shadowObj.transform.localRotation = Quaternion.identity;
            rcShadowController shadowCont = shadowObj.AddComponent<rcShadowController>();
        }
		
		if (rcObjectMgr.useSnowfallParticles)
		{
			GameObject snowfallObj = new GameObject("SnowfallController");
			snowfallObj.transform.parent = transform.root;
			snowfallObj.transform.localPosition = Vector3.zero;
			snowfallObj.transform.localRotation = Quaternion.identity;
			rcSnowfallController snowfallCont = snowfallObj.AddComponent<rcSnowfallController>();
			snowfallCont.GameCamera = cam;
		}
		
		if (rcObjectMgr.preloadRunningSections)
		{
			// Loads the baked low running scenes up front; StreamLevelCoroutine then skips
			// streaming Running levels and looks for their "_Preloaded" section managers.
			StartCoroutine(PreLoadRunningSections());
		}
		
		// Built here so the table exists before any gameplay reads it. It needs levelList to
		// already hold every level name listed in the method.
		setUpLocationTimeDictionary();
    }
	
	/// <summary>
	/// Loads the four scenes one after another. Each yield waits for the previous additive load to
	/// finish before the next starts.
	/// </summary>
	private IEnumerator PreLoadRunningSections()
	{
		levelStreamingAsync = Application.LoadLevelAdditiveAsync("SubUrban_Low_Preloaded_Baked");
        yield return levelStreamingAsync;
		
		levelStreamingAsync = Application.LoadLevelAdditiveAsync("Urban_Low_Preloaded_Baked");
        yield return levelStreamingAsync;
		
		levelStreamingAsync = Application.LoadLevelAdditiveAsync("Rural_Low_Preloaded_Baked");
        yield return levelStreamingAsync;

		levelStreamingAsync = Application.LoadLevelAdditiveAsync("Artic_Low_Preloaded_Baked");
        yield return levelStreamingAsync;
	}
	
    /// <summary>
    /// Returns the localised name of the first level with this levelName, or an empty string when
    /// none matches.
    /// </summary>
    public string GetLocalisedName(string levelName)
    {
        foreach (LevelInfo info in levelList)
        {
            if (info.levelName == levelName)
            {
                return info.localisedLevelName;
            }
        }
        return string.Empty;
    }
    
    private bool showedFirstLocation = false;
    
    /// <summary>
    /// Shows the current location banner once per game; SetSnowflake clears showedFirstLocation.
    /// Invoke finds HideFirstLocation by its name string, so renaming that method stops the hide
    /// without any compile error.
    /// </summary>
    public void ShowFirstLocation()
    {
        if (!showedFirstLocation)
        {
            hudController.newLocationDisplay.ShowLocation(levelList[currentLevel].levelName,levelList[currentLevel].localisedLevelName, true, false);
            showedFirstLocation = true;

            Invoke("HideFirstLocation", 4f);
        }
    }

    public void HideFirstLocation()
    {
        if (showedFirstLocation)
        {
            hudController.newLocationDisplay.ShowLocation(levelList[currentLevel].levelName, levelList[currentLevel].localisedLevelName, false, false);
        }
    }

    /// <summary>
    /// Runs every frame from Update. Per-game counters are copied into playerSettings by delta: the
    /// difference between the live game value and the stored last-game value is added both to the
    /// last-game field and to the lifetime total. Example: gameSnowflakeCount 12 against
    /// LastGameSnowflakeCount 10 gives 2, the stored value becomes 12, and the next frame's delta
    /// is 0 unless more flakes arrive.
    /// </summary>
    private void UpdateChallengesData()
    {
        challengeManager.UpdateChallenges();

        // Nothing after this line is recorded while the current level's name contains "level0".
        if (CurrentLevel.levelName.ToLower().Contains("level0"))
            return;

        // Distance since the last in-game snowflake award; the largest value seen is kept.
        float distanceThisRun = DistanceThisGame - lastSnowflakeDistance;
        if (distanceThisRun > distanceWithoutSnowflakesThisGame)
        {
            distanceWithoutSnowflakesThisGame = distanceThisRun;
        }
		
		if (playerSnowdogNew.wasActive)
		{
			gameSnowdogFlakeCount += playerSnowdogNew.collectedSnowflakes;
			
			rcObjectMgr.playerSettings.TotalSnowdogTriggered++;
			
			if (currentLevelInfo.levelName == "Wessex")
			{
				rcObjectMgr.playerSettings.TotalSnowdogInWessex++;
			}
		}

        switch (currentLevelInfo.levelName)
        {
            case "Hastings":
                if (GameNumberRespawn > 0)
                {
                    rcObjectMgr.playerSettings.HasUsedContinueInHastings = 1;
                }
                break;

        }
		int snowflakeBonus = gameSnowflakeCount - rcObjectMgr.playerSettings.LastGameSnowflakeCount;
        int snowdogFlakeCount = gameSnowdogFlakeCount - rcObjectMgr.playerSettings.LastGameSnowdogFlakeCount;
        rcObjectMgr.playerSettings.LastGameSnowflakeCount += snowflakeBonus;
        rcObjectMgr.playerSettings.LastGameSnowdogFlakeCount += snowdogFlakeCount;
        rcObjectMgr.playerSettings.TotalSnowflakesEverCollectedWithSnowdog += snowdogFlakeCount;

        // Motorbike distance goes through rcMath.mToMiles before the delta is taken, so the stored
        // last-game and total values stay in the units that mToMiles returns.
        float bikeDistance = rcMath.mToMiles(DistanceOnMotorbikeThisGame) - rcObjectMgr.playerSettings.LastGameDistanceOnMotorbike;
        rcObjectMgr.playerSettings.LastGameDistanceOnMotorbike += bikeDistance;
        rcObjectMgr.playerSettings.TotalDistanceOnMotorbike += bikeDistance;

        // Game distance uses the miles figure from snowmanController directly, with the same delta
        // pattern.
        float gameDistance = snowmanController.distanceMilesThisGame - rcObjectMgr.playerSettings.DistanceTravelledLastPlaysession;

        rcObjectMgr.playerSettings.DistanceTravelledLastPlaysession += gameDistance;
        rcObjectMgr.playerSettings.TotalDistanceTravelled += gameDistance;
        rcObjectMgr.playerSettings.LastGameDistanceWithoutCrash = rcMath.mToMiles(DistanceWithoutCrashThisGame);
        rcObjectMgr.playerSettings.LastGameDistanceWithoutSnowflake = rcMath.mToMiles(DistanceWithoutSnowflakesThisGame);
		
        // New-best notice, shown once per game: it needs this session's distance to beat a
        // positive stored best. A best of 0 (no earlier score) suppresses it.
        if (!showedNewHighScore && rcObjectMgr.playerSettings.DistanceTravelledLastPlaysession > rcObjectMgr.playerSettings.BestDistanceThisSession && rcObjectMgr.playerSettings.BestDistanceThisSession > 0.0f)
        {
            rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Success_Medium_1", rcAction.AudioType.SFX, true);

            rcBaseNotification notification = new rcBaseNotification("FE_SCORE_PROMPT_05", string.Empty, 4f);
            rcNotificationDisplay.PushNotification(notification, rcNotificationDisplay.NotificationBehaviour.None);
            showedNewHighScore = true;
        }
        
        rcObjectMgr.playerSettings.LastGameLevelReached = gameLevelReached;

        rcObjectMgr.playerSettings.LastGameNumberOfRespawn = GameNumberRespawn;
        // Per-game counts are the lifetime totals minus the snapshots taken in SetSnowflake.
        rcObjectMgr.playerSettings.LastGameSnowflakesGroupsCount = rcObjectMgr.playerSettings.TotalSnowflakesGroupsEverCollected - totalSnowflakeGroupAtStart;
        rcObjectMgr.playerSettings.LastGameSideBounces = rcObjectMgr.playerSettings.TotalSideBounces - totalSideBouncesAtStart;
        rcObjectMgr.playerSettings.LastGameTopBounces = rcObjectMgr.playerSettings.TotalTopBounces - totalTopBouncesAtStart;
        rcObjectMgr.playerSettings.LastGameGoldenSnowFlakes = rcObjectMgr.playerSettings.TotalGoldenSnowflakeCollected - totalGoldenFlakesAtStart;
        rcObjectMgr.playerSettings.LastGameJumps = rcObjectMgr.playerSettings.TotalJumps - totalJumpsAtStart;

        rcObjectMgr.playerSettings.TotalTimePlayed += Time.deltaTime;

        if (!currentLevelInfo.levelName.ToLower().Contains("level0"))
        {
            // The first recorded frame after StartGame zeroes the per-session counters, so session
            // rates in PrintKISSPlayerSessions cover only this game.
            if (startingNewLevel)
            {
                rcObjectMgr.playerSettings.FlightTimeLastPlaysession = 0;
                rcObjectMgr.playerSettings.SnowflakedCollectedThisGame = 0;
                rcObjectMgr.playerSettings.SnowflakesTappedThisGame = 0;
                rcObjectMgr.playerSettings.ShortChallengeSnowflakesEarnedThisTurn = 0;
                rcObjectMgr.playerSettings.MediumChallengeSnowflakesEarnedThisTurn = 0;
                rcObjectMgr.playerSettings.LongChallengeSnowflakesEarnedThisTurn = 0;
                rcObjectMgr.playerSettings.MotorbikeSnowflakesLastPlaysession = 0;
                rcObjectMgr.playerSettings.SnowdogSnowflakesLastPlaysession = 0;
                rcObjectMgr.playerSettings.GoldenSnowflakeSnowflakesLastPlaysession = 0;

                startingNewLevel = false;
            }
            // Flight time grows by the frame time only outside level0.
            rcObjectMgr.playerSettings.TotalFlightTime += Time.deltaTime;
            rcObjectMgr.playerSettings.FlightTimeLastPlaysession += Time.deltaTime;
        }
    }

    /// <summary>
    /// Finishing order: end the current controller, update the counters and best flakes, send
    /// analytics, stop music, save the profile, then reset the dragger and stop the snowdog.
    /// Analytics read the session values before the save.
    /// </summary>
    public void EndGame(bool restart = true)
    {
        currentLevelController.ManualEnd(player);
        rcObjectMgr.playerSettings.TotalGamesPlayed++;

        if (!rcObjectMgr.playerSettings.HasPlayedFirstGameOfSession)
        {
            rcObjectMgr.playerSettings.HasPlayedFirstGameOfSession = true;
        }

        if (rcObjectMgr.playerSettings.BestSnowflakesCollected < rcObjectMgr.playerSettings.LastGameSnowflakeCount)
        {
            rcObjectMgr.playerSettings.BestSnowflakesCollected = rcObjectMgr.playerSettings.LastGameSnowflakeCount;
        }

        PrintKISSPlayerSessions();
        StopPlayingMusic();
        ProfileManager.Instance().Save();
        dragger.ResetPosition();
        playerSnowdogNew.ManualStop();
    }

    /// <summary>
    /// Writes cumulative and last-game challenge counters to the log at error level, each line
    /// prefixed with the frame number.
    /// </summary>
    public static void PrintChallengeStatus()
    {
        var settings = rcObjectMgr.playerSettings;
        string prefix = Time.frameCount + " - ";

        rcLogger.LogError(prefix + "#", rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "####### CHALLENGE PROGRESS ######", rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Snowflake Count Total: " + settings.TotalSnowflakeCount + " Last: " + settings.LastGameSnowflakeCount, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Snowdog flakes Count Total: " + settings.TotalSnowflakesEverCollectedWithSnowdog + " Last: " + settings.LastGameSnowdogFlakeCount, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Golden Snowflakes Count Total: " + settings.TotalGoldenSnowflakeCollected + " Last: " + settings.LastGameGoldenSnowFlakes, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Group Snowflakes Count Total: " + settings.TotalSnowflakesGroupsEverCollected + " Last: " + settings.LastGameSnowflakesGroupsCount, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Distance Total: " + settings.TotalDistance + " Last: " + settings.BestDistanceThisSession, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Distance Motorbike Total: " + settings.TotalDistanceOnMotorbike + " Last: " + settings.LastGameDistanceOnMotorbike, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Distance No Hit: " + settings.LastGameDistanceWithoutCrash + " No Flakes: " + settings.LastGameDistanceWithoutSnowflake, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Side Bounces Total: " + settings.TotalSideBounces + " Last: " + settings.LastGameSideBounces, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Top Bounces Total: " + settings.TotalTopBounces + " Last: " + settings.LastGameTopBounces, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Level Reached Total: " + settings.TotalLevelReached + " Last: " + settings.LastGameLevelReached, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "#", rcLogger.LogFilters.all);
    }

    /// <summary>
    /// Sends session analytics through rcKISSMetrics. Rates are counts divided by flight minutes.
    /// Example: 90 collected flakes over 120 s of flight is 2 minutes, so 45 per minute. With zero
    /// flight time the float division produces Infinity, or NaN when the count is also 0, and that
    /// text is sent.
    /// </summary>
    private void PrintKISSPlayerSessions()
    {
        var settings = rcObjectMgr.playerSettings;
        float minutesPlayed = settings.FlightTimeLastPlaysession / 60f;

        rcKISSMetrics.SendEventWithParams("Total Time Played", "Total Time Played", settings.TotalFlightTime.ToString());
        rcKISSMetrics.SendEventWithParams("Length Of Play Session", "Length Of Play Session", settings.FlightTimeLastPlaysession.ToString());
        rcKISSMetrics.SendEventWithParams("Distance Travelled In Play Session", "Distance Travelled In Play Session", settings.DistanceTravelledLastPlaysession.ToString());
        rcKISSMetrics.SendEventWithParams("Distance Travelled Total", "Distance Travelled Total", settings.TotalDistance.ToString());

        rcLogger.Log("#", rcLogger.LogFilters.all);
        rcLogger.Log("#", rcLogger.LogFilters.all);

        float collidingPerMin = settings.SnowflakedCollectedThisGame / minutesPlayed;
        rcKISSMetrics.SendEventWithParams("Snowflakes Earned Colliding Per Min Last Play Session", "Snowflakes Earned Colliding Per Min Last Play Session", collidingPerMin.ToString());
        rcKISSMetrics.SendEventWithParams("Total Snowflakes Collected", "Total Snowflakes Collected", settings.SnowflakedCollectedThisGame.ToString());

        float tappingPerMin = settings.SnowflakesTappedThisGame / minutesPlayed;
        rcKISSMetrics.SendEventWithParams("Snowflakes Earned Tapping Per Min Last Play Session", "Snowflakes Earned Tapping Per Min Last Play Session", tappingPerMin.ToString());

        float presentsPerMin = settings.PresentsSnowflakesEarnedThisTurn / minutesPlayed;
        rcKISSMetrics.SendEventWithParams("Snowflakes Earned Events Per Min Last Play Session", "Presents", presentsPerMin.ToString());
        rcLogger.Log("Snowflakes earned from Events Presents (per min):" + presentsPerMin.ToString(), rcLogger.LogFilters.all);

        float checkpointsPerMin = settings.CheckpointSnowflakesEarnedThisTurn / minutesPlayed;
        rcKISSMetrics.SendEventWithParams("Snowflakes Earned Events Per Min Last Play Session", "Checkpoints", checkpointsPerMin.ToString());
        rcLogger.Log("Snowflakes earned from Events Checkpoints (per min):" + checkpointsPerMin.ToString(), rcLogger.LogFilters.all);

        float tagsPerMin = settings.RaceSnowflakesEarnedThisTurn / minutesPlayed;
        rcKISSMetrics.SendEventWithParams("Snowflakes Earned Events Per Min Last Play Session", "Tags", tagsPerMin.ToString());
        rcLogger.Log("Snowflakes earned from Tags (per min):" + tagsPerMin.ToString(), rcLogger.LogFilters.all);

        float shortChallengePerMin = settings.ShortChallengeSnowflakesEarnedThisTurn / minutesPlayed;
        rcKISSMetrics.SendEventWithParams("Snowflakes Earned Challenges Per Min Last Play Session", "Short Challenge", shortChallengePerMin.ToString());

        float mediumChallengePerMin = settings.MediumChallengeSnowflakesEarnedThisTurn / minutesPlayed;
        rcKISSMetrics.SendEventWithParams("Snowflakes Earned Challenges Per Min Last Play Session", "Medium Challenge", mediumChallengePerMin.ToString());

        float longChallengePerMin = settings.LongChallengeSnowflakesEarnedThisTurn / minutesPlayed;
        rcKISSMetrics.SendEventWithParams("Snowflakes Earned Challenges Per Min Last Play Session", "Long Challenge", longChallengePerMin.ToString());

        float motorbikePerMin = settings.MotorbikeSnowflakesLastPlaysession / minutesPlayed;
        rcKISSMetrics.SendEventWithParams("Snowflakes Earned Bonus Per Min Last Play Session", "Motorbike", motorbikePerMin.ToString());

        float snowdogPerMin = settings.SnowdogSnowflakesLastPlaysession / minutesPlayed;
        rcKISSMetrics.SendEventWithParams("Snowflakes Earned Bonus Per Min Last Play Session", "Snowdog", snowdogPerMin.ToString());

        float goldenPerMin = settings.GoldenSnowflakeSnowflakesLastPlaysession / minutesPlayed;
        rcKISSMetrics.SendEventWithParams("Snowflakes Earned Bonus Per Min Last Play Session", "Giant Snowflake", goldenPerMin.ToString());

        // Total rate adds every source counter before dividing once by minutesPlayed.
        float totalPerMin = (settings.SnowflakedCollectedThisGame
            + settings.SnowflakesTappedThisGame
            + settings.PresentsSnowflakesEarnedThisTurn
            + settings.CheckpointSnowflakesEarnedThisTurn
            + settings.RaceSnowflakesEarnedThisTurn
            + settings.ShortChallengeSnowflakesEarnedThisTurn
            + settings.MediumChallengeSnowflakesEarnedThisTurn
            + settings.LongChallengeSnowflakesEarnedThisTurn
            + settings.MotorbikeSnowflakesLastPlaysession
            + settings.SnowdogSnowflakesLastPlaysession
            + settings.GoldenSnowflakeSnowflakesLastPlaysession) / minutesPlayed;
        rcKISSMetrics.SendEventWithParams("Total Snowflakes Earned Per Min Last Play Session", "Total Snowflakes Earned Per Min Last Play Session", totalPerMin.ToString());

        rcKISSMetrics.SendEventWithParams("Difficulty Reached", "Difficulty Reached", difficultyLevel.ToString());
        // Reports the current level's name as the level the game ended on.
        rcKISSMetrics.SendEventWithParams("Level Crashed On", "Level Crashed On", levelList[currentLevel].levelName);

        // Lane positions come from the dragger singleton's control system at the moment EndGame
        // runs.
        string horizontalPosition = rcPlayerDragger.GetInstance().getControlSystem().CurrentHPosition.ToString();
        rcKISSMetrics.SendEventWithParams("Horizontal Crash Position", "Horizontal Crash Position", horizontalPosition);

        string verticalPosition = rcPlayerDragger.GetInstance().getControlSystem().CurrentVPosition.ToString();
        rcKISSMetrics.SendEventWithParams("Vertical Crash Position", "Vertical Crash Position", verticalPosition);
    }

    /// <summary>
    /// Writes each achievement's progress value to the log at error level, with the frame-number
    /// prefix.
    /// </summary>
    public static void PrintAchievementStatus()
    {
        var settings = rcObjectMgr.playerSettings;
        string prefix = Time.frameCount + " - ";

        rcLogger.LogError(prefix + "#", rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "####### ACHIEVEMENT PROGRESS ######", rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Snowflake Status: " + settings.TotalSnowflakeCount, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Distance Status: " + settings.TotalDistance, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Motorbike Distance Status: " + settings.TotalDistanceOnMotorbike, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Snowdog Collection Status: " + settings.TotalSnowflakesEverCollectedWithSnowdog, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Shop Spent Status: " + settings.TotalPurchaseCost, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Boost Spent Status: " + settings.TotalBoostsPurchaseCost, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "All Upgrades Status: " + settings.HasBoughtAllUpgrades, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "All Costumes Status: " + settings.HasBoughtAllCostumes, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "5 Continues Status: " + settings.LastGameNumberOfRespawn, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Chistmas Card Status: " + settings.HasSentTwitterCard, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Chistmas Present Status: " + settings.HasSentFacebookGift, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Hastings Continue Status: " + settings.HasUsedContinueInHastings, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Home Counties Side Bounce Status: " + settings.TotalSideBounceInHomeCounties, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "London Ticket Status: " + settings.HasUsedTicketToLondon, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Wessex Snowdog Status: " + settings.TotalSnowdogInWessex, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Completed Challenges Status: " + settings.TotalCompletedChallenges, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Midlands Landings Status: " + settings.TotalMotorbikeLandInMidlands, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Blackpool Missed Status: " + settings.TotalPowerupMissedInBlackPool, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Yorkshire Coconut Status: " + settings.HasWornCoconutInYorkshire, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Angel North Checkpoint Status: " + settings.HasWonAngelOfTheNorth, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Newcastle Top Bounce Status: " + settings.TotalTopBounceInNewcastle, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Scottish Border No Hit Status: " + settings.HasCrossedBorderNoHit, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Edinburgh Kilt Status: " + settings.HasWornKiltInEdinburgh, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "North Sea Tag Status: " + settings.HasWonTagNorthSea, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "Arctic Circle Presents Status: " + settings.HasWonPresentsRunInArcticCircle, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "North Pole Complete Status: " + settings.HasCompletedJourney, rcLogger.LogFilters.all);
        rcLogger.LogError(prefix + "#", rcLogger.LogFilters.all);
    }

    /// <summary>
    /// Set by StartGame and cleared by UpdateChallengesData after it zeroes the session counters.
    /// </summary>
    private bool startingNewLevel = false;

    /// <summary>
    /// Clears the reached-level list and pushes the first pickup back by a random 0 to 25% of
    /// minGapBetweenPickups. Example: with a gap of 8, CanSpawnPickup first allows a pickup between
    /// 8 and 10 s after StartGame.
    /// </summary>
    public void StartGame()
    {
		startingNewLevel = true;
		
        levelsReachedThisGame.Clear();
		
		timeLastPickupSpawned = Time.time + UnityEngine.Random.Range(0f, minGapBetweenPickups * 0.25f);
		
		dragger.hasGameStarted = true;
        StartCoroutine(fadeIn());
    }

    /// <summary>
    /// Destroys the front-end HUD, trying the built layer path first and then the source layer
    /// path, and releases unused HUD textures.
    /// </summary>
    void destroyUnusedGameObjects()
    {
        const string FRONT_END_NAME = "Layer_Built_HUD/FrontEnd";
        const string FRONT_END_NAME_SOURCE = "Layer_Source_HUD/FrontEnd";
        GameObject frontEnd = GameObject.Find(FRONT_END_NAME);
        if (!frontEnd)
        {
            frontEnd = GameObject.Find(FRONT_END_NAME_SOURCE);
        }
        Destroy(frontEnd);
        rcHudTexture.RemoveUnusedTextures();
    }

    /// <summary>
    /// Waits 0.15 s after removing the front end, starts unloading unused assets without waiting
    /// for it, hides the ticket count, and waits for the curtains to rise.
    /// </summary>
    private IEnumerator fadeIn()
    {
        destroyUnusedGameObjects();
		
		yield return new WaitForSeconds(0.15f);
        
        StartCoroutine(UnloadAssets());
		
        hudController.snowflakeDisplay.ShowTicketCount(false);
		yield return StartCoroutine(rcObjectMgr.fade.RaiseCurtains());
    }

	private bool showDebugText;
	
	public bool ShowDebugText{ get { return showDebugText; } }

    public float minGapBetweenPickups;
    private float timeLastPickupSpawned = 0f;

    public void StartPlayingMusic(Music newCurrentMusic)
    {
		StartCoroutine(startPlayingMusic(newCurrentMusic));
    }
	
	/// <summary>
	/// On pause the global audio is paused and the music volume set to 0; on resume the audio is
	/// unpaused and the music fades back in.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus == true)
		{
			AudioListener.pause = true;
			
			if (musicHandle != null)
			{
				rcObjectMgr.eventMgr.SetVolume(musicHandle, 0);
			}
			
		}
		else
		{
			AudioListener.pause = false;
			
			StartCoroutine(FadeMusicFromRefocus());
		}
	}
	
	/// <summary>
	/// Waits 1.2 s, then calls Fade with a positive step each frame until it reports done.
	/// </summary>
	IEnumerator FadeMusicFromRefocus()
	{
		yield return new WaitForSeconds(1.2f);
		
		bool canExit = false;
					
		while(!canExit)
		{
			canExit = rcObjectMgr.eventMgr.Fade(musicHandle, 0.7f);
			
			yield return new WaitForEndOfFrame();
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Per-track fade scale; every value currently goes to the default branch and returns 1.
	/// </summary>
	private float GetFadeMultiplier(Music music)
	{
		float returnValue = 1.0f;
		switch (music)
		{   
			default:
				returnValue = 1.0f;
				break;
		}
		
		return returnValue;
	}

    /// <summary>
    /// Switches the music track. While North Pole music is playing, requests for high, low or bonus
    /// music keep the North Pole track. It waits for player settings to finish loading, fades the
    /// old handle out and stops it, pauses 0.3 s, fires the new event and fades it in. Asking for
    /// the track already playing does nothing.
    /// </summary>
    private IEnumerator startPlayingMusic(Music newCurrentMusic)
    {
		if(currentMusic == Music.NORTH_POLE)
		{
			if(newCurrentMusic == Music.HIGH_FLYING || newCurrentMusic == Music.LOW_FLYING || newCurrentMusic == Music.BONUS)
			{
				newCurrentMusic = Music.NORTH_POLE;
			}
		}
    
		bool isReady = rcObjectMgr.playerSettings.FinishedLoading;
		while(isReady == false)
		{
			isReady = rcObjectMgr.playerSettings.FinishedLoading;
			yield return new WaitForEndOfFrame();
		}
		
		if (newCurrentMusic != currentMusic)
		{
			bool canExit = false;
			float fadeOutMultiplier = GetFadeMultiplier(currentMusic);
			if (musicHandle != null)
			{
				while(!canExit)
				{
					// Negative step fades out; the loop ends when Fade reports the handle has
					// reached its limit.
					canExit = rcObjectMgr.eventMgr.Fade(musicHandle, -0.7f * fadeOutMultiplier);
					
					yield return new WaitForEndOfFrame();
				}
				
				rcObjectMgr.eventMgr.Stop(musicHandle);
				
				musicHandle = null;
				yield return new WaitForSeconds(0.3f);
			}
			
			// Music.NONE maps to no event, so no new handle is fired for it.
			string musicEvent                                       = String.Empty;
			float fadeInMultiplier                                  = GetFadeMultiplier(newCurrentMusic);
			switch (newCurrentMusic)
			{
				case Music.FRONT_END:	musicEvent = "ID_Event_Music_FrontEnd";		break;
				case Music.HIGH_FLYING: musicEvent = "ID_Event_Music_Flying_High";  break;
				case Music.LOW_FLYING:  musicEvent = "ID_Event_Music_Flying_Low";   break;
				case Music.NORTH_POLE:  musicEvent = "ID_Event_Music_NorthPole";   	break;
				case Music.BONUS:  		musicEvent = "ID_Event_Music_Bonus";   		break;
			}
			
			if (!string.IsNullOrEmpty(musicEvent))
			{
				musicHandle = rcObjectMgr.eventMgr.FireType(musicEvent, rcAction.AudioType.Music, false);
			}
			
			currentMusic = newCurrentMusic;
			
			canExit = false;
			while(!canExit)
			{
				canExit = rcObjectMgr.eventMgr.Fade(musicHandle, 0.7f * fadeInMultiplier);
				
				yield return new WaitForEndOfFrame();
			}
		}
    }

    public void StopPlayingMusic()
    {
        if (musicHandle != null)
        {
			rcObjectMgr.eventMgr.Stop(musicHandle);
			
            musicHandle = null;
        }
    }

    protected Music currentMusic;
    protected rcActionList musicHandle;

    public void StartPlayingWind(WindAmbience newWindAmbience)
    {
        StartCoroutine(PlayWindAmbience(newWindAmbience));
    }

    /// <summary>
    /// Picks the wind ambience from the level index: indices 30 and above use north, lower ones use
    /// south.
    /// </summary>
    public void StartPlayingWind()
    {
        WindAmbience windAmbience = WindAmbience.south;
        if (currentLevel >= 30)
        {
            windAmbience = WindAmbience.north;
        }
        StartCoroutine(PlayWindAmbience(windAmbience));
    }

    /// <summary>
    /// Waits for player settings to finish loading. When the requested ambience differs from
    /// currentWindAmbience, it stops the current noise handle, waits 0.3 s and maps the ambience to
    /// an event name.
    /// </summary>
    public IEnumerator PlayWindAmbience(WindAmbience newAmbience)
    {	
		bool isReady = rcObjectMgr.playerSettings.FinishedLoading;
		while(isReady == false)
		{
			isReady = rcObjectMgr.playerSettings.FinishedLoading;
			yield return new WaitForEndOfFrame();
		}
		
        if (newAmbience != currentWindAmbience)
        {
            if (windNoiseHandle != null)
            {
				rcObjectMgr.eventMgr.Stop(windNoiseHandle);
                windNoiseHandle = null;
                yield return new WaitForSeconds(0.3f);
            }

            string windEvent = string.Empty;
            switch (newAmbience)
            {
                case WindAmbience.south: windEvent = "ID_Event_Music_Wind_South"; break;
                case WindAmbience.north: windEvent = "ID_Event_Music_Wind_North"; break;
                case WindAmbience.high: windEvent = "ID_Event_Music_Wind_High"; break;
            }
        }
    }

    /// <summary>
    /// Turns the wind layer on or off; a request matching the current state does nothing. Turning
    /// it on stops any old handles, fires the wind noise on windNoiseObject, keeps its AudioSource
    /// for WindUpdate, and schedules the first gust 0.5 to 2 s later.
    /// </summary>
    public void PlayWindSounds(bool val)
    {
        if (val && !playingWindSounds)
        {
            if (windNoiseHandle != null)
            {
				rcObjectMgr.eventMgr.Stop(windNoiseHandle);
                windNoiseHandle = null;
            }
            if (windGustHandle != null)
            {
				rcObjectMgr.eventMgr.Stop(windGustHandle);
                windGustHandle = null;
            }

			windNoiseHandle = rcObjectMgr.eventMgr.Fire("ID_Event_Music_Wind", rcAction.AudioType.Music, windNoiseObject);
			windNoiseAudioSource = windNoiseObject.GetComponentInChildren<AudioSource>();
            playingWindSounds = true;
            timeNextGust = Time.time + UnityEngine.Random.Range(0.5f, 2f);
            windGustHandle = null;
        }
        else if (!val && playingWindSounds)
        {
            if (windNoiseHandle != null)
            {
				rcObjectMgr.eventMgr.Stop(windNoiseHandle);
                windNoiseHandle = null;
            }
			if (windGustHandle != null)
			{
				rcObjectMgr.eventMgr.Stop(windGustHandle);
                windGustHandle = null;
			}
			playingWindSounds = false;
		}
	}

    /// <summary>
    /// Ends a pickup chain after 0.5 s without a pickup. The next pickup sound starts again at
    /// suffix 1, and the chain success sound can play again.
    /// </summary>
    protected void SnowflakeSoundUpdate()
    {
        if (timeLastSnowflakePickup != 0f && Time.time - timeLastSnowflakePickup > 0.5f)
        {
            timeLastSnowflakePickup = 0f;
            nextSnowflakeSound = 1;
            snowflakeChainSound = true;
        }
    }

    /// <summary>
    /// Sets the wind volume to player speed divided by maxSpeed. Example: speed 20 against maxSpeed
    /// 40 gives volume 0.5. When a gust ends, the next is scheduled 0.2 to 0.5 s later, and a new
    /// gust fires on windGustObject once that time has passed.
    /// </summary>
    protected void WindUpdate()
    {
        if (playingWindSounds)
        {
            float speedFactor = player.speedM / maxSpeed;
			if (windNoiseHandle != null && windNoiseAudioSource != null)
			{
				windNoiseAudioSource.volume = speedFactor;
			}
            if (windGustAudioSource != null)
            {
                windGustAudioSource.volume = speedFactor;
            }
            if (windGustHandle != null && !rcObjectMgr.eventMgr.IsPlaying(windGustHandle))
            {
                timeNextGust = Time.time + UnityEngine.Random.Range(0.2f, 0.5f);
                windGustHandle = null;
            }
            if (windGustHandle == null)
            {
                if (Time.time > timeNextGust)
                {
                    windGustHandle = rcObjectMgr.eventMgr.Fire("ID_Event_Music_Wind_Gust", rcAction.AudioType.SFX, windGustObject);
                    if (windGustAudioSource == null)
                    {
                        windGustAudioSource = windGustObject.GetComponentInChildren<AudioSource>();
                    }
                }
            }
        }
    }
	
	float maxSpeed = 0.0f;

    private bool displayRealTImeSnowflakes = false;
	public bool ShowingShowflakeDisplay
	{
		get
		{
			return displayRealTImeSnowflakes;
		}
	}
	
	private float timeNextGust = 0;
	
	
	/// <summary>
	/// Running number stamped on each placed section; SetSnowflake resets it. CanSpawnMotorbike
	/// reads it to skip the first sections.
	/// </summary>
	int sectionNumber = 0;

    /// <summary>
    /// Track width given to race and high-checkpoint sections; every other type uses 3.
    /// </summary>
    public float laneWidthHigh = 4;
	protected bool playingWindSounds = false;

    /// <summary>
    /// Places one section. It picks the obstacle pattern list from the level type (and the
    /// checkpoint flag for event types), positions the section, appends it to newPlacedSections,
    /// activates it and starts its Initialise. The yields spread the work over several frames.
    /// Level types without a case here (Vista, FrontEnd and the others) leave the list null, so the
    /// section is placed but not initialised.
    /// </summary>
    private IEnumerator PlaceNewSection(rcSectionInfo sectionToPlace, int levelIndexToUse, bool resetZ, bool shouldPlaceObstacles, bool jumpAfterwards = false)
    {
        sectionToPlace.sectionNumber = sectionNumber;
        sectionNumber++;

        rcObstaclePatternsList obstaclePatternsList = null;
        float trackWidth = 3f;
        switch (levelList[levelIndexToUse].levelType)
        {
            case LevelType.Running:
                obstaclePatternsList = obstaclePatterns.GetComponent<rcObstaclePatternsList>();
                trackWidth = 3f;
                break;

            case LevelType.RaceOrCheckpoint:
                if (levelList[levelIndexToUse].IsCheckpoint)
                {
                    obstaclePatternsList = checkpointPatternsHigh.GetComponent<rcObstaclePatternsList>();
                }
                else
                {
                    obstaclePatternsList = racePatterns.GetComponent<rcObstaclePatternsList>();
                }
                trackWidth = laneWidthHigh;
                break;

            case LevelType.PickupOrCheckpoint:
				if (levelList[levelIndexToUse].IsCheckpoint)
                {
                    obstaclePatternsList = checkpointPatternsLow.GetComponent<rcObstaclePatternsList>();
                }
                else
                {
                    obstaclePatternsList = presentPatternsLow.GetComponent<rcObstaclePatternsList>();
                }
                trackWidth = 3f;
                break;
        }

        yield return null;
		float nextSectionX, nextSectionY, nextSectionZ;
        // Position rule. The first section goes at (0, 0, startZ). With resetZ, it goes at z =
        // -sectionLengthZ so it ends at the origin. Otherwise it follows the last placed section:
        // x and y are that section's root position plus its pathOffset, and z is that root's z
        // plus its length. Example: previous root at z 200 with length 100 puts the new one at z
        // 300.
        if (newPlacedSections.Count == 0)
        {
            nextSectionX = 0;
            nextSectionY = 0;
            nextSectionZ = startZ;
        }
        else if (resetZ)
        {
            nextSectionX = 0;
            nextSectionY = 0;
            nextSectionZ = -sectionToPlace.sectionLengthZ;
        }
        else
        {
            rcSectionInfo previousSectionInfo = newPlacedSections[newPlacedSections.Count - 1];
            nextSectionX = previousSectionInfo.gameObject.transform.parent.transform.position.x + previousSectionInfo.pathOffset.x;
            nextSectionY = previousSectionInfo.gameObject.transform.parent.transform.position.y + previousSectionInfo.pathOffset.y;
            nextSectionZ = previousSectionInfo.gameObject.transform.parent.transform.position.z + previousSectionInfo.sectionLengthZ;
        }
        yield return null;
        sectionToPlace.gameObject.transform.parent.transform.position = new Vector3(nextSectionX, nextSectionY, nextSectionZ);

        newPlacedSections.Add(sectionToPlace);
		sectionToPlace.transform.parent.gameObject.SetActive(true);
        yield return null;
		
		controllerFinishedLoading = true;

        if (obstaclePatternsList != null)
        {
            int sectionDifficulty = difficultyLevel;

            // Celebration tiles replace the level's patterns while spawnCelebrationTile is set.
            // Obstacles go in only when the caller allows them and blankTileCount is at or below
            // zero.
            StartCoroutine(sectionToPlace.Initialise(
				true, 
				sectionDifficulty, 
				spawnCelebrationTile ? celebrationTiles : obstaclePatternsList, 
				shouldPlaceObstacles && blankTileCount <= 0, 
				objectCreater,
				collectablePrefabs, trackWidth));
        }
        else
        {
            rcLogger.Log("ERROR: Isn't a rcObstaclePatternsList", rcLogger.LogFilters.all);
        }
		
		// Example: blankTileCount 2 gives two blank sections (2, then 1) before the third section,
		// seen at 0, gets obstacles.
		blankTileCount--;
		
		// Used to move the player onto this section once it has been placed.
		if (jumpAfterwards)
		{
            StartCoroutine(JumpToLatestSection(sectionToPlace, false));
        }
    }

    /// <summary>
    /// Lerps the snowman's spline displacement from its current value to a pure vertical offset of
    /// newHeight over duration seconds, then sets the target exactly so the last frame cannot fall
    /// short.
    /// </summary>
    private IEnumerator ChangeSnowmanHeight(float newHeight, float duration)
    {
        float timeStarted = Time.time;
		
		Vector3 splineDisplacementStart = snowmanController.splineDisplacement;
		Vector3 splineDisplacementEnd = new Vector3(0, newHeight, 0);
		
        float factor = 0f;
        while (factor <= 1f)
        {
			snowmanController.splineDisplacement = Vector3.Lerp(splineDisplacementStart, splineDisplacementEnd, factor);
			
            yield return null;
            factor = (Time.time - timeStarted) / duration;
        }
		snowmanController.splineDisplacement = splineDisplacementEnd;
    }

    /// <summary>
    /// Vertical arc for a take-off. Safe mode is on for the first half. During that half, height
    /// follows sin of min(0.5, elapsed / 6) times pi, so it reaches its peak 3 s in. During the
    /// second half, height follows sin of progress times pi and falls back to 0. Example: with a 10
    /// s duration, at 7.5 s progress is 0.75, giving about 0.71 of takeOffTransitionHeight. The
    /// camera follows only the lane's x offset.
    /// </summary>
    private IEnumerator TakeOffTransitionDisplacement(float duration)
    {
		dragger.safemode = true;
		float timeStart = Time.time;

		
		while(Time.time - timeStart < duration)
		{
		
			float transitionTime = Time.time - timeStart;
          	float transitionProgress = transitionTime / duration;

            if (transitionProgress < 0.5f)
            {
            	float transitionSecondProg = Mathf.Min(0.5f, transitionTime / 6f);
            	snowmanController.splineDisplacement = new Vector3(0, Mathf.Sin(transitionSecondProg * Mathf.PI) * takeOffTransitionHeight, 0);
                player.gameObject.GetComponentInChildren<rcCameraController>().additionalCameraDisplacement = new Vector3(dragger.GetLaneDisplacement().x, 0, 0);
            }
            else
            {
				dragger.safemode = false;
            	snowmanController.splineDisplacement = new Vector3(0, Mathf.Sin(transitionProgress * Mathf.PI) * takeOffTransitionHeight, 0);
                player.gameObject.GetComponentInChildren<rcCameraController>().additionalCameraDisplacement = new Vector3(dragger.GetLaneDisplacement().x, 0, 0);
            }
			
			yield return null;
		}

		snowmanController.splineDisplacement = Vector3.zero;
        player.gameObject.GetComponentInChildren<rcCameraController>().additionalCameraDisplacement = Vector3.zero;
    }



    /// <summary>
    /// Lerps player speed from its current value to endSpeed over timeToTake seconds, then sets
    /// endSpeed exactly.
    /// </summary>
    private IEnumerator ChangeSpeed2(float endSpeed, float timeToTake)
    {
        float startTime = Time.time;
        float startSpeed = player.speedM;

        float factor = 0f;
        while (factor <= 1f)
        {
            player.speedM = Mathf.Lerp(startSpeed, endSpeed, factor);
            yield return null;

            factor = (Time.time - startTime) / timeToTake;
        }

        player.speedM = endSpeed;
    }


    /// <summary>
    /// Same as ChangeSpeed2, but starts from a given speed rather than the live one.
    /// </summary>
    private IEnumerator ChangeSpeed3(float startSpeed, float endSpeed, float timeToTake)
    {
        float startTime = Time.time;
        float factor = 0f;
        while (factor <= 1f)
        {
            player.speedM = Mathf.Lerp(startSpeed, endSpeed, factor);
            yield return null;

            factor = (Time.time - startTime) / timeToTake;
        }

        player.speedM = endSpeed;
    }

    /// <summary>
    /// Drives the race bot by hand each frame while updatingBot stays true, because the race
    /// controller's own updates are held off during the transition.
    /// </summary>
    private IEnumerator UpdateBot(rcLevelControllerRace raceController)
    {
        while (updatingBot)
        {
            raceController.botFollower.UpdateManual(Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Take-off transition between section types. Control and speed changes are locked, and the
    /// player slows to 15 over 3 s. For a climb it saves the profile, switches to high music and
    /// waits for the slow-down. The player then rises, the new section is built, fog closes in, and
    /// the camera follows a transition spline. At transitionJumpPoint the player is placed on the
    /// new section; the rest of totalTransitionTime then plays out, the player descends and speeds
    /// back up, and controls return. MainUpdateLoop starts this coroutine without waiting on it.
    /// </summary>
    private IEnumerator DoNewTransition(LevelSectionManager sectionManagerToUse, bool toHigh, string newLevelName, rcLevelControllerRace raceController = null)
    {
        doingTransition = true;
        // Adds 15 s of invincibility, which covers the 13 s default transition.
        dragger.invincibleTimer += 15f;
		allowSpeedChanges = false;
		
        if (raceController != null)
        {
            //get ready
            raceController.PrepareForNewRace();
            raceController.OtherSnowman.TurnOnRenderers();
            raceController.SetCostume(levelList[currentLevel].levelName);
            raceController.noUpdate = true;
        }

        float lerpSpeedDownTime = 3f;
        float lerpSpeedUpTime = 3f;
        float transitionSpeed = 15f;

        dragger.ResetPosition();
        dragger.SetEnabled(false);
        dragger.InTransition(true);

        float playerSpeedAtStart = player.speedM;
		
        // The dragger's return wait is zeroed for the transition and restored before the descent.
        float oldReturnWait = dragger.ReturnWait;
        dragger.ReturnWait = 0f;
		
        
        StartCoroutine(ChangeSpeed2(transitionSpeed, lerpSpeedDownTime));
		
        if (toHigh)
        {
            ProfileManager.Instance().Save();
            StartPlayingMusic(Music.HIGH_FLYING);
            yield return new WaitForSeconds(lerpSpeedDownTime);
        }
		
        StartCoroutine(ChangeSnowmanHeight(takeOffTransitionHeight, takeOffTransitionTime));
		if (toHigh)
		{
			yield return new WaitForSeconds(1);
		}

        if (oldSectionManager != null)
        {
            // The old manager's location is passed on so the new section can continue from it;
            // with no old manager, NONE is used.
            yield return StartCoroutine(sectionManagerToUse.CreateNewSection(currentLevelController, nextLevelController, oldSectionManager.sectionLocation, newLevelName));
        }
        else
        {
            yield return StartCoroutine(sectionManagerToUse.CreateNewSection(currentLevelController, nextLevelController, LevelSectionManager.SectionLocation.NONE, newLevelName));
        }
		
		float timeStart = Time.time;
		// Shrinks all fog and sky-fade distances to 10 over transitionJumpPoint - 2 seconds, 5 s
		// with the default of 7.
		StartCoroutine(ChangeFog_Simple(new sFadeSettings(10f, 10f, 10f, 10f), transitionJumpPoint - 2f));
		
		rcCameraController camController = player.gameObject.GetComponentInChildren<rcCameraController>();
		
		// previousLevel must be a valid index here. A transition only follows a level change,
		// which sets it.
		bool leavingFrontend = levelList[previousLevel].levelType == LevelType.FrontEnd;
		rcSpline theSpline;
        if (raceController != null)
        {
            theSpline = raceTransSpline;
        }
        else if (leavingFrontend)
        {
            theSpline = camController.transitionSplineFrontEnd;
            Debug.Log("Setting to front end spline: " + camController.transitionSplineFrontEnd);
        }
        else
        {
            Debug.Log("Setting to normal");
            theSpline = camController.transitionSpline;
        }
		// Camera speed spreads the spline over the transition. Example: a spline of length 280
		// with totalTransitionTime 13 gives 20 per second.
		float splineSpeed = theSpline.length / (totalTransitionTime + 1);
		camController.SetNewCameraMode(new rcCameraController.CamerModeSplineFollower(theSpline, splineSpeed), 3f);

        if (raceController != null)
        {
            raceController.botFollower.SetNewSpline(raceOppTransSpline, 0f);
            // The bot's spline is spread over a longer time, which also includes the take-off
            // time.
            float botSpeed = raceOppTransSpline.length / (totalTransitionTime + takeOffTransitionTime + 1);
            raceController.botFollower.speedM = botSpeed;
            updatingBot = true;
            StartCoroutine(UpdateBot(raceController));
        }

		rcAutoRoll autoRoller = player.gameObject.GetComponentInChildren<rcAutoRoll>();
		autoRoller.SetEnabled(false);

		float transitionTime = Time.time - timeStart;
		// The remaining time to the jump point counts from timeStart, which was taken after the
		// new section was built, so slow section creation does not shorten the fog or camera
		// phases.
		float timeToJump = transitionJumpPoint - transitionTime;
		
		yield return new WaitForSeconds(timeToJump * 0.5f);
        yield return new WaitForSeconds(timeToJump * 0.5f);
		
		// Two blank tiles follow a landing on a LOW section; high sections get none.
		if (sectionManager.sectionType == LevelSectionManager.SectionType.LOW)
		{
			blankTileCount = 2;
		}
		else
		{
			blankTileCount = 0;
		}
		
        while (placingNewSection)
        {
            yield return null;
        }
        
        justJumped = true;
        placingNewSection = true;
        // resetZ and obstacle placement are both true only when the new manager's type is HIGH, so
        // a high section starts at the origin with obstacles. A low section continues from the
        // last section and is placed without obstacles.
        yield return StartCoroutine(PlaceNewSection(sectionManagerToUse.nextSection, currentLevel, sectionManager.sectionType == LevelSectionManager.SectionType.HIGH, sectionManager.sectionType == LevelSectionManager.SectionType.HIGH));
        yield return StartCoroutine(JumpToLatestSection(sectionManagerToUse.nextSection, toHigh));
        placingNewSection = false;
		
        transitionTime = Time.time - timeStart;
        // Whatever is left of totalTransitionTime after the jump is waited out here, so the whole
        // transition keeps its fixed length.
        float remainingTime = totalTransitionTime - transitionTime;

        yield return new WaitForSeconds(remainingTime);
		
		transitionTime = Time.time - timeStart;
		Debug.Log("End transitionTime=" + transitionTime);
		camController.SetNewCameraMode(new rcCameraController.CamerModeFixedPoint(new Vector3(0f, 2f, -5f)), takeOffTransitionTime);

        dragger.ReturnWait = oldReturnWait;

        StartCoroutine(ChangeSnowmanHeight(0f, takeOffTransitionTime));
        // Waits one second less than the descent, so the speed-up overlaps the last second of
        // landing.
        yield return new WaitForSeconds(takeOffTransitionTime - 1f);
		
		StartCoroutine(ChangeSpeed3(transitionSpeed, playerSpeedAtStart, lerpSpeedUpTime));
		autoRoller.SetEnabled(true);
		dragger.SetEnabled(true);
        dragger.InTransition(false);
        currentLevelController.TransitionOver();

        if (raceController != null)
        {
            raceController.noUpdate = false;
            raceController.IntroOver();
            updatingBot = false;
        }

		allowSpeedChanges = true;

    }

    /// <summary>
    /// Three cases. If the bundle is already current, nothing is loaded and nothing is blended. If
    /// it is the previous bundle, the two slots swap and no reload is needed. Otherwise the
    /// previous bundle is destroyed, the current set moves into the previous slot and the new
    /// bundle is loaded as current. Fog then blends over timeToTake, followed by a 2 s skydome
    /// blend.
    /// </summary>
    private IEnumerator ChangeFog(string newFogAssetBundleName, float timeToTake, bool zBlendSkydomeLast)
    {
        bool doBlend = true;

        if (newFogAssetBundleName == currentFogAndSkySettingsName)
        {
            doBlend = false;
        }
        else if (newFogAssetBundleName == previousFogAndSkySettingsName)
        {
            rcLevelFogAndSky temp = previousFogAndSkySettings;
            string tempName = previousFogAndSkySettingsName;
            AssetBundle tempAssetBundle = previousFogAndSkySettingsAssetBundle;
            previousFogAndSkySettings = currentFogAndSkySettings;
            previousFogAndSkySettingsName = currentFogAndSkySettingsName;
            previousFogAndSkySettingsAssetBundle = currentFogAndSkySettingsAssetBundle;
            currentFogAndSkySettings = temp;
            currentFogAndSkySettingsName = tempName;
            currentFogAndSkySettingsAssetBundle = tempAssetBundle;
        }
        else
        {
            if (previousFogAndSkySettingsAssetBundle != null)
            {
                yield return StartCoroutine(DestroyFogAndSkySettingsAssetBundle(previousFogAndSkySettingsAssetBundle, previousFogAndSkySettings.gameObject));
                previousFogAndSkySettingsAssetBundle = null;
            }

            if (currentFogAndSkySettingsAssetBundle != null)
            {
                previousFogAndSkySettings = currentFogAndSkySettings;
                previousFogAndSkySettingsName = currentFogAndSkySettingsName;
                previousFogAndSkySettingsAssetBundle = currentFogAndSkySettingsAssetBundle;
            }

            yield return StartCoroutine(LoadCurrentFogAndSkyAssetBundle(newFogAssetBundleName));
        }

        if (doBlend)
        {
            yield return StartCoroutine(Blend_Fog_Skyfade_DepthEffect(previousFogAndSkySettings, currentFogAndSkySettings, timeToTake));

            yield return StartCoroutine(Blend_Skydome(previousFogAndSkySettings, currentFogAndSkySettings, 2f));
        }

        yield return null;
    }

    /// <summary>
    /// Unloads both fog/sky bundles and the assets loaded from them.
    /// </summary>
    public void UnloadAllFogAndSkyAssetBundles()
    {
        if (currentFogAndSkySettingsAssetBundle != null)
            currentFogAndSkySettingsAssetBundle.Unload(true);

        if (previousFogAndSkySettingsAssetBundle != null)
            previousFogAndSkySettingsAssetBundle.Unload(true);
    }

    /// <summary>
    /// Loads a fog/sky bundle from the SkyBox folder, using the same URL-or-file rule. It
    /// instantiates the main asset under this object, waits a frame before activating it, and
    /// records the settings component, bundle and name as the current slot.
    /// </summary>
    private IEnumerator LoadCurrentFogAndSkyAssetBundle(string assetBundleName)
    {
        string assetBundlePath = Application.streamingAssetsPath + "/AssetBundles/ANDROID/SkyBox/" + assetBundleName + ".unity3d";

        AssetBundle assetBundle = null;
		
		if (assetBundlePath.Contains("://"))
		{
			WWW www = new WWW(assetBundlePath);
			yield return www;
			assetBundle = www.assetBundle;
			www.Dispose();
		}
		else
		{
			assetBundle = AssetBundle.CreateFromFile(assetBundlePath);
		}
		
        GameObject currentFogAndSkySettingsObj = (GameObject)Instantiate(assetBundle.mainAsset);

        currentFogAndSkySettingsObj.transform.parent = gameObject.transform;

        yield return null;
        currentFogAndSkySettingsObj.SetActive(true);

        currentFogAndSkySettings = currentFogAndSkySettingsObj.GetComponent<rcLevelFogAndSky>();
        currentFogAndSkySettingsAssetBundle = assetBundle;
        currentFogAndSkySettingsName = assetBundleName;
    }

    /// <summary>
    /// Destroys the instance, then unloads the bundle a frame later, so the object is gone before
    /// its assets are released.
    /// </summary>
    private IEnumerator DestroyFogAndSkySettingsAssetBundle(AssetBundle assetBundle, GameObject objToDestroy)
    {
        yield return null;
        Destroy(objToDestroy);

        yield return null;

        assetBundle.Unload(true);

        yield return null;

    }

    /// <summary>
    /// Fog preset used when running sections are preloaded: high levels get fog from 300 to 900 and
    /// sky fade from 1000 to 1500, low levels get 10 to 80 and 80 to 130. This method has no yield
    /// of its own; it returns ChangeFog_Simple's enumerator, which StartCoroutine then runs.
    /// </summary>
    private IEnumerator ChangeFogIPhone4(rcLevelControllerBase currentLevelController, float timeToTake)
    {
        bool high = currentLevelController.IsHigh();
        sFadeSettings fadeSettings;

        if (high)
        {
            fadeSettings.fogDistanceStartEnd = 300f;
            fadeSettings.fogDistanceEndEnd = 900f;
            fadeSettings.skyFadeStartEnd = 1000f;
            fadeSettings.skyFadeEndEnd = 1500f;
        }
        else
        {
            fadeSettings.fogDistanceStartEnd = 10f;
            fadeSettings.fogDistanceEndEnd = 80f;
            fadeSettings.skyFadeStartEnd = 80f;
            fadeSettings.skyFadeEndEnd = 130f;
        }

        return ChangeFog_Simple(fadeSettings, timeToTake);
    }

    /// <summary>
    /// Target values for ChangeFog_Simple. Each field is the value its fog or sky-fade setting ends
    /// at.
    /// </summary>
    private struct sFadeSettings
    {
        public float fogDistanceStartEnd;
        public float fogDistanceEndEnd;
        public float skyFadeStartEnd;
        public float skyFadeEndEnd;

        public sFadeSettings(float zFogDistanceStartEnd, float zFogDistanceEndEnd, float zSkyFadeStartEnd, float zSkyFadeEndEnd)
        {
            this.fogDistanceStartEnd = zFogDistanceStartEnd;
            this.fogDistanceEndEnd = zFogDistanceEndEnd;
            this.skyFadeStartEnd = zSkyFadeStartEnd;
            this.skyFadeEndEnd = zSkyFadeEndEnd;
        }
    }

    /// <summary>
    /// Lerps the fog setter's four distances from their current values to the targets over
    /// timeToTake seconds, then sets the targets exactly. Example: distanceStart 50 toward 10 over
    /// 5 s is 30 at 2.5 s.
    /// </summary>
    private IEnumerator ChangeFog_Simple(sFadeSettings zSettings, float timeToTake)
    {
        float fogDistanceStartStart = fogSetter.distanceStart;
        float fogDistanceEndStart = fogSetter.distanceEnd;
        float skyFadeStartStart = fogSetter.skyFadeStart;
        float skyFadeEndStart = fogSetter.skyFadeEnd;

        float startTime = Time.time;
        float timeToTakeInv = 1f / timeToTake;
        float factor = 0f;
        while (factor <= 1f)
        {
            fogSetter.distanceStart = Mathf.Lerp(fogDistanceStartStart, zSettings.fogDistanceStartEnd, factor);
            fogSetter.distanceEnd = Mathf.Lerp(fogDistanceEndStart, zSettings.fogDistanceEndEnd, factor);
            fogSetter.skyFadeStart = Mathf.Lerp(skyFadeStartStart, zSettings.skyFadeStartEnd, factor);
            fogSetter.skyFadeEnd = Mathf.Lerp(skyFadeEndStart, zSettings.skyFadeEndEnd, factor);
            yield return null;
            factor = (Time.time - startTime) * timeToTakeInv;
        }

        fogSetter.distanceStart = zSettings.fogDistanceStartEnd;
        fogSetter.distanceEnd = zSettings.fogDistanceEndEnd;
        fogSetter.skyFadeStart = zSettings.skyFadeStartEnd;
        fogSetter.skyFadeEnd = zSettings.skyFadeEndEnd;
        yield return null;
    }

    /// <summary>
    /// With no previous settings, the new fog, sky fade and depth effect values are applied at
    /// once. Otherwise every value, colours included, is captured from the fog setter and lerped
    /// over timeToTake, ending exactly on the new values.
    /// </summary>
    private IEnumerator Blend_Fog_Skyfade_DepthEffect(rcLevelFogAndSky oldSettings, rcLevelFogAndSky newSettings, float timeToTake)
    {
        Debug.Log("Blend_Fog_Skyfade_DepthEffect");
        if (oldSettings == null)
        {
            fogSetter.distanceStart = newSettings.distanceStart;
            fogSetter.distanceEnd = newSettings.distanceEnd;
            fogSetter.distanaceColor = newSettings.distanaceColor;
            fogSetter.skyFadeStart = newSettings.skyFadeStart;
            fogSetter.skyFadeEnd = newSettings.skyFadeEnd;
            fogSetter.depthEffectEnd = newSettings.DepthEffectEnd;
            fogSetter.depthEffectColor = newSettings.DepthEffectColor;
        }
        else
        {
            float fogDistanceStartStart = fogSetter.distanceStart;
            float fogDistanceStartEnd = newSettings.distanceStart;
            float fogDistanceEndStart = fogSetter.distanceEnd;
            float fogDistanceEndEnd = newSettings.distanceEnd;
            Color32 fogDistanaceColorStart = fogSetter.distanaceColor;
            Color32 fogDistanaceColorEnd = newSettings.distanaceColor;
            float skyFadeStartStart = fogSetter.skyFadeStart;
            float skyFadeStartEnd = newSettings.skyFadeStart;
            float skyFadeEndStart = fogSetter.skyFadeEnd;
            float skyFadeEndEnd = newSettings.skyFadeEnd;

            float depthEffectEndStart = fogSetter.depthEffectEnd;
            float depthEffectEndEnd = newSettings.DepthEffectEnd;
            Color32 depthEffectColourStart = fogSetter.depthEffectColor;
            Color32 depthEffectColourEnd = newSettings.DepthEffectColor;

            yield return null;

            float startTime = Time.time;
            float timeToTakeInv = 1f / timeToTake;
            float factor = 0f;
            while (factor <= 1f)
            {
                fogSetter.distanceStart = Mathf.Lerp(fogDistanceStartStart, fogDistanceStartEnd, factor);
                fogSetter.distanceEnd = Mathf.Lerp(fogDistanceEndStart, fogDistanceEndEnd, factor);
                fogSetter.distanaceColor = Color.Lerp(fogDistanaceColorStart, fogDistanaceColorEnd, factor);
                fogSetter.skyFadeStart = Mathf.Lerp(skyFadeStartStart, skyFadeStartEnd, factor);
                fogSetter.skyFadeEnd = Mathf.Lerp(skyFadeEndStart, skyFadeEndEnd, factor);
                fogSetter.depthEffectEnd = Mathf.Lerp(depthEffectEndStart, depthEffectEndEnd, factor);
                fogSetter.depthEffectColor = Color.Lerp(depthEffectColourStart, depthEffectColourEnd, factor);

                yield return null;
                factor = (Time.time - startTime) * timeToTakeInv;
            }

            fogSetter.distanceStart = fogDistanceStartEnd;
            fogSetter.distanceEnd = fogDistanceEndEnd;
            fogSetter.distanaceColor = fogDistanaceColorEnd;
            fogSetter.skyFadeStart = skyFadeStartEnd;
            fogSetter.skyFadeEnd = skyFadeEndEnd;
            fogSetter.depthEffectEnd = depthEffectEndEnd;
            fogSetter.depthEffectColor = depthEffectColourEnd;
        }
    }

    /// <summary>
    /// Blends between two cubemaps on the skybox material. The old cube moves into _Cubemap1, the
    /// new one goes into _Cubemap2, and _Blend runs from 0 to 1. The fog setter's own sky cube
    /// switches at the halfway point. With no previous settings, the new cube is set directly at
    /// full blend.
    /// </summary>
    private IEnumerator Blend_Skydome(rcLevelFogAndSky oldSettings, rcLevelFogAndSky newSettings, float timeToTake)
    {
        Debug.Log("Blend_Skydome");
        if (oldSettings == null)
        {
            fogSetter.skyCube = newSettings.skyCube;
            skybox.material.SetTexture("_Cubemap2", newSettings.skyCube);
            skybox.material.SetFloat("_Blend", 1f);
            Shader.SetGlobalMatrix("_skyRotMat1", Matrix4x4.identity);
            Shader.SetGlobalMatrix("_skyRotMat2", Matrix4x4.identity);
        }
        else
        {
            Cubemap cubemapEnd = newSettings.skyCube;
            yield return null;

            Shader.SetGlobalMatrix("_skyRotMat2", Matrix4x4.identity);
            skybox.material.SetFloat("_Blend", 0);
            skybox.material.SetTexture("_Cubemap1", skybox.material.GetTexture("_Cubemap2"));
            yield return null;
            skybox.material.SetTexture("_Cubemap2", newSettings.skyCube);
            yield return null;

            float startTime = Time.time;
            float timeToTakeInv = 1f / timeToTake;
            float factor = 0f;
            bool changedCkyCube = false;
            while (factor <= 1f)
            {
                if (factor >= 0.5f && !changedCkyCube)
                {
                    fogSetter.skyCube = cubemapEnd;
                    changedCkyCube = true;
                }
                skybox.material.SetFloat("_Blend", factor);
                yield return null;
                factor = (Time.time - startTime) * timeToTakeInv;
            }

            Shader.SetGlobalMatrix("_skyRotMat1", Matrix4x4.identity);
            skybox.material.SetFloat("_Blend", 1);
        }
    }
	
	/// <summary>
	/// Promotes the next controller: the old one ends, ReachedNewLevel records the new location,
	/// the current section manager is registered, and the fog changes to the level's bundle. The
	/// controller then starts with the level's duration and the next slot is cleared.
	/// nextLevelController must be set before this runs.
	/// </summary>
	private IEnumerator MoveToNextLevelController(bool toHigh)
	{
		currentLevelController.ManualEnd(player);
        currentLevelController = nextLevelController;
		
		yield return null;
		
        ReachedNewLevel();
		
		yield return null;
		
		currentLevelController.RegisterSection(sectionManager.gameObject);
		
		yield return null;
		
        currentLevelController.queuedEvent = queuedEvent;
		
        if (rcObjectMgr.preloadRunningSections)
        {
            StartCoroutine(ChangeFogIPhone4(currentLevelController, toHigh ? highLevelFogChangeTime : lowLevelFogChangeTime));
        }
        else
        {
            // The post-event fog bundle is used only when no event is queued and the level names
            // one.
            if (!currentLevelController.queuedEvent && !string.IsNullOrEmpty(CurrentLevel.fogAndSkyAssetBundlePostEvent))
            {
                StartCoroutine(ChangeFog(CurrentLevel.fogAndSkyAssetBundlePostEvent, toHigh ? highLevelFogChangeTime : lowLevelFogChangeTime, true));
            }
            else
            {
                StartCoroutine(ChangeFog(CurrentLevel.fogAndSkyAssetBundle, toHigh ? highLevelFogChangeTime : lowLevelFogChangeTime, true));
            }
        }

        currentLevelController.ManualStart(player, levelList[currentLevel].durationSecs);

        nextLevelController = null;
        nextLevelStreamed = false;
	}

    /// <summary>
    /// Moves the player onto a section's gameplay spline, waiting first until the section has built
    /// it. The snowdog is put on the same spline ahead by snowdogDistanceInFront, the pending
    /// controller switch runs, and then every older section is removed one at a time until only the
    /// new one is left.
    /// </summary>
    public IEnumerator JumpToLatestSection(rcSectionInfo info, bool toHigh)
    {
        justJumped = true;

        while (info.gameplaySpline == null)
        {
            yield return null;
        }
		snowmanController.JumpSkydomeToMatchPlayer = true;
        player.SetNewSpline(info.gameplaySpline, 0);
        playerSnowdog.SetNewSpline(info.gameplaySpline, 0);
        playerSnowdog.timeM = snowdogDistanceInFront;
        player.nextSpline = null;
        // The player is now in the newest section, the last index of the list.
        sectionPlayerIsIn = newPlacedSections.Count - 1;

        doingTransition = false;
        rcLogger.Log("nextLevelController=" + nextLevelController, rcLogger.LogFilters.all);
        if (nextLevelController != null)
        {
            yield return StartCoroutine(MoveToNextLevelController(toHigh));
        }

        yield return null;
        while (newPlacedSections.Count > 1)
        {
            yield return null;
            yield return StartCoroutine(RemoveOldestSection());
        }

        yield return null;
        justJumped = false;
    }

    /// <summary>
    /// Destroys the level's geometry layer, found as "Layer_Geometry_" plus the scene name. Running
    /// levels whose scenes were preloaded are kept. The old section manager reference goes with the
    /// layer.
    /// </summary>
    private void UnloadLevel(LevelInfo levelInfo)
    {
		if (!rcObjectMgr.preloadRunningSections || levelInfo.levelType != LevelType.Running)
		{
	        rcLogger.Log("Unloading scene " + levelInfo.sceneName, rcLogger.LogFilters.all);
	        GameObject oldLayer = GameObject.Find("Layer_Geometry_" + levelInfo.sceneName);
	        if (oldLayer != null)
	        {
	        	Destroy(oldLayer);
	            oldSectionManager = null;
	            oldSectionType = LevelSectionManager.SectionType.NONE;
	        }
		}
    }
    
    public void DisableEnableLevel0Renderers(bool enable)
    {
    	StartCoroutine(InternalDisableEnableLevel0Renderers(enable));
    }

    /// <summary>
    /// Switches the level0 layer's renderers on or off, one renderer per frame.
    /// </summary>
    public IEnumerator InternalDisableEnableLevel0Renderers(bool enable)
    {
        GameObject level0Layer = GameObject.Find("Layer_Geometry_Level0");
        yield return null;
        if (level0Layer != null)
        {
            Renderer[] renderers = level0Layer.GetComponentsInChildren<Renderer>();
            yield return null;
            foreach (Renderer r in renderers)
            {
                r.enabled = enable;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Starts the unused-asset unload and waits frame by frame until it completes.
    /// </summary>
    private IEnumerator UnloadAssets()
    {
        yield return null;
        rcLogger.Log("Unloading unused assets...", rcLogger.LogFilters.all);
        AsyncOperation async = Resources.UnloadUnusedAssets();
        while (!async.isDone)
        {
            yield return null;
        }
        yield return null;
    }
    
    /// <summary>
    /// The game's section state machine. Each pass is split by yields into steps over several
    /// frames: choosing the blank-tile count, placing or transitioning, first spline handover,
    /// moving through sections, removing old sections, and streaming the next level. The step flags
    /// (justJumped and the others) let these steps overlap safely with DoNewTransition and
    /// StreamLevelCoroutine.
    /// </summary>
    private IEnumerator MainUpdateLoop()
    {
        rcSectionInfo lastPlacedSection;
        bool doTransition;
		bool extendLastGameObject;
		bool shouldPlaceObstacles;
		LevelSectionManager sectionManagerToUse;
		int levelIndexToUse;
        while (true)
        {
            yield return null;
            if (sectionManager != null)
            {
                lastPlacedSection = null;
                if (newPlacedSections.Count > 0)
                {
                    lastPlacedSection = newPlacedSections[newPlacedSections.Count - 1];
                }

                yield return null;
				
                //do we want to change the blank tile count
                if(!restartingGame && queuedEvent && levelList[currentLevel].eventType == LevelInfo.EventType.HIGH)
                {
					float eventBlankTime = 7;
                	float timeToCheckEvent = eventBlankTime  + ( eventBlankTime - difficultyLevel + 1 + 1 );
                	if(currentLevelController.TimeUntilEvent() < timeToCheckEvent)
                	{
                		blankTileCount = 5;
                	}
                }
				
                // A section is placed when none is placed yet, or when the player is within
                // lookAheadDistance of the end of the last one. It is also placed when the current
                // level has finished and a next controller is ready, provided no load, transition
                // or earlier switch is under way.
                if (!justJumped && !restartingGame && ((lastPlacedSection == null || 
				(player.transform.position.z > (lastPlacedSection.gameObject.transform.position.z + lastPlacedSection.sectionLengthZ - lookAheadDistance) )  ||
				((transitionedToNewLevel == false && levelLoadInProgress == false && doingTransition == false) && nextLevelController != null &&
				(currentLevelController.HasFinished(player)) ))))
                {
                    placingNewSection = true;
                    
                    shouldPlaceObstacles = true;

                    sectionManagerToUse = sectionManager;
                    levelIndexToUse = currentLevel;
                    
                    extendLastGameObject = false;
                    doTransition = false;
                    // While a transition plays, the old level keeps being extended from its own
                    // manager with obstacle-free sections.
                    if (doingTransition)
                    {
                        sectionManagerToUse = oldSectionManager;
                        shouldPlaceObstacles = false;
                        levelIndexToUse = previousLevel;
                        extendLastGameObject = true;
                    }
                    else
                    {
                        // While the next scene is loading, each placed section becomes the new
                        // handover marker (lastSectionInfo).
                        if (levelLoadInProgress)
                        {
                            extendLastGameObject = true;
                        }

                        // A transition is needed when the section type changes, or when the new
                        // type is HIGH.
                        if (transitionedToNewLevel == false && oldSectionManager != null)
                        {
                            if( oldSectionType != sectionManager.sectionType || sectionManager.sectionType == LevelSectionManager.SectionType.HIGH )
                            {
                                doTransition = true;
                            }
                        }
                    }
					
					if (currentLevelController.HasFinished(player))
					{
						transitionedToNewLevel = true;
					}
                    if (!doTransition)
                    {
                            if (oldSectionManager != null)
                            {
                                yield return StartCoroutine(sectionManagerToUse.CreateNewSection(currentLevelController, nextLevelController, oldSectionManager.sectionLocation, levelList[levelIndexToUse].levelName));
                            }
                            else
                            {
                                yield return StartCoroutine(sectionManagerToUse.CreateNewSection(currentLevelController, nextLevelController, LevelSectionManager.SectionLocation.NONE, levelList[levelIndexToUse].levelName));
                            }
                            yield return StartCoroutine(PlaceNewSection(sectionManagerToUse.nextSection, levelIndexToUse, false, shouldPlaceObstacles));

                        if(extendLastGameObject)
                        {
                            lastSectionInfo = sectionManagerToUse.nextSection;
                        }
                    }
                    else
                    {
                        // The transition is started without waiting on it; the loop keeps running
                        // and sees doingTransition set on its next pass.
                        doingTransition = true;

                        rcObjectMgr.snowmanTutorialManager.TransitionStarted();

                        // Only a race controller is passed on, so DoNewTransition can prepare and
                        // fly the bot.
                        if (nextLevelController.GetType() == typeof(rcLevelControllerRace))
                        {
                            StartCoroutine(DoNewTransition(sectionManagerToUse, sectionManager.sectionType == LevelSectionManager.SectionType.HIGH, levelList[currentLevel].levelName, (rcLevelControllerRace)nextLevelController));
                        }
                        else
                        {
                            StartCoroutine(DoNewTransition(sectionManagerToUse, sectionManager.sectionType == LevelSectionManager.SectionType.HIGH, levelList[currentLevel].levelName));
                        }
                    }
                    placingNewSection = false;
                }

                yield return null;

                // First handover: a player with no spline is put on the oldest section at its
                // starting point. The first time this happens, FinishedLoading is set, which
                // releases the music and wind coroutines that wait on it.
                if (!justJumped && !restartingGame && player.spline == null && newPlacedSections.Count > 0)
                {
                    rcSectionInfo info = newPlacedSections[0];

                    if (info.gameplaySpline != null)
                    {
                        player.SetNewSpline(info.gameplaySpline, info.SplineStartingPoint);
                        playerSnowdog.SetNewSpline(info.gameplaySpline, info.SplineStartingPoint);
                        playerSnowdog.timeM = player.timeM + snowdogDistanceInFront;

                        if (sectionPlayerIsIn == -1)
                        {
                            rcObjectMgr.playerSettings.FinishedLoading = true;
                            rcLogger.Log("Finished loading ..", rcLogger.LogFilters.all);
                        }

                        sectionPlayerIsIn = 0;
                    }
                }

                yield return null;

                // Runs when the player passes the end of the current section. If the next section
                // is the handover marker, the next controller prepares; if the current one is the
                // marker, controllers switch. The index then advances, tutorials are checked
                // against the section after the next one, and the next spline is queued.
                if (!justJumped && !restartingGame && player.nextSpline == null && newPlacedSections.Count > 0 && sectionPlayerIsIn != -1)
                {
                    rcSectionInfo info = newPlacedSections[sectionPlayerIsIn];
                    GameObject section = info.transform.parent.gameObject;
                    if (player.transform.position.z > section.transform.position.z + info.sectionLengthZ)
                    {
                        if (nextLevelController != null && newPlacedSections.Count > sectionPlayerIsIn + 1 && newPlacedSections[sectionPlayerIsIn + 1] == lastSectionInfo)
                        {
                            rcLogger.Log("Moving to next level controller next section", rcLogger.LogFilters.all);
                            nextLevelController.PrepareLevel(player);
                        }

                        yield return null;

                        if (newPlacedSections[sectionPlayerIsIn] == lastSectionInfo)
                        {
                            yield return StartCoroutine(MoveToNextLevelController(false));
                        }

                        yield return null;

                        sectionPlayerIsIn++;

                        if (!rcObjectMgr.snowmanTutorialManager.IsDoingAnyTutorial())
                        {
                            // The jump tutorial starts if any snowflake pickup or trail in that
                            // section sits above the track (positive grid y).
                            if (!rcObjectMgr.playerSettings.JumpTutorialCompleted && newPlacedSections.Count > sectionPlayerIsIn + 1)
                            {
                                rcSnowflakePickup[] snowflakePickups = newPlacedSections[sectionPlayerIsIn + 1].transform.parent.GetComponentsInChildren<rcSnowflakePickup>();

                                foreach (rcSnowflakePickup snowflakePickup in snowflakePickups)
                                {
                                    if (snowflakePickup.gridDisplacement.y > 0)
                                    {
                                        rcObjectMgr.snowmanTutorialManager.StartJumpTutorial();
                                        break;
                                    }
                                }
                            }

                            yield return null;

                            if (!rcObjectMgr.playerSettings.JumpTutorialCompleted && newPlacedSections.Count > sectionPlayerIsIn + 1)
                            {
                                rcSnowflakeTrail[] snowflakePickups = newPlacedSections[sectionPlayerIsIn + 1].transform.parent.GetComponentsInChildren<rcSnowflakeTrail>();

                                foreach (rcSnowflakeTrail snowflakePickup in snowflakePickups)
                                {
                                    if (snowflakePickup.gridDisplacement.y > 0)
                                    {
                                        rcObjectMgr.snowmanTutorialManager.StartJumpTutorial();
                                        break;
                                    }
                                }
                            }


                            yield return null;

                            if (!rcObjectMgr.playerSettings.MotorbikeTutorialCompleted && newPlacedSections.Count > sectionPlayerIsIn + 1)
                            {
                                rcMotorbikeTrigger motorbikeTrigger = newPlacedSections[sectionPlayerIsIn + 1].transform.parent.GetComponentInChildren<rcMotorbikeTrigger>();

                                if (motorbikeTrigger != null)
                                {
                                    rcObjectMgr.snowmanTutorialManager.StartMotorbikeTutorial();
                                }
                            }

                            yield return null;

                            if (!rcObjectMgr.playerSettings.SnowdogTutorialCompleted && newPlacedSections.Count > sectionPlayerIsIn + 1)
                            {
                                rcSnowdog snowdog = newPlacedSections[sectionPlayerIsIn + 1].transform.parent.GetComponentInChildren<rcSnowdog>();

                                if (snowdog != null)
                                {
                                    rcObjectMgr.snowmanTutorialManager.StartSnowdogTutorial();
                                }
                            }
                        }

                        yield return null;
                    }

                    // Queues the following section's spline so the player and the snowdog chain
                    // onto it without a gap.
                    if (!justJumped && !restartingGame)
                    {
                        int nextSection = sectionPlayerIsIn + 1;
                        if (newPlacedSections.Count > nextSection)
                        {
                            player.nextSpline = newPlacedSections[nextSection].gameplaySpline;
                            playerSnowdog.nextSpline = player.nextSpline;
                        }
                    }
                }

                // The oldest section is removed once the player is 150 units past its z. The
                // removal is started without waiting on it.
                if (!justJumped && !restartingGame)
                {
                    if (newPlacedSections.Count > 1)
                    {
                        if (player.transform.position.z > newPlacedSections[0].transform.position.z + 150f)
                        {
                            StartCoroutine(RemoveOldestSection());
                        }
                    }
                }

                yield return null;

                // Once the current level finishes, the next one is prepared a single time.
                if (!justJumped && !restartingGame)
                {
                    if (!nextLevelStreamed)
                    {
                        if (currentLevelController.HasFinished(player))
                        {
                            // When the next level shares a scene, nothing is streamed. The next
                            // controller is chosen now, indices advance, the following level is
                            // looked up, and the newest section becomes the handover marker.
                            // FindNextLevel checks one entry per frame, so nextLevel changes a few
                            // frames later.
                            if (levelList[currentLevel].sceneName == levelList[nextLevel].sceneName)
                            {
                                rcLogger.Log("Next level uses the same scene - don't load it", rcLogger.LogFilters.all);
                                nextLevelStreamed = true;
                                previousLevelUnloaded = true;

                                // the level controllers need updating on each tick during an actual level, not only during a tile transition
                                nextLevelController = GetNextLevelController(levelList[nextLevel]);
                                nextLevelController.GetReady(difficultyLevel);
                                rcLogger.LogWarning("nextLevelController=" + nextLevelController, rcLogger.LogFilters.all);
                                // A change of fog bundle within the same scene still reserves two
                                // blank tiles.
                                if (levelList[nextLevel].fogAndSkyAssetBundle != levelList[currentLevel].fogAndSkyAssetBundle)
                                {
                                    blankTileCount = 2;
                                }
                                previousLevel = currentLevel;
                                currentLevel = nextLevel;
                                StartCoroutine(FindNextLevel(nextLevelController));
                                StartPlayingWind();

                                lastSectionInfo = newPlacedSections[newPlacedSections.Count - 1];
                                rcLogger.Log("lastSectionInfo=" + lastSectionInfo.transform.parent.name, rcLogger.LogFilters.all);
                            }
                            else
                            {
                                // A different scene is streamed in. StreamLevelCoroutine sets the
                                // next controller and indices when the load completes.
                                nextLevelStreamed = true;
                                previousLevelUnloaded = false;
                                StartStreamNewLevel(levelList[nextLevel], false);
                                lastSectionInfo = newPlacedSections[newPlacedSections.Count - 1];
                                rcLogger.Log("lastSectionInfo=" + lastSectionInfo.transform.parent.name, rcLogger.LogFilters.all);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Takes the oldest section out of the list and lowers sectionPlayerIsIn before cleanup, so the
    /// index still points at the same section.
    /// </summary>
    private IEnumerator RemoveOldestSection()
    {
        rcSectionInfo sectionToRemove = newPlacedSections[0];

        newPlacedSections.RemoveAt(0);
        sectionPlayerIsIn--;

        yield return StartCoroutine(CleanupSection(sectionToRemove));

    }

    /// <summary>
    /// Per-frame work: timers, snowdog, audio, challenge data, then the level controller and speed.
    /// Speed is held while a transition or a tutorial block is active.
    /// </summary>
    private void Update()
    {
		GameTimer.UpdateManual();
        playerSnowdog.UpdateManual(Time.deltaTime);

        WindUpdate();
        SnowflakeSoundUpdate();

        UpdateChallengesData();
        challengeManager.GetChallengeProgress();

        if (sectionManager != null)
        {
            if (!justJumped && !restartingGame)
            {
                currentLevelController.ManualUpdate(player);

                // Records the first frame on which the level reported finished; later frames keep
                // that time.
                if (currentLevelController.HasFinished(player) && timeFinished == 0f)
                {
                    timeFinished = Time.time;
                }

                if (allowSpeedChanges && !doingTransition && sectionManager.sectionType != LevelSectionManager.SectionType.HIGH
                    && !rcObjectMgr.playerSettings.TutorialBlockingObstacleSpawning && !rcObjectMgr.playerSettings.TutorialBlockingOffTrackSnowflakesSpawning && !rcObjectMgr.playerSettings.TutorialBlockingTrackSnowflakesSpawning)
                {
	                timeAtDifficultyLevel += Time.deltaTime;
	                // Difficulty rises after its duration, but not past the last entry. At the
	                // last entry progress is clamped to 1, so speed stays at its endSpeed.
	                if (timeAtDifficultyLevel > difficultySettings[difficultyLevel - 1].durationSecs && difficultyLevel < difficultySettings.Length)
	                {
	                    difficultyLevel++;
	                    timeAtDifficultyLevel = 0f;
	                    rcLogger.Log("Increasing difficulty level to " + difficultyLevel, rcLogger.LogFilters.all);
	                }

                    float percentAtLevel = timeAtDifficultyLevel / difficultySettings[difficultyLevel - 1].durationSecs;
                    percentAtLevel = Mathf.Clamp01(percentAtLevel);

                    // Low-level speed. Example: difficulty 2 with start 20, end 30 and 60 s
                    // duration, 30 s in, gives 25; a boost of 5 makes 30. The result is compared
                    // with the motorbike speed, the larger one is kept, and the crash-respawn
                    // modifier scales it.
                    float aspeed = Mathf.Lerp(difficultySettings[difficultyLevel - 1].startSpeed, difficultySettings[difficultyLevel - 1].endSpeed, percentAtLevel) + boostSpeedIncrease + slowSpeedIncrease;
                    float motorspeed = motorbikeSpeedFactor * currentMotorbikeSpeed;

                    player.speedM = dragger.CrashRespawnSpeedModifier * Mathf.Max(aspeed, motorspeed);
                }

                if (allowSpeedChanges && !doingTransition && sectionManager.sectionType == LevelSectionManager.SectionType.HIGH)
                {
                    // High sections hold the difficulty level's start speed without ramping, plus
                    // boost and slow adjustments.
                    float speedBase = difficultySettings[difficultyLevel - 1].startSpeed + boostSpeedIncrease + slowSpeedIncrease;
                    float motorspeed = motorbikeSpeedFactor * currentMotorbikeSpeed;
                    player.speedM = dragger.CrashRespawnSpeedModifier * Mathf.Max(speedBase, motorspeed);
                }
            }
        }
    }

    /// <summary>
    /// Releases the shader, fog/sky and section bundles, then stops this object's coroutines.
    /// </summary>
    void OnDestroy()
    {
        DestroyShaderAssetBundle();
        UnloadAllFogAndSkyAssetBundles();
        DestroyAllObjectAssetBundles();
        StopAllCoroutines();
    }

    Stack<GameObject> stackToDestroy = new Stack<GameObject>();

    /// <summary>
    /// Pushes an object onto stackToDestroy and then its children, depth first, one frame apart, so
    /// parents sit below their children on the stack.
    /// </summary>
    private IEnumerator TraverseDepthFirst(GameObject obj)
    {
        stackToDestroy.Push(obj);

        foreach (Transform child in obj.transform)
        {
            yield return null;
            yield return StartCoroutine(TraverseDepthFirst(child.gameObject));
        }
    }

    /// <summary>
    /// Unloads every tracked section bundle together with its loaded assets, then forgets them.
    /// </summary>
    public void DestroyAllObjectAssetBundles()
    {
        foreach (AssetBundle bundle in assetBundles.Values)
        {
            bundle.Unload(true);
        }
        assetBundles.Clear();
    }

    /// <summary>
    /// Keeps a section object instead of destroying it: it leaves the permanent-in-use list and is
    /// deactivated and moved to y = -100.
    /// </summary>
    private IEnumerator FakeDestroyObject(GameObject objToDestroy)
    {
        string objName = objToDestroy.name;
        permanantSectionsInUse.Remove(objName);

        yield return null;

        objToDestroy.SetActive(false);
        objToDestroy.transform.position = new Vector3(0f, -100f, 0f);
    }

    List<GameObject> objsToDestroy = new List<GameObject>();

    /// <summary>
    /// Destroys queued bundle-backed sections one at a time, at most one every 0.1 s, to spread the
    /// cost over frames.
    /// </summary>
    private IEnumerator DestroyingLoop()
    {
        while (true)
        {
            if (objsToDestroy.Count > 0)
            {
                GameObject obj = objsToDestroy[0];
                objsToDestroy.RemoveAt(0);
                yield return StartCoroutine(DestroyObjectAssetBundle(obj));
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// The section's bundle is found by the object's name, so the name must be a key in
    /// assetBundles or the lookup throws. The object is destroyed first, then the bundle is
    /// unloaded, then both bookkeeping entries are removed, one step per frame.
    /// </summary>
    private IEnumerator DestroyObjectAssetBundle(GameObject objToDestroy)
    {
        string objName = objToDestroy.name;
        AssetBundle bundle = assetBundles[objName];

        yield return null;

        Destroy(objToDestroy);

        yield return null;

        bundle.Unload(true);

        yield return null;

        assetBundles.Remove(objName);

        yield return null;

        assetBundlesInUse.Remove(objName);

        yield return null;
    }

    /// <summary>
    /// Reserves the section while its obstacles go back through objectCreater. Bundle-backed
    /// sections are then queued for destruction and others are parked. When the handover marker is
    /// cleaned up, the previous level's scene is unloaded once.
    /// </summary>
    private IEnumerator CleanupSection(rcSectionInfo sectionInfo)
    {
        reservedSections.Add(sectionInfo.transform.parent.gameObject);

        yield return StartCoroutine(sectionInfo.RemoveObstacles(objectCreater));

        reservedSections.Remove(sectionInfo.transform.parent.gameObject);

        GameObject objToDestroy = sectionInfo.transform.parent.gameObject;
        if (assetBundlesInUse.Contains(objToDestroy.name))
        {
            objsToDestroy.Add(objToDestroy);
            objToDestroy.transform.parent = transform;
        }
        else
        {
            yield return StartCoroutine(FakeDestroyObject(objToDestroy));
        }

        if (sectionInfo == lastSectionInfo)
        {
            if (previousLevelUnloaded == false && previousLevel != -1)
            {
                UnloadLevel(levelList[previousLevel]);

				previousLevel = -1;
                previousLevelUnloaded = true;
            }

            lastSectionInfo = null;
        }
    }
	
    /// <summary>
    /// Marks a load as under way before the coroutine starts, so MainUpdateLoop sees the flag on
    /// its next pass.
    /// </summary>
    public void StartStreamNewLevel(LevelInfo levelInfo, bool firstLevel)
    {
        levelLoadInProgress = true;
        StartCoroutine(StreamLevelCoroutine(levelInfo, firstLevel));
    }

    /// <summary>
    /// Picks the controller for a level type. Event types roll Random.Range(0, 100) &lt; 66, which
    /// is 66 of the 100 possible values, for race or presents and otherwise take a checkpoint. The
    /// roll sets IsCheckpoint on the shared LevelInfo. Types with no case (NONE, SpecialRace)
    /// return null.
    /// </summary>
    private rcLevelControllerBase GetNextLevelController(LevelInfo levelInfo)
    {
        rcLevelControllerBase nextLevelController = null;
        switch (levelInfo.levelType)
        {
            case LevelType.Running:
                {
                    nextLevelController = controllerRunning;
                    break;
                }
            case LevelType.Vista:
                {
                    nextLevelController = controllerVista;
                    break;
                }
            case LevelType.RaceOrCheckpoint:
                {
					if (!forceNoEvent)
					{
	                    if ((UnityEngine.Random.Range(0, 100) < 66 || forceRace) && !forceCheckpoint)
	                    {
	                        rcLogger.LogWarning("race forced", rcLogger.LogFilters.all);
	                        levelInfo.IsCheckpoint = false;
	                        nextLevelController = controllerRace;
	                    }
	                    else
	                    {
	                        levelInfo.IsCheckpoint = true;
	                        nextLevelController = controllerCheckpointHigh;
	                    }
					}
                    else
                    {
                    	nextLevelController = controllerRunning;
                    }
                    break;
                }
            case LevelType.PickupOrCheckpoint:
                {
					if (!forceNoEvent)
					{
	                    if ((UnityEngine.Random.Range(0, 100) < 66 || forcePresent) && !forceCheckpoint)
	                    {
	                        levelInfo.IsCheckpoint = false;
	                        nextLevelController = controllerPresents;
	                    }
	                    else
	                    {
	                        levelInfo.IsCheckpoint = true;
	                        nextLevelController = controllerCheckpointLow;
	                    }
					}
                    else
                    {
                    	nextLevelController = controllerRunning;
                    }
                    break;
                }
            case LevelType.CheckpointHigh_NOTUSED:
                {
					if (!forceNoEvent)
					{
						nextLevelController = controllerCheckpointHigh;
                    }
                    else
                    {
                    	nextLevelController = controllerRunning;
                    }
                    break;
                }
            case LevelType.CheckpointLow_NOTUSED:
                {
					if (!forceNoEvent)
					{
                    	nextLevelController = controllerCheckpointLow;
                    }
                    else
                    {
                    	nextLevelController = controllerRunning;
                    }
                    break;
                }
            case LevelType.FrontEnd:
                {
                    nextLevelController = controllerFrontEnd;
                    break;
                }
        }

        return nextLevelController;
    }
	
    /// <summary>
    /// Streams a level after a 0.5 s wait. It loads "&lt;scene&gt;_Baked" additively, or uses the
    /// preloaded copy for Running levels. It adds or removes the tutorial layer as the controller
    /// needs, and finds the scene's "SectionManager_" object. Then it sets up the current or next
    /// controller, records challenge flags, looks up the following level, and hands the new section
    /// manager over.
    /// </summary>
    private IEnumerator StreamLevelCoroutine(LevelInfo levelInfo, bool firstLevel)
    {
        yield return new WaitForSeconds(0.5f);

		string sceneName = string.Empty;
		
        //Load the scene
		if (!rcObjectMgr.preloadRunningSections || levelInfo.levelType != LevelType.Running)
		{
			sceneName = levelInfo.sceneName;
	        levelStreamingAsync = Application.LoadLevelAdditiveAsync(levelInfo.sceneName + "_Baked");
	        yield return levelStreamingAsync;
		}
        else
		{
			sceneName = levelInfo.sceneName + "_Preloaded";
		}
        
        yield return null;

        rcLevelControllerBase controller = GetNextLevelController(levelInfo);
        yield return null;

        // The tutorial layer is loaded at most once and destroyed when a level no longer needs it.
        if (controller.NeedsTutorialsLoaded() && !tutorialLayerLoaded)
        {
            Debug.Log("Loading tutorial layer");
            levelStreamingAsync = Application.LoadLevelAdditiveAsync("Tutorial_Baked");
            tutorialLayerLoaded = true;
            yield return levelStreamingAsync;
        }
        else if (!controller.NeedsTutorialsLoaded() && tutorialLayerLoaded)
        {
            Debug.Log("Removing tutorial layer");
            GameObject tutorialLayer = GameObject.Find("Layer_Tutorial");
            if (tutorialLayer != null)
            {
                Destroy(tutorialLayer);
            }
        }
        else
        {
            Debug.Log("No changes to tutorial load status");
        }

        // The scene must contain "SectionManager_" plus the scene name, with the "_Preloaded"
        // suffix for preloaded running levels.
        LevelSectionManager newSectionManager = GameObject.Find("SectionManager_" + sceneName).GetComponent<LevelSectionManager>();
		
		if (rcObjectMgr.preloadRunningSections)
		{
			newSectionManager.Init();
		}
		
		if (currentLevel != -1 && levelInfo.fogAndSkyAssetBundle != levelList[currentLevel].fogAndSkyAssetBundle)
		{
			blankTileCount = 2;
		}
		
        // A later level only becomes nextLevelController here; MoveToNextLevelController starts it
        // when the player crosses the handover section.
        if (!firstLevel)
        {
            previousLevel = currentLevel;
            currentLevel = nextLevel;
			StartPlayingWind();
            nextLevelController = controller;
            nextLevelController.GetReady(difficultyLevel);
        }
        else
        {
            // The first level starts right away, with no earlier section type, and its fog is
            // applied over 0.5 s.
            currentLevelController = controller;
            currentLevelController.GetReady(difficultyLevel);
            currentLevelController.RegisterSection(newSectionManager.gameObject);

            currentLevelController.queuedEvent = queuedEvent;

            rcLogger.Log("Manual Start: " + levelList[currentLevel].durationSecs, rcLogger.LogFilters.all);
            currentLevelController.ManualStart(player, levelList[currentLevel].durationSecs);
            oldSectionType = LevelSectionManager.SectionType.NONE;

            if (!string.IsNullOrEmpty(levelInfo.fogAndSkyAssetBundle))
            {
                yield return StartCoroutine(ChangeFog(levelInfo.fogAndSkyAssetBundle, 0.5f, false));
            }
        }
        yield return null;
		
		//challenge stuff
		
		if( currentLevelInfo.levelName.Contains("Borders") && !snowmanController.crashedInScottishBorders )
		{
			rcLogger.LogWarning("Player crossed scottishborders without any crash", rcLogger.LogFilters.all);
			rcObjectMgr.playerSettings.HasCrossedBorderNoHit = 1; 
		}
		
		if( currentLevelInfo.levelName.Contains("NorthPoleEvent") )
		{
			rcLogger.LogWarning("Player completed the journey", rcLogger.LogFilters.all);
			rcObjectMgr.playerSettings.HasCompletedJourney = 1; 
		}
		
        currentLevelInfo = levelInfo;
		
		if(currentLevelInfo.levelName.ToLower().Contains("northpole"))
		{
			Debug.LogWarning("Start Playing North Pole");
			StartPlayingMusic(Music.NORTH_POLE);
			StartPlayingWind();
		}

        yield return StartCoroutine(FindNextLevel(controller));

        if (firstLevel)
        {
            // For the first level, queuedEvent follows whether that level has an event. This
            // matches what FindNextLevel just chose for it.
            queuedEvent = levelList[currentLevel].eventType != LevelInfo.EventType.NONE;
            currentLevelController.queuedEvent = queuedEvent;
        }

        // The manager being replaced becomes the old manager, which MainUpdateLoop compares
        // against to decide on a transition.
        if (sectionManager != null)
        {
            oldSectionManager = sectionManager;
            oldSectionType = sectionManager.sectionType;
        }

        transitionedToNewLevel = false;
        sectionManager = newSectionManager;
        levelLoadInProgress = false;
    }
	
	/// <summary>
	/// Sets the next level by name, records it as reached, points both location fields at its
	/// parent location and restarts the section timer. A name that matches nothing leaves all of
	/// this unchanged.
	/// </summary>
	public void SetNextLevel(string levelName)
	{
		for (int i = 0; i < levelList.Count; i++)
		{
			if (levelList[i].levelName == levelName)
			{
				nextLevel = i;
                levelsReachedThisGame.Add(levelName);
                
                {
                	DEBUG_CURRENTLEVEL = levelList[i].parentLevel;
                	DEBUG_PREVIOUSLEVEL = levelList[i].parentLevel;
                	
                	GameTimer.ChangeSection();
                }
				break;
			}
		}
	}

    /// <summary>
    /// Chooses a random follow-on level. If the current level has an event that its controller has
    /// not yet queued, the event level is chosen instead and queuedEvent is set. The list is
    /// scanned one entry per frame; if no name matches, nextLevel keeps its old value.
    /// </summary>
    private IEnumerator FindNextLevel(rcLevelControllerBase controller)
    {
        string[] possibleNextLevels = levelList[currentLevel].followOnLevelNames;
        string nextLevelName = possibleNextLevels[UnityEngine.Random.Range(0, possibleNextLevels.Length)];
		
        if (levelList[currentLevel].eventType != LevelInfo.EventType.NONE && controller.queuedEvent == false)
        {
            nextLevelName = levelList[currentLevel].eventLevelName;
            queuedEvent = true;
        }
        else
        {
            queuedEvent = false;
        }
        
        for (int i = 0; i < levelList.Count; i++)
        {
            if (levelList[i].levelName == nextLevelName)
            {
                nextLevel = i;
                break;
            }
            yield return null;
        }

        if (nextLevel == -1)
        {
            rcLogger.LogError("Can't find next level. Current level = " + levelList[currentLevel].levelName, rcLogger.LogFilters.all);
        }
        yield return null;
    }

    public string transitionAnimation = "raceSuccess";

    public void PlayerCollided()
    {
        groundCollisionCount++;
    }

    public void ObstacleHit()
    {
        obstacleCollisionCount++;
    }

    /// <summary>
    /// In-game awards are multiplied by the player's multiplier, and the game count never drops
    /// below 0. The counter is shown when the stored total, before this award is added, is exactly
    /// 1 during the running tutorial or an exact multiple of snowflakeReminderStep. Example with
    /// step 100: the award that arrives when the total is 100 shows it.
    /// </summary>
    public void SnowflakeAward(int amount, bool inGame, bool show = false, bool isTap = false)
    {
        if (inGame)
        {
			amount *= rcObjectMgr.playerSettings.InGameSnowflakeMultiplier;
            gameSnowflakeCount += amount;
            lastSnowflakeDistance = DistanceThisGame;
        }

		if (gameSnowflakeCount < 0)
		{
			gameSnowflakeCount = 0;
		}
		
        if (show)
        {
            StartCoroutine(ShowRealTimeSnowflakes(5f));
        }
        else
        {
            if (inGame)
            {
                bool isFirstCollectionIfDoingTutorial = rcObjectMgr.snowmanTutorialManager.IsDoingRunningTutorial() && rcObjectMgr.playerSettings.TotalSnowflakeCount == 1;
                bool playerSnowflakeCountPassesStep = (rcObjectMgr.playerSettings.TotalSnowflakeCount / snowflakeReminderStep) != ((rcObjectMgr.playerSettings.TotalSnowflakeCount - 1) / snowflakeReminderStep);
                if (isFirstCollectionIfDoingTutorial || playerSnowflakeCountPassesStep)
                {
                    StartCoroutine(ShowRealTimeSnowflakes(5f));
                }
            }
        }
        rcObjectMgr.playerSettings.TotalSnowflakeCount += amount;

        // Only in-game awards at or below the bonus threshold count toward the tapped or collected
        // lifetime totals; larger bonus awards are left out.
        if (inGame && amount <= rcObjectMgr.playerSettings.SnowflakeMinimumBonusThreshold)
        {
            if (isTap)
            {
                rcObjectMgr.playerSettings.TotalSnowflakesEverTapped += amount;
            }
            else
            {
                rcObjectMgr.playerSettings.TotalSnowflakesEverCollected += amount;
            }
        }
    }

    private IEnumerator ShowRealTimeSnowflakes(float timeToShow)
    {
        hudController.snowflakeDisplay.Show(timeToShow, 0f);
        yield return null;
    }

    public void ShowFlakeCountTillStop()
    {
        hudController.snowflakeDisplay.Show(-1f, 0f);
    }

    public void HideFlakeCountTillStop()
    {
    }

    public void OverrideFlakeIncrease(int increase, float overrideTimeout)
    {
    }

    private IEnumerator IncreaseOverrideTimeout(float time)
    {
        yield return new WaitForSeconds(time);
    }

    /// <summary>
    /// Awards one in-game flake and plays a numbered sound. Taps step the suffix 1 to 9; the ninth
    /// tap then plays the success sound and the suffix wraps to 1. Pickups climb to suffix 10 and
    /// stay there. The success sound plays once per chain when the suffix reaches 10, and
    /// SnowflakeSoundUpdate ends the chain after a 0.5 s gap.
    /// </summary>
    public void SnowflakeCollected(bool didJump, bool isTap = false)
    {
        SnowflakeAward(1, true, false, isTap);

        if (isTap)
        {
            rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Snowflake_Tap_" + nextTapSnowflakeSound, rcAction.AudioType.SFX);

            nextTapSnowflakeSound++;
            if (nextTapSnowflakeSound > maxSnowflakeSound)
            {
                nextTapSnowflakeSound = maxSnowflakeSound;
            }

            if (nextTapSnowflakeSound >= 10)
            {
                rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Success_Small_1", rcAction.AudioType.SFX);
                nextTapSnowflakeSound = 1;
            }
        }
        else
        {
            rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Snowflake_Pickup_" + nextSnowflakeSound, rcAction.AudioType.SFX);

            nextSnowflakeSound++;
            if (nextSnowflakeSound > maxSnowflakeSound)
            {
                nextSnowflakeSound = maxSnowflakeSound;
            }
            if (nextSnowflakeSound == 10 && snowflakeChainSound)
            {
                rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Success_Small_1", rcAction.AudioType.SFX);
                snowflakeChainSound = false;
            }
            
            timeLastSnowflakePickup = Time.time;
        }

        if (didJump)
        {
            rcObjectMgr.snowmanTutorialManager.JumpCollection = true;
            Debug.LogError("DID JUMP");
        }
    }

    /// <summary>
    /// Removes flakes from the stored total and counts an item purchase; shop purchases also add to
    /// the spend totals.
    /// </summary>
    public void SpendSnowflake(int amount, bool fromShop = false)
    {
        rcObjectMgr.playerSettings.TotalSnowflakeCount -= amount;
        rcObjectMgr.playerSettings.TotalNumItemsPurchased++;
        if (fromShop)
        {
            rcObjectMgr.playerSettings.TotalPurchaseCost += amount;
            rcObjectMgr.playerSettings.LastShopPurchaseCost = amount;
            rcLogger.LogError("Total Purchase Cost: " + rcObjectMgr.playerSettings.TotalPurchaseCost, rcLogger.LogFilters.all);
        }
    }

    /// <summary>
    /// Resets the per-game state at the start of a game and snapshots the lifetime counters that
    /// UpdateChallengesData subtracts to get last-game figures.
    /// </summary>
    public void SetSnowflake(int newCount)
    {
        gameSnowflakeCount = newCount;
        gameSnowdogFlakeCount = 0;
        gameLevelReached = 0;
        snowmanController.numberOfRespawnThisGame = 0;

        spawnedMotorbikeBoost = false;
        showedNewHighScore = false;
        showedFirstLocation = false;

        sectionNumber = 0;

        nextTapSnowflakeSound = 1;
        totalSnowflakeGroupAtStart = rcObjectMgr.playerSettings.TotalSnowflakesGroupsEverCollected;
        totalSideBouncesAtStart = rcObjectMgr.playerSettings.TotalSideBounces;
        totalTopBouncesAtStart = rcObjectMgr.playerSettings.TotalTopBounces;

        totalGoldenFlakesAtStart = rcObjectMgr.playerSettings.TotalGoldenSnowflakeCollected;

        totalJumpsAtStart = rcObjectMgr.playerSettings.TotalJumps;
    }

    /// <summary>
    /// Zeroes every distance counter for a new game. playerSettings' last-session distance is
    /// cleared too, so the deltas in UpdateChallengesData restart from zero.
    /// </summary>
    public void ResetDistance()
    {
        snowmanController.distanceThisGame = 0;
        snowmanController.unrecordedDistanceThisGame = 0;
        snowmanController.distanceMilesThisGame = 0;
		rcObjectMgr.playerSettings.DistanceThisGame = 0.0f;

		rcObjectMgr.playerSettings.DistanceTravelledLastPlaysession = 0;
        snowmanController.distanceOnMotorbikeThisGame = 0;
        snowmanController.DistanceWithoutCrashThisGame = 0;
        distanceWithoutSnowflakesThisGame = 0.0f;
    }

    /// <summary>
    /// Runs on a controller switch. Nothing happens unless the level's parent location differs from
    /// DEBUG_PREVIOUSLEVEL. The location key is reachedLevelName, or levelName when that is empty.
    /// A key counts toward gameLevelReached once per game and toward TotalLevelReached only the
    /// first time ever. Entering it moves the location fields, restarts the section timer and shows
    /// the location banner.
    /// </summary>
    private void ReachedNewLevel()
    {
        if (levelList[currentLevel].parentLevel != DEBUG_PREVIOUSLEVEL)
        {
            string locationKey = levelList[currentLevel].reachedLevelName;
            if (string.IsNullOrEmpty(locationKey))
            {
                locationKey = levelList[currentLevel].levelName;
            }
            if (levelList[currentLevel].canStartAt && !levelsReachedThisGame.Contains(locationKey))
            {
                if (!rcObjectMgr.playerSettings.reachedLevels.Contains(locationKey))
                {
                    rcObjectMgr.playerSettings.TotalLevelReached++;
                }
                gameLevelReached++;

                DEBUG_PREVIOUSLEVEL = DEBUG_CURRENTLEVEL;
                DEBUG_CURRENTLEVEL = levelList[currentLevel].parentLevel;
                GameTimer.ChangeSection();

                hudController.newLocationDisplay.EnterNewLocation(locationKey, CurrentLevel.localisedLevelName, !rcObjectMgr.playerSettings.reachedLevels.Contains(locationKey));

                levelsReachedThisGame.Add(locationKey);
            }
            // The objective prompt appears once, the first time a key containing "Home" is
            // entered.
            if (locationKey.Contains("Home"))
            {
                if (!rcObjectMgr.playerSettings.WelcomedToHastings)
                {
                    rcBaseNotification notification = new rcBaseNotification("FE_OBJECTIVE_PROMPT", string.Empty, 4f);
                    rcNotificationDisplay.PushNotification(notification, rcNotificationDisplay.NotificationBehaviour.None);
                    rcObjectMgr.playerSettings.WelcomedToHastings = true;
                }
            }
            if (levelList[currentLevel].canStartAt && !rcObjectMgr.playerSettings.reachedLevels.Contains(locationKey))
            {
                rcObjectMgr.playerSettings.reachedLevels.Add(locationKey);
                rcObjectMgr.playerSettings.UnlockedNewLocations = true;
                
            }
            if (currentLevel != 0)
            {
                levelReachedLastGame = currentLevel;
            }
        }
    }

    /// <summary>
    /// These three values are read by Update's speed formula on every frame.
    /// </summary>
    public void SetMotorbikeSpeedFactor(float newmotorbikeSpeedFactor)
    {
        motorbikeSpeedFactor = newmotorbikeSpeedFactor;
    }

    public void SetBoostSpeed(float boostSpeed)
    {
        boostSpeedIncrease = boostSpeed;
    }
    
    public void SetSlowSpeed(float slowSpeed)
    {
        slowSpeedIncrease = slowSpeed;
    }

    public delegate bool TransitionAnimationDelegate();

    /// <summary>
    /// Only sets playAnimationDuringTransition; the delegate passed in is not kept.
    /// </summary>
    public void PlayAnimationInNextTransition(TransitionAnimationDelegate transitionDel)
    {
        playAnimationDuringTransition = true;
    }

    protected bool playAnimationDuringTransition = false;

    public rcObjectCreater objectCreater;

    /// <summary>
    /// Prefab lists handed to each section's Initialise for spawning collectables.
    /// </summary>
    [System.Serializable]
    public class CollectablePrefabs
    {
        public List<GameObject> snowflakePrefabs;
		public List<GameObject> tapSnowflakePrefabs;
        public List<GameObject> checkpointLowPrefabs;
        public List<GameObject> checkpointLowFinalPrefabs;
        public List<GameObject> checkpointHighPrefabs;
        public List<GameObject> checkpointHighFinalPrefabs;
        public List<GameObject> presentPrefabs;
        public List<GameObject> endPresentPrefabs;
        public List<GameObject> raceSpeedupPrefabs;
        public List<GameObject> raceSpeedupIPhone4Prefabs;
        public List<GameObject> raceSlowdownPrefabs;
        public List<GameObject> bikePrefabs;
        public List<GameObject> dogPrefabs;
        public List<GameObject> goldenSnowflakePrefabs;
    }

    public CollectablePrefabs collectablePrefabs;

	public bool spawnCelebrationTile;
    public rcObstaclePatternsList celebrationTiles;

    /// <summary>
    /// Allows such tiles only when more than 10 s remain before the event, the level has run more
    /// than 10 s, and no transition is playing.
    /// </summary>
    public bool CanSpawnTilesNotForTransition()
    {
        return currentLevelController.TimeUntilEvent() > 10 && currentLevelController.CurrentLevelTime > 10 && !doingTransition;
    }

    /// <summary>
    /// A pickup is allowed after minGapBetweenPickups since the last one, when the event is at
    /// least that far away and the level allows pickups. Celebration tiles allow one regardless.
    /// </summary>
    public bool CanSpawnPickup()
    {
        if( ((Time.time - timeLastPickupSpawned > minGapBetweenPickups )  && (currentLevelController.TimeUntilEvent() > minGapBetweenPickups) && (levelList[currentLevel].canSpawnPickups)) || spawnCelebrationTile)
		{
            return true;
		}

        return false;
    }

    /// <summary>
    /// Same test as CanSpawnPickup, but 15 s farther from the event. Separately, one stored
    /// motorbike boost is spent per game when the player has one, the section number is above 1 and
    /// at least one game has been played; the count is kept from going below 0.
    /// </summary>
    public bool CanSpawnMotorbike(rcSectionInfo sInfo)
    {
        int offset = 15;
        bool value = false;

        if ((( Time.time - timeLastPickupSpawned > minGapBetweenPickups) && (currentLevelController.TimeUntilEvent() > minGapBetweenPickups + offset) && (levelList[currentLevel].canSpawnPickups)) || spawnCelebrationTile)
		{
            value = true;
		}

        if(!spawnedMotorbikeBoost && rcObjectMgr.playerSettings.NumberMotorbikeBoostAvailable > 0 && sInfo.sectionNumber > 1 && rcObjectMgr.playerSettings.TotalGamesPlayed > 0)
        {
            value = true;
            spawnedMotorbikeBoost = true;
            rcObjectMgr.playerSettings.NumberMotorbikeBoostAvailable--;

            if (rcObjectMgr.playerSettings.NumberMotorbikeBoostAvailable < 0)
            {
                rcObjectMgr.playerSettings.NumberMotorbikeBoostAvailable = 0;
            }
        }

        return value;
    }

    /// <summary>
    /// Restarts the pickup gap timer read by CanSpawnPickup and CanSpawnMotorbike.
    /// </summary>
    public void PickupSpawned()
    {
        timeLastPickupSpawned = Time.time;
    }
	
	public void DebugMenu_Toggle_Debug_Text()
	{
		showDebugText = !showDebugText;
	}

    /// <summary>
    /// Each debug toggle relabels the menu entries containing its keyword so the menu offers the
    /// opposite action, then sets the matching flag.
    /// </summary>
    public void DebugMenu_Force_race()
    {
        for (int i = 0; i < gameDaemon.DebugMenuItems.Length; ++i )
        {
            string text = gameDaemon.DebugMenuItems[i];
            if (text.Contains("race"))
            {
                gameDaemon.DebugMenuItems[i] = "Dont force race";
            }
        }
        forceRace = true;
    }

    public void DebugMenu_Push_Notification()
    {
        rcBaseNotification notification = new rcBaseNotification();
        notification.Title = "Dummy Notification";
        notification.Description = "Dummy Notification Description";
        rcNotificationDisplay.PushNotification(notification, rcNotificationDisplay.NotificationBehaviour.None);
    }

    public void DebugMenu_Get_10000_snowflakes()
    {
        SnowflakeAward(10000, false, false, false);
    }

    public void DebugMenu_Dont_force_race()
    {
        for (int i = 0; i < gameDaemon.DebugMenuItems.Length; ++i)
        {
            string text = gameDaemon.DebugMenuItems[i];
            if (text.Contains("race"))
            {
                gameDaemon.DebugMenuItems[i] = "Force race";
            }
        }
        forceRace = false;
    }

    public void DebugMenu_Force_checkpoint()
    {
        for (int i = 0; i < gameDaemon.DebugMenuItems.Length; ++i)
        {
            string text = gameDaemon.DebugMenuItems[i];
            if (text.Contains("checkpoint"))
            {
                gameDaemon.DebugMenuItems[i] = "Dont force checkpoint";
            }
        }
        forceCheckpoint = true;
    }

    public void DebugMenu_Dont_force_checkpoint()
    {
        for (int i = 0; i < gameDaemon.DebugMenuItems.Length; ++i)
        {
            string text = gameDaemon.DebugMenuItems[i];
            if (text.Contains("checkpoint"))
            {
                gameDaemon.DebugMenuItems[i] = "Force checkpoint";
            }
        }
        forceCheckpoint = false;
    }

    public void DebugMenu_Force_present()
    {
        for (int i = 0; i < gameDaemon.DebugMenuItems.Length; ++i)
        {
            string text = gameDaemon.DebugMenuItems[i];
            if (text.Contains("present"))
            {
                gameDaemon.DebugMenuItems[i] = "Dont force present";
            }
        }
        forcePresent = true;
    }

    public void DebugMenu_Dont_force_present()
    {
        for (int i = 0; i < gameDaemon.DebugMenuItems.Length; ++i)
        {
            string text = gameDaemon.DebugMenuItems[i];
            if (text.Contains("present"))
            {
                gameDaemon.DebugMenuItems[i] = "Force present";
            }
        }
        forcePresent = false;
    }
    
    public void DebugMenu_Force_No_Event()
    {
        for (int i = 0; i < gameDaemon.DebugMenuItems.Length; ++i)
        {
            string text = gameDaemon.DebugMenuItems[i];
            if (text.Contains("No Event"))
            {
                gameDaemon.DebugMenuItems[i] = "Dont Force No Event";
            }
        }
        forceNoEvent = true;
    }

    public void DebugMenu_Dont_Force_No_Event()
    {
        for (int i = 0; i < gameDaemon.DebugMenuItems.Length; ++i)
        {
            string text = gameDaemon.DebugMenuItems[i];
            if (text.Contains("No Event"))
            {
                gameDaemon.DebugMenuItems[i] = "Force No Event";
            }
        }
        forceNoEvent = false;
    }

    private void DebugMenu_Unbuy_everything()
    {
    }

    /// <summary>
    /// One difficulty step: how long it lasts and the speed range Update ramps across during it.
    /// </summary>
    [System.Serializable]
    public class DifficultyInfo
    {
        public float durationSecs;
        public float startSpeed;
        public float endSpeed;
    }

    /// <summary>
    /// Level kinds that GetNextLevelController and PlaceNewSection switch on.
    /// </summary>
    public enum LevelType
    {
        NONE = 0,
        Running,
        Vista,
        RaceOrCheckpoint,
        PickupOrCheckpoint,
        CheckpointHigh_NOTUSED,
        CheckpointLow_NOTUSED,
        FrontEnd,
        SpecialRace,
    }
	
	/// <summary>
	/// Locations that sub-levels belong to; keys of TotalLocationTimeDictionary.
	/// </summary>
	public enum ParentLevel
	{
		NONE = 0,
		Hastings,
		HomeCounties,
		London,
		Wessex,
		Midlands,
		Blackpool,
		Yorkshire,
		Northumberland,
		Newcastle,
		ScottishBorders,
		Edinburgh,
		NorthSea,
		ArcticCircle,
		NorthPole,
	}

    /// <summary>
    /// Per-game flags that SetSnowflake clears.
    /// </summary>
    private bool spawnedMotorbikeBoost = false;
    private bool showedNewHighScore = false;

    private int totalSnowflakeGroupAtStart;
    private int totalSideBouncesAtStart;
    private int totalTopBouncesAtStart;
    private int totalGoldenFlakesAtStart;

    private int gameLevelReached;

    /// <summary>
    /// Tracks that startPlayingMusic maps to event names.
    /// </summary>
    public enum Music
    {
        NONE = 0,
        FRONT_END,
        HIGH_FLYING,
        LOW_FLYING,
		NORTH_POLE,
		BONUS,
    }
	
	
	public enum WindAmbience
	{
		none = 0,
		south,
		north,
		high,
	}
	protected WindAmbience currentWindAmbience = WindAmbience.none;

    /// <summary>
    /// Wind noise and gust handles, the objects they play on, and the audio sources whose volume
    /// WindUpdate sets.
    /// </summary>
    protected rcActionList windNoiseHandle;
    protected GameObject windNoiseObject;
	protected AudioSource windNoiseAudioSource;
	
	protected rcActionList windGustHandle;
    protected GameObject windGustObject;
    protected AudioSource windGustAudioSource;
}
