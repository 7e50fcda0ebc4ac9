// Shared scene-building helpers: the engine stand-in plays the scenes the tests build here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Level = RunningGameMainController.LevelInfo;
using LevelType = RunningGameMainController.LevelType;
using Parent = RunningGameMainController.ParentLevel;
using Challenge = rcChallengeManager.ChallengeType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Scene
{
	// one data folder a test process: ProfileManager keeps the profile path it made first
	public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
	public static List<string> Log = new List<string>();

	// a fresh engine and plugin stand-ins, as in a new process: no objects, no profile, the system prefabs registered
	public static void Reset()
	{
		Host.Reset();
		PluginHost.Reset();
		Log = new List<string>();
		Host.LogReceived += Log.Add;
		if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
		Directory.CreateDirectory(DataFolder);
		Host.PersistentDataPath = DataFolder;
		GooglePlayDownloader.ExpansionFolder = Path.Combine(DataFolder, "obb");
		Player.RegisterSystemPrefabs();
		// game statics as a new process has them; rcObjectMgr's before it is touched: its static constructor needs the GameDaemon prefab
		SetStatic(typeof(rcObjectMgr), "playerSettingsInstance", null);
		// the HUD cameras and the buttons' touch hooks are made again
		SetStatic(typeof(rcHudManager), "inited", false);
		SetStatic(typeof(rcKISSMetrics), "canUse", false);
		SetStatic(typeof(rcKISSMetrics), "on", false);
		rcHudScale.applyFadeChav = false;
	}

	static void SetStatic(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
	}

	// Reset, then the profile as the main scene starts it: a GameData object whose ProfileManager holds the settings,
	// loaded back from its file by the game daemon's start
	public static PlayerSettings Profile()
	{
		Reset();
		UnityEngine.Object.Instantiate(Resources.Load("SystemPrefabs/GameData"));
		rcMainDaemon daemon = rcObjectMgr.gameDaemon;
		Host.Frame();
		return rcObjectMgr.playerSettings;
	}

	// a returning player's saved profile: past the purchases warning and the running tutorials (the load derives that
	// spawning is no longer blocked)
	public static PlayerSettings Veteran(Action<PlayerSettings> setup = null)
	{
		PlayerSettings s = Profile();
		s.IntroWarningPrompted = true;
		s.RunningTutorialCompleted = s.SwipeTutorialCompleted = s.JumpTutorialCompleted = s.MotorbikeTutorialCompleted = s.SnowdogTutorialCompleted = true;
		s.TutorialBlockingObstacleSpawning = s.TutorialBlockingOffTrackSnowflakesSpawning = s.TutorialBlockingTrackSnowflakesSpawning = false;
		if (setup != null) setup(s);
		ProfileManager.Instance().Save();
		return s;
	}

	// analytics as the home screen starts them, with the player's metrics choice
	public static void Analytics(bool metricsOn)
	{
		rcKISSMetrics.Init("KISSMETRICS_API_KEY");
		rcKISSMetrics.TurnKissmetricsOn(metricsOn);
	}

	// a scene object with a component whose inspector fields are set by setup before Awake runs
	public static T Add<T>(string name, Action<T> setup = null, GameObject parent = null) where T : Component
	{
		T c = null;
		Host.Build(() =>
		{
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.parent = parent.transform;
			c = go.AddComponent<T>();
			if (setup != null) setup(c);
		});
		return c;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static GameObject Child(Component parent, string name) { return Child(parent.gameObject, name); }

	// a HUD quad (its mesh and renderer there before any Awake reads them) with a 1x1 placeholder texture, x to the right
	// of its parent, drawn by cam (null: by the camera its HUD manager hands over)
	public static T Hud<T>(GameObject parent, string name, Camera cam = null, float x = 0f) where T : rcHudTexture
	{
		GameObject go = Child(parent, name);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		T t = go.AddComponent<T>();
		t.transform.localPosition = new Vector3(x, 0f, 0f);
		t.m_Texture = new Texture2D(1, 1);
		t.Camera = cam;
		return t;
	}

	public static T Hud<T>(Component parent, string name, Camera cam = null, float x = 0f) where T : rcHudTexture { return Hud<T>(parent.gameObject, name, cam, x); }

	public static TextMesh Text(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Text"));
		return go.AddComponent<TextMesh>();
	}

	public static TextMesh Text(Component parent, string name) { return Text(parent.gameObject, name); }

	// a text that rcString fills with its localised string
	public static rcString Localised(GameObject parent, string name) { return Text(parent, name).gameObject.AddComponent<rcString>(); }

	public static rcString Localised(Component parent, string name) { return Localised(parent.gameObject, name); }

	public static rcHudText HudText(GameObject parent, string name)
	{
		return Text(parent, name).gameObject.AddComponent<rcHudText>();
	}

	public static rcHudText HudText(Component parent, string name) { return HudText(parent.gameObject, name); }

	// the challenge table: display name (a format for the target, default "<type> {0}") and the targets of the three lengths
	public static List<rcChallengeManager.ChallengeDetails> Challenges(int shortTarget, int mediumTarget, int longTarget, string displayName = null, params Challenge[] types)
	{
		if (types.Length == 0)
			types = new[] { Challenge.TRAVEL_TO_X_LOCATION, Challenge.USE_X_TICKETS, Challenge.JUMP_ABOVE_X_OBSTACLES_TOTAL, Challenge.COLLECT_X_SNOWFLAKES_TOTAL,
				Challenge.TRAVEL_X_DISTANCE_TOTAL, Challenge.WIN_X_PRESENT_PICKUPS, Challenge.WIN_X_CHECKPOINT_COURSES, Challenge.FLY_X_TIMES };
		return types.Select(t => new rcChallengeManager.ChallengeDetails { challengeType = t, displayName = displayName ?? t + " {0}",
			shortTarget = shortTarget, mediumTarget = mediumTarget, longTarget = longTarget }).ToList();
	}

	// the journey's levels (RunningGameMainController.levelList), in order
	public static readonly string[] Levels = { "Hastings", "HomeCounties", "LondonSouth", "LondonCentre", "LondonNorth", "Wessex", "Midlands",
		"BlackpoolSouth", "BlackpoolCentre", "BlackpoolNorth", "Yorkshire", "Northumberland", "NewcastleSouth", "NewcastleCentre",
		"NewcastleNorth", "ScottishBorders", "EdinburghSouth", "EdinburghCentre", "NorthSea", "ArcticCircle", "NorthPole" };

	// the HUD's snowflake counter: the count, the increase shown after a pickup, the tickets
	public static rcSnowflakeDisplay SnowflakeDisplay(GameObject parent)
	{
		rcSnowflakeDisplay d = Child(parent, "SnowflakeDisplay").AddComponent<rcSnowflakeDisplay>();
		d.snowflakeText = Text(d, "Count");
		d.increaseDisplay = Child(d, "Increase");
		d.increaseText = Text(d.increaseDisplay, "Text");
		d.TicketDisplay = Child(d, "Tickets");
		d.ticketsText = Text(d.TicketDisplay, "Count");
		d.ticketsIcon = Child(d.TicketDisplay, "Icon");
		return d;
	}

	// a notification display's parts: the container quad holding the standard and the with-icon layouts, their titles,
	// the tick and the challenge icon
	public static rcNotificationDisplay Notifications(rcNotificationDisplay n)
	{
		n.container = Hud<rcHudTexture>(n, "Container");
		n.StandardNotificationContainer = Child(n.container, "Standard");
		n.IconNotificationContainer = Child(n.container, "Icon");
		n.NotificationTitle = HudText(n.StandardNotificationContainer, "Title");
		n.IconNotificationTitle = HudText(n.IconNotificationContainer, "Title");
		n.IconNotificationDesc = HudText(n.IconNotificationContainer, "Description");
		n.notificationTickIcon = Hud<rcHudTexture>(n.IconNotificationContainer, "Tick");
		n.notificationIcon = Hud<rcHudTexture>(n.notificationTickIcon, "ChallengeIcon");
		return n;
	}

	// the new-location banner's parts: its title and one screen a region
	public static rcNewLocationDisplay LocationBanner(rcNewLocationDisplay d)
	{
		d.titleText = HudText(d, "Title");
		d.titleObj = d.titleText.gameObject;
		foreach (FieldInfo f in typeof(rcNewLocationDisplay).GetFields().Where(f => f.Name.EndsWith("Screen") && f.FieldType == typeof(GameObject)))
			f.SetValue(d, Child(d, f.Name));
		return d;
	}

	// the runner level's controller with what its Awake reads: the level list and the gameplay camera (its Start needs the
	// whole level, see Run); enabled false: held still
	public static RunningGameMainController Runner(bool enabled = true)
	{
		Add<Camera>("Main Camera", null, new GameObject("Layer_Gameplay"));
		return Add<RunningGameMainController>("MainController", m =>
		{
			m.enabled = enabled;
			m.levelList = Levels.Select(l => new Level { levelName = l, localisedLevelName = "LOC_" + l }).ToList();
		});
	}

	// a ChallengeIconManager: one HUD texture a challenge icon type, count of them from first
	public static ChallengeIconManager ChallengeIcons(GameObject parent, rcChallengeManager.IconType first, int count, Camera cam = null)
	{
		ChallengeIconManager m = Child(parent, "Icons").AddComponent<ChallengeIconManager>();
		m.ChallengeIconInfo = new List<ChallengeIconManager.IconInfo>();
		for (int i = 0; i < count; i++)
			m.ChallengeIconInfo.Add(new ChallengeIconManager.IconInfo { IconType = first + i, HudTexture = Hud<rcHudTexture>(m, "Icon" + i, cam) });
		return m;
	}

	public static ChallengeIconManager ChallengeIcons(Component parent, rcChallengeManager.IconType first, int count, Camera cam = null) { return ChallengeIcons(parent.gameObject, first, count, cam); }

	// a challenges screen's icons and its three rows: background, its progress bar, title, tick (hidden), skip button and cost
	public static rcFrontEndChallengesScreen ChallengeRows(rcFrontEndChallengesScreen s, ChallengeIconManager icons, Camera cam = null)
	{
		s.ChallengesIconManager = icons;
		s.challengeDisplays = new rcFrontEndChallengeInfo[3];
		for (int i = 0; i < 3; i++)
		{
			rcFrontEndChallengeInfo d = s.challengeDisplays[i] = Child(s, "Challenge" + i).AddComponent<rcFrontEndChallengeInfo>();
			d.backgroundIcon = Hud<rcHudTexture>(d, "Background", cam);
			d.progressBar = Hud<rcHudProgressBar>(d.backgroundIcon, "Bar", cam);
			d.title = HudText(d, "Title");
			d.tickIcon = Hud<rcHudTexture>(d, "Tick", cam);
			d.tickIcon.gameObject.SetActive(false);
			d.skipButton = Hud<rcHudButton>(d, "SkipButton", cam).gameObject;
			d.skipCost = Text(d, "SkipCost");
		}
		return s;
	}

	// a HUD manager: it hands its camera to the HUD elements below it
	public static GameObject HudManager()
	{
		return Add<rcHudManager>("HUD Manager").gameObject;
	}

	// the home screen's buttons
	public static rcFrontEndHomeScreen HomeButtons(rcFrontEndHomeScreen h)
	{
		h.playButton = Hud<rcHudButton>(h, "PlayButton");
		h.mainMenuButton = Hud<rcHudButton>(h, "MainMenuButton");
		h.shopButton = Hud<rcHudButton>(h, "ShopButton");
		return h;
	}

	public static rcFrontEndHomeScreen HomeScreen(GameObject hud)
	{
		return Add<rcFrontEndHomeScreen>("HomeScreen", h => HomeButtons(h), hud);
	}

	// a front-end scene: the front end under a HUD manager, with a ChallengeManager beside it (rcFrontEnd.Prepare finds
	// both by name); screens adds the screens inside the build, so Awake sees their fields
	public static rcFrontEnd FrontEnd(rcFrontEnd.FrontEndUse use, Action<rcFrontEnd> screens)
	{
		rcHudScale.applyFadeChav = use == rcFrontEnd.FrontEndUse.menuScene; // as rcMainDaemon sets it loading the level
		GameObject hud = Add<rcHudManager>("Layer_Built_HUD").gameObject;
		Add<rcChallengeManager>("ChallengeManager", c =>
		{
			c.challengeDetails = Challenges(2, 4, 10, "CURRENCY_UNITS", FrontEndChallenges);
			for (int i = 0; i < FrontEndChallenges.Length; i++)
				c.challengeDetails[i].iconType = (rcChallengeManager.IconType)(i + 1);
		});
		return Add<rcFrontEnd>("FrontEnd", f => { f.frontEndUse = use; screens(f); }, hud);
	}

	// the front ends' challenges: the three a first profile starts with (rcChallengeManager.Init), then others that are ready at once
	public static readonly Challenge[] FrontEndChallenges = { Challenge.TRAVEL_TO_X_LOCATION, Challenge.USE_X_TICKETS, Challenge.JUMP_ABOVE_X_OBSTACLES_TOTAL,
		Challenge.TRAVEL_X_DISTANCE_TOTAL, Challenge.COLLECT_X_SNOWFLAKES_TOTAL, Challenge.FLY_X_TIMES };

	// a front-end screen, its list scrolling if scroller
	public static T FrontEndScreen<T>(rcFrontEnd fe, string name, bool scroller = false) where T : rcFrontEndScreen
	{
		GameObject go = Child(fe, name);
		if (scroller)
			go.AddComponent<rcHudScrollingSelection>().scroller = Child(go, "Scroller");
		return go.AddComponent<T>();
	}

	public static rcFrontEndOptionsScreen OptionsScreen(rcFrontEnd fe)
	{
		var s = fe.optionsScreen = FrontEndScreen<rcFrontEndOptionsScreen>(fe, "Options", true);
		s.frontEndController = fe;
		s.scrollingSelection = s.GetComponent<rcHudScrollingSelection>();
		s.backButton = Hud<rcHudButton>(s, "Back");
		s.soundEffectsButton = Hud<rcHudButton>(s, "Sfx");
		s.soundEffectsText = HudText(s, "SfxText");
		s.musicButton = Hud<rcHudButton>(s, "Music");
		s.musicText = HudText(s, "MusicText");
		s.termsOfUseButton = Hud<rcHudButton>(s, "Terms");
		s.privacyButton = Hud<rcHudButton>(s, "Privacy");
		s.recordMetricsButton = Hud<rcHudButton>(s, "Metrics");
		s.recordMetricsText = HudText(s, "MetricsText");
		s.creditsButton = Hud<rcHudButton>(s, "Credits");
		s.resetGameButton = Hud<rcHudButton>(s, "Reset");
		s.resetGamePrompt = Child(s, "ResetPrompt");
		s.resetYes = Hud<rcHudMultiStateButton>(s.resetGamePrompt, "Yes");
		s.resetNo = Hud<rcHudMultiStateButton>(s.resetGamePrompt, "No", null, 2f);
		return s;
	}

	// a tap as the touch tracker gives it: rcHudButton.Press, or for a multi-state button the hit test
	// the tracker calls; the screen's Update sees the release in the third frame (a multi-state button's in the fourth).
	// A button just shown is drawn first. frames: how frames are run (default Host.RunFrames)
	public static void Tap(rcHudTexture button, Action<int> frames = null)
	{
		frames = frames ?? Host.RunFrames;
		if (button.screenExtent.width <= 0f)
			frames(2);
		bool multiState = button is rcHudMultiStateButton;
		if (multiState)
			Assert.True(rcHudMultiStateButton.HitTest(button.screenExtent.center, 0, TouchPhase.Began));
		else
			((rcHudButton)button).Press();
		frames(multiState ? 4 : 3);
	}

	// a finger down at from, moved to to in the next frame, lifted in the frame after
	public static void Swipe(Vector2 from, Vector2 to)
	{
		Host.Touch(0, from, true);
		Host.Frame();
		Host.Touch(0, to, true);
		Host.Frame();
		Host.Touch(0, to, false);
		Host.Frame();
	}

	// frames until done() holds, at most maxFrames
	public static void Until(Func<bool> done, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !done(); i++) Host.Frame();
		Assert.True(done(), "not reached within " + maxFrames + " frames");
	}

	public static void NoExceptions()
	{
		Assert.DoesNotContain(Log, l => l.Contains("Exception"));
	}

	// The main run scene (EndlessRunnerMain_Baked) as far as the run's code reaches, and the level scenes it streams:
	// "<scene>_Baked" holds "SectionManager_<scene>" with its straight sections in the scene (LevelSectionManagerPreLoaded),
	// so no section AssetBundle is read.
	public class Run
	{
		public RunningGameMainController Main;
		public rcSplineFollower Player;
		public rcPlayerDragger Dragger;
		public rcHUDController Hud;
		public rcFrontEnd FrontEnd;
		public Camera Cam;
		public rcSnowdogNew Dog;
		public rcChallengeManager Challenges;
		public rcLevelControllerRace Race;
		public rcObjectList PresentPatterns, CheckpointPatternsLow, CheckpointPatternsHigh, RacePatterns;
		// the notifications that came on screen during Until, in turn
		public List<string> Shown = new List<string>();

		static readonly Parent[] Parents = { Parent.Hastings, Parent.HomeCounties, Parent.London, Parent.London, Parent.London, Parent.Wessex, Parent.Midlands,
			Parent.Blackpool, Parent.Blackpool, Parent.Blackpool, Parent.Yorkshire, Parent.Northumberland, Parent.Newcastle, Parent.Newcastle,
			Parent.Newcastle, Parent.ScottishBorders, Parent.Edinburgh, Parent.Edinburgh, Parent.NorthSea, Parent.ArcticCircle, Parent.NorthPole };

		// startLevel: "Level0" (the front end) or a journey level; layouts: what the obstacle patterns place on each section
		// (see Layout); streamed: the scene every journey level streams (null: its own "<level>_Baked")
		public static Run Build(string startLevel, string[] layouts = null, Action<Run> setup = null, string streamed = null)
		{
			Run r = new Run();
			// what ran before the run: the saved profile, the system daemon that loads it, analytics started by the home screen
			ProfileManager.Instance().Save();
			rcMainDaemon daemon = rcObjectMgr.gameDaemon;
			Analytics(rcObjectMgr.playerSettings.MetricsEnabled);
			GameObject prefabs = Host.Prefab("Prefabs");
			Host.SetScene("Level0_Baked", () => LevelScene("Level0", LevelSectionManager.SectionType.HIGH));
			foreach (string n in Levels.Append("Run")) { string name = n; Host.SetScene(name + "_Baked", () => LevelScene(name, LevelSectionManager.SectionType.LOW)); }
			Host.SetScene("High_Baked", () => LevelScene("High", LevelSectionManager.SectionType.HIGH, 400f));
			Host.SetScene("Results_Baked", () => new GameObject("ResultsScreen"));
			Host.SetScene("ChartBoost_Baked", () => new GameObject("ChartBoostScene"));
			Host.Build(() =>
			{
				GameObject gameplay = new GameObject("Layer_Gameplay");
				r.Cam = Child(gameplay, "Main Camera").AddComponent<Camera>();
				r.Cam.gameObject.AddComponent<Skybox>();
				new GameObject("Layer_LightsAndFog").AddComponent<Light>();
				Child(GameObject.Find("Layer_LightsAndFog"), "Directional light").AddComponent<Light>();

				// the player rig: the follower with the camera controller, the dragger (which instantiates the snowman) and the roll
				GameObject rig = Child(gameplay, "Snowman");
				r.Player = rig.AddComponent<rcSplineFollower>();
				r.Player.useAutoUpdate = false;
				r.Player.autoReturn = false;
				rcCameraController camera = rig.AddComponent<rcCameraController>();
				rcObstacleObserver observer = rig.AddComponent<rcObstacleObserver>();
				GameObject draggerGo = Child(rig, "Dragger");
				draggerGo.AddComponent<Rigidbody>().isKinematic = true;
				r.Dragger = draggerGo.AddComponent<rcPlayerDragger>();
				r.Dragger.obstacleObserver = observer;
				r.Dragger.gameplayCamera = r.Cam;
				r.Dragger.baseObject = draggerGo.transform;
				r.Dragger.autoAvoid = false;
				r.Dragger.billySnowmanPrefab = SnowmanPrefab(prefabs, "Billy");
				r.Dragger.customSnowmanPrefab = SnowmanPrefab(prefabs, "Custom");
				rcAutoRoll roll = Child(rig, "Roll").AddComponent<rcAutoRoll>();
				roll.dragger = r.Dragger;
				roll.baseObj = rig.transform;
				camera.cam = r.Cam;
				camera.player = r.Dragger;
				camera.obstacleObserver = observer;
				camera.transitionSpline = camera.transitionSplineFrontEnd = Spline(Child(rig, "TransitionSpline"), 280f);

				GameObject snowdog = new GameObject("Snowdog");
				rcSplineFollower dogFollower = snowdog.AddComponent<rcSplineFollower>();
				dogFollower.useAutoUpdate = false;
				dogFollower.autoReturn = false;
				r.Dog = Child(snowdog, "Dog").AddComponent<rcSnowdogNew>();
				r.Dog.player = r.Player;
				r.Dog.thisSplineFollower = dogFollower;
				r.Dog.obstacleObserver = observer;
				r.Dog.snowdogMagnet = Child(r.Dog.gameObject, "Magnet");
				BoxCollider flakes = r.Dog.gameObject.AddComponent<BoxCollider>();
				flakes.isTrigger = true;
				flakes.size = Vector3.one * 10f;
				r.Dog.flakeCollider = flakes;
				r.Dog.dogRenderer = r.Dog.gameObject.AddComponent<MeshRenderer>();
				r.Dog.animator = r.Dog.gameObject.AddComponent<Animator>();

				GameObject mainGo = new GameObject("RunningGameMainController");
				RunningGameMainController m = r.Main = mainGo.AddComponent<RunningGameMainController>();
				m.cam = r.Cam;
				m.startLevel = startLevel;
				m.levelList = LevelList(streamed);
				m.currentLevelInfo = new Level { levelName = "", sceneName = "", followOnLevelNames = new string[0] };
				m.difficultySettings = new[] { Difficulty(15f, 20f, 25f), Difficulty(60f, 25f, 30f) };
				m.motorbikeLevel1Speed = 40;
				m.player = r.Player;
				m.playerSnowdog = dogFollower;
				m.startZ = 0f;
				m.lookAheadDistance = 60f;
				m.snowdogDistanceInFront = 10f;
				m.minGapBetweenPickups = 1f;
				m.totalTransitionTime = 10f;
				m.takeOffTransitionHeight = 10f;
				m.takeOffTransitionTime = 2f;
				m.raceTransSpline = Spline(Child(mainGo, "RaceSpline"), 280f);
				m.raceOppTransSpline = Spline(Child(mainGo, "RaceOpponentSpline"), 300f);
				m.objectCreater = new GameObject("ObjectCreater").AddComponent<rcObjectCreater>();
				m.objectCreater.initialObjects = new rcObjectCreater.ObjectInfo[0];
				m.objectCreater.singleInstanceInitialObjects = new GameObject[0];
				m.collectablePrefabs = Collectables(prefabs);
				r.Dragger.mainController = camera.mainController = r.Dog.mainController = m;

				new GameObject("LevelController_Running").AddComponent<rcLevelControllerLowLevel>();
				new GameObject("LevelController_Vista").AddComponent<rcLevelControllerHighLevel>();
				r.Race = RaceController();
				new GameObject("LevelController_CheckpointHigh").AddComponent<rcLevelControllerCheckpointHigh>();
				new GameObject("LevelController_CheckpointLow").AddComponent<rcLevelControllerCheckpointLow>().maxDuration = 60;
				new GameObject("LevelController_FrontEnd").AddComponent<rcLevelControllerFrontEnd>();
				new GameObject("LevelController_Presents").AddComponent<rcLevelControllerPresents>().maxDuration = 60;

				r.Challenges = new GameObject("ChallengeManager").AddComponent<rcChallengeManager>();
				r.Challenges.challengeDetails = Details();
				r.Challenges.shortReward = 50;
				r.Challenges.mediumReward = 100;
				r.Challenges.longReward = 200;
				Patterns("CelebrationTiles");
				Patterns("ObstaclePatterns").objectList = (layouts ?? new string[0]).Select(l => Layout(prefabs, l)).ToArray();
				r.RacePatterns = Patterns("RacePatterns");
				r.CheckpointPatternsHigh = Patterns("CheckpointPatternsHigh");
				r.CheckpointPatternsLow = Patterns("CheckpointPatternsLow");
				r.PresentPatterns = Patterns("PresentPatternsLow");
				new GameObject("Fog_setter").AddComponent<rcFogSetter>();
				new GameObject("ObstacleDictionary").AddComponent<rcObstacleDictionary>().obstacleInfo = new List<rcObstacleDictionary.ObstacleDictionaryInfo> {
					new rcObstacleDictionary.ObstacleDictionaryInfo { scene = rcSectionInfo.SectionScene.urban, lrPos = rcObstacleDictionary.ObstacleLRPos.centre,
						height = rcObstacleDictionary.ObstacleHeight.bottom, objects = new List<GameObject> { Rock(prefabs) } } };

				r.Hud = BuildHud();
				m.newLocationDisplay = r.Hud.newLocationDisplay;

				// the front end that B2 plays in: only its map screen (awake, then hidden as rcFrontEnd hides its screens) and a home screen
				GameObject fe = Child(new GameObject("Layer_Built_HUD"), "FrontEnd");
				r.FrontEnd = fe.AddComponent<rcFrontEnd>();
				r.FrontEnd.homeScreen = Child(fe, "Home").AddComponent<rcFrontEndScreen>();
				new GameObject("Map").AddComponent<rcFrontEndMapScreen>();
				if (setup != null) setup(r);
			});
			GameObject.Find("Map").SetActive(false);
			return r;
		}

		// frames (at most maxSeconds of game time) until done() holds; notes each notification that comes on screen
		public bool Until(Func<bool> done, float maxSeconds = 30f)
		{
			for (float end = Time.time + maxSeconds; Time.time < end;)
			{
				Host.Frame();
				rcBaseNotification n = rcNotificationDisplay.CurrentNotification;
				if (n != null && (Shown.Count == 0 || Shown[Shown.Count - 1] != n.Title)) Shown.Add(n.Title);
				if (done()) return true;
			}
			return false;
		}

		public void Seconds(float seconds) { Until(() => false, seconds); }

		// a quick finger stroke across the middle of the screen (dx pixels; positive is to the right)
		public void Swipe(float dx)
		{
			Vector2 from = new Vector2(Screen.width / 2, Screen.height / 2);
			Scene.Swipe(from, from + new Vector2(dx, 0));
		}

		// the run logged no script exception apart from the shader bundle (StreamingAssets content that cannot exist here)
		public void NoErrors()
		{
			Assert.DoesNotContain(Log, l => l.StartsWith("Error") && l.Contains("Exception") && !l.Contains("LoadShaderAssetBundle"));
		}

		public Level Level(string name) { return Main.levelList.Find(l => l.levelName == name); }

		// after the level "after" (which then lasts its 10 s minimum) comes "<after>Event" of the given type, then the level that followed "after"
		public Level Event(string after, LevelType type, string scene = "Run")
		{
			Level a = Level(after);
			Level e = new Level { levelName = after + "Event", localisedLevelName = after + "Event", sceneName = scene, levelType = type, durationSecs = 120,
				followOnLevelNames = a.followOnLevelNames, fogAndSkyAssetBundle = "", fogAndSkyAssetBundlePostEvent = "", eventLevelName = "", reachedLevelName = "" };
			a.followOnLevelNames = new[] { e.levelName };
			a.durationSecs = 10;
			Main.levelList.Add(e);
			return e;
		}

		// an obstacle layout prefab for a pattern list: a trail of count items along the section's spline (from..to of it,
		// x metres right of the centre lane), then the given further trails; patterns null: a trail for another layout
		public T Trail<T>(rcObjectList patterns, int count, float from = 0.1f, float to = 0.9f, float x = 0f, params rcItemTrail[] more) where T : rcItemTrail
		{
			GameObject p = Host.Prefab("Layout_" + typeof(T).Name);
			T trail = ItemTrail<T>(Host.Prefab("Trail", p), count, from, to);
			trail.gridDisplacement = new Vector2(x, 0);
			if (patterns == null) return trail;
			foreach (rcItemTrail t in more) t.transform.parent = p.transform;
			rcObstacleLayout layout = EmptyLayout(p, 1);
			layout.cachedItemPatterns.Add(trail);
			layout.cachedItemPatterns.AddRange(more);
			patterns.objectList = patterns.objectList.Append(p).ToArray();
			return trail;
		}

		// the challenge table: display name (a format for the target), targets for the three lengths
		public static List<rcChallengeManager.ChallengeDetails> Details()
		{
			List<rcChallengeManager.ChallengeDetails> d = Scene.Challenges(1, 3, 10);
			d[0].altTargetText = new List<string> { "next location", "second location", "third location" };
			return d;
		}

		static RunningGameMainController.DifficultyInfo Difficulty(float duration, float start, float end)
		{
			return new RunningGameMainController.DifficultyInfo { durationSecs = duration, startSpeed = start, endSpeed = end };
		}

		// Level0 (the front end's backdrop) and the journey; each level follows on to the next
		static List<Level> LevelList(string streamed)
		{
			List<Level> l = new List<Level>();
			// the fog and sky bundles are left blank: no AssetBundle can be read here
			l.Add(new Level { levelName = "Level0", localisedLevelName = "LOC_LEVEL0", reachedLevelName = "", sceneName = "Level0", levelType = LevelType.FrontEnd, durationSecs = 20,
				eventLevelName = "", fogAndSkyAssetBundle = "", fogAndSkyAssetBundlePostEvent = "", followOnLevelNames = new[] { "Hastings" } });
			for (int i = 0; i < Levels.Length; i++)
				l.Add(new Level { levelName = Levels[i], localisedLevelName = "LOC_" + Levels[i].ToUpper(), reachedLevelName = "", sceneName = streamed ?? Levels[i],
					levelType = LevelType.Running, durationSecs = 20, canStartAt = true, parentLevel = Parents[i], eventLevelName = "", fogAndSkyAssetBundle = "",
					fogAndSkyAssetBundlePostEvent = "", followOnLevelNames = new[] { Levels[Math.Min(i + 1, Levels.Length - 1)] } });
			return l;
		}

		// the race against the other snowman: the speed-ups needed in each level, and the other snowman's rig
		static rcLevelControllerRace RaceController()
		{
			rcLevelControllerRace race = new GameObject("LevelController_Race").AddComponent<rcLevelControllerRace>();
			race.powerups = new rcPowerupTrail[0];
			race.speedDampenAmount = -10f;
			race.speedUpsNeeded = new[] { 2, 2, 2, 2, 2, 2, 2 };
			GameObject other = new GameObject("OtherSnowman");
			race.botFollower = other.AddComponent<rcSplineFollower>();
			race.botFollower.useAutoUpdate = false;
			race.OtherSnowman = other.AddComponent<rcTurnOffRenderers>();
			race.CircleLayer = Child(other, "Circle");
			race.modelLayer = Child(race.CircleLayer, "Model");
			race.modelLayer.AddComponent<MeshRenderer>();
			race.blankSnowmanAnimator = race.modelLayer.AddComponent<Animator>();
			race.costumeSelecter = Child(race.modelLayer, "Costumes").AddComponent<rcRaceCostumeSelecter>();
			race.costumeSelecter.costumeLocations = new rcRaceCostumeSelecter.CostumeLocation[0];
			return race;
		}

		static rcObjectList Patterns(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<rcObstaclePatternsList>();
			rcObjectList list = go.AddComponent<rcObjectList>();
			list.objectList = new GameObject[0];
			return list;
		}

		// a level scene: the geometry layer and its section manager holding six straight sections, each with a tap-only
		// snowflake off the track, up to the right
		public static void LevelScene(string name, LevelSectionManager.SectionType type, float length = 100f)
		{
			GameObject layer = new GameObject("Layer_Geometry_" + name);
			LevelSectionManagerPreLoaded mgr = Child(layer, "SectionManager_" + name).AddComponent<LevelSectionManagerPreLoaded>();
			mgr.sectionType = type;
			mgr.assetBundles = new List<LevelSectionManager.AssetBundleWithTime>();
			mgr.sectionNames = new List<string>();
			mgr.sections = new List<GameObject>();
			for (int i = 0; i < 6; i++)
			{
				GameObject section = Child(mgr.gameObject, name + "_s_" + i);
				rcSectionInfo info = Child(section, "Info").AddComponent<rcSectionInfo>();
				info.sectionLengthZ = length;
				info.sectionType = rcSectionInfo.SectionTypes.straight;
				info.gameplaySpline = Spline(Child(section, "Spline"), length);
				GameObject tapFlakes = Child(section, "TapFlakes");
				tapFlakes.AddComponent<rcTapSnowflakes>();
				Child(tapFlakes, "Position").AddComponent<rcTapSnowflakePosition>().transform.localPosition = new Vector3(6f, 3f, 50f);
				mgr.sections.Add(section);
				mgr.sectionNames.Add(section.name);
				section.SetActive(false);
			}
		}

		// a straight baked spline along +z, a point every half metre
		static rcSpline Spline(GameObject go, float length)
		{
			rcSpline s = go.AddComponent<rcSpline>();
			int n = (int)(length / 0.5f) + 1;
			s.AllocatePoints(n, rcSplineBaked.DataFlags.Pos | rcSplineBaked.DataFlags.Tangent | rcSplineBaked.DataFlags.Rotation);
			for (int i = 0; i < n; i++)
			{
				s._dataPoints_Pos[i] = new Vector3(0f, 0f, i * 0.5f);
				s._dataPoints_Tangent[i] = new Vector3(0f, 0f, 1f);
				s._dataPoints_Rotation[i] = Quaternion.identity;
			}
			s.numDataPoints = n;
			s.lastLinkLength = 0.5f;
			s.splineLength = length;
			return s;
		}

		// the snowman the dragger instantiates: a model with its animator, centre marker and run collider (layer 11), and the bike
		static GameObject SnowmanPrefab(GameObject prefabs, string name)
		{
			GameObject p = Host.Prefab(name, prefabs);
			rcSnowmanController c = p.AddComponent<rcSnowmanController>();
			c.snowmanModel = Host.Prefab("Model", p);
			c.snowmanModel.AddComponent<rcTurnOffRenderers>();
			c.snowmanModel.AddComponent<MeshRenderer>();
			Host.Prefab("Rig", c.snowmanModel).AddComponent<Animator>();
			Host.Prefab("Centre", c.snowmanModel).AddComponent<rcCentrePos>();
			GameObject run = Host.Prefab("RunCollider", c.snowmanModel);
			run.layer = 11;
			BoxCollider box = run.AddComponent<BoxCollider>();
			box.isTrigger = true;
			GameObject tap = Host.Prefab("TapCollider", c.snowmanModel);
			tap.AddComponent<rcSnowmanSectionTap>().sectionType = name == "Billy" ? rcSnowmanSectionTap.SnowmanSection.billy : rcSnowmanSectionTap.SnowmanSection.snowman;
			BoxCollider tapBox = tap.AddComponent<BoxCollider>();
			tapBox.size = new Vector3(1f, 2f, 1f);
			tapBox.enabled = false;
			c.snowmanRunColliders = new Collider[] { box };
			c.snowmanTapColliders = new Collider[] { tapBox };
			c.bikeModel = Host.Prefab("Bike", p);
			c.bikeModel.AddComponent<Animator>();
			Host.Prefab("BikeCentre", c.bikeModel).AddComponent<rcCentrePos>();
			c.bikeSnowtrail = new ParticleSystem[0];
			c.bikeSputter = new ParticleSystem[0];
			c.speedTrail = new ParticleSystem[0];
			c.headObjectInfo = new List<rcSnowmanController.CostumeInfoHeadItem>();
			c.faceObjectInfo = new List<rcSnowmanController.CostumeInfoFaceItem>();
			c.neckObjectInfo = new List<rcSnowmanController.CostumeInfoNeckItem>();
			c.chestObjectInfo = new List<rcSnowmanController.CostumeInfoChestItem>();
			c.waistObjectInfo = new List<rcSnowmanController.CostumeInfoWaistItem>();
			return p;
		}

		// an item trail of count items along from..to of its section's spline
		static T ItemTrail<T>(GameObject go, int count, float from, float to) where T : rcItemTrail
		{
			T trail = go.AddComponent<T>();
			trail.items = new List<GameObject>();
			trail.numberInTrail = count;
			trail.startingDistance = from;
			trail.endingDistance = to;
			trail.gridExpansionPositive = Vector2.one;
			return trail;
		}

		static rcObstacleLayout EmptyLayout(GameObject p, int difficulty)
		{
			rcObstacleLayout l = p.AddComponent<rcObstacleLayout>();
			l.difficulityLevel = difficulty;
			l.cachedGroundObstacles = new List<rcGroundObstacle>();
			l.cachedItemPatterns = new List<rcItemPattern>();
			l.cachedBikeObstacles = new List<rcBikeObstacle>();
			l.cachedSnowdogObstacles = new List<rcSnowdogObstacle>();
			l.cachedGoldenSnowflakeObstacles = new List<rcGoldenSnowflakeObstacle>();
			return l;
		}

		// an obstacle pattern for straight sections, "kind+kind@difficulty": "flakes" (a trail of five in the centre lane
		// from 20% to 80%), "obstacle" (a ground obstacle in the centre lane at 60 m), "speed", "slow" (a race cube in the
		// centre at 50 m), "golden", "bike", "dog" (pickups in the centre at 20, 40 and 70 m)
		static GameObject Layout(GameObject prefabs, string spec)
		{
			string[] parts = spec.Split('@');
			GameObject p = Host.Prefab("Layout_" + spec, prefabs);
			rcObstacleLayout l = EmptyLayout(p, parts.Length > 1 ? int.Parse(parts[1]) : 1);
			foreach (string kind in parts[0].Split('+'))
			{
				GameObject at = Host.Prefab(kind, p);
				at.transform.localPosition = new Vector3(0f, 0f, kind == "obstacle" ? 60f : kind == "golden" ? 20f : kind == "bike" ? 40f : 70f);
				switch (kind)
				{
					case "flakes":
						l.cachedItemPatterns.Add(ItemTrail<rcSnowflakeTrail>(at, 5, 0.2f, 0.8f));
						break;
					case "obstacle":
						rcGroundObstacle g = at.AddComponent<rcGroundObstacle>();
						g.objectLRPos = rcObstacleDictionary.ObstacleLRPos.centre;
						g.size = new Vector3(2f, 2f, 1f);
						l.cachedGroundObstacles.Add(g);
						break;
					case "speed":
					case "slow":
						rcPowerupTrail cubes = ItemTrail<rcPowerupTrail>(at, 1, 0.5f, 0.6f);
						cubes.powerType = kind == "speed" ? rcPowerupTrail.PowerUpType.speed : rcPowerupTrail.PowerUpType.slow;
						l.cachedItemPatterns.Add(cubes);
						break;
					case "bike": l.cachedBikeObstacles.Add(at.AddComponent<rcBikeObstacle>()); break;
					case "dog": l.cachedSnowdogObstacles.Add(at.AddComponent<rcSnowdogObstacle>()); break;
					case "golden": l.cachedGoldenSnowflakeObstacles.Add(at.AddComponent<rcGoldenSnowflakeObstacle>()); break;
				}
			}
			return p;
		}

		// a pickup prefab: its script, a trigger box (hoops 4 x 4, flying away when missed) and a renderer
		static T Pickup<T>(GameObject prefabs, string name, List<GameObject> into) where T : Component
		{
			GameObject p = Host.Prefab(name, prefabs);
			T c = p.AddComponent<T>();
			BoxCollider box = p.AddComponent<BoxCollider>();
			box.isTrigger = true;
			p.AddComponent<MeshFilter>();
			p.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
			if (c is rcCheckpointLow)
			{
				box.size = new Vector3(4, 4, 1);
				((rcCheckpointLow)(object)c).checkpointFlyAwayAnimCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 20));
			}
			into.Add(p);
			return c;
		}

		static RunningGameMainController.CollectablePrefabs Collectables(GameObject prefabs)
		{
			RunningGameMainController.CollectablePrefabs c = new RunningGameMainController.CollectablePrefabs();
			foreach (var f in typeof(RunningGameMainController.CollectablePrefabs).GetFields()) f.SetValue(c, new List<GameObject>());
			GameObject flake = Host.Prefab("Snowflake", prefabs);
			rcSnowflakePickup pickup = flake.AddComponent<rcSnowflakePickup>();
			flake.AddComponent<BoxCollider>().isTrigger = true;
			pickup.realSnowflake = Host.Prefab("Flake", flake);
			pickup.realSnowflake.AddComponent<MeshFilter>();
			pickup.realSnowflake.AddComponent<MeshRenderer>();
			c.snowflakePrefabs.Add(flake);
			rcMotorbikeTrigger bike = Pickup<rcMotorbikeTrigger>(prefabs, "Motorbike", c.bikePrefabs);
			bike.bikeModel = bike.renderer;
			bike.beacon = Host.Prefab("Beacon", bike.gameObject);
			rcSnowdog dog = Pickup<rcSnowdog>(prefabs, "SnowdogPickup", c.dogPrefabs);
			dog.dogModel = dog.renderer;
			dog.beacon = Host.Prefab("Beacon", dog.gameObject);
			Pickup<rcGoldenSnowflake>(prefabs, "GoldenSnowflake", c.goldenSnowflakePrefabs);
			rcTapSnowflake tap = Pickup<rcTapSnowflake>(prefabs, "TapSnowflake", c.tapSnowflakePrefabs);
			tap.snowflakeObject = Host.Prefab("Flake", tap.gameObject);
			tap.snowflakeObject.AddComponent<MeshRenderer>();
			Pickup<rcPowerupSpeed>(prefabs, "SpeedUp", c.raceSpeedupPrefabs);
			rcPowerupSlow slow = Pickup<rcPowerupSlow>(prefabs, "SlowDown", c.raceSlowdownPrefabs);
			slow.animator = slow.gameObject.AddComponent<Animator>();
			Pickup<rcPresent>(prefabs, "Present", c.presentPrefabs);
			Pickup<rcPresent>(prefabs, "BigPresent", c.endPresentPrefabs);
			Pickup<rcCheckpointLow>(prefabs, "Hoop", c.checkpointLowPrefabs);
			Pickup<rcCheckpointLow>(prefabs, "GoldHoop", c.checkpointLowFinalPrefabs);
			Pickup<rcCheckpointHigh>(prefabs, "HighHoop", c.checkpointHighPrefabs);
			Pickup<rcCheckpointHigh>(prefabs, "GoldHighHoop", c.checkpointHighFinalPrefabs);
			return c;
		}

		// the obstacle the dictionary hands to a centre ground obstacle of its size
		static GameObject Rock(GameObject prefabs)
		{
			GameObject obstacle = Host.Prefab("Rock", prefabs);
			rcObstacleInfo info = obstacle.AddComponent<rcObstacleInfo>();
			info.xSize = 2f; info.ySize = 2f; info.zSize = 1f;
			info.crashSound = rcObstacleInfo.CrashSound.TREE;
			BoxCollider box = obstacle.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(2f, 2f, 1f);
			obstacle.AddComponent<MeshFilter>();
			obstacle.AddComponent<MeshRenderer>();
			return obstacle;
		}

		// rcHUDController and its displays; widgets are drawn by the HUD camera
		static rcHUDController BuildHud()
		{
			GameObject root = Child(new GameObject("Layer_HUD"), "HUD Manager");
			root.AddComponent<rcHudManager>();
			rcHUDController hud = root.AddComponent<rcHUDController>();
			Func<string, GameObject, rcHudTexture> tex = (n, p) => Hud<rcHudTexture>(p, n);
			// buttons off to the right of the screen, where no swipe of the run starts
			Func<string, GameObject, rcHudButton> button = (n, p) => Hud<rcHudButton>(p, n, null, 3f);

			rcDistanceDisplay distance = Child(root, "DistanceDisplay").AddComponent<rcDistanceDisplay>();
			distance.text = Text(distance, "Text");
			distance.container = tex("Container", distance.gameObject);
			distance.textPoint3Chars = Child(distance, "P3");
			distance.textPoint4Chars = Child(distance, "P4");
			distance.textPoint5Chars = Child(distance, "P5");
			distance.textPoint6Chars = Child(distance, "P6");
			distance.milesText = Child(distance, "Miles");
			hud.distanceDisplay = distance;

			hud.snowflakeDisplay = SnowflakeDisplay(root);

			hud.newLocationDisplay = LocationBanner(Child(root, "NewLocationDisplay").AddComponent<rcNewLocationDisplay>());

			rcNotificationDisplay notes = Notifications(Child(root, "NotificationDisplay").AddComponent<rcNotificationDisplay>());
			// the HUD's challenge icons, shared by the notifications and the challenges screen
			notes.ChallengeIconManager = ChallengeIcons(root, rcChallengeManager.IconType.NONE, 1);

			rcPauseDisplay pause = Child(root, "PauseDisplay").AddComponent<rcPauseDisplay>();
			pause.pauseButton = button("PauseButton", pause.gameObject);
			pause.pauseScreen = Child(pause, "PauseScreen");
			pause.pauseMenu = Child(pause.pauseScreen, "PauseMenu");
			pause.challengesSection = Child(pause.pauseScreen, "Challenges");
			ChallengeRows(Child(pause.challengesSection, "ChallengesScreen").AddComponent<rcFrontEndChallengesScreen>(), notes.ChallengeIconManager);
			pause.resumeButton = button("Resume", pause.pauseMenu);
			pause.challengesButton = button("ChallengesButton", pause.pauseMenu);
			pause.exitButton = button("Exit", pause.pauseMenu);
			pause.backButton = button("Back", pause.pauseScreen);
			pause.notificationDisplay = notes;
			hud.pauseDisplay = pause;

			rcRespawnDisplay respawn = Child(root, "RespawnDisplay").AddComponent<rcRespawnDisplay>();
			respawn.respawnText = Localised(respawn, "RespawnText").GetComponent<TextMesh>();
			respawn.continueDisplay = Child(respawn, "Continue");
			respawn.countInDisplay = Child(respawn, "CountIn");
			respawn.countIn1 = tex("1", respawn.countInDisplay);
			respawn.countIn2 = tex("2", respawn.countInDisplay);
			respawn.countIn3 = tex("3", respawn.countInDisplay);
			respawn.progressBar = Child(respawn.continueDisplay, "Progress").AddComponent<rcProgressBar>();
			respawn.progressBar.Snowman = Child(respawn.progressBar, "Snowman");
			respawn.progressBar.ProgressBarBackground = tex("Background", respawn.progressBar.gameObject);
			respawn.progressBar.ProgressBar = tex("Bar", respawn.progressBar.gameObject);
			respawn.yesButton = button("Yes", respawn.continueDisplay);
			respawn.noButton = button("No", respawn.continueDisplay);
			respawn.noText = HudText(respawn.noButton, "NoText");
			respawn.lives = new List<rcHudTexture>();
			respawn.deads = new List<rcHudTexture>();
			for (int i = 0; i < 3; i++) { respawn.lives.Add(tex("Life" + i, respawn.continueDisplay)); respawn.deads.Add(tex("Dead" + i, respawn.continueDisplay)); }
			respawn.firstTimeText = Localised(respawn.continueDisplay, "FirstTime");
			hud.respawnDisplay = respawn;

			// the presents' and the hoops' counters, shown by their level controllers
			hud.presentsDisplay = Child(root, "PresentsDisplay").AddComponent<rcPresentsDisplay>();
			hud.presentsDisplay.text = Text(hud.presentsDisplay, "Text");
			hud.presentsDisplay.gameObject.SetActive(false);
			hud.checkpointsDisplay = Child(root, "CheckpointsDisplay").AddComponent<rcPresentsDisplay>();
			hud.checkpointsDisplay.text = Text(hud.checkpointsDisplay, "Text");
			hud.checkpointsDisplay.gameObject.SetActive(false);
			return hud;
		}
	}
}
