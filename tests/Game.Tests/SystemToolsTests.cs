/*
 * Scene-level tests for the game's system services: level switching through the daemon's curtain
 * and loading screen, saving on pause and quit, pooled event audio, notifications and the location
 * banner, the analytics session, splash screens, hardware-dependent loading, debug menu hooks,
 * mouse input off the device, the leak checker and the test menus. Each test builds its objects
 * through Scene and the helpers at the bottom, advances frames with Host.Frame or Host.RunFrames,
 * and then reads state. Most tests finish with NoErrors, which fails on any logged line beginning
 * "Error: ".
 */
using System;
using UnityEngine;
using Xunit;
using static Scene;
using Object = UnityEngine.Object;

public class SystemToolsTests
{
	[Fact]
	public void A3_UnloadDropsTheLevelBehindTheCurtainAndLoadsTheNext()
	{
		rcGameDaemon daemon = MainScene();
		PlayerSettings settings = rcObjectMgr.playerSettings;
		settings.FinishedLoading = true; // the runner's controller set it when the first level was placed
		GameObject oldLevel = new GameObject("Layer_Built_HUD");
		Time.timeScale = 0f; // left paused by the level
		// Registers what loading MainMenu_Baked builds, so the end of the load can be checked by
		// finding MainMenuScene.
		Host.SetScene("MainMenu_Baked", () => new GameObject("MainMenuScene"));
		// Set before the unload, so the final SavedSnowflakes shows that 77 reached the profile
		// file by the end of the switch.
		settings.TotalSnowflakeCount = 77;

		daemon.LevelToLoad = "MainMenu_Baked";
		// Requests a loading screen that the daemon removes itself, with a fade.
		daemon.UnloadLevel(true, true, false);
		Assert.True(daemon.LevelLoadInProgress);
		bool curtainWentDown = false, loadingScreenShown = false;
		// Steps at most 300 frames and stops as soon as the load flag clears. The flags are OR-ed
		// each frame because the curtain and the screen are only up for part of the switch.
		for (int i = 0; i < 300 && daemon.LevelLoadInProgress; i++)
		{
			Host.Frame();
			curtainWentDown |= rcObjectMgr.fade.CurtainDown;
			loadingScreenShown |= daemon.loadingScreen.activeSelf;
		}

		Assert.False(daemon.LevelLoadInProgress);
		Assert.True(curtainWentDown);
		Assert.True(loadingScreenShown);
		// Unity's overloaded == is true for a destroyed object, so this checks that the old level
		// was destroyed, which Assert.Null would not.
		Assert.True(oldLevel == null);
		Assert.NotNull(GameObject.Find("MainMenuScene"));
		Assert.True(ProfileManager.Instance() != null);
		// The pause the old level left behind is undone by the switch.
		Assert.Equal(1f, Time.timeScale);
		Assert.True(rcHudScale.applyFadeChav);
		// The loop above stops when the load flag clears, not when the curtain lifts, so 30 more
		// frames pass before the screen and curtain are checked.
		Host.RunFrames(30);
		Assert.False(daemon.loadingScreen.activeSelf);
		Assert.False(rcObjectMgr.fade.CurtainDown);
		Assert.False(rcObjectMgr.fade.IsFadingUp);
		Assert.Equal(77, SavedSnowflakes());
		NoErrors();
	}

	// UnloadLevel(loadingScreen, removeLoadingScreen, dontFade): what the curtain and the loading screen do
	[Theory]
	[InlineData(false, true, false, true, false, false)]  // curtain only
	[InlineData(true, false, false, true, true, true)]    // the caller removes the loading screen itself
	[InlineData(false, true, true, false, false, false)]  // no fade at all
	public void A3_UnloadFlagsChooseCurtainAndLoadingScreen(bool loadingScreen, bool remove, bool dontFade, bool curtain, bool screen, bool screenAtEnd)
	{
		// In the rows: with no loading screen requested, only the curtain drops. With one the
		// caller must remove, the screen is still active after 120 frames. With dontFade nothing
		// shows, yet the old level is still destroyed.
		rcGameDaemon daemon = MainScene();
		rcObjectMgr.playerSettings.FinishedLoading = true;
		GameObject oldLevel = new GameObject("Level");

		daemon.LevelToLoad = "ChartBoost_Baked";
		daemon.UnloadLevel(loadingScreen, remove, dontFade);
		bool curtainWentDown = false, loadingScreenShown = false;
		// A fixed 120 frames that does not stop at the end of the load, so the curtain has time to
		// lift before CurtainDown is checked.
		for (int i = 0; i < 120; i++)
		{
			Host.Frame();
			curtainWentDown |= rcObjectMgr.fade.CurtainDown;
			loadingScreenShown |= daemon.loadingScreen.activeSelf;
		}

		Assert.False(daemon.LevelLoadInProgress);
		Assert.True(oldLevel == null);
		Assert.Equal(curtain, curtainWentDown);
		Assert.Equal(screen, loadingScreenShown);
		Assert.Equal(screenAtEnd, daemon.loadingScreen.activeSelf);
		Assert.False(rcObjectMgr.fade.CurtainDown);
	}

	[Fact]
	public void A3_TheLoadWaitsBehindTheLoadingScreenUntilThePlayerSettingsHaveLoaded()
	{
		rcGameDaemon daemon = MainScene();
		Host.SetScene("Results_Baked", () => new GameObject("ResultsScene"));

		daemon.LevelToLoad = "Results_Baked";
		daemon.UnloadLevel(true, true, false);
		// FinishedLoading is never set in this test, so after 150 frames the new scene is built
		// but the load stays in progress behind the screen.
		Host.RunFrames(150);

		Assert.NotNull(GameObject.Find("ResultsScene"));
		Assert.True(daemon.LevelLoadInProgress);
		Assert.True(daemon.loadingScreen.activeSelf);

		// Setting the flag releases the wait, and 60 frames then finish the load and take the
		// screen down.
		rcObjectMgr.playerSettings.FinishedLoading = true;
		Host.RunFrames(60);
		Assert.False(daemon.LevelLoadInProgress);
		Assert.False(daemon.loadingScreen.activeSelf);
	}

	[Fact]
	public void A5_BackGoesToTheAdsPluginPauseSilencesAndSavesQuitSaves()
	{
		MainScene();
		PlayerSettings settings = rcObjectMgr.playerSettings;
		Host.PressKey(KeyCode.Escape);
		Host.Frame();
		Host.ReleaseKey(KeyCode.Escape);
		Assert.False(Host.QuitRequested); // no ad is open, so the back press changes nothing
		Runner();
		settings.TotalSnowflakeCount = 321;

		// Pausing both silences all audio and writes the profile, which SavedSnowflakes reads back
		// from the file.
		Host.ApplicationPause(true);
		Assert.True(AudioListener.pause);
		Assert.Equal(321, SavedSnowflakes());

		Host.ApplicationPause(false);
		Assert.False(AudioListener.pause);
		settings.TotalSnowflakeCount = 654;
		// Changed after the pause save, so 654 on file can only have come from the quit.
		Host.ApplicationQuit();
		Assert.Equal(654, SavedSnowflakes());
		NoErrors();
	}

	[Fact]
	public void A6_MusicAndSoundEffectsPlayOnPooledSourcesAndFollowTheSettings()
	{
		PlayerSettings settings = Scene.Profile();
		// Two event assets: 60 s of music that keeps playing through the test, and a half-second
		// counter effect.
		Sound("ID_Event_Music_FrontEnd", 60f);
		Sound("ID_Event_SFX_Counter_Up", 0.5f);
		Host.Frame();
		rcEventMgr events = rcObjectMgr.eventMgr;

		rcActionList music = events.FireType("ID_Event_Music_FrontEnd", rcAction.AudioType.Music, false); // as the runner starts its music
		settings.TotalSnowflakeCount += 10; // a bonus plays the counter sound
		Host.Frame();
		AudioSource[] sources = events.GetComponents<AudioSource>();
		// Sources are pooled on the event manager in the order fired, music first and the effect
		// second; a source not playing would show as "idle".
		Assert.Equal(new[] { "ID_Event_Music_FrontEnd", "ID_Event_SFX_Counter_Up" }, Array.ConvertAll(sources, a => a.isPlaying ? a.clip.name : "idle"));
		Assert.Equal(2, events.currentAudioActions.Count);

		// Turning effects off stops the playing effect at once, before any frame, and leaves the
		// music playing.
		settings.SoundEffectsEnabled = false;
		Assert.False(sources[1].isPlaying);
		Assert.True(sources[0].isPlaying);
		// Another bonus while effects are off starts nothing.
		settings.TotalSnowflakeCount += 10;
		Host.Frame();
		Assert.False(sources[1].isPlaying);
		Assert.Single(events.currentAudioActions); // the stopped effect is dropped, the music stays listed

		settings.MusicEnabled = false;
		Assert.False(sources[0].isPlaying);
		// Thirty frames check that the paused music is not pruned the way the stopped effect was.
		Host.RunFrames(30);
		Assert.Same(music.actions[0], Assert.Single(events.currentAudioActions)); // paused music is kept to be resumed
		NoErrors();
	}

	// an event with no asset, or an effect while effects are off: nothing plays and the caller gets null
	[Theory]
	[InlineData("ID_Event_SFX_Not_There", true)]
	[InlineData("ID_Event_SFX_Tap_Screen", false)]
	public void A6_AnEventThatCannotPlayGivesNull(string id, bool effectsOn)
	{
		PlayerSettings settings = Scene.Profile();
		Sound("ID_Event_SFX_Tap_Screen", 0.2f);
		Host.Frame();
		// The tap asset exists in both rows: the first fires an id with no asset while effects are
		// on, and the second fires the tap while effects are off.
		settings.SoundEffectsEnabled = effectsOn;

		Assert.Null(rcObjectMgr.eventMgr.Fire(id, rcAction.AudioType.SFX, true));
		Assert.DoesNotContain(rcObjectMgr.eventMgr.GetComponents<AudioSource>(), a => a.isPlaying);
	}

	[Fact]
	public void A6_OneObjectPlaysAtMostEightSoundsAtOnce()
	{
		Scene.Profile();
		// A 2 s clip, so no tap finishes within the test and every source stays busy.
		Sound("ID_Event_SFX_Tap_Screen", 2f);
		Host.Frame();

		// Nine taps against eight sources: all nine actions are listed, but the ninth, at index 8,
		// gets no source.
		for (int i = 0; i < 9; i++)
			rcObjectMgr.eventMgr.FireTap();

		AudioSource[] sources = rcObjectMgr.eventMgr.GetComponents<AudioSource>();
		Assert.Equal(8, sources.Length);
		Assert.All(sources, a => Assert.True(a.isPlaying));
		Assert.Null(rcObjectMgr.eventMgr.currentAudioActions[8].currentSrc);
	}

	[Fact]
	public void A7_FirstArrivalShowsTheUnlockNotificationAndTheLocationBanner()
	{
		Scene.Profile();
		GameObject hud = HudManager();
		rcNotificationDisplay display = Notifications(hud);
		rcNewLocationDisplay banner = LocationBanner(hud);
		Host.Frame();

		banner.EnterNewLocation("Hastings", "LOC_HASTINGS", true); // as the runner calls it on reaching a region first
		// The notification is queued at once but only shown after frames run.
		Assert.Equal(1, rcNotificationDisplay.CountNotificationsInStack());
		Host.RunFrames(30);
		Assert.Equal("New start place unlocked!", rcNotificationDisplay.CurrentNotification.Title);
		Assert.Equal("New start place unlocked!", display.NotificationTitle.GetComponent<TextMesh>().text);
		Assert.True(display.StandardNotificationContainer.activeSelf);
		Assert.True(banner.hastingsScreen.activeSelf);
		Assert.False(banner.northPoleScreen.activeSelf);
		Assert.True(banner.onScreen);
		// The banner has slid to the 0.5 target set in LocationBanner.
		Assert.Equal(0.5f, banner.offsetFromAnchor.x);

		// After 180 more frames the notification has left the stack, its container is back at y 0
		// and the banner is back at -1.
		Host.RunFrames(180);
		Assert.Equal(0, rcNotificationDisplay.CountNotificationsInStack());
		Assert.Null(rcNotificationDisplay.CurrentNotification);
		Assert.Equal(0f, display.container.offsetFromAnchor.y);
		Assert.False(banner.onScreen);
		Assert.Equal(-1f, banner.offsetFromAnchor.x);
		NoErrors();
	}

	[Fact]
	public void A7_TheSameNotificationPushedTwiceIsQueuedOnce()
	{
		Scene.Profile();
		Notifications(HudManager());
		Host.Frame();

		rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_JUMP", string.Empty, 4f));
		// The same id pushed twice before any frame, and only one is kept.
		rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_JUMP", string.Empty, 4f));

		Assert.Equal(1, rcNotificationDisplay.CountNotificationsInStack());
	}

	[Fact]
	public void A7_APriorityNotificationCancelsOneThatStaysUp()
	{
		Scene.Profile();
		rcNotificationDisplay display = Notifications(HudManager());
		Host.Frame();
		rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RUNNING_SWIPE_TO_MOVE", string.Empty, -1)); // stays until something else comes
		Host.RunFrames(30);
		Assert.Equal("Swipe to move!", rcNotificationDisplay.CurrentNotification.Title);

		// Priority replaces the notification on show instead of queuing behind it, so the stack
		// still holds one.
		rcNotificationDisplay.PushNotification(new rcBaseNotification("FE_NEW_LOCATION_UNLOCKED", string.Empty, 4f), rcNotificationDisplay.NotificationBehaviour.Priority);
		Host.RunFrames(30);

		Assert.Equal("New start place unlocked!", rcNotificationDisplay.CurrentNotification.Title);
		Assert.Equal("New start place unlocked!", display.NotificationTitle.GetComponent<TextMesh>().text);
		Assert.Equal(1, rcNotificationDisplay.CountNotificationsInStack());
	}

	// the player's metrics choice comes from the profile; the session start reaches the service only while it is on
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void A8_TheFirstHomeScreenStartsAnalyticsAndSendsTheSessionWhileMetricsAreOn(bool metricsOn)
	{
		PlayerSettings settings = Scene.Profile();
		rcFrontEndHomeScreen home = HomeScreen(HudManager());
		Host.Frame();
		// Set after the first frame but before activation, so the choice in place at activation
		// decides.
		settings.MetricsEnabled = metricsOn;

		home.OnActivate(true); // as the front end's ChangeScreen(HOME, true) does
		Host.RunFrames(2);

		// The API key and both profile flags are set in both rows; only the recorded events
		// differ.
		Assert.Equal("KISSMETRICS_API_KEY", KISSmetricsAPI.ApiKey);
		Assert.True(settings.CanUseKissMetrics);
		Assert.True(settings.RegisteredNewSession);
		Assert.Equal(metricsOn ? new[] { "Session Started" } : new string[0], KISSmetricsAPI.Events.ConvertAll(e => e.name).ToArray());
		NoErrors();
	}

	[Fact]
	public void A8_ASessionIsSentOnceAlthoughTheHomeScreenComesBack()
	{
		Scene.Profile();
		GameObject hud = HudManager();
		rcFrontEndHomeScreen home = HomeScreen(hud);
		Host.Frame();
		home.OnActivate(true);
		Host.RunFrames(2);
		Object.Destroy(home.gameObject); // the runner level is unloaded and loaded again
		Host.Frame();

		// A fresh home screen under the same HUD and the same profile, activated as before; only
		// one event may be recorded overall.
		home = HomeScreen(hud);
		Host.Frame();
		home.OnActivate(true);
		Host.RunFrames(2);

		Assert.Single(KISSmetricsAPI.Events);
	}

	[Fact]
	public void A9_SplashScreensChangeOnTimeOrOnATouchThenLoadTheLevel()
	{
		Scene.Profile();
		Texture2D[] splashes = { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
		rcSplashScreens splash = Scene.Add<rcSplashScreens>("SplashScreens", s =>
		{
			s.SplashScreens = splashes;
			s.SplashScreenTimes = new[] { 1f, 0f, 1f }; // the second waits for a touch
			s.LevelToLoad = "MainMenu_Baked";
			s.GetComponent<rcHudTexture>().m_Texture = splashes[0];
			s.AdvanceButton = Hud<rcHudTexture>(s.gameObject, "TapToContinue");
			s.SplashScreenText = new[] { Scene.Child(s.gameObject, "Text0"), Scene.Child(s.gameObject, "Text1"), Scene.Child(s.gameObject, "Text2") };
		}, HudManager());
		rcHudTexture screen = splash.GetComponent<rcHudTexture>();
		// The first frame shows splash 0 with no text object active.
		Host.Frame();
		Assert.Same(splashes[0], screen.m_Texture);
		Assert.DoesNotContain(splash.SplashScreenText, t => t.activeSelf);

		// After 30 frames splash 0's time has run out, and splash 1 and its text are shown.
		Host.RunFrames(30);
		Assert.Same(splashes[1], screen.m_Texture);
		Assert.True(splash.SplashScreenText[1].activeSelf);
		// Splash 1 has a time of 0, so 90 more frames do not move it on; instead the continue
		// button is shown and faded in past half alpha.
		Host.RunFrames(90);
		Assert.Same(splashes[1], screen.m_Texture);
		Assert.True(splash.AdvanceButton.gameObject.activeSelf);
		Assert.True(splash.AdvanceButton.renderer.sharedMaterial.color.a > 0.5f);

		// A touch at 640,360, held for two frames and released, advances to splash 2, hides the
		// button and swaps the text.
		Host.Touch(0, new Vector2(640, 360), true);
		Host.RunFrames(2);
		Host.Touch(0, new Vector2(640, 360), false);
		Assert.Same(splashes[2], screen.m_Texture);
		Assert.False(splash.AdvanceButton.gameObject.activeSelf);
		Assert.True(splash.SplashScreenText[2].activeSelf);
		Assert.False(splash.SplashScreenText[1].activeSelf);
		// Splash 2's time runs out, the level named in LevelToLoad is loaded and the component
		// disables itself.
		Host.RunFrames(40);
		Assert.False(splash.enabled);
		Assert.Equal("MainMenu_Baked", Application.loadedLevelName);
		NoErrors();
	}

	[Fact]
	public void A9_ATouchBeforeTheContinueButtonShowsDoesNotSkip()
	{
		Scene.Profile();
		Texture2D[] splashes = { new Texture2D(1, 1), new Texture2D(1, 1) };
		rcSplashScreens splash = Scene.Add<rcSplashScreens>("SplashScreens", s =>
		{
			s.SplashScreens = splashes;
			s.SplashScreenTimes = new[] { 0f, 1f };
			s.GetComponent<rcHudTexture>().m_Texture = splashes[0];
			s.AdvanceButton = Hud<rcHudTexture>(s.gameObject, "TapToContinue");
			s.SplashScreenText = new GameObject[0];
		}, HudManager());
		// Splash 0 waits for a touch, but at 30 frames the continue button has not appeared yet,
		// so the touch below must be ignored.
		Host.RunFrames(30);

		Host.Touch(0, new Vector2(640, 360), true);
		Host.RunFrames(2);
		Host.Touch(0, new Vector2(640, 360), false);
		Host.RunFrames(2);

		Assert.Same(splashes[0], splash.GetComponent<rcHudTexture>().m_Texture);
		Assert.False(splash.AdvanceButton.gameObject.activeSelf);
	}

	[Fact]
	public void A10_ThePhoneGetsTheHighFidelityAssetDynamicShadowsAndSnowfall()
	{
		Scene.Profile();
		GameObject high = Host.Prefab("Tree_High");
		Scene.Add<rcHardwareLoader>("TreeLoader", l =>
		{
			l.HighFidelityAsset = high;
			l.LowFidelityAsset = Host.Prefab("Tree_Low");
			l.transform.position = new Vector3(3f, 0f, 7f);
		});
		// The loader's position and both prefabs are set before the runner is built.
		RunningGameMainController runner = Runner();

		// The high asset is instantiated at the loader's position under Dynamic Objects Container,
		// and the low one is never created.
		GameObject tree = GameObject.Find("Dynamic Objects Container/Tree_High(Clone)");
		Assert.Equal(new Vector3(3f, 0f, 7f), tree.transform.position);
		Assert.Null(GameObject.Find("Tree_Low(Clone)"));
		Assert.True(rcObjectMgr.useDynamicShadows);
		Assert.False(rcObjectMgr.preloadRunningSections);
		Assert.NotNull(runner.transform.FindChild("ShadowController").GetComponent<rcShadowController>());
		Assert.NotNull(runner.transform.FindChild("SnowfallController").GetComponent<rcSnowfallController>());
		NoErrors();
	}

	[Fact]
	public void F1_DebugMenuHooksRenameTheirItemsAndAct()
	{
		rcGameDaemon daemon = MainScene();
		daemon.DebugMenuItems = new[] { "Force Early Checkpoint On", "Reset Tutorial", "Save Game" }; // the main scene's list
		PlayerSettings settings = rcObjectMgr.playerSettings;
		settings.RunningTutorialCompleted = settings.JumpTutorialCompleted = true;
		// timeBeforeEvent starts at 60, so the early checkpoint's 10 and the restore to 60 can be
		// told apart.
		rcLevelControllerHighLevel level = Scene.Add<rcLevelControllerHighLevel>("LevelController_CheckpointHigh", c => c.timeBeforeEvent = 60);
		Scene.Add<rcSnowmanTutorialManagerImpl>("TutorialManager");
		Host.Frame();

		level.DebugMenu_Force_Early_Checkpoint_On();
		Assert.Equal("Force Early Checkpoint Off", daemon.DebugMenuItems[0]);
		Assert.Equal(10, level.timeBeforeEvent);
		level.DebugMenu_Force_Early_Checkpoint_Off();
		Assert.Equal("Force Early Checkpoint On", daemon.DebugMenuItems[0]);
		Assert.Equal(60, level.timeBeforeEvent);

		((rcSnowmanTutorialManagerImpl)rcObjectMgr.snowmanTutorialManager).DebugMenu_Reset_Tutorial();
		ProfileManager.Instance().DebugMenu_Save_Game();
		settings.RunningTutorialCompleted = settings.JumpTutorialCompleted = true;
		ProfileManager.Instance().Load();
		Assert.False(settings.RunningTutorialCompleted);
		Assert.False(settings.JumpTutorialCompleted);
		Assert.True(settings.TutorialBlockingObstacleSpawning);
		NoErrors();
	}

	[Fact]
	public void F2_OffTheDeviceTheMouseIsTheFingerAndTheTouchOverlayIsDrawn()
	{
		Scene.Reset();
		Host.Platform = RuntimePlatform.WindowsPlayer;
		TouchTracker tracker = rcObjectMgr.touchTracker;
		// Off the device the tracker has debug touches on and a touch server attached.
		Assert.True(tracker.debugTouches);
		Assert.NotNull(tracker.GetComponent<rcTouchServer>());
		Host.Frame();

		// Mouse down at 200,300 counts as one touch; moving to 220,300 with the button up ends it
		// two frames later.
		Host.SetMouse(new Vector3(200f, 300f, 0f), true);
		Host.RunFrames(2);
		Assert.Equal(1, tracker.ActiveTouchCount);
		Host.SetMouse(new Vector3(220f, 300f, 0f), false);
		Host.RunFrames(2);
		Assert.Equal(0, tracker.ActiveTouchCount);
		NoErrors(); // the overlay is drawn after every frame through rcGL
	}

	[Fact]
	public void F3_TheLeakCheckerSnapshotsWhatIsLoaded()
	{
		Scene.Profile();
		// A one-triangle mesh, an Animation and a 256x128 texture give the snapshots something
		// loaded.
		Mesh mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, triangles = new[] { 0, 1, 2 } };
		Scene.Add<MeshFilter>("Level").sharedMesh = mesh;
		Scene.Add<Animation>("Animated");
		new Texture2D(256, 128);
		rcLeakChecker checker = Scene.Add<rcLeakChecker>("LeakChecker");

		// The first call takes the initial snapshot and the second the current one, as the two log
		// lines show.
		checker.TakeSnapshot();
		checker.TakeSnapshot();
		checker.SnapshotLoadedResources();

		Assert.Contains("LeakChecker: Taking initial snapshot", Scene.Log);
		Assert.Contains("LeakChecker: Taking current snapshot", Scene.Log);
		NoErrors();
	}

	[Fact]
	public void F4_TheTestMenusLoadTheLevelSelectThenLevelOne()
	{
		rcGameDaemon daemon = MainScene();
		rcObjectMgr.playerSettings.FinishedLoading = true;
		GameObject hud = HudManager();
		TestHud menu = Scene.Add<TestHud>("TestHud", t =>
		{
			t.button1 = Hud<rcHudButton>(t.gameObject, "Button1");
			t.button2 = Hud<rcHudButton>(t.gameObject, "Button2");
		}, hud);
		Host.SetScene("TestLevelSelect_Baked", () =>
		{
			GameObject selectHud = new GameObject("HUD Manager");
			selectHud.AddComponent<rcHudManager>();
			TestLevelSelect select = Scene.Child(selectHud, "TestLevelSelect").AddComponent<TestLevelSelect>();
			select.buttonLevel01 = Hud<rcHudButton>(select.gameObject, "Level01");
		});
		Host.SetScene("TestLevel_01_Baked", () => new GameObject("TestLevel_01"));
		// Two frames let the HUD and the test menu start before the taps.
		Host.RunFrames(2);

		// Button2 only logs and starts no load.
		Tap(menu.button2);
		Assert.Contains("Button2 Pressed", Scene.Log);
		Assert.False(daemon.LevelLoadInProgress);
		// Button1 loads the level select scene, which destroys the test menu.
		Tap(menu.button1);
		WaitForLoad(daemon);
		Assert.True(menu == null);
		TestLevelSelect levelSelect = (TestLevelSelect)Object.FindObjectOfType(typeof(TestLevelSelect));

		// The level select's button then loads TestLevel_01_Baked.
		Tap(levelSelect.buttonLevel01);
		WaitForLoad(daemon);
		Assert.True(levelSelect == null);
		Assert.NotNull(GameObject.Find("TestLevel_01"));
		Assert.Contains("Loading level: TestLevel_01_Baked", Scene.Log);
		NoErrors();
	}

	#region scene helpers
	static void WaitForLoad(rcGameDaemon daemon)
	{
		// Fails if no load has started, then waits on Until for the flag to clear, with 300 as its
		// bound.
		Assert.True(daemon.LevelLoadInProgress);
		Until(() => !daemon.LevelLoadInProgress, 300);
	}

	static rcNotificationDisplay Notifications(GameObject hud)
	{
		// Adds the display under the given HUD and lets Scene.Notifications set it up.
		return Scene.Add<rcNotificationDisplay>("NotificationDisplay", n => Scene.Notifications(n), hud);
	}

	// the banner, hidden at x -1 and shown at x 0.5, with one screen a region
	static rcNewLocationDisplay LocationBanner(GameObject hud)
	{
		return Scene.Add<rcNewLocationDisplay>("NewLocationDisplay", d =>
		{
			d.offsetFromAnchor.x = -1f;
			d.targetXOffset = 0.5f;
			Scene.LocationBanner(d);
		}, hud);
	}

	// an audio event asset under Resources/Events: one PlaySound action with a clip of the given length
	static rcActionList Sound(string id, float seconds)
	{
		rcActionList list = ScriptableObject.CreateInstance<rcActionList>();
		list.name = id;
		rcAction play = new rcAction { type = rcAction.Type.PlaySound };
		// The sample count is the length times 22050 samples per second, so 0.5 s gives 11025
		// samples of mono audio.
		play.userParams.clips = new[] { AudioClip.Create(id, (int)(seconds * 22050), 1, 22050, false, false) };
		list.AddAction(play);
		Host.RegisterResource("Events/" + id, list);
		return list;
	}

	/// <summary>
	/// Joins every logged error line, so a failure message lists them all.
	/// </summary>
	static void NoErrors() { string e = string.Join("\n", Scene.Log.FindAll(l => l.StartsWith("Error: "))); Assert.True(e == "", e); }

	// the snowflake count in the profile file (read into the held settings)
	static int SavedSnowflakes()
	{
		// Set to -1 first, so a Load that reads nothing leaves a value no test expects.
		rcObjectMgr.playerSettings.TotalSnowflakeCount = -1;
		ProfileManager.Instance().Load();
		return rcObjectMgr.playerSettings.TotalSnowflakeCount;
	}

	// _Main_Scene as its daemon leaves it: the daemon and the profile, every root tagged Persistent
	static rcGameDaemon MainScene()
	{
		Scene.Profile();
		// Objects created after this call are not tagged, which is how each unload test makes an
		// old level that the switch destroys.
		rcObjectMgr.SetPersistentTag();
		return rcObjectMgr.gameDaemon;
	}
	#endregion
}
