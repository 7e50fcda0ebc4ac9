using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Scene;

// D1..D5: the run (EndlessRunnerMain_Baked) and the level scenes it streams, built as far as the code reaches.
public class RunTests
{
	[Fact]
	public void D1_RunFromTheFrontEndSteerJumpCollectSnowflakesAndReachTheNextLocation()
	{
		PlayerSettings s = Veteran();
		// challenges out of reach: the snowflakes counted are the run's own
		Run run = Run.Build("Level0", new[] { "flakes" }, r => r.Challenges.challengeDetails = Challenges(1000, 1000, 1000));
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
		PlayerSettings s = Veteran(p => p.TotalSnowflakeCount = 1000);
		Run run = Run.Build("Hastings", new[] { "obstacle" });
		RunningGameMainController main = run.Main;
		rcRespawnDisplay respawn = run.Hud.respawnDisplay;

		// the centre lane's obstacle in the first section: a crash, the snowman is pulled back out of it
		Until(() => run.Dragger.InCrash, 300);
		rcObstacleObserver seen = run.Dragger.obstacleObserver;
		Assert.Equal(seen.centreObstacleDistance, seen.nearestObstacleDistance);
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
		PlayerSettings s = Veteran();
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
		PlayerSettings s = Veteran();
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

	// a race speed-up taken on the bike outlasts the ride: the ride still ends when its time runs out
	[Fact]
	public void D4_ABikeRideEndsDuringASpeedUp()
	{
		Veteran();
		Run run = Run.Build("Midlands", new[] { "golden+bike+flakes@1" }, r => r.Main.levelList.ForEach(l => l.durationSecs = 60));
		Until(() => run.Dragger.getControlSystem().motorbiking, 900);
		run.Race.speedBoostDuration = 30f;
		run.Dragger.HitSpeedBoost(null, false);

		Until(() => !run.Dragger.getControlSystem().motorbiking, 300);
		run.NoErrors();
	}

	[Fact]
	public void D5_TapTheSnowmanDuringTheTakeOffForItsReactions()
	{
		PlayerSettings s = Veteran();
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

	// the pool hides the prefab's renderers while it copies it: every copy it hands out, and the prefab, are shown
	[Fact]
	public void D1_EveryPooledCopyIsShown()
	{
		Scene.Reset();
		GameObject rock = Host.Prefab("Rock");
		rock.AddComponent<MeshRenderer>();
		rcObjectCreater pool = Scene.Add<rcObjectCreater>("ObjectCreater", c =>
		{
			c.initialObjects = new[] { new rcObjectCreater.ObjectInfo { prefab = rock, numToInitialise = 2 } };
			c.singleInstanceInitialObjects = new GameObject[0];
		});
		Host.Frame();

		Assert.True(pool.GetObjectFromPrefab(rock).renderer.enabled);
		Assert.True(pool.GetObjectFromPrefab(rock).renderer.enabled);
		Assert.True(rock.renderer.enabled);
	}

	// after the first continue ever, a continue costs 200 per death this run; with too few snowflakes Yes is disabled
	// and a tap on it does nothing, No still ends the run
	[Theory]
	[InlineData(150, false)]
	[InlineData(500, true)]
	public void D2_APaidContinueNeedsEnoughSnowflakes(int snowflakes, bool affordable)
	{
		PlayerSettings s = Veteran(p => { p.TotalSnowflakeCount = snowflakes; p.NumContinues = 1; });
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
		PlayerSettings s = Veteran();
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
		PlayerSettings s = Veteran();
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
		PlayerSettings s = Veteran(p => { p.NumberMotorbikeBoostAvailable = stored; p.TotalGamesPlayed = gamesPlayed; });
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
		PlayerSettings s = Veteran(p => { if (reachedBefore) p.reachedLevels.Add("HomeCounties"); });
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
		PlayerSettings s = Veteran(p =>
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
		PlayerSettings s = Veteran();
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
		PlayerSettings s = Veteran();
		Run run = Run.Build("Hastings", new[] { "flakes" });
		Until(() => s.FinishedLoading, 100);
		Host.RunFrames(20);
		float z = run.Player.transform.position.z;
		Component flake = tapOnly
			? (Component)rcObjectMgr.FindObjectsOfType<rcTapSnowflake>().Where(f => !f.HasBeenCollected && f.transform.position.z > z + 10f).OrderBy(f => f.transform.position.z).First()
			: rcObjectMgr.FindObjectsOfType<rcSnowflakePickup>().Where(f => !f.HasBeenCollected && f.transform.position.z > z + 10f).OrderBy(f => f.transform.position.z).First();
		int before = s.TotalSnowflakeCount, game = run.Main.GameSnowflakeCount;
		TapAt(run.Cam.WorldToScreenPoint(flake.transform.position));
		Assert.True(tapOnly ? ((rcTapSnowflake)flake).HasBeenCollected : ((rcSnowflakePickup)flake).HasBeenCollected);
		Assert.True(flake.transform.position.z > run.Player.transform.position.z + 5f);
		Assert.Equal(before + 1, s.TotalSnowflakeCount);
		Assert.Equal(game + 1, run.Main.GameSnowflakeCount);
		Assert.Equal(tapOnly ? 1 : 0, s.TotalSnowflakesEverTapped);
		Assert.Equal(tapOnly ? 1 : 0, s.SnowflakesTappedThisGame);
	}

	// the race's speed cubes: a speed-up adds to the ramp's speed for a while, a slow-down takes from it
	[Theory]
	[InlineData("speed")]
	[InlineData("slow")]
	public void D4_ASpeedCubeSpeedsTheSnowmanUpOrDown(string cube)
	{
		PlayerSettings s = Veteran();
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
	public void F2_DebugKeysMAndD()
	{
		PlayerSettings s = Veteran();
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
}
