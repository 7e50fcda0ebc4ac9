// E jobs: Google Play sign-in and leaderboard, the Twitter card, Facebook presents, the interstitial ad scene, store prompts.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static Scene;

public class ServicesTests
{
	[Fact]
	public void E1_GooglePlaySignInSubmitsTheBestDistanceAndShowsTheLeaderboard()
	{
		// The profile starts with nobody signed in; the best distance set here is what the home
		// screen's sign-in later submits.
		PlayerSettings ps = Fresh();
		ps.BestDistanceThisSession = 250.5f;
		// Signing in a device user first lets the Google Play login that the home screen starts
		// succeed.
		PlayGameServices.signInTestUser("Tester");
		List<long> scores = SubmittedScores();

		HomeScreen();
		Host.RunFrames(3);

		Assert.True(rcObjectMgr.gameServicesManager.GameServicesManager.IsLoggedIn);
		Assert.True(ps.LoggedIntoGameservices);
		// The best distance of 250.5 is expected to reach the leaderboard as the whole number
		// 2505, ten times the distance.
		Assert.Equal(new long[] { 2505 }, scores);

		Friends f = FriendsScene();
		Host.RunFrames(2);
		// The Google Play button on the friends screen is expected to be active because the
		// sign-in from the home screen is still in effect.
		Assert.True(f.screen.gameservicesButton.gameObject.activeSelf);
		Tap(f.screen.gameservicesButton);
		Assert.Contains("PlayGameServices.showLeaderboard: YOUR_GOOGLE_PLAY_LEADERBOARD_ID AllTime", Scene.Log);
		NoExceptions();
	}

	[Fact]
	public void E2_TwitterLoginThenTheChristmasCardIsTweetedAndAwarded()
	{
		PlayerSettings ps = Fresh();
		// The tweet display posts the card image from StreamingAssets, so the file has to exist
		// before the Twitter card is offered.
		Postcard();
		Friends f = TwitterLoggedIn();
		Assert.True(f.frontEnd.TwitterManager.IsLoggedIn);

		Tap(f.tweet.sendButton);
		Host.RunFrames(3);
		Assert.False(f.tweet.gameObject.activeSelf);
		// A WWW error line would mean the tweet request failed even though the display closed.
		Assert.DoesNotContain(Scene.Log, l => l.StartsWith("WWW: Error"));
		// The message sent is checked in the logged request body, where the card text appears as
		// the JSON "text" value.
		Assert.Contains(Scene.Log, l => l.Contains("\"text\":\"" + Card + "\""));
		Assert.Equal(1, ps.TotalTwitterCardSent);
		Assert.True(f.screen.twitterAwardPrompt.activeSelf);

		int flakes = ps.TotalSnowflakeCount;
		Tap(f.screen.twitterAwardPromptOkButton);
		Assert.False(f.screen.twitterAwardPrompt.activeSelf);
		// Confirming the Twitter award prompt adds 500 snowflakes to the total read just before
		// the tap.
		Assert.Equal(flakes + 500, ps.TotalSnowflakeCount);
		NoExceptions();
	}

	[Fact]
	public void E3_FacebookLoginSendsAPresentAndTheHomeScreenOpensTheShopForAReceivedOne()
	{
		PlayerSettings ps = Fresh();
		FacebookService.SignInTestUser("Mary");
		Friends f = FriendsScene();

		FacebookLogin(f);

		Assert.True(rcObjectMgr.facebookManager.IsLoggedIn);
		Assert.True(ps.LoggedIntoFacebook);
		Assert.Single(FacebookService.SentRequests);
		Assert.Equal(1, ps.TotalFacebookGiftsSent);
		// Sending a present stores today's day, which the daily limit in
		// E3_ASecondPresentTheSameDayGetsTheCannotSendPrompt compares against.
		Assert.Equal(DateTime.Now.Day, ps.LastPresentSentDay);
		Assert.True(f.screen.facebookAwardPrompt.activeSelf);
		Tap(f.screen.facebookAwardPromptOkButton);
		Assert.False(f.screen.facebookAwardPrompt.activeSelf);

		// a friend's present arrives; the home screen polls for presents every 10 seconds
		FacebookService.ReceiveGiftRequest("Santa");
		// A new home screen is built after the gift arrives, so its polling is what finds the
		// gift.
		HomeScreen();
		// 400 frames give the home screen's gift polling time to run at least once before the
		// assertions.
		Host.RunFrames(400);
		Assert.Equal("Santa", rcObjectMgr.facebookManager.Gifts[0].from);
		Assert.Contains("Loading level: FrontEndShop_Baked", Scene.Log);
	}

	[Fact]
	public void E4_AfterAGameTheAdSceneTriesAnInterstitialThenLoadsTheGameAtHome()
	{
		PlayerSettings ps = Fresh();
		// Ads are only tried after the first game of the session, and
		// E4_BeforeTheFirstGameOfTheSessionNoAdIsTried covers the opposite case.
		ps.HasPlayedFirstGameOfSession = true;
		// SHOP is set so the test can see the ad scene reset the front end's target screen to
		// HOME.
		ps.FrontEndLoadInto = rcFrontEndBase.SCREEN.SHOP;

		AdScene();
		Host.RunFrames(40);

		Assert.Contains("CBBinding.init", Scene.Log);
		// No interstitial can be cached here, so the scene logs the caching error and never
		// reaches the show step checked on the next line.
		Assert.Contains("Error: Caching Interstitial ...", Scene.Log);
		Assert.DoesNotContain("Error: Showing Interstitial ...", Scene.Log);
		Assert.Equal(rcFrontEndBase.SCREEN.HOME, ps.FrontEndLoadInto);
		Assert.Contains("Loading level: EndlessRunnerMain_Baked", Scene.Log);
	}

	[Fact]
	public void E5_TheRateAppPromptShowsOnceOnTheWayIntoTheGame()
	{
		PlayerSettings ps = Fresh();
		// 601 is just over the 600 that the theory test below shows is not enough to prompt.
		ps.TotalTimePlayed = 601f;

		AdScene();
		Host.RunFrames(40);
		Assert.True(ps.RateAppPrompted);
		Assert.Contains("EtceteraAndroid.askForReviewNow: Rate this game - Enjoying the game? Please rate it!", Scene.Log);

		// Running the ad scene a second time checks that the RateAppPrompted flag stops a second
		// review request.
		AdScene();
		Host.RunFrames(40);
		Assert.Single(Scene.Log, l => l.StartsWith("EtceteraAndroid.askForReviewNow"));
	}

	[Fact]
	public void E5_TheFirstRunWarnsAboutInAppPurchases()
	{
		PlayerSettings ps = Fresh();

		Run.Build("Hastings");
		Host.Frame();
		Assert.True(ps.IntroWarningPrompted);
		Assert.Contains("EtceteraAndroid alert: Welcome! - Snowflakes can be bought with real money. You can turn off in-app purchases in your device settings. [OK]", Scene.Log);
		// The alert's OK button is pressed so the prompt does not stay open after the test.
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
		NoExceptions();
	}

	// ---- rules, branches and error paths ----

	[Fact]
	public void E1_WithNobodySignedInTheLoginEndsLoggedOutAndNoScoreIsSent()
	{
		PlayerSettings ps = Fresh();
		// A stored "logged in" flag makes the home screen start a Google Play login even though no
		// device user is signed in.
		ps.LoggedIntoGameservices = true;
		ps.BestDistanceThisSession = 100f;
		List<long> scores = SubmittedScores();

		HomeScreen();
		Host.Frame();
		// After a single frame the login is still pending; it only fails a few frames later.
		Assert.True(rcObjectMgr.gameServicesManager.GameServicesManager.IsLoggingIn);
		Host.RunFrames(3);

		rcGameServicesBase gs = rcObjectMgr.gameServicesManager.GameServicesManager;
		Assert.False(gs.IsLoggedIn);
		Assert.False(gs.IsLoggingIn);
		Assert.False(ps.LoggedIntoGameservices);
		// ReportScore returns false while logged out, and the two frames that follow confirm that
		// no submit answer arrives late.
		Assert.False(gs.ReportScore(100f, "snowman.distance", "LEADERBOARD_ID_PLACEHOLDER", "snowman-distance"));
		Host.RunFrames(2);
		Assert.Empty(scores);
	}

	// the friends screen left and opened again: the card tweeted there counts once
	[Fact]
	public void E2_ACardTweetedFromTheFriendsScreenOpenedAgainCountsOnce()
	{
		PlayerSettings ps = Fresh();
		Postcard();
		TwitterLoggedIn();
		// Loading another level leaves the friends screen, and a new one is built by the next
		// TwitterLoggedIn call.
		Application.LoadLevel("Level0");
		Host.Frame();
		Friends f = TwitterLoggedIn();

		Tap(f.tweet.sendButton);
		Host.RunFrames(3);
		// A count of 1 shows that the card tweeted from the rebuilt screen is counted once and not
		// also by the earlier screen.
		Assert.Equal(1, ps.TotalTwitterCardSent);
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
		Friends f = TwitterLoggedIn();

		// Passing null signs the device user out after the manager has already logged in, so the
		// logout is only found when sending.
		TwitterAndroid.signInTestUser(null);
		Tap(f.tweet.sendButton);
		Host.RunFrames(3);

		Assert.Contains("ERROR: User is now logged out of twitter", Scene.Log);
		Assert.False(f.frontEnd.TwitterManager.IsLoggedIn);
		// The title going back to "Twitter" and the error prompt staying hidden show the logout
		// takes the "log in again" path and not the error prompt.
		Assert.Equal("Twitter", f.screen.twitterTitle.text);
		Assert.Equal(0, ps.TotalTwitterCardSent);
		Assert.False(f.screen.twitterErrorPrompt.activeSelf);
	}

	[Fact]
	public void E3_WithNobodySignedInTheFacebookLoginIsRefusedAndNoPresentIsSent()
	{
		PlayerSettings ps = Fresh();
		Friends f = FriendsScene();

		FacebookLogin(f);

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
		// The last-present date is set to today, so the daily limit refuses the send and the gift
		// count stays at 3.
		ps.TotalFacebookGiftsSent = 3;
		ps.LastPresentSentYear = DateTime.Now.Year;
		ps.LastPresentSentMonth = DateTime.Now.Month;
		ps.LastPresentSentDay = DateTime.Now.Day;
		Friends f = FriendsScene();

		FacebookLogin(f);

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
		// With no game played yet this session, the scene still resets SHOP to HOME and loads the
		// game, but it skips the interstitial.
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
		// UnloadLevel is called directly, so these cases load the level without going through the
		// ad scene.
		rcObjectMgr.gameDaemon.UnloadLevel(true, true, true);
		Host.RunFrames(40);

		Assert.Contains("Loading level: " + level, Scene.Log);
		Assert.False(ps.RateAppPrompted);
		Assert.DoesNotContain(Scene.Log, l => l.StartsWith("EtceteraAndroid.askForReviewNow"));
	}

	#region scene helpers (these tests only)

	/// <summary>
	/// The card text is written into the tweet display's message, and the test checks it in the
	/// logged request.
	/// </summary>
	const string Card = "Happy Christmas from the snowman!";

	/// <summary>
	/// Holds the front end, its friends screen and the tweet display built by FriendsScene, so the
	/// tests can tap and inspect them.
	/// </summary>
	sealed class Friends
	{
		public rcFrontEnd frontEnd;
		public rcFrontEndFriendsScreen screen;
		public rcTweetDisplay tweet;
	}

	// a fresh profile (nobody signed in anywhere) whose AchievementManager prefab holds the Twitter card's achievement
	static PlayerSettings Fresh()
	{
		PlayerSettings ps = Scene.Profile();
		// the AchievementManager prefab holds the game's achievements: with none, its CheckAchievements loop never yields
		((GameObject)Resources.Load("SystemPrefabs/AchievementManager")).GetComponent<rcAchievementManager>().achievementDetails.Add(
			new rcAchievementManager.AchievementDetails { achievementType = rcAchievementManager.AchievementType.SEND_CHRISTMAS_CARD_TWITTER, target = 1,
				displayTitle = "FE_FRIENDS_TWITTER_TITLE", displayDescription = "FE_FRIENDS_TWITTER_BODY" });
		return ps;
	}

	// the scores that reach PlayGameServices.submitScore, as its answers report them
	static List<long> SubmittedScores()
	{
		List<long> scores = new List<long>();
		// The handler records the score from each successful submit answer; the "score" entry is
		// cast to long to match what the tests compare.
		GPGManager.submitScoreSucceededEvent += (id, d) => scores.Add((long)d["score"]);
		return scores;
	}

	// a tap (Scene.Tap) once the screen has stopped skipping frames
	static void Tap(rcHudTexture b)
	{
		// Six frames run first so the tap is not lost while the screen is still skipping frames.
		Host.RunFrames(6);
		Scene.Tap(b);
	}

	// EndlessRunnerMain's home screen (the run's first section is placed, so loading has finished)
	static rcFrontEndHomeScreen HomeScreen()
	{
		// FinishedLoading is set by hand so the home screen acts as if the run had finished
		// loading.
		rcObjectMgr.playerSettings.FinishedLoading = true;
		return Scene.HomeScreen(HudManager());
	}

	// the card image the tweet display posts, from StreamingAssets
	static void Postcard()
	{
		string card = Application.streamingAssetsPath + "/TwitterCard/postcard1.jpg";
		Directory.CreateDirectory(Path.GetDirectoryName(card));
		// An empty file is enough, since the tests check only the message text and not the image;
		// an existing file is left untouched.
		if (!File.Exists(card)) File.WriteAllBytes(card, new byte[0]);
	}

	// snowfan signed in on the device taps Twitter on the friends screen: the card to tweet comes up
	static Friends TwitterLoggedIn()
	{
		TwitterAndroid.signInTestUser("snowfan");
		Friends f = FriendsScene();
		Tap(f.screen.twitterButton);
		Host.RunFrames(2);
		// The tweet display starts hidden, so seeing it active confirms that the Twitter login
		// succeeded.
		Assert.True(f.tweet.gameObject.activeSelf);
		return f;
	}

	// Facebook tapped on the friends screen and its prompt answered yes
	static void FacebookLogin(Friends f)
	{
		Tap(f.screen.facebookButton);
		// The Facebook button first opens a confirmation prompt, and only the yes button starts
		// the login; eight frames then let it finish.
		Assert.True(f.screen.facebookPrompt.activeSelf);
		Tap(f.screen.facebookYesButton);
		Host.RunFrames(8);
	}

	// MainMenu's front end with the Friends screen, its labels, the tweet display and the pop-ups, opened as the main menu does
	static Friends FriendsScene()
	{
		Friends f = new Friends();
		Scene.Add<rcTwitterManager>("TwitterManager");
		f.frontEnd = Scene.FrontEnd(rcFrontEnd.FrontEndUse.mainGame, fe =>
		{
			rcFrontEndFriendsScreen s = f.screen = FrontEndScreen<rcFrontEndFriendsScreen>(fe, "FriendsScreen");
			GameObject go = s.gameObject;
			fe.friendsScreen = s;
			s.frontEndController = fe;
			s.facebookButton = Hud<rcHudButton>(go, "FacebookButton", null, -1.2f);
			s.facebookFailButton = Hud<rcHudButton>(go, "FacebookFailButton", null, -1.2f);
			s.twitterButton = Hud<rcHudButton>(go, "TwitterButton");
			s.twitterFailButton = Hud<rcHudButton>(go, "TwitterFailButton");
			s.gameservicesButton = Hud<rcHudButton>(go, "GameServicesButton", null, 1.2f);
			s.gameservicesFailedButton = Hud<rcHudButton>(go, "GameServicesFailedButton", null, 1.2f);
			foreach (string label in new[] { "facebookTitle", "facebookSubTitle", "twitterTitle", "twitterSubTitle", "gameservicesTitle",
				"gameservicesSubTitle", "gameservicesFailedTitle", "gameservicesFailedSubTitle" })
				typeof(rcFrontEndFriendsScreen).GetField(label).SetValue(s, HudText(go, label).GetComponent<TextMesh>());

			GameObject d = Scene.Child(go, "TweetDisplay");
			f.tweet = s.twitterDisplay = d.AddComponent<rcTweetDisplay>();
			f.tweet.sendButton = Hud<rcHudMultiStateButton>(d, "SendButton", null, -1f);
			f.tweet.cancelButton = Hud<rcHudMultiStateButton>(d, "CancelButton", null, 1f);
			f.tweet.thumbnail = Hud<rcHudTexture>(d, "Thumbnail");
			f.tweet.tweetMessage = Scene.Child(d, "Message").AddComponent<TextMesh>();
			f.tweet.tweetMessage.text = Card;
			// The tweet display is hidden until a Twitter login brings it up.
			d.SetActive(false);

			s.facebookPrompt = Scene.Child(go, "FacebookPrompt");
			s.facebookYesButton = Hud<rcHudMultiStateButton>(s.facebookPrompt, "YesButton", null, -1f);
			s.facebookNoButton = Hud<rcHudMultiStateButton>(s.facebookPrompt, "NoButton", null, 1f);
			s.facebookPrompt.SetActive(false);
			foreach (string prompt in new[] { "facebookCantSendPrompt", "facebookAwardPrompt", "twitterAwardPrompt", "twitterErrorPrompt" })
			{
				GameObject p = Scene.Child(go, prompt);
				typeof(rcFrontEndFriendsScreen).GetField(prompt).SetValue(s, p);
				// Each prompt's OK button is found through the field named after the prompt plus
				// "OkButton", so both names have to exist on the screen class.
				typeof(rcFrontEndFriendsScreen).GetField(prompt + "OkButton").SetValue(s, Hud<rcHudMultiStateButton>(p, "OkButton"));
				// All prompts start hidden so the tests can see which one a flow opens.
				p.SetActive(false);
			}
		});
		// The front end gets one frame before switching to the friends screen.
		Host.Frame();
		f.frontEnd.ChangeScreen(rcFrontEndBase.SCREEN.FRIENDS);
		return f;
	}

	// MainMenu's front end with the Options screen (its list scrolls), opened as the main menu does
	static rcFrontEndOptionsScreen OptionsScene()
	{
		rcFrontEndOptionsScreen s = null;
		// The options screen is captured from inside the build callback, because the front end
		// creates it there.
		rcFrontEnd fe = Scene.FrontEnd(rcFrontEnd.FrontEndUse.mainGame, f => s = OptionsScreen(f));
		Host.Frame();
		fe.ChangeScreen(rcFrontEndBase.SCREEN.OPTIONS);
		return s;
	}

	// ChartBoost_Baked: both ad components on one object
	static void AdScene()
	{
		// Both ad components go on one object, and the scene is then run for 40 frames by each
		// test that builds it.
		Host.Build(() =>
		{
			GameObject go = new GameObject("ChartBoost");
			go.AddComponent<rcChartBoostManager>();
			go.AddComponent<rcChartboostSceneManager>();
		});
	}

	#endregion
}
