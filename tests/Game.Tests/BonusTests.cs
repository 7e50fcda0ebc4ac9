using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Level = RunningGameMainController.LevelInfo;
using LevelType = RunningGameMainController.LevelType;
using Challenge = rcChallengeManager.ChallengeType;
using Length = rcChallengeManager.ChallengeLength;
using Achievement = rcAchievementManager.AchievementType;

// D6..D14: the run's bonus sections, challenges, achievements and the end of a game, played in the main scene
// (RunningGameMainController with its level controllers, HUD and player rig) over streamed level scenes.
public class BonusTests
{
	// ---- D6 presents run ----
	[Fact]
	public void D6_PresentsRunCollectingEveryPresentWinsTheBonus()
	{
		PlayerSettings s = Scene.Profile();
		Run.Veteran(s);
		Run run = Run.Build("BlackpoolCentre", r => { r.Event("BlackpoolCentre", LevelType.PickupOrCheckpoint); r.Main.forcePresent = true; r.Trail<rcPresentTrail>(r.PresentPatterns, 16); });

		Assert.True(run.Until(() => run.Hud.presentsDisplay.gameObject.activeSelf));
		Assert.IsType<rcLevelControllerPresents>(run.Main.CurrentLevelController);
		Assert.Equal("0/15", run.Hud.presentsDisplay.text.text);
		Assert.True(run.Until(() => s.TotalPresentPickupWins == 1));

		Assert.Equal("15/15", run.Hud.presentsDisplay.text.text);
		Assert.Equal(20, s.PresentsSnowflakesEarnedThisTurn);
		Assert.Equal(20, run.Main.GameSnowflakeCount);
		Assert.Equal(20, s.TotalSnowflakeCount);
		Assert.True(run.Until(() => run.Main.CurrentLevelController.GetType() == typeof(rcLevelControllerLowLevel)));
		run.Seconds(3);
		Assert.Contains("Collect the presents!", run.Shown);
		Assert.False(run.Hud.presentsDisplay.gameObject.activeSelf);
		Assert.Equal(0, s.HasWonPresentsRunInArcticCircle);
		run.NoErrors();
	}

	// a present left in the right lane is missed: the big present pays less and the run is not won
	[Theory]
	[InlineData(1, 10)]
	[InlineData(2, 5)]
	public void D6_MissedPresentsLowerTheAwardAndLoseTheRun(int missed, int award)
	{
		PlayerSettings s = Scene.Profile();
		Run.Veteran(s);
		Run run = Run.Build("BlackpoolCentre", r =>
		{
			r.Event("BlackpoolCentre", LevelType.PickupOrCheckpoint);
			r.Main.forcePresent = true;
			r.Trail<rcPresentTrail>(r.PresentPatterns, 16 - missed, more: r.Trail<rcPresentTrail>(null, missed, 0.3f, 0.5f, 3f));
		});

		Assert.True(run.Until(() => s.PresentsSnowflakesEarnedThisTurn > 0));
		Assert.Equal(award, s.TotalSnowflakeCount);
		Assert.Equal((15 - missed) + "/15", run.Hud.presentsDisplay.text.text);
		Assert.Equal(0, s.TotalPresentPickupWins);
		run.NoErrors();
	}

	// ---- D7 low checkpoint course ----
	[Fact]
	public void D7_LowCheckpointCourseFlyingThroughEveryHoopWins()
	{
		PlayerSettings s = Scene.Profile();
		Run.Veteran(s);
		Run run = Run.Build("Midlands", r => { r.Event("Midlands", LevelType.PickupOrCheckpoint); r.Main.forceCheckpoint = true; r.Trail<rcCheckpointTrail>(r.CheckpointPatternsLow, 10); });

		Assert.True(run.Until(() => run.Hud.checkpointsDisplay.gameObject.activeSelf));
		Assert.IsType<rcLevelControllerCheckpointLow>(run.Main.CurrentLevelController);
		Assert.Equal("0/10", run.Hud.checkpointsDisplay.text.text);
		Assert.True(run.Until(() => s.TotalCheckpointCourseWins == 1));

		Assert.Equal("10/10", run.Hud.checkpointsDisplay.text.text);
		Assert.Equal(1, s.TotalCheckpointCourseDone);
		Assert.Equal(25, s.CheckpointSnowflakesEarnedThisTurn);
		Assert.Equal(25, s.TotalSnowflakeCount);
		Assert.Contains(KISSmetricsAPI.Events, e => e.name == "Finished Checkpoint Low" && e.value == "PASS");
		Assert.True(run.Until(() => run.Main.CurrentLevelController.GetType() == typeof(rcLevelControllerLowLevel)));
		Assert.False(run.Hud.checkpointsDisplay.gameObject.activeSelf);
		run.NoErrors();
	}

	// the player stays in the centre lane and misses a hoop on the right: the course fails and the hoops left fly away
	[Fact]
	public void D7_MissingAHoopFailsTheCourseAndSendsTheRestAway()
	{
		PlayerSettings s = Scene.Profile();
		Run.Veteran(s);
		Run run = Run.Build("Midlands", r =>
		{
			r.Event("Midlands", LevelType.PickupOrCheckpoint);
			r.Main.forceCheckpoint = true;
			r.Trail<rcCheckpointTrail>(r.CheckpointPatternsLow, 9, more: r.Trail<rcCheckpointTrail>(null, 1, 0.3f, 0.4f, 3f));
		});

		Assert.True(run.Until(() => s.TotalCheckpointCourseDone == 1));
		rcCheckpointLow[] left = UnityEngine.Object.FindObjectsOfType(typeof(rcCheckpointLow)).Cast<rcCheckpointLow>().Where(h => !h.collected).ToArray();
		Assert.NotEmpty(left);
		Assert.All(left, h => Assert.False(h.GetComponent<Collider>().enabled));
		float y = left[0].transform.position.y;
		run.Seconds(0.5f);
		Assert.True(left[0].transform.position.y > y);
		Assert.Equal(0, s.TotalCheckpointCourseWins);
		Assert.Equal(0, s.TotalSnowflakeCount);
		Assert.Contains(KISSmetricsAPI.Events, e => e.name == "Finished Checkpoint Low" && e.value == "FAIL");
		run.NoErrors();
	}

	// ---- D8 high checkpoint course ----
	[Fact]
	public void D8_HighCheckpointCourseOverTheAngelOfTheNorthIsFlownAfterTheTakeOff()
	{
		PlayerSettings s = Scene.Profile();
		Run.Veteran(s);
		s.CheckpointTutorialCompleted = true;
		Run run = Run.Build("Northumberland", r =>
		{
			r.Event("Northumberland", LevelType.RaceOrCheckpoint, "High");
			r.Main.forceCheckpoint = true;
			r.Trail<rcCheckpointTrail>(r.CheckpointPatternsHigh, 6, 0.3f, 0.7f).isHigh = true;
		});

		Assert.True(run.Until(() => run.Main.DoingTransition));
		Assert.True(run.Until(() => run.Main.InVista));
		Assert.IsType<rcLevelControllerCheckpointHigh>(run.Main.CurrentLevelController);
		Assert.True(run.Hud.checkpointsDisplay.gameObject.activeSelf);
		Assert.StartsWith("High_s_", run.Player.spline.transform.parent.name);
		Assert.True(run.Until(() => s.TotalCheckpointCourseWins == 1));

		Assert.Equal("6/6", run.Hud.checkpointsDisplay.text.text);
		Assert.Equal(1, s.HasWonAngelOfTheNorth);
		Assert.Equal(25, s.CheckpointSnowflakesEarnedThisTurn);
		Assert.Equal(25, s.TotalSnowflakeCount);
		Assert.False(run.Main.InVista);
		Assert.Contains(KISSmetricsAPI.Events, e => e.name == "Finished Checkpoint High" && e.value == "PASS");
		Assert.True(run.Until(() => run.Shown.Contains("Every checkpoint cleared!"), 10));
		run.NoErrors();
	}

	// ---- D9 race ----
	[Fact]
	public void D9_RaceOverTheNorthSeaIsWonByCatchingTheOtherSnowmanWithEverySpeedUp()
	{
		PlayerSettings s = Scene.Profile();
		Run.Veteran(s);
		s.RaceTutorialCompleted = true;
		Run run = Run.Build("NorthSea", r =>
		{
			r.Event("NorthSea", LevelType.RaceOrCheckpoint, "High");
			r.Main.forceRace = true;
			r.Trail<rcPowerupTrail>(r.RacePatterns, 2, 0.3f, 0.5f);
		});

		Assert.True(run.Until(() => run.Main.InVista));
		Assert.IsType<rcLevelControllerRace>(run.Main.CurrentLevelController);
		float lead = run.Race.botFollower.timeM - run.Player.timeM;
		Assert.True(lead > 30);
		Assert.True(run.Until(() => s.TotalRaceWins == 1));

		Assert.True(run.Race.botFollower.timeM - run.Player.timeM < 3);
		Assert.Equal(1, s.TotalRaceDone);
		Assert.Equal(1, s.HasWonTagNorthSea);
		Assert.Equal(25, s.RaceSnowflakesEarnedThisTurn);
		Assert.Equal(25, s.TotalSnowflakeCount);
		Assert.Contains(KISSmetricsAPI.Events, e => e.name == "Tag Finished" && e.value == "PASS");
		Assert.True(run.Until(() => run.Shown.Contains("You won the race!"), 10));
		run.NoErrors();
	}

	// one of the two speed-ups is in the right lane and missed: the other snowman stays ahead and the race is lost at the line
	[Fact]
	public void D9_MissingASpeedUpLosesTheRaceAtTheFinishLine()
	{
		PlayerSettings s = Scene.Profile();
		Run.Veteran(s);
		s.RaceTutorialCompleted = true;
		Run run = Run.Build("NorthSea", r =>
		{
			r.Event("NorthSea", LevelType.RaceOrCheckpoint, "High");
			r.Main.forceRace = true;
			r.Trail<rcPowerupTrail>(r.RacePatterns, 1, 0.3f, 0.4f, more: r.Trail<rcPowerupTrail>(null, 1, 0.45f, 0.55f, 4f));
		});

		Assert.True(run.Until(() => run.Main.InVista));
		Assert.True(run.Until(() => s.TotalRaceDone == 1));
		Assert.Equal(0, s.TotalRaceWins);
		Assert.True(run.Race.botFollower.timeM - run.Player.timeM > 3);
		Assert.Equal(0, s.TotalSnowflakeCount);
		Assert.Contains(KISSmetricsAPI.Events, e => e.name == "Tag Finished" && e.value == "FAIL");
		Assert.True(run.Until(() => run.Shown.Contains("You lost the race!"), 10));
		run.NoErrors();
	}

	// ---- D10 vista ----
	[Fact]
	public void D10_TheVistaIsFlownAfterATakeOffAtAFlatSpeedForAtLeastTenSeconds()
	{
		PlayerSettings s = Scene.Profile();
		Run.Veteran(s);
		Run run = Run.Build("Midlands", r => r.Event("Midlands", LevelType.Vista, "High").durationSecs = 4);
		run.Seconds(2);
		s.TotalBarrelRolls = 7;

		Assert.True(run.Until(() => run.Main.DoingTransition));
		run.Seconds(0.5f);
		ProfileManager.Instance().Load();
		Assert.Equal(7, s.TotalBarrelRolls);
		Assert.True(run.Until(() => run.Main.CurrentLevelController is rcLevelControllerHighLevel));
		float start = Time.time;
		Assert.True(run.Until(() => run.Dragger.isEnabled));
		Assert.StartsWith("High_s_", run.Player.spline.transform.parent.name);
		Assert.True(run.Until(() => run.Player.speedM == 20f));
		run.Seconds(1.5f);
		Assert.Equal(20f, run.Player.speedM);

		Assert.True(run.Until(() => run.Main.CurrentLevelController.HasFinished(run.Player)));
		Assert.InRange(Time.time - start, 9.9f, 10.2f);
		Assert.True(run.Until(() => run.Main.CurrentLevelController.GetType() == typeof(rcLevelControllerLowLevel) && !run.Main.DoingTransition));
		Assert.StartsWith("Run_s_", run.Player.spline.transform.parent.name);
		run.NoErrors();
	}

	// ---- D11 tutorials ----
	// a first run loads Tutorial_Baked with the running level; the running tutorial asks for a swipe, praises it and moves on
	[Fact]
	public void D11_AFirstRunTeachesTheSwipeAndThenTheSnowflakes()
	{
		PlayerSettings s = Scene.Profile();
		Run run = Run.Build("Hastings", r => Host.SetScene("Tutorial_Baked", Run.TutorialScene));

		Assert.True(run.Until(() => run.Shown.Contains("Swipe to move!")));
		Assert.IsType<rcSnowmanTutorialManagerImpl>(rcObjectMgr.snowmanTutorialManager);
		Assert.True(s.TutorialBlockingObstacleSpawning && s.TutorialBlockingTrackSnowflakesSpawning);
		Assert.True(GameObject.Find("screen01_swipeToMove").activeSelf);
		run.Seconds(2);
		Assert.False(s.SwipeTutorialCompleted);

		run.Swipe(200);

		Assert.True(run.Until(() => s.SwipeTutorialCompleted, 5));
		Assert.Equal(rcMovementSystem.horizontalPosition.right, run.Dragger.GetLane());
		Assert.Contains(run.Shown, t => new[] { "Well done!", "Great!", "Brilliant!", "Nice one!", "Super!" }.Contains(t));
		Assert.True(run.Until(() => run.Shown.Contains("Aim for the snowflakes!"), 10));
		Assert.False(s.TutorialBlockingTrackSnowflakesSpawning);
		Assert.True(s.TutorialBlockingObstacleSpawning);
		Assert.False(s.RunningTutorialCompleted);
		run.NoErrors();
	}

	// ---- D12 challenges ----
	[Fact]
	public void D12_WinningTheCheckpointCourseCompletesTheSavedChallengeAndPaysItsReward()
	{
		PlayerSettings s = Scene.Profile();
		Run.Veteran(s);
		s.CurrentChallenges.Add(new PlayerSettings.ChallengeInfo(Challenge.WIN_X_CHECKPOINT_COURSES, 0, Length.SHORT));
		s.CurrentChallenges.Add(new PlayerSettings.ChallengeInfo(Challenge.USE_X_TICKETS, 0, Length.MEDIUM));
		s.CurrentChallenges.Add(new PlayerSettings.ChallengeInfo(Challenge.FLY_X_TIMES, 0, Length.LONG));
		Run run = Run.Build("Midlands", r => { r.Event("Midlands", LevelType.PickupOrCheckpoint); r.Main.forceCheckpoint = true; r.Trail<rcCheckpointTrail>(r.CheckpointPatternsLow, 10); });
		run.Seconds(1);
		rcBaseChallenge[] challenges = run.Challenges.CurrentChallenges.ToArray();
		Assert.Equal(new[] { Challenge.WIN_X_CHECKPOINT_COURSES, Challenge.USE_X_TICKETS, Challenge.FLY_X_TIMES }, challenges.Select(c => c.ChallengeType));
		Assert.Equal(0f, challenges[0].GetRealProgress());
		string title = challenges[0].Title;

		Assert.True(run.Until(() => s.TotalCompletedChallenges == 1));
		Assert.Equal(1, s.TotalCheckpointCourseWins);
		Assert.Equal(1f, challenges[0].GetShownProgress());
		Assert.True(run.Challenges.IsChallengeComplete(0));
		Assert.False(run.Challenges.IsChallengeComplete(1));
		Assert.Equal(25 + 50, s.TotalSnowflakeCount);
		Assert.Equal("Challenge complete!", challenges[0].Title);
		Assert.Equal(title, challenges[0].Description);
		Assert.True(run.Until(() => run.Shown.Contains("Challenge complete!"), 10));
		run.Seconds(2);
		Assert.Equal(1, s.TotalCompletedChallenges);
		Assert.Equal(75, s.TotalSnowflakeCount);
		run.NoErrors();
	}

	[Fact]
	public void D12_AFirstRunStartsTheThreeDefaultChallenges()
	{
		PlayerSettings s = Scene.Profile();
		Run run = Run.Build("Hastings");
		Host.Frame();

		Assert.Equal(new[] { Challenge.TRAVEL_TO_X_LOCATION, Challenge.USE_X_TICKETS, Challenge.JUMP_ABOVE_X_OBSTACLES_TOTAL }, run.Challenges.CurrentChallenges.Select(c => c.ChallengeType));
		Assert.Equal(new[] { Length.SHORT, Length.MEDIUM, Length.LONG }, s.CurrentChallenges.Select(c => c.challengeLength));
		Assert.Equal("missing: TRAVEL_TO_X_LOCATION Home Counties", run.Challenges.CurrentChallenges[0].Title);
		Assert.Equal(0f, run.Challenges.CurrentChallenges[0].GetRealProgress());
	}

	// rcReachTargetChallenge over a player counter: progress runs from the start to start + target, complete at the end
	[Theory]
	[InlineData(5, 0f, false)]
	[InlineData(3, 0f, false)]
	[InlineData(10, 0.5f, false)]
	[InlineData(14, 0.9f, false)]
	[InlineData(15, 1f, true)]
	[InlineData(20, 1f, true)]
	public void D12_ChallengeProgressIsTheFractionOfTheTargetReached(int jumps, float progress, bool complete)
	{
		PlayerSettings s = Scene.Profile();
		rcChallengeManager manager = Scene.Add<rcChallengeManager>("ChallengeManager", c => c.challengeDetails = Run.Details());
		rcBaseChallenge challenge = manager.CreateChallenge(Challenge.JUMP_ABOVE_X_OBSTACLES_TOTAL, 5, Length.LONG, false);

		s.TotalJumps = jumps;

		Assert.Equal(progress, challenge.GetRealProgress(), 3);
		Assert.Equal(0f, challenge.GetShownProgress());
		Assert.Equal(complete, challenge.IsComplete());
		challenge.Update();
		Assert.Equal(progress, challenge.GetShownProgress(), 3);
		Assert.Equal(jumps, challenge.GetTrackValue());
	}

	[Fact]
	public void D12_ANewRunningTotalChallengeCountsFromTheCurrentTotalAndSetCompletedReachesItsEnd()
	{
		PlayerSettings s = Scene.Profile();
		s.TotalJumps = 40;
		rcChallengeManager manager = Scene.Add<rcChallengeManager>("ChallengeManager", c => c.challengeDetails = Run.Details());
		rcBaseChallenge challenge = manager.CreateChallenge(Challenge.JUMP_ABOVE_X_OBSTACLES_TOTAL, 0, Length.MEDIUM, true);

		Assert.Equal(40, challenge.StartingValue);
		Assert.False(challenge.IsComplete());
		challenge.SetCompleted();
		Assert.Equal(43, s.TotalJumps);
		Assert.True(challenge.IsComplete());
		Assert.Null(manager.CreateChallenge(Challenge.PERFORM_X_BARREL_ROLLS_TOTAL, 0, Length.SHORT, true));
	}

	// a saved challenge that is already complete is not kept: Init draws a different one for its slot
	[Fact]
	public void D12_ASavedChallengeAlreadyCompleteIsReplacedAtStart()
	{
		PlayerSettings s = Scene.Profile();
		s.TotalCheckpointCourseWins = 4;
		s.CurrentChallenges.Add(new PlayerSettings.ChallengeInfo(Challenge.WIN_X_CHECKPOINT_COURSES, 3, Length.SHORT));
		rcChallengeManager manager = Scene.Add<rcChallengeManager>("ChallengeManager", c => { c.challengeDetails = Run.Details(); c.numActiveChallenges = 1; });

		manager.Init(false);

		rcBaseChallenge challenge = manager.CurrentChallenges.Single();
		Assert.NotEqual(Challenge.WIN_X_CHECKPOINT_COURSES, challenge.ChallengeType);
		Assert.False(challenge.IsComplete());
	}

	// ---- D13 achievements ----
	[Fact]
	public void D13_WinningThePresentsRunOverTheArcticCircleUnlocksTheAchievementOnGooglePlay()
	{
		PlayerSettings s = Scene.Profile();
		Run.Veteran(s);
		PlayGameServices.signInTestUser("Ann");
		Run run = Run.Build("ArcticCircle", r => { r.Event("ArcticCircle", LevelType.PickupOrCheckpoint); r.Main.forcePresent = true; r.Trail<rcPresentTrail>(r.PresentPatterns, 16); });
		rcAchievementManager achievements = Run.Achievements((Achievement.WIN_PRESENT_RUN_OVER_ARCTIR_CIRCLE, 1, "ach_arctic"), (Achievement.COMPLETE_100_CHALLENGES, 100, "ach_100"));
		run.Seconds(2);
		Assert.Equal(0, achievements.GetNbCompleteAchievements());

		Assert.True(run.Until(() => s.HasWonPresentsRunInArcticCircle == 1));
		Assert.True(run.Until(() => achievements.GetNbCompleteAchievements() == 1 && achievements.AchievementCompletedDictionary.Values.Count(v => v) == 1, 5));
		run.Seconds(1);
		Assert.Equal(new[] { "ach_arctic" }, PlayGameServices.getAllAchievementMetadata().Select(a => a.achievementId));
		Assert.Contains(KISSmetricsAPI.Events, e => e.name == "Achievement Complete");
		Assert.True(run.Until(() => run.Shown.Contains("Achievement unlocked!"), 10));
		PlayGameServices.signInTestUser(null);
		run.NoErrors();
	}

	// earned while nobody is signed in: nothing is reported then; the next sign-in reports it (ReconsileOfflineAchievements)
	[Fact]
	public void D13_AnAchievementEarnedOfflineIsReportedAtTheNextSignIn()
	{
		PlayerSettings s = Scene.Profile();
		PlayGameServices.signInTestUser(null);
		rcAchievementManager achievements = Run.Achievements((Achievement.SEND_CHRISTMAS_CARD_TWITTER, 1, "ach_card"));
		Host.RunFrames(3);
		s.TotalTwitterCardSent = 1;
		Host.RunFrames(3);
		Assert.Equal(1, achievements.GetNbCompleteAchievements());
		Assert.False(achievements.AchievementCompletedDictionary.Values.Single());

		PlayGameServices.signInTestUser("Ann");
		Assert.Empty(PlayGameServices.getAllAchievementMetadata());
		rcObjectMgr.gameServicesManager.GameServicesManager.Init();
		rcObjectMgr.gameServicesManager.GameServicesManager.Login();
		Host.RunFrames(3);

		Assert.True(s.LoggedIntoGameservices);
		Assert.Equal(new[] { "ach_card" }, PlayGameServices.getAllAchievementMetadata().Select(a => a.achievementId));
		Assert.True(achievements.AchievementCompletedDictionary.Values.Single());
		PlayGameServices.signInTestUser(null);
	}

	// unlocked on another device: the sign-in's achievement list completes it here too, its counter set to the target
	[Fact]
	public void D13_AnAchievementUnlockedElsewhereIsAwardedLocallyAtSignIn()
	{
		PlayerSettings s = Scene.Profile();
		rcAchievementManager achievements = Run.Achievements((Achievement.COMPLETE_100_CHALLENGES, 100, "ach_100"), (Achievement.USE_A_TICKET_TO_LONDON, 1, "ach_london"));
		Host.RunFrames(2);
		PlayGameServices.signInTestUser("Ann");
		PlayGameServices.unlockAchievement("ach_100", true);
		KISSmetricsAPI.Events.Clear();

		rcObjectMgr.gameServicesManager.GameServicesManager.Init();
		rcObjectMgr.gameServicesManager.GameServicesManager.Login();
		Host.RunFrames(6);

		Assert.Equal(100, s.TotalCompletedChallenges);
		Assert.Equal(0, s.HasUsedTicketToLondon);
		Assert.Equal(1, achievements.GetNbCompleteAchievements());
		Assert.Empty(KISSmetricsAPI.Events);
		PlayGameServices.signInTestUser(null);
	}

	// ---- D14 end of game ----
	[Fact]
	public void D14_EndingTheGameRecordsTheRunAndSavesTheProfile()
	{
		PlayerSettings s = Scene.Profile();
		Run.Veteran(s);
		s.BestSnowflakesCollected = 10;
		Run run = Run.Build("Midlands", r => { r.Event("Midlands", LevelType.PickupOrCheckpoint); r.Main.forceCheckpoint = true; r.Trail<rcCheckpointTrail>(r.CheckpointPatternsLow, 10); });
		Assert.True(run.Until(() => run.Hud.checkpointsDisplay.gameObject.activeSelf));
		Assert.True(run.Until(() => s.TotalCheckpointCourseWins == 1));
		run.Seconds(0.5f);
		KISSmetricsAPI.Events.Clear();

		run.Main.EndGame(true);

		Assert.False(run.Hud.checkpointsDisplay.gameObject.activeSelf);
		Assert.Equal(1, s.TotalGamesPlayed);
		Assert.True(s.HasPlayedFirstGameOfSession);
		Assert.Equal(25, s.BestSnowflakesCollected);
		Assert.Contains(KISSmetricsAPI.Events, e => e.name == "Total Time Played");
		Assert.Contains(KISSmetricsAPI.Events, e => e.property == "Checkpoints");
		Assert.Contains(KISSmetricsAPI.Events, e => e.name == "Level Crashed On" && e.value == run.Main.CurrentLevel.levelName);
		s.TotalGamesPlayed = 0;
		ProfileManager.Instance().Load();
		Assert.Equal(1, s.TotalGamesPlayed);
		run.NoErrors();
	}

	#region scene
	// The main scene (EndlessRunnerMain_Baked) as far as the run's code reaches, and one streamed level scene
	// "<level>_Baked" whose section manager holds its sections in the scene (LevelSectionManagerPreLoaded).
	class Run
	{
		public RunningGameMainController Main;
		public rcSplineFollower Player;
		public rcHUDController Hud;
		public rcChallengeManager Challenges;
		public rcLevelControllerRace Race;
		public rcPlayerDragger Dragger;
		public rcObjectList PresentPatterns, CheckpointPatternsLow, CheckpointPatternsHigh, RacePatterns;

		static readonly string[] Names = { "Hastings", "HomeCounties", "LondonSouth", "LondonCentre", "LondonNorth", "Wessex", "Midlands",
			"BlackpoolSouth", "BlackpoolCentre", "BlackpoolNorth", "Yorkshire", "Northumberland", "NewcastleSouth", "NewcastleCentre",
			"NewcastleNorth", "ScottishBorders", "EdinburghSouth", "EdinburghCentre", "NorthSea", "ArcticCircle", "NorthPole" };

		// a returning player's saved profile: past the running tutorials (the load derives: spawning no longer blocked)
		public static void Veteran(PlayerSettings s)
		{
			s.RunningTutorialCompleted = s.SwipeTutorialCompleted = s.JumpTutorialCompleted = s.MotorbikeTutorialCompleted = s.SnowdogTutorialCompleted = true;
			s.TutorialBlockingObstacleSpawning = s.TutorialBlockingOffTrackSnowflakesSpawning = s.TutorialBlockingTrackSnowflakesSpawning = false;
			ProfileManager.Instance().Save();
		}

		public List<string> Shown = new List<string>();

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

		// a quick finger stroke across the screen (dx pixels; positive is to the right)
		public void Swipe(float dx)
		{
			Vector2 from = new Vector2(Screen.width / 2, Screen.height / 2);
			Host.Touch(0, from, true);
			Host.Frame();
			Host.Touch(0, from + new Vector2(dx, 0), true);
			Host.Frame();
			Host.Touch(0, from + new Vector2(dx, 0), false);
			Host.Frame();
		}

		// Tutorial_Baked: Layer_Tutorial holding the tutorial manager and its lessons (their screens blank objects)
		public static void TutorialScene()
		{
			GameObject layer = new GameObject("Layer_Tutorial");
			rcSnowmanTutorialManagerImpl impl = Scene.Child(layer, "TutorialManager").AddComponent<rcSnowmanTutorialManagerImpl>();
			T Lesson<T>(string name) where T : rcTutorial { T t = Blank(Scene.Child(layer, name).AddComponent<T>()); t.tutorialManager = impl; return t; }
			impl.jumpTutorial = Lesson<rcJumpTutorial>("Jump");
			impl.runningTutorial = Lesson<rcRunningTutorial>("Running");
			impl.runningTutorial.jumpTutorial = impl.jumpTutorial;
			impl.presentsTutorial = Lesson<rcPresentsTutorial>("Presents");
			impl.presentsTutorial.stringKey = "TUT_COLLECT_PRESENTS";
			impl.checkpointHighTutorial = Lesson<rcCheckpointTutorial>("CheckpointHigh");
			impl.checkpointLowTutorial = Lesson<rcCheckpointTutorial>("CheckpointLow");
			impl.checkpointHighTutorial.stringKey = impl.checkpointLowTutorial.stringKey = "TUT_FLY_THROUGH_HOOPS";
			impl.raceTutorial = Lesson<rcRaceTutorial>("Race");
			impl.motorbikeTutorial = Lesson<rcMotorbikeTutorial>("Motorbike");
			impl.snowdogTutorial = Lesson<rcSnowdogTutorial>("Snowdog");
		}

		// the run logged no script exception apart from the shader bundle (StreamingAssets content that cannot exist here)
		public void NoErrors()
		{
			Assert.Empty(Scene.Log.Where(l => l.StartsWith("Error") && l.Contains("Exception") && !l.Contains("LoadShaderAssetBundle")));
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

		// every level is a running level streaming the scene "Run_Baked" unless setup says otherwise
		public static Run Build(string startLevel, Action<Run> setup = null)
		{
			Run r = new Run();
			// what ran before the run: the saved profile, the system daemon that loads it, analytics started by the home screen
			ProfileManager.Instance().Save();
			rcMainDaemon daemon = rcObjectMgr.gameDaemon;
			rcKISSMetrics.Init("KISSMETRICS_API_KEY");
			rcKISSMetrics.TurnKissmetricsOn(rcObjectMgr.playerSettings.MetricsEnabled);
			KISSmetricsAPI.Events.Clear();
			Host.SetScene("Run_Baked", () => LevelScene("Run", LevelSectionManager.SectionType.LOW));
			Host.SetScene("High_Baked", () => LevelScene("High", LevelSectionManager.SectionType.HIGH, 400f));
			Host.Build(() =>
			{
				GameObject gameplay = new GameObject("Layer_Gameplay");
				Camera cam = Scene.Child(gameplay, "Main Camera").AddComponent<Camera>();
				cam.gameObject.AddComponent<Skybox>();

				// the player rig: the camera-controlled follower, the dragger and the snowman it instantiates
				GameObject rig = Scene.Child(gameplay, "Snowman");
				r.Player = rig.AddComponent<rcSplineFollower>();
				r.Player.useAutoUpdate = false;
				r.Player.autoReturn = false;
				rcCameraController camera = rig.AddComponent<rcCameraController>();
				camera.cam = cam;
				GameObject paths = Scene.Child(gameplay, "CameraPaths");
				camera.transitionSpline = Straight(Scene.Child(paths, "Transition"), 280);
				camera.transitionSplineFrontEnd = Straight(Scene.Child(paths, "TransitionFrontEnd"), 280);
				GameObject draggerGo = Scene.Child(rig, "Dragger");
				rcObstacleObserver observer = draggerGo.AddComponent<rcObstacleObserver>();
				rcAutoRoll roll = draggerGo.AddComponent<rcAutoRoll>();
				rcPlayerDragger dragger = draggerGo.AddComponent<rcPlayerDragger>();
				dragger.obstacleObserver = observer;
				dragger.autoAvoid = false;
				r.Dragger = dragger;
				dragger.gameplayCamera = cam;
				dragger.billySnowmanPrefab = dragger.customSnowmanPrefab = SnowmanPrefab();
				roll.dragger = dragger;
				roll.baseObj = draggerGo.transform;
				camera.player = dragger;
				camera.obstacleObserver = observer;

				GameObject snowdog = new GameObject("Snowdog");
				rcSplineFollower dogFollower = snowdog.AddComponent<rcSplineFollower>();
				dogFollower.useAutoUpdate = false;
				rcSnowdogNew dog = Scene.Child(snowdog, "Dog").AddComponent<rcSnowdogNew>();
				dog.player = r.Player;
				dog.thisSplineFollower = dogFollower;
				dog.obstacleObserver = observer;
				dog.snowdogMagnet = Scene.Child(dog.gameObject, "Magnet");
				dog.flakeCollider = dog.snowdogMagnet.AddComponent<SphereCollider>();
				dog.dogRenderer = dog.gameObject.AddComponent<MeshRenderer>();

				rcObjectCreater creater = new GameObject("ObjectCreater").AddComponent<rcObjectCreater>();
				creater.singleInstanceInitialObjects = new GameObject[0];
				creater.initialObjects = new rcObjectCreater.ObjectInfo[0];

				Controller<rcLevelControllerLowLevel>("LevelController_Running");
				Controller<rcLevelControllerHighLevel>("LevelController_Vista");
				r.Race = Controller<rcLevelControllerRace>("LevelController_Race");
				r.Race.speedUpsNeeded = new[] { 2, 2, 2, 2, 2, 2, 2 };
				GameObject other = new GameObject("OtherSnowman");
				r.Race.botFollower = other.AddComponent<rcSplineFollower>();
				r.Race.botFollower.useAutoUpdate = false;
				r.Race.OtherSnowman = other.AddComponent<rcTurnOffRenderers>();
				r.Race.CircleLayer = Scene.Child(other, "Circle");
				r.Race.modelLayer = Scene.Child(r.Race.CircleLayer, "Model");
				r.Race.modelLayer.AddComponent<MeshRenderer>();
				r.Race.blankSnowmanAnimator = r.Race.modelLayer.AddComponent<Animator>();
				r.Race.costumeSelecter = Scene.Child(r.Race.modelLayer, "Costumes").AddComponent<rcRaceCostumeSelecter>();
				r.Race.costumeSelecter.costumeLocations = new rcRaceCostumeSelecter.CostumeLocation[0];
				Controller<rcLevelControllerCheckpointHigh>("LevelController_CheckpointHigh");
				Controller<rcLevelControllerCheckpointLow>("LevelController_CheckpointLow").maxDuration = 60;
				Controller<rcLevelControllerFrontEnd>("LevelController_FrontEnd");
				Controller<rcLevelControllerPresents>("LevelController_Presents").maxDuration = 60;

				r.Challenges = new GameObject("ChallengeManager").AddComponent<rcChallengeManager>();
				r.Challenges.challengeDetails = Details();
				r.Challenges.shortReward = 50;
				r.Challenges.mediumReward = 100;
				r.Challenges.longReward = 200;
				Patterns("CelebrationTiles");
				Patterns("ObstaclePatterns");
				r.RacePatterns = Patterns("RacePatterns");
				r.CheckpointPatternsHigh = Patterns("CheckpointPatternsHigh");
				r.CheckpointPatternsLow = Patterns("CheckpointPatternsLow");
				r.PresentPatterns = Patterns("PresentPatternsLow");
				new GameObject("Fog_setter").AddComponent<rcFogSetter>();

				r.Hud = BuildHud();
				new GameObject("Map").AddComponent<rcFrontEndMapScreen>();

				RunningGameMainController main = new GameObject("RunningGameMainController").AddComponent<RunningGameMainController>();
				main.cam = cam;
				main.player = r.Player;
				main.playerSnowdog = dogFollower;
				main.dragger = dragger;
				main.objectCreater = creater;
				main.startLevel = startLevel;
				main.currentLevelInfo = new Level { levelName = "", sceneName = "", followOnLevelNames = new string[0] };
				main.levelList = Names.Select((n, i) => new Level { levelName = n, localisedLevelName = n, reachedLevelName = n, sceneName = "Run",
					levelType = LevelType.Running, followOnLevelNames = new[] { Names[(i + 1) % Names.Length] },
					fogAndSkyAssetBundle = "", fogAndSkyAssetBundlePostEvent = "", eventLevelName = "" }).ToList();
				main.difficultySettings = new[] { new RunningGameMainController.DifficultyInfo { durationSecs = 60, startSpeed = 20, endSpeed = 30 } };
				main.collectablePrefabs = new RunningGameMainController.CollectablePrefabs
				{
					presentPrefabs = Pickups<rcPresent>("Present"), endPresentPrefabs = Pickups<rcPresent>("BigPresent"),
					checkpointLowPrefabs = Pickups<rcCheckpointLow>("Hoop"), checkpointLowFinalPrefabs = Pickups<rcCheckpointLow>("GoldHoop"),
					checkpointHighPrefabs = Pickups<rcCheckpointHigh>("HighHoop"), checkpointHighFinalPrefabs = Pickups<rcCheckpointHigh>("GoldHighHoop"),
					raceSpeedupPrefabs = Pickups<rcPowerupSpeed>("SpeedUp"), raceSlowdownPrefabs = Pickups<rcPowerupSlow>("SlowDown"),
				};
				main.newLocationDisplay = r.Hud.newLocationDisplay;
				main.lookAheadDistance = 60;
				main.takeOffTransitionHeight = 1;
				main.takeOffTransitionTime = 2;
				main.totalTransitionTime = 10;
				main.raceTransSpline = Straight(Scene.Child(paths, "Race"), 280);
				main.raceOppTransSpline = Straight(Scene.Child(paths, "RaceOpponent"), 300);
				dog.mainController = main;
				dragger.mainController = main;
				camera.mainController = main;
				r.Main = main;
				if (setup != null) setup(r);
			});
			GameObject.Find("Map").SetActive(false);
			return r;
		}

		// the AchievementManager system prefab with these entries, started as the home screen starts it together with the game services
		public static rcAchievementManager Achievements(params (Achievement type, int target, string id)[] entries)
		{
			GameObject prefab = Host.Prefab("AchievementManager");
			prefab.AddComponent<rcAchievementManager>().achievementDetails = entries.Select(e => new rcAchievementManager.AchievementDetails
			{
				achievementType = e.type, target = e.target, displayTitle = e.type.ToString(), displayDescription = "",
				gameServicesID = new rcAchievementManager.AchievementDetails.AchievementGameServicesID { idGooglePlay = e.id }
			}).ToList();
			Host.RegisterResource("SystemPrefabs/AchievementManager", prefab);
			rcObjectMgr.gameServicesManager.Go();
			rcObjectMgr.achievementManager.Go();
			rcObjectMgr.gameServicesManager.GameServicesManager.Init();
			rcObjectMgr.gameServicesManager.GameServicesManager.Login();
			return rcObjectMgr.achievementManager;
		}

		// the challenge table: display name (a format for the target), targets for the three lengths
		public static List<rcChallengeManager.ChallengeDetails> Details()
		{
			var d = new List<rcChallengeManager.ChallengeDetails>();
			foreach (var t in new[] { rcChallengeManager.ChallengeType.TRAVEL_TO_X_LOCATION, rcChallengeManager.ChallengeType.USE_X_TICKETS,
				rcChallengeManager.ChallengeType.JUMP_ABOVE_X_OBSTACLES_TOTAL, rcChallengeManager.ChallengeType.COLLECT_X_SNOWFLAKES_TOTAL,
				rcChallengeManager.ChallengeType.TRAVEL_X_DISTANCE_TOTAL, rcChallengeManager.ChallengeType.WIN_X_PRESENT_PICKUPS,
				rcChallengeManager.ChallengeType.WIN_X_CHECKPOINT_COURSES, rcChallengeManager.ChallengeType.FLY_X_TIMES })
				d.Add(new rcChallengeManager.ChallengeDetails { challengeType = t, displayName = t + " {0}", shortTarget = 1, mediumTarget = 3, longTarget = 10 });
			d[0].altTargetText = new List<string> { "next location", "second location", "third location" };
			return d;
		}

		static T Controller<T>(string name) where T : rcLevelControllerBase { return new GameObject(name).AddComponent<T>(); }

		static rcObjectList Patterns(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<rcObstaclePatternsList>();
			rcObjectList list = go.AddComponent<rcObjectList>();
			list.objectList = new GameObject[0];
			return list;
		}

		static rcHUDController BuildHud()
		{
			GameObject hud = new GameObject("rcHUDController");
			hud.AddComponent<rcHudManager>();
			rcHUDController c = hud.AddComponent<rcHUDController>();
			c.presentsDisplay = Counter(hud, "Presents");
			c.checkpointsDisplay = Counter(hud, "Checkpoints");
			c.snowflakeDisplay = Blank(Scene.Child(hud, "Snowflakes").AddComponent<rcSnowflakeDisplay>());
			c.distanceDisplay = Blank(Scene.Child(hud, "Distance").AddComponent<rcDistanceDisplay>());
			GameObject respawn = Scene.Child(hud, "Respawn");
			respawn.SetActive(false);
			c.respawnDisplay = Blank(respawn.AddComponent<rcRespawnDisplay>());
			c.pauseDisplay = Blank(Scene.Child(hud, "Pause").AddComponent<rcPauseDisplay>());
			c.newLocationDisplay = Blank(Scene.Child(hud, "Location").AddComponent<rcNewLocationDisplay>());
			return c;
		}

		// a HUD widget's art: every unset GameObject, TextMesh and HUD-part field gets a blank child object
		static T Blank<T>(T c) where T : Component
		{
			foreach (var f in c.GetType().GetFields())
			{
				if (f.IsStatic || f.GetValue(c) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(GameObject)) f.SetValue(c, Scene.Child(c.gameObject, f.Name));
				else if (t == typeof(TextMesh) || t == typeof(rcNotificationDisplay) || (t.Name.StartsWith("rcHud") && !t.IsAbstract))
				{
					GameObject go = Scene.Child(c.gameObject, f.Name);
					if (t == typeof(TextMesh)) go.AddComponent<MeshRenderer>();
					Component part = go.AddComponent(t);
					if (part is rcHudTexture) ((rcHudTexture)part).m_Texture = new Texture2D(1, 1);
					f.SetValue(c, part);
					if (part is rcNotificationDisplay) Blank(part);
				}
			}
			return c;
		}

		static rcPresentsDisplay Counter(GameObject hud, string name)
		{
			rcPresentsDisplay d = Scene.Child(hud, name).AddComponent<rcPresentsDisplay>();
			d.gameObject.SetActive(false);
			d.text = Scene.Child(d.gameObject, "Text").AddComponent<TextMesh>();
			return d;
		}

		static GameObject SnowmanPrefab()
		{
			GameObject p = Host.Prefab("Billy");
			rcSnowmanController s = p.AddComponent<rcSnowmanController>();
			s.snowmanModel = Host.Prefab("Model", p);
			Host.Prefab("Centre", s.snowmanModel).AddComponent<rcCentrePos>();
			s.snowmanModel.AddComponent<Animator>();
			s.bikeModel = Host.Prefab("Bike", p);
			s.bikeModel.AddComponent<Animator>();
			Host.Prefab("Centre", s.bikeModel).AddComponent<rcCentrePos>();
			GameObject body = Host.Prefab("Body", s.snowmanModel);
			body.layer = 11;
			BoxCollider box = body.AddComponent<BoxCollider>();
			box.isTrigger = true;
			s.snowmanRunColliders = new Collider[] { box };
			s.snowmanTapColliders = new Collider[0];
			s.bikeSnowtrail = s.bikeSputter = s.speedTrail = new ParticleSystem[0];
			s.headObjectInfo = new List<rcSnowmanController.CostumeInfoHeadItem>();
			s.faceObjectInfo = new List<rcSnowmanController.CostumeInfoFaceItem>();
			s.neckObjectInfo = new List<rcSnowmanController.CostumeInfoNeckItem>();
			s.chestObjectInfo = new List<rcSnowmanController.CostumeInfoChestItem>();
			s.waistObjectInfo = new List<rcSnowmanController.CostumeInfoWaistItem>();
			return p;
		}

		// a pickup prefab: its script and a trigger box
		static List<GameObject> Pickups<T>(string name) where T : rcSplineObstacle
		{
			GameObject p = Host.Prefab(name);
			T pickup = p.AddComponent<T>();
			p.AddComponent<MeshFilter>();
			p.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
			BoxCollider box = p.AddComponent<BoxCollider>();
			box.isTrigger = true;
			if (pickup is rcCheckpointLow) box.size = new Vector3(4, 4, 1);
			if (pickup is rcCheckpointLow) ((rcCheckpointLow)(object)pickup).checkpointFlyAwayAnimCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 20));
			return new List<GameObject> { p };
		}

		// an obstacle layout prefab for a pattern list: a trail of count items along the section's spline (from..to of it,
		// x metres right of the centre lane), then the given further trails; patterns null: a trail for another layout
		public T Trail<T>(rcObjectList patterns, int count, float from = 0.1f, float to = 0.9f, float x = 0f, params rcItemTrail[] more) where T : rcItemTrail
		{
			GameObject p = Host.Prefab("Layout_" + typeof(T).Name);
			T trail = Host.Prefab("Trail", p).AddComponent<T>();
			trail.items = new List<GameObject>();
			trail.numberInTrail = count;
			trail.startingDistance = from;
			trail.endingDistance = to;
			trail.gridDisplacement = new Vector2(x, 0);
			trail.gridExpansionPositive = Vector2.one;
			if (patterns == null) return trail;
			foreach (rcItemTrail t in more) t.transform.parent = p.transform;
			rcObstacleLayout layout = p.AddComponent<rcObstacleLayout>();
			layout.cachedItemPatterns = new List<rcItemPattern> { trail };
			layout.cachedItemPatterns.AddRange(more);
			layout.cachedGroundObstacles = new List<rcGroundObstacle>();
			layout.cachedBikeObstacles = new List<rcBikeObstacle>();
			layout.cachedSnowdogObstacles = new List<rcSnowdogObstacle>();
			layout.cachedGoldenSnowflakeObstacles = new List<rcGoldenSnowflakeObstacle>();
			patterns.objectList = patterns.objectList.Concat(new[] { p }).ToArray();
			return trail;
		}

		// "<scene>_Baked": Layer_Geometry_<scene> holding SectionManager_<scene> and three straight 100 m sections
		public static void LevelScene(string level, LevelSectionManager.SectionType type, float length = 100f)
		{
			GameObject layer = new GameObject("Layer_Geometry_" + level);
			GameObject managerGo = Scene.Child(layer, "SectionManager_" + level);
			LevelSectionManagerPreLoaded manager = managerGo.AddComponent<LevelSectionManagerPreLoaded>();
			manager.sectionType = type;
			manager.assetBundles = new List<LevelSectionManager.AssetBundleWithTime>();
			manager.sections = new List<GameObject>();
			manager.sectionNames = new List<string>();
			for (int i = 0; i < 3; i++)
			{
				GameObject root = Scene.Child(managerGo, level + "_s_" + i);
				rcSectionInfo info = Scene.Child(root, "Info").AddComponent<rcSectionInfo>();
				info.sectionLengthZ = length;
				info.gameplaySpline = Straight(Scene.Child(root, "Spline"), length);
				root.SetActive(false);
				manager.sections.Add(root);
				manager.sectionNames.Add(root.name);
			}
		}

		// a straight baked spline along z
		public static rcSpline Straight(GameObject go, float length)
		{
			rcSpline s = go.AddComponent<rcSpline>();
			int n = (int)(length / 0.5f) + 1;
			s.AllocatePoints(n, rcSplineBaked.DataFlags.Pos | rcSplineBaked.DataFlags.Tangent | rcSplineBaked.DataFlags.Rotation);
			for (int i = 0; i < n; i++)
			{
				s._dataPoints_Pos[i] = new Vector3(0, 0, i * 0.5f);
				s._dataPoints_Tangent[i] = Vector3.forward;
				s._dataPoints_Rotation[i] = Quaternion.identity;
			}
			s.numDataPoints = n;
			s.lastLinkLength = 0.5f;
			s.splineLength = length;
			return s;
		}
	}
	#endregion
}
