// E jobs: Google Play sign-in and leaderboard, the Twitter card, Facebook presents, the interstitial ad scene, store prompts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	[Fact]
	public void E1_GooglePlaySignInSubmitsTheBestDistanceAndShowsTheLeaderboard()
	{
		PlayerSettings ps = Fresh();
		ps.BestDistanceThisSession = 250.5f;
		PlayGameServices.signInTestUser("Tester");
		List<long> scores = SubmittedScores();

		HomeScreen();
		Host.RunFrames(3);

		Assert.True(rcObjectMgr.gameServicesManager.GameServicesManager.IsLoggedIn);
		Assert.True(ps.LoggedIntoGameservices);
		Assert.Equal(new long[] { 2505 }, scores);

		Friends f = FriendsScene();
		Host.RunFrames(2);
		Assert.True(f.screen.gameservicesButton.gameObject.activeSelf);
		Tap(f.screen.gameservicesButton);
		Assert.Contains("PlayGameServices.showLeaderboard: YOUR_GOOGLE_PLAY_LEADERBOARD_ID AllTime", Scene.Log);
		NoErrors();
	}

	[Fact]
	public void E2_TwitterLoginThenTheChristmasCardIsTweetedAndAwarded()
	{
		PlayerSettings ps = Fresh();
		TwitterAndroid.signInTestUser("snowfan");
		string card = Application.streamingAssetsPath + "/TwitterCard/postcard1.jpg";
		Directory.CreateDirectory(Path.GetDirectoryName(card));
		if (!File.Exists(card)) File.WriteAllBytes(card, new byte[0]);
		Friends f = FriendsScene();

		Tap(f.screen.twitterButton);
		Host.RunFrames(2);
		Assert.True(f.frontEnd.TwitterManager.IsLoggedIn);
		Assert.True(f.tweet.gameObject.activeSelf);

		Tap(f.tweet.sendButton);
		Host.RunFrames(3);
		Assert.False(f.tweet.gameObject.activeSelf);
		Assert.DoesNotContain(Scene.Log, l => l.StartsWith("WWW: Error"));
		Assert.Contains(Scene.Log, l => l.Contains("\"text\":\"" + Card + "\""));
		Assert.Equal(1, ps.TotalTwitterCardSent);
		Assert.True(f.screen.twitterAwardPrompt.activeSelf);

		int flakes = ps.TotalSnowflakeCount;
		Tap(f.screen.twitterAwardPromptOkButton);
		Assert.False(f.screen.twitterAwardPrompt.activeSelf);
		Assert.Equal(flakes + 500, ps.TotalSnowflakeCount);
		NoErrors();
	}

	[Fact]
	public void E3_FacebookLoginSendsAPresentAndTheHomeScreenOpensTheShopForAReceivedOne()
	{
		PlayerSettings ps = Fresh();
		FacebookService.SignInTestUser("Mary");
		Friends f = FriendsScene();

		Tap(f.screen.facebookButton);
		Assert.True(f.screen.facebookPrompt.activeSelf);
		Tap(f.screen.facebookYesButton);
		Host.RunFrames(8);

		Assert.True(rcObjectMgr.facebookManager.IsLoggedIn);
		Assert.True(ps.LoggedIntoFacebook);
		Assert.Single(FacebookService.SentRequests);
		Assert.Equal(1, ps.TotalFacebookGiftsSent);
		Assert.Equal(DateTime.Now.Day, ps.LastPresentSentDay);
		Assert.True(f.screen.facebookAwardPrompt.activeSelf);
		Tap(f.screen.facebookAwardPromptOkButton);
		Assert.False(f.screen.facebookAwardPrompt.activeSelf);

		// a friend's present arrives; the home screen polls for presents every 10 seconds
		FacebookService.ReceiveGiftRequest("Santa");
		HomeScreen();
		Host.RunFrames(400);
		Assert.Equal("Santa", rcObjectMgr.facebookManager.Gifts[0].from);
		Assert.Contains("Loading level: FrontEndShop_Baked", Scene.Log);
	}

	[Fact]
	public void E4_AfterAGameTheAdSceneTriesAnInterstitialThenLoadsTheGameAtHome()
	{
		PlayerSettings ps = Fresh();
		ps.HasPlayedFirstGameOfSession = true;
		ps.FrontEndLoadInto = rcFrontEndBase.SCREEN.SHOP;

		AdScene();
		Host.RunFrames(40);

		Assert.Contains("CBBinding.init", Scene.Log);
		Assert.Contains("Error: Caching Interstitial ...", Scene.Log);
		Assert.DoesNotContain("Error: Showing Interstitial ...", Scene.Log);
		Assert.Equal(rcFrontEndBase.SCREEN.HOME, ps.FrontEndLoadInto);
		Assert.Contains("Loading level: EndlessRunnerMain_Baked", Scene.Log);
	}

	[Fact]
	public void E5_TheRateAppPromptShowsOnceOnTheWayIntoTheGame()
	{
		PlayerSettings ps = Fresh();
		ps.TotalTimePlayed = 601f;

		AdScene();
		Host.RunFrames(40);
		Assert.True(ps.RateAppPrompted);
		Assert.Contains("EtceteraAndroid.askForReviewNow: Rate this game - Enjoying the game? Please rate it!", Scene.Log);

		AdScene();
		Host.RunFrames(40);
		Assert.Single(Scene.Log, l => l.StartsWith("EtceteraAndroid.askForReviewNow"));
	}

	[Fact]
	public void E5_TheFirstRunWarnsAboutInAppPurchases()
	{
		PlayerSettings ps = Fresh();

		MainScene();
		Host.Frame();
		Assert.True(ps.IntroWarningPrompted);
		Assert.Contains("EtceteraAndroid alert: Welcome! - Snowflakes can be bought with real money. You can turn off in-app purchases in your device settings. [OK]", Scene.Log);
		EtceteraAndroid.pressButton("OK");
	}

	[Fact]
	public void E5_TheOptionsScreenOpensTheTermsAndPrivacyPages()
	{
		Fresh();
		rcFrontEndOptionsScreen options = OptionsScene();

		Tap(options.termsOfUseButton);
		Tap(options.privacyButton);

		Assert.Contains("EtceteraAndroid.showWebView: http://www.broadcaster.example/snowman_game/snowman_game_app_ts_and_cs.html", Scene.Log);
		Assert.Contains("EtceteraAndroid.showWebView: http://www.broadcaster.example/viewers/privacy", Scene.Log);
		NoErrors();
	}

	// ---- rules, branches and error paths ----

	[Fact]
	public void E1_WithNobodySignedInTheLoginEndsLoggedOutAndNoScoreIsSent()
	{
		PlayerSettings ps = Fresh();
		ps.LoggedIntoGameservices = true;
		ps.BestDistanceThisSession = 100f;
		List<long> scores = SubmittedScores();

		HomeScreen();
		Host.Frame();
		Assert.True(rcObjectMgr.gameServicesManager.GameServicesManager.IsLoggingIn);
		Host.RunFrames(3);

		rcGameServicesBase gs = rcObjectMgr.gameServicesManager.GameServicesManager;
		Assert.False(gs.IsLoggedIn);
		Assert.False(gs.IsLoggingIn);
		Assert.False(ps.LoggedIntoGameservices);
		Assert.False(gs.ReportScore(100f, "snowman.distance", "LEADERBOARD_ID_PLACEHOLDER", "snowman-distance"));
		Host.RunFrames(2);
		Assert.Empty(scores);
	}

	[Fact]
	public void E2_WithNobodySignedInTheTwitterLoginFailsAndNoCardIsOffered()
	{
		PlayerSettings ps = Fresh();
		Friends f = FriendsScene();

		Tap(f.screen.twitterButton);
		Host.RunFrames(3);

		Assert.False(f.frontEnd.TwitterManager.IsLoggedIn);
		Assert.False(f.frontEnd.TwitterManager.IsLoggingIn);
		Assert.False(f.tweet.gameObject.activeSelf);
		Assert.Equal(0, ps.TotalTwitterCardSent);
	}

	[Fact]
	public void E2_SendingAfterSigningOutOnTheDeviceSendsNothingAndAsksToLogInAgain()
	{
		PlayerSettings ps = Fresh();
		TwitterAndroid.signInTestUser("snowfan");
		Friends f = FriendsScene();
		Tap(f.screen.twitterButton);
		Host.RunFrames(2);
		Assert.True(f.tweet.gameObject.activeSelf);

		TwitterAndroid.signInTestUser(null);
		Tap(f.tweet.sendButton);
		Host.RunFrames(3);

		Assert.Contains("ERROR: User is now logged out of twitter", Scene.Log);
		Assert.False(f.frontEnd.TwitterManager.IsLoggedIn);
		Assert.Equal("Twitter", f.screen.twitterTitle.text);
		Assert.Equal(0, ps.TotalTwitterCardSent);
		Assert.False(f.screen.twitterErrorPrompt.activeSelf);
	}

	[Fact]
	public void E3_WithNobodySignedInTheFacebookLoginIsRefusedAndNoPresentIsSent()
	{
		PlayerSettings ps = Fresh();
		Friends f = FriendsScene();

		Tap(f.screen.facebookButton);
		Tap(f.screen.facebookYesButton);
		Host.RunFrames(8);

		Assert.False(rcObjectMgr.facebookManager.IsLoggedIn);
		Assert.False(ps.LoggedIntoFacebook);
		Assert.Empty(FacebookService.SentRequests);
		Assert.Equal(0, ps.TotalFacebookGiftsSent);
		Assert.False(f.screen.facebookAwardPrompt.activeSelf);
	}

	[Fact]
	public void E3_ASecondPresentTheSameDayGetsTheCannotSendPrompt()
	{
		PlayerSettings ps = Fresh();
		FacebookService.SignInTestUser("Mary");
		ps.TotalFacebookGiftsSent = 3;
		ps.LastPresentSentYear = DateTime.Now.Year;
		ps.LastPresentSentMonth = DateTime.Now.Month;
		ps.LastPresentSentDay = DateTime.Now.Day;
		Friends f = FriendsScene();

		Tap(f.screen.facebookButton);
		Tap(f.screen.facebookYesButton);
		Host.RunFrames(8);

		Assert.True(rcObjectMgr.facebookManager.IsLoggedIn);
		Assert.True(f.screen.facebookCantSendPrompt.activeSelf);
		Assert.Empty(FacebookService.SentRequests);
		Assert.Equal(3, ps.TotalFacebookGiftsSent);
		Tap(f.screen.facebookCantSendPromptOkButton);
		Assert.False(f.screen.facebookCantSendPrompt.activeSelf);
	}

	[Fact]
	public void E4_BeforeTheFirstGameOfTheSessionNoAdIsTried()
	{
		PlayerSettings ps = Fresh();
		ps.FrontEndLoadInto = rcFrontEndBase.SCREEN.SHOP;

		AdScene();
		Host.RunFrames(40);

		Assert.DoesNotContain("Error: Caching Interstitial ...", Scene.Log);
		Assert.Equal(rcFrontEndBase.SCREEN.HOME, ps.FrontEndLoadInto);
		Assert.Contains("Loading level: EndlessRunnerMain_Baked", Scene.Log);
	}

	[Theory]
	[InlineData(600f, "EndlessRunnerMain_Baked")]
	[InlineData(601f, "FrontEndShop_Baked")]
	public void E5_NoRateAppPromptBeforeTenMinutesOrForAnotherLevel(float timePlayed, string level)
	{
		PlayerSettings ps = Fresh();
		ps.TotalTimePlayed = timePlayed;

		rcObjectMgr.gameDaemon.LevelToLoad = level;
		rcObjectMgr.gameDaemon.UnloadLevel(true, true, true);
		Host.RunFrames(40);

		Assert.Contains("Loading level: " + level, Scene.Log);
		Assert.False(ps.RateAppPrompted);
		Assert.DoesNotContain(Scene.Log, l => l.StartsWith("EtceteraAndroid.askForReviewNow"));
	}

	#region scene helpers (these tests only)

	const string Card = "Happy Christmas from the snowman!";
	static Camera hudCam;

	sealed class Friends
	{
		public rcFrontEnd frontEnd;
		public rcFrontEndFriendsScreen screen;
		public rcTweetDisplay tweet;
	}

	// a fresh engine and profile, nobody signed in anywhere, no plugin handlers left by earlier tests' objects, and a HUD camera
	static PlayerSettings Fresh()
	{
		PlayGameServices.signInTestUser(null);
		TwitterAndroid.signInTestUser(null);
		FacebookService.Reset();
		PlayerSettings ps = Scene.Profile();
		// the AchievementManager prefab holds the game's achievements: with none, its CheckAchievements loop never yields
		((GameObject)Resources.Load("SystemPrefabs/AchievementManager")).GetComponent<rcAchievementManager>().achievementDetails.Add(
			new rcAchievementManager.AchievementDetails { achievementType = rcAchievementManager.AchievementType.SEND_CHRISTMAS_CARD_TWITTER, target = 1,
				displayTitle = "FE_FRIENDS_TWITTER_TITLE", displayDescription = "FE_FRIENDS_TWITTER_BODY" });
		// the game daemon starts the profile (loads it back from its file) on its first frame, as at the game's start
		Assert.NotNull(rcObjectMgr.gameDaemon);
		Host.Frame();
		foreach (Type t in new[] { typeof(GPGManager), typeof(TwitterManager), typeof(Chartboost.CBManager) })
			foreach (FieldInfo fi in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(fi.FieldType))
					fi.SetValue(null, null);
		Host.Build(() =>
		{
			hudCam = new GameObject("HudOrthoCamera").AddComponent<Camera>();
			hudCam.orthographic = true;
			hudCam.orthographicSize = 0.9375f;
			hudCam.transform.position = new Vector3(0f, 0f, -10f);
		});
		return ps;
	}

	// the scores that reach PlayGameServices.submitScore, as its answers report them
	static List<long> SubmittedScores()
	{
		List<long> scores = new List<long>();
		GPGManager.submitScoreSucceededEvent += (id, d) => scores.Add((long)d["score"]);
		return scores;
	}

	static void NoErrors()
	{
		Assert.DoesNotContain(Scene.Log, l => l.Contains("Exception"));
	}

	static T Hud<T>(string name, GameObject parent, float x = 0f) where T : rcHudTexture
	{
		GameObject go = Scene.Child(parent, name);
		go.transform.position = new Vector3(x, 0f, 0f);
		T t = go.AddComponent<T>();
		t.m_Texture = new Texture2D(1, 1);
		t.Camera = hudCam;
		return t;
	}

	static TextMesh Label(string name, GameObject parent)
	{
		GameObject go = Scene.Child(parent, name);
		TextMesh tm = go.AddComponent<TextMesh>();
		go.AddComponent<rcHudText>().Camera = hudCam;
		return tm;
	}

	// a tap once the screen has stopped skipping frames: released in the third frame
	static void Tap(rcHudButton b)
	{
		Host.RunFrames(6);
		b.Press();
		Host.RunFrames(3);
	}

	// what the touch tracker hands to the multi-state buttons for a touch on the button
	static void Tap(rcHudMultiStateButton b)
	{
		Host.RunFrames(6);
		rcHudMultiStateButton.HitTest(b.screenExtent.center, 0, TouchPhase.Began);
		Host.RunFrames(3);
	}

	// EndlessRunnerMain's home screen (the run's first section is placed, so loading has finished)
	static rcFrontEndHomeScreen HomeScreen()
	{
		rcObjectMgr.playerSettings.FinishedLoading = true;
		rcFrontEndHomeScreen home = null;
		Host.Build(() =>
		{
			GameObject go = new GameObject("HomeScreen");
			home = go.AddComponent<rcFrontEndHomeScreen>();
			home.playButton = Hud<rcHudButton>("PlayButton", go);
			home.mainMenuButton = Hud<rcHudButton>("MainMenuButton", go);
			home.shopButton = Hud<rcHudButton>("ShopButton", go);
		});
		return home;
	}

	// MainMenu's front end with the Friends screen, its labels, the tweet display and the pop-ups, opened as the main menu does
	static Friends FriendsScene()
	{
		Friends f = new Friends();
		Host.Build(() =>
		{
			new GameObject("ChallengeManager").AddComponent<rcChallengeManager>();
			new GameObject("TwitterManager").AddComponent<rcTwitterManager>();
			GameObject root = new GameObject("FrontEnd");
			f.frontEnd = root.AddComponent<rcFrontEnd>();
			GameObject go = Scene.Child(root, "FriendsScreen");
			rcFrontEndFriendsScreen s = f.screen = go.AddComponent<rcFrontEndFriendsScreen>();
			f.frontEnd.friendsScreen = s;
			s.frontEndController = f.frontEnd;
			s.facebookButton = Hud<rcHudButton>("FacebookButton", go, -1.2f);
			s.facebookFailButton = Hud<rcHudButton>("FacebookFailButton", go, -1.2f);
			s.twitterButton = Hud<rcHudButton>("TwitterButton", go);
			s.twitterFailButton = Hud<rcHudButton>("TwitterFailButton", go);
			s.gameservicesButton = Hud<rcHudButton>("GameServicesButton", go, 1.2f);
			s.gameservicesFailedButton = Hud<rcHudButton>("GameServicesFailedButton", go, 1.2f);
			foreach (string label in new[] { "facebookTitle", "facebookSubTitle", "twitterTitle", "twitterSubTitle", "gameservicesTitle",
				"gameservicesSubTitle", "gameservicesFailedTitle", "gameservicesFailedSubTitle" })
				typeof(rcFrontEndFriendsScreen).GetField(label).SetValue(s, Label(label, go));

			GameObject d = Scene.Child(go, "TweetDisplay");
			f.tweet = s.twitterDisplay = d.AddComponent<rcTweetDisplay>();
			f.tweet.sendButton = Hud<rcHudMultiStateButton>("SendButton", d, -1f);
			f.tweet.cancelButton = Hud<rcHudMultiStateButton>("CancelButton", d, 1f);
			f.tweet.thumbnail = Hud<rcHudTexture>("Thumbnail", d);
			f.tweet.tweetMessage = Scene.Child(d, "Message").AddComponent<TextMesh>();
			f.tweet.tweetMessage.text = Card;
			d.SetActive(false);

			s.facebookPrompt = Scene.Child(go, "FacebookPrompt");
			s.facebookYesButton = Hud<rcHudMultiStateButton>("YesButton", s.facebookPrompt, -1f);
			s.facebookNoButton = Hud<rcHudMultiStateButton>("NoButton", s.facebookPrompt, 1f);
			s.facebookPrompt.SetActive(false);
			foreach (string prompt in new[] { "facebookCantSendPrompt", "facebookAwardPrompt", "twitterAwardPrompt", "twitterErrorPrompt" })
			{
				GameObject p = Scene.Child(go, prompt);
				typeof(rcFrontEndFriendsScreen).GetField(prompt).SetValue(s, p);
				typeof(rcFrontEndFriendsScreen).GetField(prompt + "OkButton").SetValue(s, Hud<rcHudMultiStateButton>("OkButton", p));
				p.SetActive(false);
			}
		});
		Host.Frame();
		f.frontEnd.ChangeScreen(rcFrontEndBase.SCREEN.FRIENDS);
		return f;
	}

	// EndlessRunnerMain's controller with what its Start reads (the level scene it streams is not there)
	static void MainScene()
	{
		Host.Build(() =>
		{
			RunningGameMainController m = new GameObject("RunningGameMainController").AddComponent<RunningGameMainController>();
			m.cam = Scene.Child(new GameObject("Layer_Gameplay"), "Main Camera").AddComponent<Camera>();
			m.levelList = new List<RunningGameMainController.LevelInfo>();
			foreach (string l in ("Hastings HomeCounties LondonSouth LondonCentre LondonNorth Wessex Midlands BlackpoolSouth BlackpoolCentre BlackpoolNorth Yorkshire " +
				"Northumberland NewcastleSouth NewcastleCentre NewcastleNorth ScottishBorders EdinburghSouth EdinburghCentre NorthSea ArcticCircle NorthPole").Split(' '))
				m.levelList.Add(new RunningGameMainController.LevelInfo { levelName = l, sceneName = l, durationSecs = 120, eventLevelName = "", fogAndSkyAssetBundle = "",
					fogAndSkyAssetBundlePostEvent = "", followOnLevelNames = new string[0] });
			m.difficultySettings = new[] { new RunningGameMainController.DifficultyInfo { durationSecs = 60f, startSpeed = 20f, endSpeed = 30f } };
			m.player = m.playerSnowdog = new GameObject("Snowdog").AddComponent<rcSplineFollower>();
			rcSnowdogNew dog = Scene.Child(m.playerSnowdog.gameObject, "Dog").AddComponent<rcSnowdogNew>();
			dog.player = m.player;
			dog.flakeCollider = dog.gameObject.AddComponent<SphereCollider>();
			dog.snowdogMagnet = Scene.Child(dog.gameObject, "Magnet");
			m.currentLevelInfo = m.levelList[0];
			new GameObject("Map").AddComponent<rcFrontEndMapScreen>();
			new GameObject("LevelController_Running").AddComponent<rcLevelControllerLowLevel>();
			new GameObject("LevelController_Vista").AddComponent<rcLevelControllerHighLevel>();
			new GameObject("LevelController_Race").AddComponent<rcLevelControllerRace>();
			new GameObject("LevelController_CheckpointHigh").AddComponent<rcLevelControllerCheckpointHigh>();
			new GameObject("LevelController_CheckpointLow").AddComponent<rcLevelControllerCheckpointLow>();
			new GameObject("LevelController_FrontEnd").AddComponent<rcLevelControllerFrontEnd>();
			new GameObject("LevelController_Presents").AddComponent<rcLevelControllerPresents>();
			List<rcChallengeManager.ChallengeDetails> challenges = new GameObject("ChallengeManager").AddComponent<rcChallengeManager>().challengeDetails = new List<rcChallengeManager.ChallengeDetails>();
			foreach (rcChallengeManager.ChallengeType t in new[] { rcChallengeManager.ChallengeType.TRAVEL_TO_X_LOCATION, rcChallengeManager.ChallengeType.USE_X_TICKETS,
				rcChallengeManager.ChallengeType.JUMP_ABOVE_X_OBSTACLES_TOTAL, rcChallengeManager.ChallengeType.TRAVEL_X_DISTANCE_TOTAL })
				challenges.Add(new rcChallengeManager.ChallengeDetails { challengeType = t, displayName = "CURRENCY_UNITS", shortTarget = 1000, mediumTarget = 1000, longTarget = 1000 });
			foreach (string p in new[] { "CelebrationTiles", "ObstaclePatterns", "RacePatterns", "CheckpointPatternsHigh", "CheckpointPatternsLow", "PresentPatternsLow" })
			{
				GameObject go = new GameObject(p);
				go.AddComponent<rcObjectList>().objectList = new GameObject[0];
				go.AddComponent<rcObstaclePatternsList>();
			}
			new GameObject("Fog_setter").AddComponent<rcFogSetter>();
		});
		// the front end's map screen is awake, then hidden
		GameObject.Find("Map").SetActive(false);
	}

	// MainMenu's front end with the Options screen (its list scrolls), opened as the main menu does
	static rcFrontEndOptionsScreen OptionsScene()
	{
		rcFrontEnd fe = null;
		rcFrontEndOptionsScreen s = null;
		Host.Build(() =>
		{
			new GameObject("ChallengeManager").AddComponent<rcChallengeManager>();
			fe = new GameObject("FrontEnd").AddComponent<rcFrontEnd>();
			GameObject go = Scene.Child(fe.gameObject, "OptionsScreen");
			rcHudScrollingSelection scroll = go.AddComponent<rcHudScrollingSelection>();
			scroll.Camera = hudCam;
			scroll.scroller = Scene.Child(go, "Scroller");
			s = fe.optionsScreen = go.AddComponent<rcFrontEndOptionsScreen>();
			s.frontEndController = fe;
			s.scrollingSelection = scroll;
			float x = -1.5f;
			foreach (string b in new[] { "backButton", "soundEffectsButton", "musicButton", "termsOfUseButton", "privacyButton", "recordMetricsButton", "creditsButton", "resetGameButton" })
				typeof(rcFrontEndOptionsScreen).GetField(b).SetValue(s, Hud<rcHudButton>(b, scroll.scroller, x += 0.3f));
			foreach (string t in new[] { "soundEffectsText", "musicText", "recordMetricsText" })
				typeof(rcFrontEndOptionsScreen).GetField(t).SetValue(s, Label(t, go).GetComponent<rcHudText>());
		});
		Host.Frame();
		fe.ChangeScreen(rcFrontEndBase.SCREEN.OPTIONS);
		return s;
	}

	// ChartBoost_Baked: both ad components on one object
	static void AdScene()
	{
		Host.Build(() =>
		{
			GameObject go = new GameObject("ChartBoost");
			go.AddComponent<rcChartBoostManager>();
			go.AddComponent<rcChartboostSceneManager>();
		});
	}

	#endregion
}
