using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Level = RunningGameMainController.LevelInfo;
using LevelType = RunningGameMainController.LevelType;
using Parent = RunningGameMainController.ParentLevel;

// D1..D5: the run (EndlessRunnerMain_Baked) and the level scenes it streams, built as far as the code reaches.
public class RunTests
{
	[Fact]
	public void D1_RunFromTheFrontEndSteerJumpCollectSnowflakesAndReachTheNextLocation()
	{
		PlayerSettings s = Profile();
		Run run = Run.Build("Level0", new[] { "flakes" });
		RunningGameMainController main = run.Main;
		Until(() => s.FinishedLoading, 100);
		Assert.IsType<rcLevelControllerFrontEnd>(main.CurrentLevelController);

		// B2 hands over: the map screen picked Hastings and pressed play
		run.FrontEnd.SelectedStartLocation = "Hastings";
		run.FrontEnd.StartGameSelected = true;
		// the take-off transition: the snowman jumps onto Hastings' first section, the front end's scene goes, control comes back
		Until(() => main.CurrentLevelController is rcLevelControllerLowLevel, 900);
		Until(() => run.Dragger.isEnabled, 900);
		Assert.Equal("Hastings", main.currentLevelInfo.levelName);
		Assert.Null(GameObject.Find("Layer_Geometry_Level0"));
		Host.RunFrames(30);

		// steer: swipe left, then back right; jump: swipe up
		Swipe(new Vector2(1100, 100), new Vector2(800, 100));
		Assert.Equal(rcMovementSystem.horizontalPosition.left, run.Dragger.GetLane());
		Swipe(new Vector2(800, 100), new Vector2(1100, 100));
		Assert.Equal(rcMovementSystem.horizontalPosition.centre, run.Dragger.GetLane());
		Swipe(new Vector2(1100, 100), new Vector2(1100, 300));
		Assert.Equal(1, s.TotalJumps);
		Assert.True(run.Dragger.CurrentSnowmanAnimator.GetBool("jump"));

		// fly on through Hastings until the next location is reached
		Until(() => s.reachedLevels.Contains("HomeCounties"), 900);
		Host.RunFrames(30);
		Assert.NotNull(GameObject.Find("Layer_Geometry_HomeCounties"));
		Assert.Equal(new[] { "Hastings", "HomeCounties" }, main.LevelsReachedThisGame);
		Assert.Equal(1, s.TotalLevelReached);
		Assert.True(run.Hud.newLocationDisplay.homeCountiesScreen.activeSelf);
		Assert.True(run.Hud.newLocationDisplay.onScreen);

		// snowflakes from the trails, counted in the run and in the profile, shown by the HUD
		Assert.True(main.GameSnowflakeCount >= 10, "flakes " + main.GameSnowflakeCount);
		Assert.Equal(main.GameSnowflakeCount, s.TotalSnowflakeCount);
		Assert.Equal(main.GameSnowflakeCount, s.TotalSnowflakesEverCollected);
		Assert.Equal(s.TotalSnowflakeCount.ToString(), run.Hud.snowflakeDisplay.snowflakeText.text);

		// the speed ramps up with the difficulty; the distance is counted and shown in miles
		Assert.Equal(2, main.DifficultyLevel);
		Assert.True(run.Player.speedM > 25f, "speed " + run.Player.speedM);
		Assert.True(s.TotalDistance > 0.3f, "miles " + s.TotalDistance);
		Assert.Equal(s.DistanceTravelledLastPlaysession, main.DistanceMilesThisGame, 2);
		Assert.Equal(main.DistanceMilesThisGame, float.Parse(run.Hud.distanceDisplay.text.text), 1);
	}

	[Fact]
	public void D2_CrashContinueForFreeThenPayThenEndTheRunToTheResults()
	{
		PlayerSettings s = Profile(p => p.TotalSnowflakeCount = 1000);
		Run run = Run.Build("Hastings", new[] { "obstacle" });
		RunningGameMainController main = run.Main;
		rcRespawnDisplay respawn = run.Hud.respawnDisplay;

		// the centre lane's obstacle in the first section: a crash, the snowman is pulled back out of it
		Until(() => run.Dragger.InCrash, 300);
		rcSnowmanController snowman = rcSnowmanController.GetInstance();
		Assert.Equal(rcSnowmanController.SnowmanMovementMode.crashed, snowman.MovementMode);
		Assert.Equal(1, main.DeathsThisRun);
		float z = run.Player.timeM;
		Host.RunFrames(20);
		Assert.True(run.Player.timeM < z, "pulled back " + z + " -> " + run.Player.timeM);

		// two seconds later the continue question: the first continue ever is free; the level's clock stops meanwhile
		Until(() => respawn.gameObject.activeSelf, 70);
		Host.RunFrames(10);
		float levelTime = main.CurrentLevelController.CurrentLevelTime;
		Assert.True(respawn.yesButton.gameObject.activeSelf);
		Assert.Equal(rcStringMgr.GetString("FE_TITLE_CONTINUE_FIRST_TIME"), respawn.firstTimeText.GetComponent<TextMesh>().text);
		Tap(respawn.yesButton);
		Assert.Equal(levelTime, main.CurrentLevelController.CurrentLevelTime);
		Assert.Equal(1, s.NumContinues);
		Assert.Equal(1000, s.TotalSnowflakeCount);
		Assert.Equal(3, main.Lives);
		Assert.True(respawn.countInDisplay.activeSelf);
		Until(() => respawn.countIn3.gameObject.activeSelf, 10);

		// the count-in 3-2-1, then the snowman flies on from a safe lane
		Until(() => !respawn.gameObject.activeSelf, 100);
		Assert.Equal(rcSnowmanController.SnowmanMovementMode.flying, snowman.MovementMode);
		Assert.False(run.Dragger.InCrash);
		Assert.NotEqual(rcMovementSystem.horizontalPosition.centre, run.Dragger.GetLane());

		// back into the centre lane: the next continue costs 200 x the deaths of this run, and a life
		CrashInTheCentreLane(run);
		Host.RunFrames(10);
		Assert.Equal(rcStringMgr.GetString("FE_TITLE_CONTINUE_01").Replace("{0}", "200"), respawn.firstTimeText.GetComponent<TextMesh>().text);
		Tap(respawn.yesButton);
		Assert.Equal(800, s.TotalSnowflakeCount);
		Assert.Equal(2, s.NumContinues);
		Assert.Equal(2, main.Lives);
		Until(() => !respawn.gameObject.activeSelf, 100);
		Assert.Equal(1, main.GameNumberRespawn);

		// a third crash, and no: the run's results are kept and the results scene is loaded
		CrashInTheCentreLane(run);
		Host.RunFrames(10);
		Tap(respawn.noButton);
		Until(() => Application.loadedLevelName == "Results_Baked" || GameObject.Find("ResultsScreen") != null, 200);
		Assert.Contains("Loading level: Results_Baked", Scene.Log);
		Assert.Equal(800, s.TotalSnowflakeCount);
		Assert.Equal(1, s.TotalGamesPlayed);
		Assert.True(s.HasPlayedFirstGameOfSession);
		Assert.True(s.DistanceThisGame > 0f);
		Assert.Equal(s.DistanceThisGame, s.DistanceTravelledLastPlaysession, 2);
	}

	[Fact]
	public void D3_PauseViewTheChallengesResumeThenQuitTheRun()
	{
		PlayerSettings s = Profile();
		Run run = Run.Build("Hastings", new[] { "flakes" });
		RunningGameMainController main = run.Main;
		rcPauseDisplay pause = run.Hud.pauseDisplay;
		Until(() => s.FinishedLoading, 100);
		Host.RunFrames(30);

		Tap(pause.pauseButton);
		Assert.True(pause.GamePaused);
		Assert.True(main.GameOnPauseMenu);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(pause.pauseScreen.activeSelf);
		Assert.False(pause.pauseButton.gameObject.activeSelf);
		Host.RunFrames(5);
		Assert.True(run.Hud.newLocationDisplay.hastingsScreen.activeSelf);
		Assert.True(run.Hud.newLocationDisplay.onScreen);
		float at = run.Player.timeM;
		Host.RunFrames(30);
		Assert.Equal(at, run.Player.timeM);

		// the challenges of the run, shown inside the pause screen, and back
		Tap(pause.challengesButton);
		Assert.False(pause.pauseMenu.activeSelf);
		Assert.True(pause.challengesSection.activeSelf);
		Host.RunFrames(2);
		rcFrontEndChallengesScreen challenges = pause.challengesSection.GetComponentInChildren<rcFrontEndChallengesScreen>();
		for (int i = 0; i < 3; i++)
			Assert.Equal(main.ChallengeManager.CurrentChallenges[i].Title, challenges.challengeDisplays[i].title.GetComponent<TextMesh>().text);
		Tap(pause.backButton);
		Assert.True(pause.pauseMenu.activeSelf);
		Assert.False(pause.challengesSection.activeSelf);

		// resume: the run goes on
		Host.RunFrames(2);
		Tap(pause.resumeButton);
		Assert.False(pause.GamePaused);
		Assert.Equal(1f, Time.timeScale);
		Host.RunFrames(10);
		Assert.True(run.Player.timeM > at);

		// pause again and quit: the run ends (no restart) and the ChartBoost scene leads back to the home screen
		Host.RunFrames(2);
		Tap(pause.pauseButton);
		Host.RunFrames(2);
		Tap(pause.exitButton);
		Until(() => GameObject.Find("ChartBoostScene") != null, 200);
		Assert.Contains("Loading level: ChartBoost_Baked", Scene.Log);
		Assert.Equal(rcFrontEndBase.SCREEN.HOME, s.FrontEndLoadInto);
		Assert.Equal(1, s.TotalGamesPlayed);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void D4_PowerUpsGoldenSnowflakeMotorbikeAndSnowdog()
	{
		PlayerSettings s = Profile();
		// a snowdog on the sections of the first difficulty, a golden snowflake and a motorbike on those of the second
		Run run = Run.Build("Midlands", new[] { "dog+flakes@1", "golden+bike+flakes@2" }, r =>
		{
			r.Main.levelList.ForEach(l => l.durationSecs = 60);
			r.Main.snowdogLevel1Duration = 10;
		});
		RunningGameMainController main = run.Main;

		// the snowdog runs ahead and fetches the snowflakes within its reach
		Until(() => run.Dog.isActive, 400);
		Until(() => s.SnowdogSnowflakesLastPlaysession > 0, 200);
		Assert.True(run.Dog.flakeCollider.enabled);

		// the golden snowflake (which the snowdog may fetch too) is worth 25 at its first level; only single flakes
		// count as collected
		Until(() => s.TotalGoldenSnowflakeCollected == 1, 900);
		Assert.Equal(s.TotalSnowflakeCount - 25, s.TotalSnowflakesEverCollected);

		// the motorbike: the snowman gets on, rides faster than the ramp for its five seconds, then gets off
		Until(() => s.TotalMotorbikeTriggered == 1, 200);
		Assert.Equal(1, s.TotalMotorbikeLandInMidlands);
		Assert.True(run.Dragger.motorbikeTime > 0f);
		Until(() => run.Dragger.CurrentBikeModel.activeSelf, 150);
		Host.RunFrames(30);
		Assert.True(run.Player.speedM > 30f, "speed " + run.Player.speedM);
		Until(() => !run.Dragger.getControlSystem().motorbiking, 200);
		Assert.False(run.Dragger.CurrentBikeModel.activeSelf);
		Assert.True(s.LastGameDistanceOnMotorbike > 0f);
		Host.RunFrames(10);
		Assert.True(run.Player.speedM < 30f, "speed " + run.Player.speedM);

		// the snowdog's run ends ten seconds after its last pickup: counted once, with its snowflakes
		Until(() => !run.Dog.isActive, 300);
		Assert.Equal(1, s.TotalSnowdogTriggered);
		Assert.True(main.GameSnowdogFlakeCount > 0);
		Assert.Equal(main.GameSnowdogFlakeCount, s.TotalSnowflakesEverCollectedWithSnowdog);
	}

	[Fact]
	public void D5_TapTheSnowmanDuringTheTakeOffForItsReactions()
	{
		PlayerSettings s = Profile();
		Run run = Run.Build("Level0", new string[0]);
		Until(() => s.FinishedLoading, 100);
		run.FrontEnd.SelectedStartLocation = "Hastings";
		run.FrontEnd.StartGameSelected = true;

		// in the take-off the snowman's tap colliders are on (Billy, the player's default snowman)
		rcSnowmanController snowman = rcSnowmanController.GetInstance();
		Collider tap = snowman.snowmanTapColliders[0];
		Until(() => run.Main.DoingTransition && tap.enabled, 300);
		Host.RunFrames(90);
		Animator animator = run.Dragger.CurrentSnowmanAnimator;

		TapAt(run.Cam.WorldToScreenPoint(tap.bounds.center));
		Assert.True(animator.GetBool("tapReactionBilly"));
		Assert.Equal(0, animator.GetInteger("tapReactionChoice"));
		Host.RunFrames(20);
		Assert.False(animator.GetBool("tapReactionBilly"));

		// the next reaction, then back to the first
		TapAt(run.Cam.WorldToScreenPoint(tap.bounds.center));
		Assert.Equal(1, animator.GetInteger("tapReactionChoice"));
		Host.RunFrames(20);
		TapAt(run.Cam.WorldToScreenPoint(tap.bounds.center));
		Assert.Equal(0, animator.GetInteger("tapReactionChoice"));
		Assert.True(animator.GetBool("tapReactionBilly"));
	}

	// ---- rules and branches the jobs rest on ----

	// after the first continue ever, a continue costs 200 per death this run; with too few snowflakes Yes is disabled
	// and a tap on it does nothing, No still ends the run
	[Theory]
	[InlineData(150, false)]
	[InlineData(500, true)]
	public void D2_APaidContinueNeedsEnoughSnowflakes(int snowflakes, bool affordable)
	{
		PlayerSettings s = Profile(p => { p.TotalSnowflakeCount = snowflakes; p.NumContinues = 1; });
		Run run = Run.Build("Hastings", new[] { "obstacle" });
		rcRespawnDisplay respawn = run.Hud.respawnDisplay;
		CrashInTheCentreLane(run);
		Host.RunFrames(10);
		Assert.Equal(!affordable, respawn.yesButton.disabled);

		Tap(respawn.yesButton);
		Host.RunFrames(5);
		Assert.Equal(affordable ? snowflakes - 200 : snowflakes, s.TotalSnowflakeCount);
		Assert.Equal(affordable ? 2 : 1, s.NumContinues);
		Assert.Equal(affordable ? 2 : 3, run.Main.Lives);
		Assert.Equal(!affordable, respawn.continueDisplay.activeSelf);
		if (affordable) return;
		Tap(respawn.noButton);
		Until(() => GameObject.Find("ResultsScreen") != null, 200);
		Assert.Equal(snowflakes, s.TotalSnowflakeCount);
	}

	// an obstacle met while still swiping into its lane bounces the snowman back (side bounce); met late in a jump it
	// bounces him up (top bounce); swiping out of its lane in time only grazes it. None of them is a crash.
	[Theory]
	[InlineData("side", "HomeCounties")]
	[InlineData("top", "NewcastleSouth")]
	[InlineData("dodge", "Hastings")]
	public void D2_AnObstacleMetMidSwipeOrLateInAJumpIsNoCrash(string move, string level)
	{
		PlayerSettings s = Profile();
		Run run = Run.Build(level, new[] { "obstacle" });
		Until(() => s.FinishedLoading, 100);
		if (move == "side") Swipe(new Vector2(1100, 100), new Vector2(800, 100));
		// the first section's obstacle stands at 59.5..60.5 m
		Until(() => run.Player.transform.position.z > (move == "side" ? 56.5f : move == "top" ? 42f : 53f), 200);
		if (move == "side") Swipe(new Vector2(800, 100), new Vector2(1100, 100));
		else if (move == "top") Swipe(new Vector2(1100, 100), new Vector2(1100, 300));
		else Swipe(new Vector2(1100, 100), new Vector2(800, 100));
		Until(() => run.Player.transform.position.z > 65f, 100);

		Assert.False(run.Dragger.InCrash);
		Assert.Equal(0, run.Main.DeathsThisRun);
		Assert.Equal(move == "side" ? 1 : 0, s.TotalSideBounces);
		Assert.Equal(move == "side" ? 1 : 0, s.TotalSideBounceInHomeCounties);
		Assert.Equal(move == "top" ? 1 : 0, s.TotalTopBounces);
		Assert.Equal(move == "top" ? 1 : 0, s.TotalTopBounceInNewcastle);
		Assert.Equal(move == "side" ? rcMovementSystem.horizontalPosition.left : move == "top" ? rcMovementSystem.horizontalPosition.centre
			: rcMovementSystem.horizontalPosition.left, run.Dragger.GetLane());
	}

	// the pause button does nothing while the snowman is crashing (and is hidden then)
	[Fact]
	public void D3_NoPauseDuringACrash()
	{
		PlayerSettings s = Profile();
		Run run = Run.Build("Hastings", new[] { "obstacle" });
		rcPauseDisplay pause = run.Hud.pauseDisplay;
		Until(() => run.Dragger.InCrash, 300);
		Host.RunFrames(2);
		Tap(pause.pauseButton);
		Assert.False(pause.GamePaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(pause.pauseButton.renderer.enabled);
	}

	// a stored headstart motorbike is placed once in a game, from the second section on, once a game has been played;
	// here no other motorbike may come (pickups at most every 1000 s)
	[Theory]
	[InlineData(1, 1, 1)]
	[InlineData(0, 1, 0)]
	[InlineData(1, 0, 0)]
	public void D4_TheHeadstartMotorbikeComesOncePerGame(int stored, int gamesPlayed, int bikes)
	{
		PlayerSettings s = Profile(p => { p.NumberMotorbikeBoostAvailable = stored; p.TotalGamesPlayed = gamesPlayed; });
		Run run = Run.Build("Hastings", new[] { "bike" }, r => r.Main.minGapBetweenPickups = 1000f);
		Until(() => run.Player.transform.position.z > 450f, 900);
		Assert.Equal(bikes, s.TotalMotorbikeTriggered);
		Assert.Equal(stored - bikes, s.NumberMotorbikeBoostAvailable);
	}

	// a location already unlocked in an earlier game is reached again (not unlocked), and counts once
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void D1_ALocationUnlocksOnlyTheFirstTimeItIsReached(bool reachedBefore)
	{
		PlayerSettings s = Profile(p => { if (reachedBefore) p.reachedLevels.Add("HomeCounties"); });
		Run run = Run.Build("Hastings", new string[0]);
		Until(() => run.Main.LevelsReachedThisGame.Contains("HomeCounties"), 1200);
		Host.RunFrames(5);
		Assert.Equal(reachedBefore ? 0 : 1, s.TotalLevelReached);
		Assert.Equal(new[] { "HomeCounties" }, s.reachedLevels);
		Assert.Equal(!reachedBefore, s.UnlockedNewLocations);
		Assert.Equal(rcStringMgr.GetString(reachedBefore ? "FE_NEW_LOCATION_REACHED" : "FE_NEW_LOCATION_UNLOCKED"), rcNotificationDisplay.CurrentNotification.Title);
	}

	// the custom snowman in coconuts in Yorkshire, or in a kilt in Edinburgh, earns the location's flag; Billy does not
	[Theory]
	[InlineData("Yorkshire", true)]
	[InlineData("EdinburghSouth", true)]
	[InlineData("Yorkshire", false)]
	public void D1_TheRightCostumeInItsLocationIsNoted(string level, bool customSnowman)
	{
		PlayerSettings s = Profile(p =>
		{
			p.UsingCustomSnowman = customSnowman;
			p.CustomSnowmanChestItem = (int)rcSnowmanController.ChestItem.CHEST_COCONUTS;
			p.CustomSnowmanWaistItem = (int)rcSnowmanController.WaistItem.WAIST_KILT;
		});
		Run run = Run.Build(level, new string[0]);
		Until(() => s.FinishedLoading, 100);
		Host.RunFrames(10);
		Assert.Equal(customSnowman && level == "Yorkshire" ? 1 : 0, s.HasWornCoconutInYorkshire);
		Assert.Equal(customSnowman && level == "EdinburghSouth" ? 1 : 0, s.HasWornKiltInEdinburgh);
	}

	// leaving the Scottish Borders without a crash there is noted when the next level is streamed
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void D1_CrossingTheBordersWithoutACrash(bool crash)
	{
		PlayerSettings s = Profile();
		Run run = Run.Build("ScottishBorders", crash ? new[] { "obstacle" } : new string[0]);
		if (crash)
		{
			CrashInTheCentreLane(run);
			Host.RunFrames(10);
			Tap(run.Hud.respawnDisplay.yesButton);
		}
		Until(() => GameObject.Find("Layer_Geometry_EdinburghSouth") != null, 1200);
		Host.RunFrames(5);
		Assert.Equal(crash ? 0 : 1, s.HasCrossedBorderNoHit);
	}

	// a tap on a snowflake ahead collects it before the snowman gets there; a tap-only one counts as tapped
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void D1_TappingASnowflakeAheadCollectsIt(bool tapOnly)
	{
		PlayerSettings s = Profile();
		Run run = Run.Build("Hastings", new[] { "flakes" });
		Until(() => s.FinishedLoading, 100);
		Host.RunFrames(20);
		float z = run.Player.transform.position.z;
		Component flake = tapOnly
			? (Component)rcObjectMgr.FindObjectsOfType<rcTapSnowflake>().Where(f => !f.HasBeenCollected && f.transform.position.z > z + 10f).OrderBy(f => f.transform.position.z).First()
			: rcObjectMgr.FindObjectsOfType<rcSnowflakePickup>().Where(f => !f.HasBeenCollected && f.transform.position.z > z + 10f).OrderBy(f => f.transform.position.z).First();
		int before = s.TotalSnowflakeCount;
		TapAt(run.Cam.WorldToScreenPoint(flake.transform.position));
		Assert.True(tapOnly ? ((rcTapSnowflake)flake).HasBeenCollected : ((rcSnowflakePickup)flake).HasBeenCollected);
		Assert.True(flake.transform.position.z > run.Player.transform.position.z + 5f);
		Assert.Equal(before + 1, s.TotalSnowflakeCount);
		Assert.Equal(tapOnly ? 1 : 0, s.TotalSnowflakesEverTapped);
		Assert.Equal(tapOnly ? 1 : 0, s.SnowflakesTappedThisGame);
	}

	// the race's speed cubes: a speed-up adds to the ramp's speed for a while, a slow-down takes from it
	[Theory]
	[InlineData("speed")]
	[InlineData("slow")]
	public void D4_ASpeedCubeSpeedsTheSnowmanUpOrDown(string cube)
	{
		PlayerSettings s = Profile();
		Run run = Run.Build("Hastings", new[] { cube });
		Until(() => run.Player.transform.position.z > 45f, 200);
		float ramp = run.Player.speedM;
		// the cube stands in the centre lane at 50 m
		Until(() => run.Player.transform.position.z > 51.5f, 60);
		if (cube == "speed") Assert.True(run.Player.speedM > ramp + 5f, ramp + " -> " + run.Player.speedM);
		else Assert.True(run.Player.speedM < ramp - 5f, ramp + " -> " + run.Player.speedM);
		Host.RunFrames(60);
		Assert.True(Math.Abs(run.Player.speedM - ramp) < 2f, ramp + " -> " + run.Player.speedM);
	}

	// debug keys: M starts a motorbike ride, D sends the snowdog
	[Fact]
	public void D4_DebugKeysMAndD()
	{
		PlayerSettings s = Profile();
		Run run = Run.Build("Hastings", new string[0]);
		Until(() => s.FinishedLoading, 100);
		Host.PressKey(KeyCode.M);
		Host.Frame();
		Host.ReleaseKey(KeyCode.M);
		Assert.True(run.Dragger.getControlSystem().motorbiking);
		Assert.True(run.Dragger.motorbikeTime > 0f);
		Host.PressKey(KeyCode.D);
		Host.Frame();
		Host.ReleaseKey(KeyCode.D);
		Assert.True(run.Dog.isActive);
	}

	static void TapAt(Vector3 screen)
	{
		Assert.True(screen.z > 0f, "behind the camera");
		Host.Touch(1, new Vector2(screen.x, screen.y), true);
		Host.Frame();
		Host.Touch(1, new Vector2(screen.x, screen.y), false);
		Host.Frame();
	}

	// swipes back into the centre lane between two obstacles and flies on until the crash's continue question is up
	static void CrashInTheCentreLane(Run run)
	{
		if (run.Dragger.GetLane() != rcMovementSystem.horizontalPosition.centre)
			Until(() => run.Player.transform.position.z % 100f > 65f && run.Player.transform.position.z % 100f < 85f, 200);
		while (run.Dragger.GetLane() != rcMovementSystem.horizontalPosition.centre)
			if (run.Dragger.GetLane() == rcMovementSystem.horizontalPosition.left) Swipe(new Vector2(800, 100), new Vector2(1100, 100));
			else Swipe(new Vector2(1100, 100), new Vector2(800, 100));
		Until(() => run.Dragger.InCrash, 300);
		Until(() => run.Hud.respawnDisplay.gameObject.activeSelf, 70);
	}

	static void Until(Func<bool> done, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !done(); i++) Host.Frame();
		Assert.True(done(), "not reached within " + maxFrames + " frames");
	}

	// a finger down at from, moved to to in the next frame, lifted in the frame after
	static void Swipe(Vector2 from, Vector2 to)
	{
		Host.Touch(0, from, true);
		Host.Frame();
		Host.Touch(0, to, true);
		Host.Frame();
		Host.Touch(0, to, false);
		Host.Frame();
	}

	#region scene
	// a returning player's profile (the tutorials done), as loaded at the start
	static PlayerSettings Profile(Action<PlayerSettings> setup = null)
	{
		PlayerSettings s = Scene.Profile();
		s.IntroWarningPrompted = true;
		s.RunningTutorialCompleted = s.SwipeTutorialCompleted = s.JumpTutorialCompleted = s.MotorbikeTutorialCompleted = s.SnowdogTutorialCompleted = true;
		// derived from RunningTutorialCompleted when the profile is loaded
		s.TutorialBlockingObstacleSpawning = s.TutorialBlockingOffTrackSnowflakesSpawning = s.TutorialBlockingTrackSnowflakesSpawning = false;
		if (setup != null) setup(s);
		return s;
	}

	// The main run scene and the level scenes "<name>_Baked", each holding "SectionManager_<name>" with its sections
	// in the scene (LevelSectionManagerPreLoaded), so no section AssetBundle is read.
	class Run
	{
		public RunningGameMainController Main;
		public rcSplineFollower Player;
		public rcPlayerDragger Dragger;
		public rcHUDController Hud;
		public rcFrontEnd FrontEnd;
		public Camera Cam, HudCam;
		public GameObject Prefabs;
		public rcSnowdogNew Dog;

		public static readonly string[] Names = { "Hastings", "HomeCounties", "LondonSouth", "LondonCentre", "LondonNorth", "Wessex", "Midlands",
			"BlackpoolSouth", "BlackpoolCentre", "BlackpoolNorth", "Yorkshire", "Northumberland", "NewcastleSouth", "NewcastleCentre",
			"NewcastleNorth", "ScottishBorders", "EdinburghSouth", "EdinburghCentre", "NorthSea", "ArcticCircle", "NorthPole" };
		static readonly Parent[] Parents = { Parent.Hastings, Parent.HomeCounties, Parent.London, Parent.London, Parent.London, Parent.Wessex, Parent.Midlands,
			Parent.Blackpool, Parent.Blackpool, Parent.Blackpool, Parent.Yorkshire, Parent.Northumberland, Parent.Newcastle, Parent.Newcastle,
			Parent.Newcastle, Parent.ScottishBorders, Parent.Edinburgh, Parent.Edinburgh, Parent.NorthSea, Parent.ArcticCircle, Parent.NorthPole };

		// startLevel: "Level0" (the front end) or a journey level; layouts: what the obstacle patterns place on each section
		public static Run Build(string startLevel, string[] layouts, Action<Run> setup = null)
		{
			Run r = new Run();
			r.Prefabs = Host.Prefab("Prefabs");
			Host.SetScene("Level0_Baked", () => LevelScene("Level0", LevelSectionManager.SectionType.HIGH));
			foreach (string n in Names) { string name = n; Host.SetScene(name + "_Baked", () => LevelScene(name, LevelSectionManager.SectionType.LOW)); }
			Host.SetScene("Results_Baked", () => new GameObject("ResultsScreen"));
			Host.SetScene("ChartBoost_Baked", () => new GameObject("ChartBoostScene"));
			Host.Build(() =>
			{
				GameObject gameplay = new GameObject("Layer_Gameplay");
				r.Cam = Child(gameplay, "Main Camera").AddComponent<Camera>();
				new GameObject("Layer_LightsAndFog").AddComponent<Light>();
				Child(GameObject.Find("Layer_LightsAndFog"), "Directional light").AddComponent<Light>();
				r.HudCam = new GameObject("HudCam").AddComponent<Camera>();
				r.HudCam.orthographic = true;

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
				r.Dragger.billySnowmanPrefab = SnowmanPrefab(r.Prefabs, "Billy");
				r.Dragger.customSnowmanPrefab = SnowmanPrefab(r.Prefabs, "Custom");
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
				SphereCollider flakes = r.Dog.gameObject.AddComponent<SphereCollider>();
				flakes.isTrigger = true;
				flakes.radius = 5f;
				r.Dog.flakeCollider = flakes;
				r.Dog.dogRenderer = r.Dog.gameObject.AddComponent<MeshRenderer>();
				r.Dog.animator = r.Dog.gameObject.AddComponent<Animator>();

				GameObject mainGo = new GameObject("RunningGameMainController");
				r.Main = mainGo.AddComponent<RunningGameMainController>();
				RunningGameMainController m = r.Main;
				m.cam = r.Cam;
				m.startLevel = startLevel;
				m.levelList = Levels();
				m.currentLevelInfo = new Level { levelName = "", sceneName = "", followOnLevelNames = new string[0] };
				m.difficultySettings = new[] { Difficulty(15f, 20f, 25f), Difficulty(60f, 25f, 30f) };
				m.motorbikeLevel1Speed = 40;
				m.player = r.Player;
				m.playerSnowdog = dogFollower;
				m.startZ = 0f;
				m.lookAheadDistance = 150f;
				m.snowdogDistanceInFront = 10f;
				m.minGapBetweenPickups = 1f;
				m.totalTransitionTime = 13f;
				m.takeOffTransitionHeight = 10f;
				m.takeOffTransitionTime = 2f;
				m.raceTransSpline = m.raceOppTransSpline = Spline(Child(mainGo, "RaceSpline"), 280f);
				m.objectCreater = new GameObject("ObjectCreater").AddComponent<rcObjectCreater>();
				m.objectCreater.initialObjects = new rcObjectCreater.ObjectInfo[0];
				m.objectCreater.singleInstanceInitialObjects = new GameObject[0];
				m.collectablePrefabs = Collectables(r.Prefabs);
				r.Dragger.mainController = camera.mainController = r.Dog.mainController = m;

				foreach (string c in new[] { "Running", "Vista", "Race", "CheckpointHigh", "CheckpointLow", "FrontEnd", "Presents" })
				{
					GameObject go = new GameObject("LevelController_" + c);
					switch (c)
					{
						case "Running": go.AddComponent<rcLevelControllerLowLevel>(); break;
						case "Vista": go.AddComponent<rcLevelControllerHighLevel>(); break;
						case "Race":
							rcLevelControllerRace race = go.AddComponent<rcLevelControllerRace>();
							race.powerups = new rcPowerupTrail[0];
							race.speedDampenAmount = -10f;
							break;
						case "CheckpointHigh": go.AddComponent<rcLevelControllerCheckpointHigh>(); break;
						case "CheckpointLow": go.AddComponent<rcLevelControllerCheckpointLow>(); break;
						case "FrontEnd": go.AddComponent<rcLevelControllerFrontEnd>(); break;
						case "Presents": go.AddComponent<rcLevelControllerPresents>(); break;
					}
				}
				rcChallengeManager challenges = new GameObject("ChallengeManager").AddComponent<rcChallengeManager>();
				challenges.challengeDetails = new List<rcChallengeManager.ChallengeDetails>();
				foreach (rcChallengeManager.ChallengeType t in new[] { rcChallengeManager.ChallengeType.TRAVEL_TO_X_LOCATION, rcChallengeManager.ChallengeType.USE_X_TICKETS,
					rcChallengeManager.ChallengeType.JUMP_ABOVE_X_OBSTACLES_TOTAL, rcChallengeManager.ChallengeType.TRAVEL_X_DISTANCE_TOTAL, rcChallengeManager.ChallengeType.FLY_X_TIMES })
					challenges.challengeDetails.Add(new rcChallengeManager.ChallengeDetails { challengeType = t, displayName = "CH", shortTarget = 1000, mediumTarget = 1000, longTarget = 1000 });
				foreach (string p in new[] { "CelebrationTiles", "ObstaclePatterns", "RacePatterns", "CheckpointPatternsHigh", "CheckpointPatternsLow", "PresentPatternsLow" })
				{
					GameObject go = new GameObject(p);
					rcObjectList list = go.AddComponent<rcObjectList>();
					list.objectList = new GameObject[0];
					go.AddComponent<rcObstaclePatternsList>();
					if (p == "ObstaclePatterns") list.objectList = layouts.Select(l => Layout(r.Prefabs, l)).ToArray();
				}
				new GameObject("Fog_setter").AddComponent<rcFogSetter>();
				new GameObject("ObstacleDictionary").AddComponent<rcObstacleDictionary>().obstacleInfo = new List<rcObstacleDictionary.ObstacleDictionaryInfo> {
					new rcObstacleDictionary.ObstacleDictionaryInfo { scene = rcSectionInfo.SectionScene.urban, lrPos = rcObstacleDictionary.ObstacleLRPos.centre,
						height = rcObstacleDictionary.ObstacleHeight.bottom, objects = new List<GameObject> { Rock(r.Prefabs) } } };

				r.Hud = BuildHud(r);
				m.newLocationDisplay = r.Hud.newLocationDisplay;

				// the front end that B2 plays in: only its map screen (awake, then hidden as rcFrontEnd hides its screens) and a home screen
				GameObject builtHud = new GameObject("Layer_Built_HUD");
				GameObject fe = Child(builtHud, "FrontEnd");
				r.FrontEnd = fe.AddComponent<rcFrontEnd>();
				r.FrontEnd.homeScreen = Child(fe, "Home").AddComponent<rcFrontEndScreen>();
				new GameObject("Map").AddComponent<rcFrontEndMapScreen>();
				if (setup != null) setup(r);
			});
			GameObject.Find("Map").SetActive(false);
			return r;
		}

		static RunningGameMainController.DifficultyInfo Difficulty(float duration, float start, float end)
		{
			return new RunningGameMainController.DifficultyInfo { durationSecs = duration, startSpeed = start, endSpeed = end };
		}

		// Level0 (the front end's backdrop) and the journey; each level follows on to the next
		static List<Level> Levels()
		{
			List<Level> l = new List<Level>();
			// the fog and sky bundles are left blank: no AssetBundle can be read here
			l.Add(new Level { levelName = "Level0", localisedLevelName = "LOC_LEVEL0", reachedLevelName = "", sceneName = "Level0", levelType = LevelType.FrontEnd, durationSecs = 20,
				eventLevelName = "", fogAndSkyAssetBundle = "", fogAndSkyAssetBundlePostEvent = "", followOnLevelNames = new[] { "Hastings" } });
			for (int i = 0; i < Names.Length; i++)
				l.Add(new Level { levelName = Names[i], localisedLevelName = "LOC_" + Names[i].ToUpper(), reachedLevelName = "", sceneName = Names[i], levelType = LevelType.Running, durationSecs = 20,
					canStartAt = true, parentLevel = Parents[i], eventLevelName = "", fogAndSkyAssetBundle = "", fogAndSkyAssetBundlePostEvent = "",
					followOnLevelNames = new[] { Names[Math.Min(i + 1, Names.Length - 1)] } });
			return l;
		}

		// a level scene: the geometry layer and its section manager holding six straight 100 m sections
		static void LevelScene(string name, LevelSectionManager.SectionType type)
		{
			GameObject layer = new GameObject("Layer_Geometry_" + name);
			LevelSectionManagerPreLoaded mgr = Child(layer, "SectionManager_" + name).AddComponent<LevelSectionManagerPreLoaded>();
			mgr.sectionType = type;
			mgr.assetBundles = new List<LevelSectionManager.AssetBundleWithTime>();
			mgr.sectionNames = new List<string>();
			mgr.sections = new List<GameObject>();
			for (int i = 0; i < 6; i++)
			{
				GameObject section = Child(layer, name + "_s_" + i);
				rcSectionInfo info = Child(section, "Info").AddComponent<rcSectionInfo>();
				info.sectionLengthZ = 100f;
				info.sectionType = rcSectionInfo.SectionTypes.straight;
				info.gameplaySpline = Spline(Child(section, "Spline"), 100f);
				// a tap-only snowflake off the track, up to the right
				GameObject tapFlakes = Child(section, "TapFlakes");
				tapFlakes.AddComponent<rcTapSnowflakes>();
				Child(tapFlakes, "Position").AddComponent<rcTapSnowflakePosition>().transform.localPosition = new Vector3(6f, 3f, 50f);
				mgr.sections.Add(section);
				mgr.sectionNames.Add(section.name);
				section.SetActive(false);
			}
		}

		// a straight baked spline along +z
		public static rcSpline Spline(GameObject go, float length)
		{
			rcSpline s = go.AddComponent<rcSpline>();
			int n = (int)(length / 5f) + 1;
			s.AllocatePoints(n, rcSplineBaked.DataFlags.Pos | rcSplineBaked.DataFlags.Tangent | rcSplineBaked.DataFlags.Rotation);
			for (int i = 0; i < n; i++)
			{
				s._dataPoints_Pos[i] = new Vector3(0f, 0f, i * 5f);
				s._dataPoints_Tangent[i] = new Vector3(0f, 0f, 5f);
				s._dataPoints_Rotation[i] = Quaternion.identity;
			}
			s.numDataPoints = n;
			s.bakedSeperation = new[] { 5f };
			s.lastLinkLength = 5f;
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

		// an obstacle pattern for straight sections, "kind+kind@difficulty": "flakes" (a trail of five in the centre lane
		// from 20% to 80%), "obstacle" (a ground obstacle in the centre lane at 60 m), "golden", "bike", "dog" (pickups in
		// the centre at 20, 40 and 70 m)
		static GameObject Layout(GameObject prefabs, string spec)
		{
			string[] parts = spec.Split('@');
			GameObject p = Host.Prefab("Layout_" + spec, prefabs);
			rcObstacleLayout l = p.AddComponent<rcObstacleLayout>();
			l.difficulityLevel = parts.Length > 1 ? int.Parse(parts[1]) : 1;
			l.cachedGroundObstacles = new List<rcGroundObstacle>();
			l.cachedItemPatterns = new List<rcItemPattern>();
			l.cachedBikeObstacles = new List<rcBikeObstacle>();
			l.cachedSnowdogObstacles = new List<rcSnowdogObstacle>();
			l.cachedGoldenSnowflakeObstacles = new List<rcGoldenSnowflakeObstacle>();
			foreach (string kind in parts[0].Split('+'))
			{
				GameObject at = Host.Prefab(kind, p);
				at.transform.localPosition = new Vector3(0f, 0f, kind == "obstacle" ? 60f : kind == "golden" ? 20f : kind == "bike" ? 40f : 70f);
				switch (kind)
				{
					case "flakes":
						rcSnowflakeTrail trail = at.AddComponent<rcSnowflakeTrail>();
						trail.numberInTrail = 5;
						trail.gridExpansionPositive = Vector2.one;
						trail.startingDistance = 0.2f;
						trail.endingDistance = 0.8f;
						trail.items = new List<GameObject>();
						l.cachedItemPatterns.Add(trail);
						break;
					case "obstacle":
						rcGroundObstacle g = at.AddComponent<rcGroundObstacle>();
						g.objectLRPos = rcObstacleDictionary.ObstacleLRPos.centre;
						g.size = new Vector3(2f, 2f, 1f);
						l.cachedGroundObstacles.Add(g);
						break;
					case "speed":
					case "slow":
						rcPowerupTrail cubes = at.AddComponent<rcPowerupTrail>();
						cubes.powerType = kind == "speed" ? rcPowerupTrail.PowerUpType.speed : rcPowerupTrail.PowerUpType.slow;
						cubes.numberInTrail = 1;
						cubes.gridExpansionPositive = Vector2.one;
						cubes.startingDistance = 0.5f;
						cubes.endingDistance = 0.6f;
						cubes.items = new List<GameObject>();
						l.cachedItemPatterns.Add(cubes);
						break;
					case "bike": l.cachedBikeObstacles.Add(at.AddComponent<rcBikeObstacle>()); break;
					case "dog": l.cachedSnowdogObstacles.Add(at.AddComponent<rcSnowdogObstacle>()); break;
					case "golden": l.cachedGoldenSnowflakeObstacles.Add(at.AddComponent<rcGoldenSnowflakeObstacle>()); break;
				}
			}
			return p;
		}

		// a pickup prefab: its script, a trigger box and a renderer
		static T Pickup<T>(GameObject prefabs, string name, List<GameObject> into) where T : Component
		{
			GameObject p = Host.Prefab(name, prefabs);
			T c = p.AddComponent<T>();
			p.AddComponent<BoxCollider>().isTrigger = true;
			p.AddComponent<MeshRenderer>();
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
			foreach (rcPowerupTrail.PowerUpType type in new[] { rcPowerupTrail.PowerUpType.speed, rcPowerupTrail.PowerUpType.slow })
			{
				GameObject cube = Host.Prefab("Cube_" + type, prefabs);
				if (type == rcPowerupTrail.PowerUpType.speed) cube.AddComponent<rcPowerupSpeed>();
				else cube.AddComponent<rcPowerupSlow>().animator = cube.AddComponent<Animator>();
				cube.AddComponent<BoxCollider>().isTrigger = true;
				cube.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("x"));
				(type == rcPowerupTrail.PowerUpType.speed ? c.raceSpeedupPrefabs : c.raceSlowdownPrefabs).Add(cube);
			}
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
		static rcHUDController BuildHud(Run r)
		{
			GameObject root = Child(new GameObject("Layer_HUD"), "HUD Manager");
			root.AddComponent<rcHudManager>();
			rcHUDController hud = root.AddComponent<rcHUDController>();
			Func<string, GameObject, TextMesh> text = (n, p) => { GameObject g = Child(p, n); g.AddComponent<MeshRenderer>(); return g.AddComponent<TextMesh>(); };
			Func<string, GameObject, rcHudTexture> tex = (n, p) => { GameObject g = Child(p, n); g.AddComponent<MeshFilter>(); g.AddComponent<MeshRenderer>(); rcHudTexture t = g.AddComponent<rcHudTexture>(); t.m_Texture = new Texture2D(1, 1); t.Camera = r.HudCam; return t; };

			rcDistanceDisplay distance = Child(root, "DistanceDisplay").AddComponent<rcDistanceDisplay>();
			distance.text = text("Text", distance.gameObject);
			distance.container = tex("Container", distance.gameObject);
			distance.textPoint3Chars = Child(distance.gameObject, "P3");
			distance.textPoint4Chars = Child(distance.gameObject, "P4");
			distance.textPoint5Chars = Child(distance.gameObject, "P5");
			distance.textPoint6Chars = Child(distance.gameObject, "P6");
			distance.milesText = Child(distance.gameObject, "Miles");
			hud.distanceDisplay = distance;

			rcSnowflakeDisplay flakes = Child(root, "SnowflakeDisplay").AddComponent<rcSnowflakeDisplay>();
			flakes.snowflakeText = text("Count", flakes.gameObject);
			flakes.increaseText = text("Increase", flakes.gameObject);
			flakes.ticketsText = text("Tickets", flakes.gameObject);
			flakes.ticketsIcon = Child(flakes.gameObject, "TicketIcon");
			flakes.TicketDisplay = Child(flakes.gameObject, "TicketDisplay");
			flakes.increaseDisplay = Child(flakes.gameObject, "IncreaseDisplay");
			hud.snowflakeDisplay = flakes;

			rcNewLocationDisplay location = Child(root, "NewLocationDisplay").AddComponent<rcNewLocationDisplay>();
			location.titleObj = Child(location.gameObject, "Title");
			location.titleText = location.titleObj.AddComponent<rcHudText>();
			location.titleObj.AddComponent<TextMesh>();
			foreach (var f in typeof(rcNewLocationDisplay).GetFields().Where(f => f.Name.EndsWith("Screen") && f.FieldType == typeof(GameObject))) f.SetValue(location, Child(location.gameObject, f.Name));
			hud.newLocationDisplay = location;

			rcNotificationDisplay notes = Child(root, "NotificationDisplay").AddComponent<rcNotificationDisplay>();
			notes.container = tex("Container", notes.gameObject);
			notes.StandardNotificationContainer = Child(notes.gameObject, "Standard");
			notes.IconNotificationContainer = Child(notes.gameObject, "WithIcon");
			Func<string, GameObject, rcHudText> hudText = (n, p) => { GameObject g = Child(p, n); g.AddComponent<MeshRenderer>(); g.AddComponent<TextMesh>(); return g.AddComponent<rcHudText>(); };
			notes.NotificationTitle = hudText("Title", notes.StandardNotificationContainer);
			notes.IconNotificationTitle = hudText("Title", notes.IconNotificationContainer);
			notes.IconNotificationDesc = hudText("Description", notes.IconNotificationContainer);
			// the HUD's challenge icons, shared by the notifications and the challenges screen
			notes.ChallengeIconManager = Child(root, "ChallengeIcons").AddComponent<ChallengeIconManager>();
			notes.ChallengeIconManager.ChallengeIconInfo = new List<ChallengeIconManager.IconInfo> { new ChallengeIconManager.IconInfo { IconType = rcChallengeManager.IconType.NONE, HudTexture = tex("Icon", notes.ChallengeIconManager.gameObject) } };

			rcPauseDisplay pause = Child(root, "PauseDisplay").AddComponent<rcPauseDisplay>();
			pause.pauseButton = Button(r, "PauseButton", pause.gameObject);
			pause.pauseScreen = Child(pause.gameObject, "PauseScreen");
			pause.pauseMenu = Child(pause.pauseScreen, "PauseMenu");
			pause.challengesSection = Child(pause.pauseScreen, "Challenges");
			rcFrontEndChallengesScreen challenges = Child(pause.challengesSection, "ChallengesScreen").AddComponent<rcFrontEndChallengesScreen>();
			challenges.ChallengesIconManager = notes.ChallengeIconManager;
			challenges.challengeDisplays = new rcFrontEndChallengeInfo[3];
			for (int i = 0; i < 3; i++)
			{
				rcFrontEndChallengeInfo row = Child(challenges.gameObject, "Row" + i).AddComponent<rcFrontEndChallengeInfo>();
				row.title = Child(row.gameObject, "Title").AddComponent<rcHudText>();
				row.title.gameObject.AddComponent<TextMesh>();
				GameObject bar = Child(row.gameObject, "Bar");
				bar.AddComponent<MeshFilter>();
				bar.AddComponent<MeshRenderer>();
				row.progressBar = bar.AddComponent<rcHudProgressBar>();
				row.progressBar.m_Texture = new Texture2D(1, 1);
				row.skipButton = Child(row.gameObject, "SkipButton");
				row.backgroundIcon = tex("Background", row.gameObject);
				challenges.challengeDisplays[i] = row;
			}
			pause.resumeButton = Button(r, "Resume", pause.pauseMenu);
			pause.challengesButton = Button(r, "ChallengesButton", pause.pauseMenu);
			pause.exitButton = Button(r, "Exit", pause.pauseMenu);
			pause.backButton = Button(r, "Back", pause.pauseScreen);
			pause.notificationDisplay = notes;
			hud.pauseDisplay = pause;

			rcRespawnDisplay respawn = Child(root, "RespawnDisplay").AddComponent<rcRespawnDisplay>();
			respawn.respawnText = text("RespawnText", respawn.gameObject);
			respawn.respawnText.gameObject.AddComponent<rcString>();
			respawn.continueDisplay = Child(respawn.gameObject, "Continue");
			respawn.countInDisplay = Child(respawn.gameObject, "CountIn");
			respawn.countIn1 = tex("1", respawn.countInDisplay);
			respawn.countIn2 = tex("2", respawn.countInDisplay);
			respawn.countIn3 = tex("3", respawn.countInDisplay);
			respawn.progressBar = Child(respawn.continueDisplay, "Progress").AddComponent<rcProgressBar>();
			respawn.progressBar.Snowman = Child(respawn.progressBar.gameObject, "Snowman");
			respawn.progressBar.ProgressBarBackground = tex("Background", respawn.progressBar.gameObject);
			respawn.progressBar.ProgressBar = tex("Bar", respawn.progressBar.gameObject);
			respawn.yesButton = Button(r, "Yes", respawn.continueDisplay);
			respawn.noButton = Button(r, "No", respawn.continueDisplay);
			respawn.noText = Child(respawn.noButton.gameObject, "NoText").AddComponent<rcHudText>();
			respawn.noText.gameObject.AddComponent<TextMesh>();
			respawn.lives = new List<rcHudTexture>();
			respawn.deads = new List<rcHudTexture>();
			for (int i = 0; i < 3; i++) { respawn.lives.Add(tex("Life" + i, respawn.continueDisplay)); respawn.deads.Add(tex("Dead" + i, respawn.continueDisplay)); }
			respawn.firstTimeText = Child(respawn.continueDisplay, "FirstTime").AddComponent<rcString>();
			respawn.firstTimeText.gameObject.AddComponent<MeshRenderer>();
			respawn.firstTimeText.gameObject.AddComponent<TextMesh>();
			hud.respawnDisplay = respawn;

			hud.presentsDisplay = Child(root, "PresentsDisplay").AddComponent<rcPresentsDisplay>();
			hud.presentsDisplay.text = text("Text", hud.presentsDisplay.gameObject);
			hud.checkpointsDisplay = Child(root, "CheckpointsDisplay").AddComponent<rcPresentsDisplay>();
			hud.checkpointsDisplay.text = text("Text", hud.checkpointsDisplay.gameObject);
			return hud;
		}

		static rcHudButton Button(Run r, string name, GameObject parent)
		{
			GameObject g = Child(parent, name);
			// off to the right of the screen, where no swipe of the run starts
			g.transform.position = new Vector3(3f, 0f, 0f);
			g.AddComponent<MeshFilter>();
			g.AddComponent<MeshRenderer>();
			rcHudButton b = g.AddComponent<rcHudButton>();
			b.m_Texture = new Texture2D(1, 1);
			b.Camera = r.HudCam;
			return b;
		}

		public static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}
	}

	// a tap on a HUD button, as rcHudButton sees it: pressed, then released two LateUpdates later
	static void Tap(rcHudButton b)
	{
		b.Press();
		Host.RunFrames(3);
	}
	#endregion
}
