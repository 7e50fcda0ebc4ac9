/*
 * Builds front-end scenes from bare components with the scene kit at the bottom, then taps their
 * HUD buttons, advances frames, and checks the PlayerSettings profile, which screens are active,
 * label texts and the log. A scene change is checked through the log line that reports a level
 * load, so a test that leads to a new scene ends once that scene is requested. MainGame, Menu,
 * ResultsScene and OnStart build the four front ends the tests use. The screen builders wire each
 * screen to its controller and register it on the front end. The profile helpers set the flags a
 * screen reads before it starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Scene;

public class FrontEndTests
{
	[Fact]
	public void B1_HomeFirstActivationStartsTheSessionAndPlayOpensTheMap()
	{
		PlayerSettings settings = Profile();
		// Both intros are marked seen, so no intro prompt stands between the home screen and the
		// map.
		settings.HasSeenShopIntro = true;
		settings.HasSeenMapIntro = true;
		rcFrontEnd fe = MainGame();
		var home = (rcFrontEndHomeScreen)fe.homeScreen;
		Host.Frame();
		fe.ChangeScreen(settings.FrontEndLoadInto); // rcLevelControllerFrontEnd.ManualStart
		Host.RunFrames(12);

		Assert.Equal("KISSMETRICS_API_KEY", KISSmetricsAPI.ApiKey);
		// Exactly one event follows the first activation: the session start.
		Assert.Equal("Session Started", Assert.Single(KISSmetricsAPI.Events).name);
		Assert.True(settings.RegisteredNewSession && settings.CanUseKissMetrics);
		// Both intros are seen, so the shop and main-menu buttons show. Compare the shop-intro
		// test below.
		Assert.True(home.shopButton.gameObject.activeSelf && home.mainMenuButton.gameObject.activeSelf);

		settings.FinishedLoading = true; // what RunningGameMainController reports once the level has loaded
		Host.RunFrames(6);
		// Play is only tapped after loading is reported finished and a few frames have run.
		Tap(home.playButton);
		Host.RunFrames(40);

		Assert.True(fe.mapScreen.gameObject.activeSelf);
		Assert.False(home.gameObject.activeSelf);
		// Opened from play, the map is the plain map and not the results map of B9.
		Assert.False(rcFrontEndMapScreen.GetInstance().ResultMap);
		NoExceptions();
	}

	[Fact]
	public void B2_UseATicketToStartAtAReachedPlace()
	{
		// MapProfile marks HomeCounties as reached. With one ticket, tapping it asks to use the
		// ticket.
		PlayerSettings settings = MapProfile();
		settings.TicketCount = 1;
		rcFrontEndMapScreen map = MapScene();
		rcFrontEnd fe = map.frontEndController;
		Assert.Equal("HomeCounties", settings.FurthestLocationReached);

		Tap(Icon(map.homeCountiesLocation));
		Assert.True(map.ticketUsePrompt.activeSelf);
		Host.RunFrames(5);
		// Yes spends the ticket at once, and TotalTicketsUsed counts it.
		Tap(map.ticketUseYesButton);
		Assert.Equal(0, settings.TicketCount);
		Assert.Equal(1, settings.TotalTicketsUsed);
		// Starting the game takes frames. After that the chosen place is the start location.
		Host.RunFrames(40);

		Assert.True(fe.StartGameSelected);
		Assert.Equal("HomeCounties", settings.selectedStartLocation);
		NoExceptions();
	}

	[Fact]
	public void B3_MainMenuBackReturnsHomeThroughTheAdScene()
	{
		PlayerSettings settings = Profile();
		// The screen to load into is set to MAP, so the back button's change to HOME can be seen.
		settings.FrontEndLoadInto = rcFrontEndBase.SCREEN.MAP;
		rcFrontEnd fe = Menu(f => { });
		Host.RunFrames(12);
		Assert.True(fe.mainMenuScreen.gameObject.activeSelf);

		Tap(((rcFrontEndMainMenuScreen)fe.mainMenuScreen).backButton);

		Assert.Equal(rcFrontEndBase.SCREEN.HOME, settings.FrontEndLoadInto);
		// Going home raises the daemon's load flag and loads the ad scene first.
		Assert.True(rcObjectMgr.gameDaemon.LevelLoadInProgress);
		AssertLoads("ChartBoost_Baked");
	}

	[Fact]
	public void B4_OptionsToggleSoundMusicAndMetrics()
	{
		PlayerSettings settings = Profile();
		// Metrics are allowed in the profile and the service is made usable, so the metrics button
		// starts ON. The metrics test below leaves both out.
		settings.CanUseKissMetrics = true;
		Analytics(true);
		rcFrontEndOptionsScreen options = null;
		rcFrontEnd fe = Menu(f => options = OptionsScreen(f));
		Host.RunFrames(12);
		Tap(((rcFrontEndMainMenuScreen)fe.mainMenuScreen).optionsButton);
		Assert.True(options.gameObject.activeSelf);
		Assert.Equal("Record metrics: ON", Label(options.recordMetricsText));

		// Each tap turns one setting off, and each label follows its setting.
		Tap(options.recordMetricsButton);
		Tap(options.soundEffectsButton);
		Tap(options.musicButton);

		Assert.False(settings.MetricsEnabled);
		Assert.False(settings.SoundEffectsEnabled);
		Assert.False(settings.MusicEnabled);
		Assert.Equal("Record metrics: OFF", Label(options.recordMetricsText));
		Assert.Equal("Sound effects: OFF", Label(options.soundEffectsText));
		Assert.Equal("Music: OFF", Label(options.musicText));

		Tap(options.backButton);
		Assert.True(fe.mainMenuScreen.gameObject.activeSelf);
		Assert.False(options.gameObject.activeSelf);
	}

	[Fact]
	public void B5_StatsListThePlayersRecords()
	{
		PlayerSettings settings = Profile();
		settings.TotalGamesPlayed = 7;
		// 3725 seconds is 1 h 2 min 5 s, shown as 01:02:05. The distance of 12.34 is shown to one
		// place as 12.3 with no space before "miles".
		settings.TotalFlightTime = 3725f;
		settings.TotalDistance = 12.34f;
		rcFrontEndStats stats = null;
		rcFrontEnd fe = Menu(f => stats = Stats(f));
		Host.RunFrames(12);

		Tap(((rcFrontEndMainMenuScreen)fe.mainMenuScreen).statsButton);

		Assert.True(stats.gameObject.activeSelf);
		// StatValue finds a stat line by its label text and reads its value.
		Assert.Equal("7", StatValue(stats, "Games played"));
		Assert.Equal("01:02:05", StatValue(stats, "Flight time"));
		Assert.Equal("12.3miles", StatValue(stats, "Total distance"));
		Assert.Equal("1/26", StatValue(stats, "Achievements"));
		Assert.Equal(26, stats.transform.FindChild("Scroller").childCount);
		Tap(stats.backButton);
		Assert.True(fe.mainMenuScreen.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void B6_CreditsAreBuiltOnceFromTheOptionsScreen()
	{
		Profile();
		rcFrontEndOptionsScreen options = null;
		rcCreditsScreen credits = null;
		// Options and credits are both built into the menu scene, because credits are opened from
		// the options screen.
		rcFrontEnd fe = Menu(f => { options = OptionsScreen(f); credits = Credits(f); });
		Host.RunFrames(12);
		Tap(((rcFrontEndMainMenuScreen)fe.mainMenuScreen).optionsButton);

		Tap(options.creditsButton);
		// The frames give the credits time to build their lines and logos.
		Host.RunFrames(8);

		Assert.True(credits.gameObject.activeSelf);
		var lines = credits.GetComponentsInChildren<rcFrontEndStatsLine>();
		// The headings and lines appear in this order. The logos are checked in order against the
		// screen's four textures.
		Assert.Equal(new[] { "Development", "Design, code and art", "Additional development", "Publishing", "Audio", "Music and sound effects",
			"Thanks for playing!" }, Array.ConvertAll(lines, l => l.statText.text));
		var logos = credits.GetComponentsInChildren<rcFrontEndCreditsLogo>();
		Assert.Equal(new[] { credits.privolorLogo, credits.tellalioLogo, credits.penguinLogo, credits.c4Logo }, Array.ConvertAll(logos, l => l.hudTexture.m_Texture));
		Tap(credits.backButton);
		Assert.True(fe.mainMenuScreen.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void B7_AchievementsShowWhatIsDoneAndOpenGooglePlay()
	{
		PlayerSettings settings = Profile();
		// A distance of 10 completes the first achievement, FLY_DISTANCE, as row 0 shows below.
		settings.TotalDistance = 10f;
		for (int i = 0; i < Achieved.Count; i++)
			Achieved[i].iconType = rcChallengeManager.IconType.ACH_FlyDistance1 + i; // each achievement its own icon, as in the inspector
		// The test user is signed in and the services started, so the Google Play button has a
		// session to use.
		PlayGameServices.signInTestUser("Ann");
		rcObjectMgr.gameServicesManager.GameServicesManager.Init(); // as the home screen does (B1)
		rcObjectMgr.gameServicesManager.GameServicesManager.Login();
		rcFrontEndAchievementsScreen screen = null;
		rcFrontEnd fe = Menu(f => screen = Achievements(f));
		Host.RunFrames(12);

		Tap(((rcFrontEndMainMenuScreen)fe.mainMenuScreen).achievementsButton);
		Host.Frame();

		// Inactive rows are included, and there is one row per achievement: 26.
		var rows = screen.GetComponentsInChildren<rcFrontEndAchievementsItem>(true);
		Assert.Equal(26, rows.Length);
		Assert.EndsWith("FLY_DISTANCE", Label(rows[0].nameText));
		Assert.True(rows[0].boughtDisplay.gameObject.activeSelf);
		// A done row keeps its icon under Icon, while a locked row puts it under the padlock.
		Assert.Same(rows[0].Icon, rows[0].AchievementIcon.transform.parent);
		Assert.False(rows[1].boughtDisplay.gameObject.activeSelf);
		Assert.Same(rows[1].PadlockIcon.transform, rows[1].AchievementIcon.transform.parent);
		Tap(screen.gameServicesButton);
		Assert.Contains("PlayGameServices.showAchievements", Scene.Log);
		Tap(screen.backButton);
		Assert.True(fe.mainMenuScreen.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void B8_ChallengesShowTheirProgressAfterTheFirstTimePrompt()
	{
		PlayerSettings settings = Profile();
		// Two places reached and one ticket used set the default challenges' progress to 1.0, 0.25
		// and 0.0.
		settings.TotalLevelReached = 2;
		settings.TotalTicketsUsed = 1;
		rcFrontEndChallengesScreen screen = null;
		rcFrontEnd fe = Menu(f => screen = Challenges(f, false));
		Host.RunFrames(12);

		Tap(((rcFrontEndMainMenuScreen)fe.mainMenuScreen).challengesButton);
		// On the first visit the prompt shows before the rows, and Ok records that it has been
		// seen.
		Assert.True(screen.messagePrompt.activeSelf);
		Tap(screen.messageOkButton);
		Host.Frame();

		Assert.True(settings.HasSeenChallengePrompt);
		Assert.False(screen.messagePrompt.activeSelf);
		// Each bar's fill is read from m_UV2.x, rounded to three places.
		Assert.Equal(new[] { 1.0, 0.25, 0.0 }, Array.ConvertAll(screen.challengeDisplays, d => Math.Round(d.progressBar.m_UV2.x, 3)));
		Assert.Equal("2 snowflakes", Label(screen.challengeDisplays[0].title));
		Assert.True(screen.challengeDisplays[0].tickIcon.gameObject.activeSelf);
		// A done challenge has no skip button, and an unfinished one does.
		Assert.False(screen.challengeDisplays[0].skipButton.activeSelf);
		Assert.True(screen.challengeDisplays[1].skipButton.activeSelf);
		Tap(screen.backButton);
		Assert.True(fe.mainMenuScreen.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void B9_ResultsFlowFromTheMapThroughChallengesToTheShop()
	{
		PlayerSettings settings = ResultsProfile();
		// 12.345 miles beats the profile's best of 5. It becomes the new best, and the high-score
		// text shows.
		settings.DistanceTravelledLastPlaysession = 12.345f;
		settings.TotalLevelReached = 2;
		rcFrontEnd fe = ResultsScene();
		var challenges = (rcFrontEndChallengesScreen)fe.challengesScreen;
		var results = (rcFrontEndResultsScreen)fe.resultsScreen;
		Host.RunFrames(45);

		Assert.True(fe.mapScreen.ResultMap && fe.mapScreen.nextButton.gameObject.activeSelf);
		// After the results map has played, the snowman sits on the place reached, HomeCounties.
		Assert.Equal(fe.mapScreen.homeCountiesLocation.GetComponent<rcFrontEndMapLocation>().CentrePosition.transform.position, fe.mapScreen.snowmanIcon.transform.position);
		Tap(fe.mapScreen.nextButton);
		Assert.True(challenges.gameObject.activeSelf);
		// The first challenge is done by the two places reached. The one in the first slot is read
		// now and compared once the results screen is up.
		rcChallengeManager.ChallengeType first = rcChallengeManager.GetInstance().CurrentChallenges[0].ChallengeType;
		Until(() => results.gameObject.activeSelf, 400);

		Assert.True(results.gameObject.activeSelf);
		Assert.NotEqual(first, rcChallengeManager.GetInstance().CurrentChallenges[0].ChallengeType);
		// 12.345 is shown to one place, with a space before "miles".
		Assert.Equal("12.3 miles", results.distanceTravelledNum.text);
		Assert.Equal(12.345f, settings.BestDistance);
		Assert.True(results.newHighScoreText.gameObject.activeSelf);
		// On a first playthrough the results screen shows the shop prompt in place of play again,
		// and it marks the shop as visited.
		Assert.True(results.shopPrompt.activeSelf);
		Assert.False(results.playAgainButton.gameObject.activeSelf);
		Assert.True(settings.HasBeenToTheShop);
		// The prompt's shop button completes the first playthrough and loads the shop scene.
		Tap(results.shopPromptButton);
		Assert.True(settings.FirstPlaythroughCompleted);
		AssertLoads("FrontEndShop_Baked");
		NoExceptions();
	}

	// a tap on Next while the challenges play out lets the sequence finish quickly: the done challenge is still replaced
	[Fact]
	public void B9_NextDuringTheChallengeSequenceStillReplacesTheDoneChallenge()
	{
		PlayerSettings settings = ResultsProfile();
		settings.TotalLevelReached = 2;
		// The last game's snowflake count of 7 is cleared to 0 by the challenge sequence, even
		// when the sequence is cut short.
		settings.LastGameSnowflakeCount = 7;
		rcFrontEnd fe = ResultsScene();
		var challenges = (rcFrontEndChallengesScreen)fe.challengesScreen;
		Host.RunFrames(45);
		Tap(fe.mapScreen.nextButton);
		rcChallengeManager.ChallengeType first = rcChallengeManager.GetInstance().CurrentChallenges[0].ChallengeType;

		// Next is tapped while the sequence is still playing.
		Tap(challenges.nextButton);
		Until(() => fe.resultsScreen.gameObject.activeSelf, 400);

		Assert.NotEqual(first, rcChallengeManager.GetInstance().CurrentChallenges[0].ChallengeType);
		Assert.Equal(0, settings.LastGameSnowflakeCount);
		NoExceptions();
	}

	// nothing in the program opens these screens: they are driven here as their own code allows
	[Fact]
	public void B10_LegacyUseTicketScreenSpendsATicketOnAReachedLevel()
	{
		PlayerSettings settings = Profile();
		settings.FinishedLoading = true;
		settings.TicketCount = 1;
		// HomeCounties is reached and there is one ticket, so its column shows and Wessex's does
		// not.
		settings.reachedLevels.Add("HomeCounties");
		rcFrontEndOnStart onStart = OnStart();
		Host.RunFrames(2);
		onStart.ChangeScreen(rcFrontEndBase.SCREEN.PRE_PLAY);

		Tap(((rcFrontEndPrePlayScreen)onStart.prePlayScreen).useTicketButton);
		rcFrontEndUseTicketScreen useTicket = onStart.useTicketScreen;
		Assert.True(useTicket.gameObject.activeSelf);
		// Time is stopped while this screen is up and set back to 1 when leaving it.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Column(useTicket, "HomeCounties").gameObject.activeSelf);
		Assert.False(Column(useTicket, "Wessex").gameObject.activeSelf);
		Tap(Column(useTicket, "HomeCounties"));

		Assert.Equal(0, settings.TicketCount);
		// DestinationSelected hands over the choice once. A second call gives an empty string.
		Assert.Equal("HomeCounties", onStart.DestinationSelected());
		Assert.Equal("", onStart.DestinationSelected());
		// After the ticket is spent, the display shows no snowflakes and no tickets.
		Assert.Equal("Snowflakes: 0\n Tickets: 0", useTicket.snowflakesDisplay.text);
		Tap(useTicket.backButton);
		Assert.True(onStart.prePlayScreen.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		NoExceptions();
	}

	// ---- rules and error paths ----

	[Theory]
	[InlineData(true, "FrontEndShop_Baked")]
	[InlineData(false, "MainMenu_Baked")]
	public void B1_HomeShopAndMainMenuLoadTheirScenes(bool shop, string level)
	{
		PlayerSettings settings = Profile();
		// The shop intro has been seen and loading is finished, so the home buttons work at once.
		settings.HasSeenShopIntro = settings.FinishedLoading = true;
		rcFrontEndHomeScreen home = HomeScene(settings);

		Tap(shop ? home.shopButton : home.mainMenuButton);

		AssertLoads(level);
	}

	[Fact]
	public void B1_ShopAndMainMenuWaitForTheShopIntro()
	{
		// A fresh profile has not seen the shop intro, so only the play button shows.
		rcFrontEndHomeScreen home = HomeScene(Profile());

		Assert.True(home.playButton.gameObject.activeSelf);
		Assert.False(home.shopButton.gameObject.activeSelf || home.mainMenuButton.gameObject.activeSelf);
	}

	// the harmless mistake: three tickets cost 2000 snowflakes; with fewer the IAP manager is asked for the shortfall
	[Theory]
	[InlineData(1999, 0, 1999)]
	[InlineData(2000, 3, 0)]
	public void B2_ThreeTicketsCost2000Snowflakes(int snowflakes, int tickets, int snowflakesLeft)
	{
		PlayerSettings settings = MapProfile();
		// With 1999 the player is 2000 - 1999 = 1 snowflake short. The log shows
		// requiredSnowflakes=1, no tickets are bought and the prompt stays. With 2000, three
		// tickets are bought and 0 snowflakes are left.
		settings.TotalSnowflakeCount = snowflakes;
		rcFrontEndMapScreen map = MapScene();

		Tap(Icon(map.homeCountiesLocation));
		Assert.True(map.ticketBuyPrompt.activeSelf);
		// A few frames run between opening the prompt and tapping its button, as in the other map
		// tests.
		Host.RunFrames(5);
		Tap(map.ticketBuyYes3Button);
		Host.RunFrames(30);

		Assert.Equal(tickets, settings.TicketCount);
		Assert.Equal(snowflakesLeft, settings.TotalSnowflakeCount);
		Assert.Equal(tickets == 0, map.ticketBuyPrompt.activeSelf);
		Assert.Equal(tickets == 0, Scene.Log.Exists(l => l.EndsWith("CalculateProductToOffer. requiredSnowflakes=1")));
		NoExceptions();
	}

	[Fact]
	public void B2_LockedPlacesOnlyShowTheLockAndHastingsNeedsNoTicket()
	{
		PlayerSettings settings = MapProfile();
		// With no places reached, Wessex is locked.
		settings.reachedLevels.Clear();
		rcFrontEndMapScreen map = MapScene();

		Tap(Icon(map.wessexLocation));
		Assert.True(map.ticketLockPrompt.activeSelf);
		Host.RunFrames(5);
		// Ok closes the lock prompt.
		Tap(map.ticketLockButton);
		Assert.False(map.ticketLockPrompt.activeSelf);
		Host.RunFrames(5);
		// Hastings starts without a ticket prompt and without counting a ticket.
		Tap(Icon(map.hastingsLocation));
		Host.RunFrames(40);

		Assert.True(map.frontEndController.StartGameSelected);
		Assert.Equal("Hastings", settings.selectedStartLocation);
		Assert.Equal(0, settings.TotalTicketsUsed);
		NoExceptions();
	}

	[Theory]
	[InlineData(true, 0)]
	[InlineData(false, 5)]
	public void B4_ResetGameAsksFirst(bool yes, int ticketsLeft)
	{
		PlayerSettings settings = Profile();
		// Yes resets the profile and takes the tickets from 5 to 0. No keeps all 5. Both answers
		// close the prompt.
		settings.TicketCount = 5;
		rcFrontEndOptionsScreen options = OptionsScene();

		Tap(options.resetGameButton);
		Assert.True(options.resetGamePrompt.activeSelf);
		Tap(yes ? options.resetYes : options.resetNo);

		Assert.False(options.resetGamePrompt.activeSelf);
		Assert.Equal(ticketsLeft, settings.TicketCount);
		NoExceptions();
	}

	[Fact]
	public void B4_MetricsStayOffWhereTheServiceCannotBeUsed()
	{
		// Analytics(true) is not called here, so the service cannot be used.
		PlayerSettings settings = Profile();
		rcFrontEndOptionsScreen options = OptionsScene();

		Tap(options.recordMetricsButton);

		// The button is disabled and reads OFF, while the setting itself stays true.
		Assert.True(options.recordMetricsButton.disabled);
		Assert.True(settings.MetricsEnabled);
		Assert.Equal("Record metrics: OFF", Label(options.recordMetricsText));
	}

	// after the first shop visit the results offer play again and the main menu (the prompt is gone)
	[Theory]
	[InlineData(true, "ChartBoost_Baked", rcFrontEndBase.SCREEN.HOME)]
	[InlineData(false, "MainMenu_Baked", rcFrontEndBase.SCREEN.MAIN_MENU)]
	public void B9_ResultsButtonsAfterTheFirstShopVisit(bool playAgain, string level, rcFrontEndBase.SCREEN loadInto)
	{
		PlayerSettings settings = ResultsProfile();
		// The shop has already been visited, and this 3-mile run is below the best of 5. So there
		// is no new high score and no shop prompt.
		settings.HasBeenToTheShop = true;
		settings.DistanceTravelledLastPlaysession = 3f;
		rcFrontEnd fe = ResultsScene();
		var results = (rcFrontEndResultsScreen)fe.resultsScreen;
		fe.ChangeScreen(rcFrontEndBase.SCREEN.RESULTS); // as the challenges screen does when it is done
		Host.Frame();

		Assert.True(results.previousBestText.gameObject.activeSelf);
		Assert.False(results.newHighScoreText.gameObject.activeSelf || results.shopPrompt.activeSelf);
		// The best stays at 5.
		Assert.Equal(5f, settings.BestDistance);
		Tap(playAgain ? results.playAgainButton : results.mainMenuButton);

		// Both buttons complete the first playthrough. Play again returns home through the ad
		// scene, and the main menu button loads the menu scene.
		Assert.True(settings.FirstPlaythroughCompleted);
		Assert.Equal(loadInto, settings.FrontEndLoadInto);
		AssertLoads(level);
	}

	// what the orphaned path does: the hand-over goes to a front end with no SHOP screen, so nothing is shown and time
	// stays stopped
	[Fact]
	public void B10_WithoutTicketsTheShopHandOverFindsNoShopScreen()
	{
		// No tickets this time, and HomeCounties reached.
		PlayerSettings settings = Profile();
		settings.FinishedLoading = true;
		settings.reachedLevels.Add("HomeCounties");
		rcFrontEndOnStart onStart = OnStart();
		Host.RunFrames(2);
		onStart.ChangeScreen(rcFrontEndBase.SCREEN.USE_TICKET);

		// Tapping a reached place without a ticket hides the use-ticket screen and hands over to
		// the shop link.
		Tap(Column(onStart.useTicketScreen, "HomeCounties"));

		rcFrontEndShopScreen shop = onStart.useTicketScreen.shopLink;
		Assert.False(onStart.useTicketScreen.gameObject.activeSelf);
		// The link is set to stay paused on the BOOSTS sub-shop, but the shop stays inactive. Time
		// stays at 0, and no destination is chosen.
		Assert.True(shop.stayPaused);
		Assert.Equal(rcFrontEndShopScreen.SubShops.BOOSTS, shop.initialSubShop);
		Assert.False(shop.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("", onStart.DestinationSelected());
	}

	#region Scene kit
	/// <summary>
	/// The label is read from the TextMesh on the component's object, so a label built without one
	/// throws here.
	/// </summary>
	static string Label(Component text)
	{
		return text.GetComponent<TextMesh>().text;
	}

	/// <summary>
	/// The child starts inactive, as prompts start hidden.
	/// </summary>
	static GameObject Prompt(Component parent, string name)
	{
		GameObject go = Child(parent, name);
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Returns the first rcHudButton under a map place, which is its icon.
	/// </summary>
	static rcHudButton Icon(GameObject location)
	{
		return location.GetComponentInChildren<rcHudButton>();
	}

	// the front-end level (EndlessRunnerMain_Baked): the HUD with its snowflake display, home and map screens, and the
	// main controller, held disabled (its Start runs the race, job D1)
	static rcFrontEnd MainGame()
	{
		// The front end is built for the main game with the home and map screens, then the HUD
		// manager, and finally the runner, held disabled.
		rcFrontEnd fe = FrontEnd(rcFrontEnd.FrontEndUse.mainGame, f => { Home(f); Map(f); });
		HudController(fe);
		Runner(false); // its camera is rcShadowController's
		return fe;
	}

	static rcHUDController HudController(rcFrontEnd fe)
	{
		// The HUD manager sits beside the front end, under the same parent, with its own snowflake
		// display.
		return Scene.Add<rcHUDController>("HUD Manager", h => h.snowflakeDisplay = SnowflakeDisplay(h.gameObject), fe.transform.parent.gameObject);
	}

	static rcFrontEndHomeScreen Home(rcFrontEnd fe)
	{
		// The screen is built with the home buttons and registered as the front end's home screen.
		var s = HomeButtons(FrontEndScreen<rcFrontEndHomeScreen>(fe, "Home"));
		s.frontEndController = fe;
		return (rcFrontEndHomeScreen)(fe.homeScreen = s);
	}

	static rcFrontEndMapScreen Map(rcFrontEnd fe)
	{
		// The map uses the scrolling selection on its own object, and every place goes under that
		// selection's scroller.
		var s = fe.mapScreen = FrontEndScreen<rcFrontEndMapScreen>(fe, "Map", true);
		s.frontEndController = fe;
		s.scrollingObj = s.GetComponent<rcHudScrollingSelection>();
		Transform places = s.scrollingObj.scroller.transform;
		s.hastingsLocation = Place(places, "Hastings");
		s.homeCountiesLocation = Place(places, "HomeCounties");
		s.londonCentreLocation = Place(places, "LondonCentre");
		s.wessexLocation = Place(places, "Wessex");
		s.midlandsLocation = Place(places, "Midlands");
		s.blackpoolCentreLocation = Place(places, "BlackpoolCentre");
		s.yorkshireLocation = Place(places, "Yorkshire");
		s.northumberlandLocation = Place(places, "Northumberland");
		s.newcastleCentreLocation = Place(places, "NewcastleCentre");
		s.boardersLocation = Place(places, "ScottishBorders");
		s.edinburghCentreLocation = Place(places, "EdinburghCentre");
		s.northSeaLocation = Place(places, "NorthSea");
		s.arcticCircleLocation = Place(places, "ArcticCircle");
		s.northPoleLocation = Place(places, "NorthPole");
		s.title = Child(s, "Title");
		s.backButton = Hud<rcHudButton>(s, "Back");
		s.nextButton = Hud<rcHudButton>(s, "Next");
		s.pulseVFX = Child(s, "PulseVFX");
		s.snowmanIcon = Child(s, "SnowmanIcon");
		s.TicketIcon = Child(s, "TicketIcon");
		s.mapTitle = Localised(s, "MapTitle");
		// Every prompt starts hidden and holds its buttons as children, so those buttons only show
		// with it.
		s.ticketExplanationPrompt = Prompt(s, "ExplainPrompt");
		s.ticketExplanationContinueButton = Hud<rcHudButton>(s.ticketExplanationPrompt.transform, "Continue");
		s.ticketGiftPrompt = Prompt(s, "GiftPrompt");
		s.ticketGiftContinueButton = Hud<rcHudButton>(s.ticketGiftPrompt.transform, "Continue");
		s.ticketBuyPrompt = Prompt(s, "BuyPrompt");
		s.buyPromptExplanationText = Text(s.ticketBuyPrompt.transform, "Text");
		s.ticketBuyYes3Button = Hud<rcHudButton>(s.ticketBuyPrompt.transform, "Yes3");
		s.ticketBuyYes10Button = Hud<rcHudButton>(s.ticketBuyPrompt.transform, "Yes10");
		s.ticketBuyNoButton = Hud<rcHudButton>(s.ticketBuyPrompt.transform, "No");
		s.ticketLockPrompt = Prompt(s, "LockPrompt");
		s.ticketLockButton = Hud<rcHudButton>(s.ticketLockPrompt.transform, "Ok");
		s.ticketUsePrompt = Prompt(s, "UsePrompt");
		s.ticketUseText = Localised(s.ticketUsePrompt.transform, "Text");
		s.ticketUseYesButton = Hud<rcHudButton>(s.ticketUsePrompt.transform, "Yes");
		s.ticketUseNoButton = Hud<rcHudButton>(s.ticketUsePrompt.transform, "No");
		return s;
	}

	// a map place: the object's name less its 3-letter prefix names the place
	static GameObject Place(Transform parent, string place)
	{
		// childCount already counts the new place, so each place sits 0.2 above the one before.
		// The distinct positions let B9 check where the snowman icon sits.
		var l = Scene.Child(parent.gameObject, "Loc" + place).AddComponent<rcFrontEndMapLocation>();
		l.transform.localPosition = new Vector3(0f, 0.2f * parent.childCount, 0f);
		l.CentrePosition = Child(l, "Centre");
		l.LockedIcon = Child(l, "Locked");
		// The icon's button also carries a PulseIcon.
		Hud<rcHudButton>(l, "Icon").gameObject.AddComponent<PulseIcon>();
		return l.gameObject;
	}

	static void AssertLoads(string level)
	{
		// Waits for the log line that reports loading this level.
		Until(() => Scene.Log.Exists(l => l.EndsWith("Loading level: " + level)), 300);
	}

	// MainMenu_Baked: the front end opens on the main menu; the persistent AchievementManager is there since the
	// home screen made it (B1)
	static rcFrontEnd Menu(Action<rcFrontEnd> screens)
	{
		// The menu scene expects the achievement manager to exist already, so this fails at once
		// if it does not.
		Assert.NotNull(rcObjectMgr.achievementManager);
		// The main menu is built first, so the callback's screens can be opened from it.
		return FrontEnd(rcFrontEnd.FrontEndUse.menuScene, f => { MainMenu(f); screens(f); });
	}

	static rcFrontEndMainMenuScreen MainMenu(rcFrontEnd fe)
	{
		var s = FrontEndScreen<rcFrontEndMainMenuScreen>(fe, "MainMenu", true);
		s.frontEndController = fe;
		s.backButton = Hud<rcHudButton>(s, "Back");
		s.challengesButton = Hud<rcHudButton>(s, "Challenges");
		s.achievementsButton = Hud<rcHudButton>(s, "Achievements");
		s.friendsButton = Hud<rcHudButton>(s, "Friends");
		s.statsButton = Hud<rcHudButton>(s, "Stats");
		s.optionsButton = Hud<rcHudButton>(s, "Options");
		return (rcFrontEndMainMenuScreen)(fe.mainMenuScreen = s);
	}

	static rcFrontEndHomeScreen HomeScene(PlayerSettings settings)
	{
		rcFrontEnd fe = MainGame();
		Host.Frame();
		// The start-up is the same as in B1: one frame, then the screen the profile names, then
		// twelve frames.
		fe.ChangeScreen(settings.FrontEndLoadInto); // rcLevelControllerFrontEnd.ManualStart
		Host.RunFrames(12);
		return (rcFrontEndHomeScreen)fe.homeScreen;
	}

	static PlayerSettings MapProfile()
	{
		PlayerSettings settings = Profile();
		// No intros and no ticket explanation will show, loading is finished, and HomeCounties is
		// reached.
		settings.HasSeenMapIntro = settings.ShownMapTicketExplanation = settings.FinishedLoading = true;
		settings.reachedLevels.Add("HomeCounties");
		return settings;
	}

	// the map as the home screen's play button opens it (B1)
	static rcFrontEndMapScreen MapScene()
	{
		rcFrontEnd fe = MainGame();
		Host.RunFrames(12);
		// The map is entered directly after start-up, without the home screen's play button.
		fe.ChangeScreen(rcFrontEndBase.SCREEN.MAP);
		return fe.mapScreen;
	}

	static rcFrontEndOptionsScreen OptionsScene()
	{
		rcFrontEndOptionsScreen options = null;
		rcFrontEnd fe = Menu(f => options = OptionsScreen(f));
		Host.RunFrames(12);
		// Opens the options screen from the main menu, as a player would.
		Tap(((rcFrontEndMainMenuScreen)fe.mainMenuScreen).optionsButton);
		return options;
	}

	// what the run's end leaves for Results_Baked (D2)
	static PlayerSettings ResultsProfile()
	{
		PlayerSettings settings = Profile();
		settings.FinishedLoading = settings.HasSeenChallengePrompt = true;
		settings.selectedStartLocation = "Hastings";
		settings.LevelsReachedThisRun = 1;
		settings.LevelsReachedThisGame = new List<string> { "HomeCounties" };
		settings.LocalisedLevelName = "LOC_HomeCounties";
		// A best of 5 is the mark that the results tests compare their runs with.
		settings.BestDistance = 5f;
		return settings;
	}

	// Results_Baked: the front end opens on the results map, then challenges and results
	static rcFrontEnd ResultsScene()
	{
		// The results front end is built with the map, the challenges screen with Next, and the
		// results screen.
		rcFrontEnd fe = FrontEnd(rcFrontEnd.FrontEndUse.resultsScreen, f => { Map(f); Challenges(f, true); Results(f); });
		HudController(fe);
		// One frame lets the front end start before the test advances further.
		Host.Frame();
		return fe;
	}

	static GameObject StatLinePrefab()
	{
		// Each stat line has one text for the label and one for the value, which StatValue reads.
		rcFrontEndStatsLine line = Host.Prefab("StatLine").AddComponent<rcFrontEndStatsLine>();
		line.statText = Host.Prefab("Text", line.gameObject).AddComponent<TextMesh>();
		line.statValue = Host.Prefab("Value", line.gameObject).AddComponent<TextMesh>();
		return line.gameObject;
	}

	static string StatValue(rcFrontEndStats stats, string label)
	{
		// Array.Find gives null for a label that is not shown, and reading the value then throws.
		return Array.Find(stats.GetComponentsInChildren<rcFrontEndStatsLine>(), l => l.statText.text == label).statValue.text;
	}

	static rcFrontEndStats Stats(rcFrontEnd fe)
	{
		var s = fe.statsScreen = FrontEndScreen<rcFrontEndStats>(fe, "Stats", true);
		s.frontEndController = fe;
		s.backButton = Hud<rcHudButton>(s, "Back");
		s.statLinePrefab = StatLinePrefab();
		s.lineSpacing = s.gap = 0.1f;
		return s;
	}

	static rcCreditsScreen Credits(rcFrontEnd fe)
	{
		var s = FrontEndScreen<rcCreditsScreen>(fe, "Credits", true);
		fe.creditsScreen = s;
		s.frontEndController = fe;
		s.backButton = Hud<rcHudButton>(s, "Back");
		s.statLinePrefab = StatLinePrefab();
		// The logo prefab has its own 1x1 texture. The four screen textures are the ones B6
		// expects the logos to show, in order.
		rcFrontEndCreditsLogo logo = Host.Prefab("Logo").AddComponent<rcFrontEndCreditsLogo>();
		logo.hudTexture = logo.gameObject.AddComponent<rcHudTexture>();
		logo.hudTexture.m_Texture = new Texture2D(1, 1);
		s.creditsLogoPrefab = logo.gameObject;
		s.privolorLogo = new Texture2D(1, 1);
		s.tellalioLogo = new Texture2D(1, 1);
		s.penguinLogo = new Texture2D(1, 1);
		s.c4Logo = new Texture2D(1, 1);
		s.lineSpacing = s.gap = 0.1f;
		return s;
	}

	static List<rcAchievementManager.AchievementDetails> Achieved
	{
		// Reads the details from the prefab registered at SystemPrefabs/AchievementManager. Its
		// count sets how many icons the screen gets.
		get { return ((GameObject)Resources.Load("SystemPrefabs/AchievementManager")).GetComponent<rcAchievementManager>().achievementDetails; }
	}

	static rcFrontEndAchievementsScreen Achievements(rcFrontEnd fe)
	{
		var s = FrontEndScreen<rcFrontEndAchievementsScreen>(fe, "Achievements", true);
		fe.achievementsScreen = s;
		s.frontEndController = fe;
		s.backButton = Hud<rcHudButton>(s, "Back");
		s.gameServicesButton = Hud<rcHudButton>(s, "GooglePlay");
		s.ChallengeIconManager = ChallengeIcons(s, rcChallengeManager.IconType.ACH_FlyDistance1, Achieved.Count);
		rcFrontEndAchievementsItem item = Host.Prefab("Achievement").AddComponent<rcFrontEndAchievementsItem>();
		// Each text part needs a renderer with a material and a TextMesh before its rcHudText is
		// added. The names must be public fields of rcFrontEndAchievementsItem, because GetField
		// gives null for an unknown name and SetValue then throws.
		foreach (string t in new[] { "nameText", "boughtNameText", "costText", "subTitleText", "boughtSubTitleText" })
		{
			GameObject go = Host.Prefab(t, item.gameObject);
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("x"));
			go.AddComponent<TextMesh>();
			typeof(rcFrontEndAchievementsItem).GetField(t).SetValue(item, go.AddComponent<rcHudText>());
		}
		foreach (string t in new[] { "PadlockIcon", "mainButton", "boughtDisplay" })
		{
			// Each texture part gets a 1x1 texture and is set into the field of the same name.
			rcHudTexture tex = Host.Prefab(t, item.gameObject).AddComponent<rcHudTexture>();
			tex.m_Texture = new Texture2D(1, 1);
			typeof(rcFrontEndAchievementsItem).GetField(t).SetValue(item, tex);
		}
		item.Icon = Host.Prefab("Icon", item.gameObject).transform;
		s.achievementPrefab = item.gameObject;
		return s;
	}

	// next: the results scene's copy (Next, no Back)
	static rcFrontEndChallengesScreen Challenges(rcFrontEnd fe, bool next)
	{
		var s = FrontEndScreen<rcFrontEndChallengesScreen>(fe, "Challenges");
		fe.challengesScreen = s;
		s.frontEndController = fe;
		// The results scene's copy gets only Next, and the menu's copy gets only Back.
		if (next)
			s.nextButton = Hud<rcHudButton>(s, "Next");
		else
			s.backButton = Hud<rcHudButton>(s, "Back");
		s.messagePrompt = Prompt(s, "FirstTimePrompt");
		s.messageOkButton = Hud<rcHudButton>(s.messagePrompt.transform, "Ok");
		// Icons start at icon type 1, with one per entry in FrontEndChallenges, before the rows
		// are added.
		return ChallengeRows(s, ChallengeIcons(s, (rcChallengeManager.IconType)1, FrontEndChallenges.Length));
	}

	static rcFrontEndResultsScreen Results(rcFrontEnd fe)
	{
		var s = FrontEndScreen<rcFrontEndResultsScreen>(fe, "Results");
		fe.resultsScreen = s;
		s.frontEndController = fe;
		s.playAgainButton = Hud<rcHudButton>(s, "PlayAgain");
		s.shopButton = Hud<rcHudButton>(s, "Shop");
		s.mainMenuButton = Hud<rcHudButton>(s, "MainMenu");
		// The shop prompt is a plain child holding its own shop button.
		s.shopPrompt = Child(s, "ShopPrompt");
		s.shopPromptButton = Hud<rcHudButton>(s.shopPrompt.transform, "Shop");
		s.distanceTravelledNum = Text(s, "Distance");
		s.lastLocationReached = Text(s, "LastLocation");
		s.bestDistanceTravelledNum = Text(s, "Best");
		s.newHighScoreText = Text(s, "NewHighScore");
		s.previousBestText = Text(s, "PreviousBest");
		s.newLocationsUnlockedText = Text(s, "NewLocations");
		return s;
	}

	// the legacy front end: pre-play and use-ticket screens (they start before rcFrontEndOnStart hides them), one
	// "<Level>Column" button a level, and the shop screen (inactive, as where it is not shown) a ticketless tap hands over to
	static rcFrontEndOnStart OnStart()
	{
		rcFrontEnd menu = FrontEnd(rcFrontEnd.FrontEndUse.mainGame, f => Home(f));
		rcFrontEndOnStart o = null;
		// The screens are made before the on-start controller is added, and both screens then
		// point back to it as their controller.
		Host.Build(() =>
		{
			GameObject go = Scene.Child(menu.transform.parent.gameObject, "OnStart");
			var pre = Scene.Child(go, "PrePlay").AddComponent<rcFrontEndPrePlayScreen>();
			pre.useTicketButton = Hud<rcHudButton>(pre, "UseTicket");
			var use = Scene.Child(go, "UseTicket").AddComponent<rcFrontEndUseTicketScreen>();
			use.backButton = Hud<rcHudButton>(use, "Back");
			use.snowflakesDisplay = Text(use, "Snowflakes");
			use.locationButtonRoot = Child(use, "Columns");
			// One column button is made per level, named "<Level>Column" so that Column can find
			// it.
			foreach (string level in new[] { "Hastings", "HomeCounties", "Wessex" })
				Hud<rcHudButton>(use.locationButtonRoot.transform, level + "Column");
			use.shopLink = Prompt(go.transform, "Shop").AddComponent<rcFrontEndShopScreen>();
			o = go.AddComponent<rcFrontEndOnStart>();
			o.menuFrontend = menu;
			o.prePlayScreen = pre;
			o.useTicketScreen = use;
			pre.frontEndController = use.frontEndController = o;
		});
		return o;
	}

	static rcHudButton Column(rcFrontEndUseTicketScreen screen, string level)
	{
		// FindChild returns null for a level with no column, and GetComponent then throws.
		return screen.locationButtonRoot.transform.FindChild(level + "Column").GetComponent<rcHudButton>();
	}
	#endregion
}
