/*
 * Drives the main running scene through its bonus sections, tutorials, challenges, achievements
 * and the end of a game, and checks the results on the shared PlayerSettings profile, the HUD, the
 * current level controller and the metrics events. Each test builds a Run from a start place and a
 * setup callback. The callback queues level events, forces the kind of section and lays trails of
 * presents, hoops or speed-ups. The test then advances the game with Until and Seconds and asserts
 * on what changed. Helpers at the end build the tutorial layer, fill a lesson's unset art fields,
 * and start the achievement manager with the game services.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Scene;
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
		// in a player's first games the snowdog lesson is still to come: the tutorial layer stays loaded
		PlayerSettings s = Scene.Veteran(p => p.SnowdogTutorialCompleted = false);
		// The setup callback runs while the run is built. Event queues the bonus at
		// BlackpoolCentre, forcePresent makes that bonus the presents section, and Trail lays the
		// presents. Host.SetScene gives the Tutorial_Baked name the TutorialScene builder, which
		// the run needs because the snowdog flag above keeps the tutorial layer loaded.
		Run run = Run.Build("BlackpoolCentre", setup: r =>
		{
			r.Event("BlackpoolCentre", LevelType.PickupOrCheckpoint);
			r.Main.forcePresent = true;
			// Every item in this trail lies on the player's path, so all fifteen counted presents
			// are caught. That gives the 15/15 display and the 20-snowflake award checked below.
			r.Trail<rcPresentTrail>(r.PresentPatterns, 16);
			Host.SetScene("Tutorial_Baked", TutorialScene);
		});

		// The presents display only shows once the presents controller has taken over, so the wait
		// is done before the controller type and the 0/15 start are checked.
		Assert.True(run.Until(() => run.Hud.presentsDisplay.gameObject.activeSelf));
		Assert.IsType<rcLevelControllerPresents>(run.Main.CurrentLevelController);
		Assert.Equal("0/15", run.Hud.presentsDisplay.text.text);
		// A win is only counted once the section has been judged. Waiting for the first win
		// therefore waits for the whole presents run to finish.
		Assert.True(run.Until(() => s.TotalPresentPickupWins == 1));

		Assert.Equal("15/15", run.Hud.presentsDisplay.text.text);
		// The same 20 appears in the turn's award, the game's count and the profile's total. The
		// Veteran profile starts with a snowflake total of 0, as the failing tests below also
		// show.
		Assert.Equal(20, s.PresentsSnowflakesEarnedThisTurn);
		Assert.Equal(20, run.Main.GameSnowflakeCount);
		Assert.Equal(20, s.TotalSnowflakeCount);
		// Once the section is over, play returns to the low-level controller. The three seconds
		// after that leave time for the lesson text to have been shown and for the presents
		// display to be hidden.
		Assert.True(run.Until(() => run.Main.CurrentLevelController.GetType() == typeof(rcLevelControllerLowLevel)));
		run.Seconds(3);
		Assert.Contains("Collect the presents!", run.Shown);
		Assert.False(run.Hud.presentsDisplay.gameObject.activeSelf);
		// A presents win at BlackpoolCentre leaves the Arctic Circle flag at 0; D13 shows the flag
		// set by a win over the Arctic Circle.
		Assert.Equal(0, s.HasWonPresentsRunInArcticCircle);
		// the first presents run shows its lesson
		Assert.True(s.PresentsTutorialCompleted);
		run.NoErrors();
	}

	// a present left in the right lane is missed: the big present pays less and the run is not won
	[Fact]
	public void D6_MissedPresentsLowerTheAwardAndLoseTheRun()
	{
		PlayerSettings s = Scene.Veteran();
		Run run = Run.Build("BlackpoolCentre", setup: r =>
		{
			r.Event("BlackpoolCentre", LevelType.PickupOrCheckpoint);
			r.Main.forcePresent = true;
			// Fifteen trail items lie on the path, and the `more` trail places one more off it.
			// The player never swipes, so that present is run past.
			r.Trail<rcPresentTrail>(r.PresentPatterns, 15, more: r.Trail<rcPresentTrail>(null, 1, 0.3f, 0.5f, 3f));
		});

		// The award is paid even when the run is lost, so waiting for any award waits for the
		// judging. Catching 14 of 15 pays 10 snowflakes instead of the 20 paid for all 15, and no
		// win is counted.
		Assert.True(run.Until(() => s.PresentsSnowflakesEarnedThisTurn > 0));
		Assert.Equal(10, s.TotalSnowflakeCount);
		Assert.Equal("14/15", run.Hud.presentsDisplay.text.text);
		Assert.Equal(0, s.TotalPresentPickupWins);
		run.NoErrors();
	}

	// ---- D7 low checkpoint course ----
	[Fact]
	public void D7_LowCheckpointCourseFlyingThroughEveryHoopWins()
	{
		// in a player's first games the snowdog lesson is still to come: the tutorial layer stays loaded
		PlayerSettings s = Scene.Veteran(p => p.SnowdogTutorialCompleted = false);
		Run run = Run.Build("Midlands", setup: r =>
		{
			r.Event("Midlands", LevelType.PickupOrCheckpoint);
			r.Main.forceCheckpoint = true;
			// Ten hoops on the path, matching the 0/10 that the checkpoints display starts at.
			r.Trail<rcCheckpointTrail>(r.CheckpointPatternsLow, 10);
			Host.SetScene("Tutorial_Baked", TutorialScene);
		});

		Assert.True(run.Until(() => run.Hud.checkpointsDisplay.gameObject.activeSelf));
		Assert.IsType<rcLevelControllerCheckpointLow>(run.Main.CurrentLevelController);
		Assert.Equal("0/10", run.Hud.checkpointsDisplay.text.text);
		// Waiting for the first course win waits until the course has been judged.
		Assert.True(run.Until(() => s.TotalCheckpointCourseWins == 1));

		Assert.Equal("10/10", run.Hud.checkpointsDisplay.text.text);
		// A won course counts as both done and won. The failing test below counts a done course
		// with no win.
		Assert.Equal(1, s.TotalCheckpointCourseDone);
		// A won low course pays 25 snowflakes, and the fresh total holds exactly that.
		Assert.Equal(25, s.CheckpointSnowflakesEarnedThisTurn);
		Assert.Equal(25, s.TotalSnowflakeCount);
		// The metrics event names the course type and carries PASS or FAIL as its value.
		Assert.Contains(KISSmetricsAPI.Events, e => e.name == "Finished Checkpoint Low" && e.value == "PASS");
		Assert.True(run.Until(() => run.Main.CurrentLevelController.GetType() == typeof(rcLevelControllerLowLevel)));
		Assert.False(run.Hud.checkpointsDisplay.gameObject.activeSelf);
		// the first course shows its lesson, which ends after the course
		Assert.True(run.Until(() => s.CheckpointTutorialCompleted, 5));
		run.NoErrors();
	}

	// the player stays in the centre lane and misses a hoop on the right: the course fails and the hoops left fly away
	[Fact]
	public void D7_MissingAHoopFailsTheCourseAndSendsTheRestAway()
	{
		PlayerSettings s = Scene.Veteran();
		Run run = Run.Build("Midlands", setup: r =>
		{
			r.Event("Midlands", LevelType.PickupOrCheckpoint);
			r.Main.forceCheckpoint = true;
			// Nine hoops lie on the player's path, and the `more` trail adds one off it that the
			// player in the centre lane misses.
			r.Trail<rcCheckpointTrail>(r.CheckpointPatternsLow, 9, more: r.Trail<rcCheckpointTrail>(null, 1, 0.3f, 0.4f, 3f));
		});

		// A failed course is still counted as done, so this wait ends once the course has been
		// judged.
		Assert.True(run.Until(() => s.TotalCheckpointCourseDone == 1));
		// The hoops not yet collected are the ones still ahead of the player when the course
		// failed.
		rcCheckpointLow[] left = UnityEngine.Object.FindObjectsOfType(typeof(rcCheckpointLow)).Cast<rcCheckpointLow>().Where(h => !h.collected).ToArray();
		Assert.NotEmpty(left);
		// Their colliders are turned off, so these hoops can no longer be flown through and
		// counted.
		Assert.All(left, h => Assert.False(h.GetComponent<Collider>().enabled));
		// Reading the first left hoop's height before and after half a second shows the hoops
		// moving upward.
		float y = left[0].transform.position.y;
		run.Seconds(0.5f);
		Assert.True(left[0].transform.position.y > y);
		Assert.Equal(0, s.TotalCheckpointCourseWins);
		// A lost course pays nothing, so the fresh total stays 0.
		Assert.Equal(0, s.TotalSnowflakeCount);
		Assert.Contains(KISSmetricsAPI.Events, e => e.name == "Finished Checkpoint Low" && e.value == "FAIL");
		run.NoErrors();
	}

	// ---- D8 high checkpoint course ----
	[Fact]
	public void D8_HighCheckpointCourseOverTheAngelOfTheNorthIsFlownAfterTheTakeOff()
	{
		PlayerSettings s = Scene.Veteran();
		// The checkpoint lesson is marked done on the profile before the run is built.
		s.CheckpointTutorialCompleted = true;
		Run run = Run.Build("Northumberland", setup: r =>
		{
			r.Event("Northumberland", LevelType.RaceOrCheckpoint, "High");
			r.Main.forceCheckpoint = true;
			// Trail returns the trail it laid, and that trail is flagged isHigh for the high
			// course.
			r.Trail<rcCheckpointTrail>(r.CheckpointPatternsHigh, 6, 0.3f, 0.7f).isHigh = true;
		});

		// The high course is reached through a transition and then the vista, so the waits come in
		// that order before the controller and the display are checked.
		Assert.True(run.Until(() => run.Main.DoingTransition));
		Assert.True(run.Until(() => run.Main.InVista));
		Assert.IsType<rcLevelControllerCheckpointHigh>(run.Main.CurrentLevelController);
		Assert.True(run.Hud.checkpointsDisplay.gameObject.activeSelf);
		// After the take-off the player's spline hangs under a High_s_ object, so the player is on
		// the high level's track.
		Assert.StartsWith("High_s_", run.Player.spline.transform.parent.name);
		Assert.True(run.Until(() => s.TotalCheckpointCourseWins == 1));

		Assert.Equal("6/6", run.Hud.checkpointsDisplay.text.text);
		Assert.Equal(1, s.HasWonAngelOfTheNorth);
		Assert.Equal(25, s.CheckpointSnowflakesEarnedThisTurn);
		Assert.Equal(25, s.TotalSnowflakeCount);
		// InVista is already false once the win is counted, because winning ends the vista.
		Assert.False(run.Main.InVista);
		Assert.Contains(KISSmetricsAPI.Events, e => e.name == "Finished Checkpoint High" && e.value == "PASS");
		// The closing message can come some time after the win, so this wait is longer than the
		// others.
		Assert.True(run.Until(() => run.Shown.Contains("Every checkpoint cleared!"), 10));
		run.NoErrors();
	}

	// the hoop layouts come back from the pool: a second course in the game is won on its own hoops
	[Fact]
	public void D8_ASecondHighCourseInOneGameIsJudgedOnItsOwnHoops()
	{
		PlayerSettings s = Scene.Veteran();
		s.CheckpointTutorialCompleted = true;
		Run run = Run.Build("Northumberland", setup: r =>
		{
			r.Event("Northumberland", LevelType.RaceOrCheckpoint, "High");
			// Two high events in a row give two high courses in one game.
			r.Event("NewcastleSouth", LevelType.RaceOrCheckpoint, "High");
			r.Main.forceCheckpoint = true;
			// Each course has six hoops. The hoop layouts return to the pool and are used again
			// for the second course.
			r.Trail<rcCheckpointTrail>(r.CheckpointPatternsHigh, 6, 0.3f, 0.7f).isHigh = true;
			// a course long enough for the landing that starts when 0.81 of it is flown
			Host.SetScene("High_Baked", () => Run.LevelScene("High", LevelSectionManager.SectionType.HIGH, 1000f));
		});

		// The second course is only done after a landing and a new take-off, so both waits are
		// longer than the others.
		Assert.True(run.Until(() => s.TotalCheckpointCourseWins == 1, 60));
		Assert.True(run.Until(() => s.TotalCheckpointCourseDone == 2, 90));
		// Both done courses are wins, so the second course was judged on its own six hoops and not
		// on state left over from the first.
		Assert.Equal(2, s.TotalCheckpointCourseWins);
		// The display shows the second course's own six of six.
		Assert.Equal("6/6", run.Hud.checkpointsDisplay.text.text);
		run.NoErrors();
	}

	// ---- D9 race ----
	[Fact]
	public void D9_RaceOverTheNorthSeaIsWonByCatchingTheOtherSnowmanWithEverySpeedUp()
	{
		PlayerSettings s = Scene.Veteran();
		// NorthSeaRace builds the race and returns once the vista is reached. Both speed-ups here
		// lie on the player's path.
		Run run = NorthSeaRace(s, r => r.Trail<rcPowerupTrail>(r.RacePatterns, 2, 0.3f, 0.5f));

		Assert.IsType<rcLevelControllerRace>(run.Main.CurrentLevelController);
		// timeM places each racer along the track. At the start the other snowman is more than 30
		// ahead.
		float lead = run.Race.botFollower.timeM - run.Player.timeM;
		Assert.True(lead > 30);
		Assert.True(run.Until(() => s.TotalRaceWins == 1));

		// After the win the gap has closed to under 3, which is what catching means here.
		Assert.True(run.Race.botFollower.timeM - run.Player.timeM < 3);
		Assert.Equal(1, s.TotalRaceDone);
		Assert.Equal(1, s.HasWonTagNorthSea);
		// A won race pays 25 snowflakes, the whole of the fresh total.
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
		PlayerSettings s = Scene.Veteran();
		// One speed-up lies on the path, and the `more` trail places the second one in the right
		// lane, where the player does not go.
		Run run = NorthSeaRace(s, r => r.Trail<rcPowerupTrail>(r.RacePatterns, 1, 0.3f, 0.4f, more: r.Trail<rcPowerupTrail>(null, 1, 0.45f, 0.55f, 4f)));

		Assert.True(run.Until(() => s.TotalRaceDone == 1));
		Assert.Equal(0, s.TotalRaceWins);
		// When the race is judged the gap is still above 3, the opposite of the win's check.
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
		PlayerSettings s = Scene.Veteran();
		// The vista event lasts 4 seconds, and the Run scene is the streamed level. Even so, the
		// flight below is timed at about ten seconds.
		Run run = Run.Build("Midlands", setup: r => r.Event("Midlands", LevelType.Vista, "High").durationSecs = 4, streamed: "Run");
		run.Seconds(2);
		// The count is changed in memory just before the transition. Load reads the profile back
		// after it, so a 7 that survives shows the transition saved the profile.
		s.TotalBarrelRolls = 7;

		Assert.True(run.Until(() => run.Main.DoingTransition));
		run.Seconds(0.5f);
		ProfileManager.Instance().Load();
		Assert.Equal(7, s.TotalBarrelRolls);
		Assert.True(run.Until(() => run.Main.CurrentLevelController is rcLevelControllerHighLevel));
		// Timing starts when the high-level controller takes over, before the dragger is turned
		// on.
		float start = Time.time;
		Assert.True(run.Until(() => run.Dragger.isEnabled));
		Assert.StartsWith("High_s_", run.Player.spline.transform.parent.name);
		// Once the speed reaches 20 it stays there. The second check, 1.5 seconds later, shows the
		// flight is at a flat speed and not still speeding up.
		Assert.True(run.Until(() => run.Player.speedM == 20f));
		run.Seconds(1.5f);
		Assert.Equal(20f, run.Player.speedM);

		Assert.True(run.Until(() => run.Main.CurrentLevelController.HasFinished(run.Player)));
		// The flight lasts from the controller change to HasFinished: about ten seconds, with a
		// small margin either side.
		Assert.InRange(Time.time - start, 9.9f, 10.2f);
		// The return is only complete when the low-level controller is back and the transition has
		// ended. After that the spline is the Run scene's again.
		Assert.True(run.Until(() => run.Main.CurrentLevelController.GetType() == typeof(rcLevelControllerLowLevel) && !run.Main.DoingTransition));
		Assert.StartsWith("Run_s_", run.Player.spline.transform.parent.name);
		run.NoErrors();
	}

	// ---- D11 tutorials ----
	// a first run loads Tutorial_Baked with the running level; the running tutorial asks for a swipe, praises it and moves on
	[Fact]
	public void D11_AFirstRunTeachesTheSwipeAndThenTheSnowflakes()
	{
		// A fresh profile has no lessons done, unlike Veteran, so the swipe lesson starts and
		// Tutorial_Baked must be available.
		PlayerSettings s = Scene.Profile();
		Run run = Run.Build("Hastings", setup: r => Host.SetScene("Tutorial_Baked", TutorialScene));

		Assert.True(run.Until(() => run.Shown.Contains("Swipe to move!")));
		Assert.IsType<rcSnowmanTutorialManagerImpl>(rcObjectMgr.snowmanTutorialManager);
		// While the swipe lesson runs, both obstacles and track snowflakes are held back.
		Assert.True(s.TutorialBlockingObstacleSpawning && s.TutorialBlockingTrackSnowflakesSpawning);
		Assert.True(GameObject.Find("screen01_swipeToMove").activeSelf);
		// Two seconds with no input leave the lesson incomplete, so it does not complete on its
		// own.
		run.Seconds(2);
		Assert.False(s.SwipeTutorialCompleted);

		// A swipe of 200 moves the player one lane to the right of the centre.
		run.Swipe(200);

		Assert.True(run.Until(() => s.SwipeTutorialCompleted, 5));
		Assert.Equal(rcMovementSystem.horizontalPosition.right, run.Dragger.GetLane());
		// The praise is picked from this set, so any one of these texts passes.
		Assert.Contains(run.Shown, t => new[] { "Well done!", "Great!", "Brilliant!", "Nice one!", "Super!" }.Contains(t));
		Assert.True(run.Until(() => run.Shown.Contains("Aim for the snowflakes!"), 10));
		// The snowflakes lesson lets track snowflakes through but still holds obstacles back. The
		// running lesson as a whole is not done yet.
		Assert.False(s.TutorialBlockingTrackSnowflakesSpawning);
		Assert.True(s.TutorialBlockingObstacleSpawning);
		Assert.False(s.RunningTutorialCompleted);
		run.NoErrors();
	}

	// ---- D12 challenges ----
	[Fact]
	public void D12_WinningTheCheckpointCourseCompletesTheSavedChallengeAndPaysItsReward()
	{
		PlayerSettings s = Scene.Veteran();
		// The saved challenges are set before the build, so the manager starts with these three in
		// this order, one of each length.
		s.CurrentChallenges.Add(new PlayerSettings.ChallengeInfo(Challenge.WIN_X_CHECKPOINT_COURSES, 0, Length.SHORT));
		s.CurrentChallenges.Add(new PlayerSettings.ChallengeInfo(Challenge.USE_X_TICKETS, 0, Length.MEDIUM));
		s.CurrentChallenges.Add(new PlayerSettings.ChallengeInfo(Challenge.FLY_X_TIMES, 0, Length.LONG));
		Run run = Run.Build("Midlands", setup: r => { r.Event("Midlands", LevelType.PickupOrCheckpoint); r.Main.forceCheckpoint = true; r.Trail<rcCheckpointTrail>(r.CheckpointPatternsLow, 10); });
		run.Seconds(1);
		// The array holds the manager's own challenge objects, which the test keeps reading after
		// they change.
		rcBaseChallenge[] challenges = run.Challenges.CurrentChallenges.ToArray();
		Assert.Equal(new[] { Challenge.WIN_X_CHECKPOINT_COURSES, Challenge.USE_X_TICKETS, Challenge.FLY_X_TIMES }, challenges.Select(c => c.ChallengeType));
		Assert.Equal(0f, challenges[0].GetRealProgress());
		// The title is kept so it can be compared with the description once the challenge is
		// complete.
		string title = challenges[0].Title;

		Assert.True(run.Until(() => s.TotalCompletedChallenges == 1));
		Assert.Equal(1, s.TotalCheckpointCourseWins);
		Assert.Equal(1f, challenges[0].GetShownProgress());
		Assert.True(run.Challenges.IsChallengeComplete(0));
		Assert.False(run.Challenges.IsChallengeComplete(1));
		// The course pays 25, and the completed challenge pays 50 more.
		Assert.Equal(25 + 50, s.TotalSnowflakeCount);
		Assert.Equal("Challenge complete!", challenges[0].Title);
		Assert.Equal(title, challenges[0].Description);
		Assert.True(run.Until(() => run.Shown.Contains("Challenge complete!"), 10));
		// Two more seconds change neither count, so the completion and its reward are not
		// repeated.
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
		// A fresh profile has no saved challenges. After one frame it has the three defaults, one
		// of each length in order.
		Host.Frame();

		Assert.Equal(new[] { Challenge.TRAVEL_TO_X_LOCATION, Challenge.USE_X_TICKETS, Challenge.JUMP_ABOVE_X_OBSTACLES_TOTAL }, run.Challenges.CurrentChallenges.Select(c => c.ChallengeType));
		Assert.Equal(new[] { Length.SHORT, Length.MEDIUM, Length.LONG }, s.CurrentChallenges.Select(c => c.challengeLength));
		// The first title is formed from the challenge type and the place name, as given here.
		Assert.Equal("missing: TRAVEL_TO_X_LOCATION Home Counties", run.Challenges.CurrentChallenges[0].Title);
		Assert.Equal(0f, run.Challenges.CurrentChallenges[0].GetRealProgress());
	}

	// rcReachTargetChallenge over a player counter: progress runs from the start to start + target, complete at the end
	[Theory]
	[InlineData(10, 0.5f, false)]
	[InlineData(20, 1f, true)]
	public void D12_ChallengeProgressIsTheFractionOfTheTargetReached(int jumps, float progress, bool complete)
	{
		PlayerSettings s = Scene.Profile();
		rcChallengeManager manager = Scene.Add<rcChallengeManager>("ChallengeManager", c => c.challengeDetails = Run.Details());
		// The challenge is created on a bare manager that uses the run's challenge details.
		rcBaseChallenge challenge = manager.CreateChallenge(Challenge.JUMP_ABOVE_X_OBSTACLES_TOTAL, 5, Length.LONG, false);

		// The counter is set after the challenge is created, so the progress comes from the
		// counter changing under it.
		s.TotalJumps = jumps;

		Assert.Equal(progress, challenge.GetRealProgress(), 3);
		// Shown progress stays at 0 until Update moves it to the real value, so the display trails
		// the counter by one update.
		Assert.Equal(0f, challenge.GetShownProgress());
		Assert.Equal(complete, challenge.IsComplete());
		challenge.Update();
		Assert.Equal(progress, challenge.GetShownProgress(), 3);
		// The tracked value is the raw counter, not the fraction.
		Assert.Equal(jumps, challenge.GetTrackValue());
	}

	[Fact]
	public void D12_ANewRunningTotalChallengeCountsFromTheCurrentTotalAndSetCompletedReachesItsEnd()
	{
		PlayerSettings s = Scene.Profile();
		s.TotalJumps = 40;
		rcChallengeManager manager = Scene.Add<rcChallengeManager>("ChallengeManager", c => c.challengeDetails = Run.Details());
		rcBaseChallenge challenge = manager.CreateChallenge(Challenge.JUMP_ABOVE_X_OBSTACLES_TOTAL, 0, Length.MEDIUM, true);

		// With the last argument true, the challenge starts from the current total of 40.
		Assert.Equal(40, challenge.StartingValue);
		Assert.False(challenge.IsComplete());
		// SetCompleted raises the counter to the challenge's end. For this medium challenge that
		// is 40 + 3, so the count is 43.
		challenge.SetCompleted();
		Assert.Equal(43, s.TotalJumps);
		Assert.True(challenge.IsComplete());
		// With these details no barrel-roll challenge can be created, and CreateChallenge returns
		// null.
		Assert.Null(manager.CreateChallenge(Challenge.PERFORM_X_BARREL_ROLLS_TOTAL, 0, Length.SHORT, true));
	}

	// a saved challenge that is already complete is not kept: Init draws a different one for its slot
	[Fact]
	public void D12_ASavedChallengeAlreadyCompleteIsReplacedAtStart()
	{
		PlayerSettings s = Scene.Profile();
		// Four course wins are on the profile before the saved challenge is read, which is enough
		// to count it as complete.
		s.TotalCheckpointCourseWins = 4;
		s.CurrentChallenges.Add(new PlayerSettings.ChallengeInfo(Challenge.WIN_X_CHECKPOINT_COURSES, 3, Length.SHORT));
		rcChallengeManager manager = Scene.Add<rcChallengeManager>("ChallengeManager", c => { c.challengeDetails = Run.Details(); c.numActiveChallenges = 1; });

		// Init(false) reads the saved list. The complete entry is dropped, and a new challenge is
		// drawn for its slot.
		manager.Init(false);

		rcBaseChallenge challenge = manager.CurrentChallenges.Single();
		Assert.NotEqual(Challenge.WIN_X_CHECKPOINT_COURSES, challenge.ChallengeType);
		Assert.False(challenge.IsComplete());
	}

	// ---- D13 achievements ----
	[Fact]
	public void D13_WinningThePresentsRunOverTheArcticCircleUnlocksTheAchievementOnGooglePlay()
	{
		PlayerSettings s = Scene.Veteran();
		// The test user is signed in before the managers start, so the services can receive
		// unlocks.
		PlayGameServices.signInTestUser("Ann");
		Run run = Run.Build("ArcticCircle", setup: r => { r.Event("ArcticCircle", LevelType.PickupOrCheckpoint); r.Main.forcePresent = true; r.Trail<rcPresentTrail>(r.PresentPatterns, 16); }, streamed: "Run");
		// The second entry needs 100 completed challenges, so it stays incomplete through this
		// run.
		rcAchievementManager achievements = Achievements((Achievement.WIN_PRESENT_RUN_OVER_ARCTIR_CIRCLE, 1, "ach_arctic"), (Achievement.COMPLETE_100_CHALLENGES, 100, "ach_100"));
		run.Seconds(2);
		// Nothing is complete before the run, so the count of 1 below comes from the win.
		Assert.Equal(0, achievements.GetNbCompleteAchievements());

		Assert.True(run.Until(() => s.HasWonPresentsRunInArcticCircle == 1));
		// The count and the reported flag are checked together: the achievement is both complete
		// and reported to the game services.
		Assert.True(run.Until(() => achievements.GetNbCompleteAchievements() == 1 && achievements.AchievementCompletedDictionary.Values.Count(v => v) == 1, 5));
		run.Seconds(1);
		// Only the arctic achievement appears in the services' list.
		Assert.Equal(new[] { "ach_arctic" }, PlayGameServices.getAllAchievementMetadata().Select(a => a.achievementId));
		Assert.Contains(KISSmetricsAPI.Events, e => e.name == "Achievement Complete");
		Assert.True(run.Until(() => run.Shown.Contains("Achievement unlocked!"), 10));
		// The unlock message is shown on its own and is not written into any achievement's title,
		// unlike the challenge title in D12.
		Assert.DoesNotContain(achievements.Achievements, a => a.Title == "Achievement unlocked!");
		run.NoErrors();
	}

	// earned while nobody is signed in: nothing is reported then; the next sign-in reports it (ReconsileOfflineAchievements)
	[Fact]
	public void D13_AnAchievementEarnedOfflineIsReportedAtTheNextSignIn()
	{
		PlayerSettings s = Scene.Profile();
		// The manager is started as the helper does, but with no one signed in.
		rcAchievementManager achievements = Achievements((Achievement.SEND_CHRISTMAS_CARD_TWITTER, 1, "ach_card"));
		Host.RunFrames(3);
		s.TotalTwitterCardSent = 1;
		Host.RunFrames(3);
		// The entry counts as complete, but its reported flag stays false while no one is signed
		// in.
		Assert.Equal(1, achievements.GetNbCompleteAchievements());
		Assert.False(achievements.AchievementCompletedDictionary.Values.Single());

		PlayGameServices.signInTestUser("Ann");
		// Signing in on its own reports nothing. The Init and Login below do the reconciling.
		Assert.Empty(PlayGameServices.getAllAchievementMetadata());
		rcObjectMgr.gameServicesManager.GameServicesManager.Init();
		rcObjectMgr.gameServicesManager.GameServicesManager.Login();
		Host.RunFrames(3);

		Assert.True(s.LoggedIntoGameservices);
		Assert.Equal(new[] { "ach_card" }, PlayGameServices.getAllAchievementMetadata().Select(a => a.achievementId));
		// Once reported, the entry's flag turns true.
		Assert.True(achievements.AchievementCompletedDictionary.Values.Single());
	}

	// unlocked on another device: the sign-in's achievement list completes it here too, its counter set to the target
	[Fact]
	public void D13_AnAchievementUnlockedElsewhereIsAwardedLocallyAtSignIn()
	{
		PlayerSettings s = Scene.Profile();
		rcAchievementManager achievements = Achievements((Achievement.COMPLETE_100_CHALLENGES, 100, "ach_100"), (Achievement.USE_A_TICKET_TO_LONDON, 1, "ach_london"));
		Host.RunFrames(2);
		PlayGameServices.signInTestUser("Ann");
		// The unlock is made only on the services side, as if it had come from another device.
		PlayGameServices.unlockAchievement("ach_100", true);

		rcObjectMgr.gameServicesManager.GameServicesManager.Init();
		rcObjectMgr.gameServicesManager.GameServicesManager.Login();
		Host.RunFrames(6);

		// The counter is set to the entry's target of 100. The London entry was not unlocked
		// there, so it stays 0.
		Assert.Equal(100, s.TotalCompletedChallenges);
		Assert.Equal(0, s.HasUsedTicketToLondon);
		Assert.Equal(1, achievements.GetNbCompleteAchievements());
		// Awarding from the sign-in list records no metrics events.
		Assert.Empty(KISSmetricsAPI.Events);
	}

	// ---- D14 end of game ----
	[Fact]
	public void D14_EndingTheGameRecordsTheRunAndSavesTheProfile()
	{
		PlayerSettings s = Scene.Veteran();
		// A best of 10 is below this run's 25 snowflakes, so ending the game raises it.
		s.BestSnowflakesCollected = 10;
		Run run = Run.Build("Midlands", setup: r => { r.Event("Midlands", LevelType.PickupOrCheckpoint); r.Main.forceCheckpoint = true; r.Trail<rcCheckpointTrail>(r.CheckpointPatternsLow, 10); });
		Assert.True(run.Until(() => run.Hud.checkpointsDisplay.gameObject.activeSelf));
		Assert.True(run.Until(() => s.TotalCheckpointCourseWins == 1));
		// The course's events are cleared, so the checks below only see what EndGame records.
		run.Seconds(0.5f);
		KISSmetricsAPI.Events.Clear();

		run.Main.EndGame(true);

		Assert.False(run.Hud.checkpointsDisplay.gameObject.activeSelf);
		Assert.Equal(1, s.TotalGamesPlayed);
		Assert.True(s.HasPlayedFirstGameOfSession);
		// The new best is this game's 25 snowflakes from the won course.
		Assert.Equal(25, s.BestSnowflakesCollected);
		Assert.Contains(KISSmetricsAPI.Events, e => e.name == "Total Time Played");
		Assert.Contains(KISSmetricsAPI.Events, e => e.property == "Checkpoints");
		Assert.Contains(KISSmetricsAPI.Events, e => e.name == "Level Crashed On" && e.value == run.Main.CurrentLevel.levelName);
		// The count is zeroed in memory and then reloaded. Getting 1 back shows EndGame saved the
		// profile.
		s.TotalGamesPlayed = 0;
		ProfileManager.Instance().Load();
		Assert.Equal(1, s.TotalGamesPlayed);
		run.NoErrors();
	}

	#region scene
	// the race after the North Sea, its lesson already seen, flown until the take-off is over; speedUps: places the race layout
	static Run NorthSeaRace(PlayerSettings s, Action<Run> speedUps)
	{
		// The race lesson is marked done, so the race starts without it.
		s.RaceTutorialCompleted = true;
		Run run = Run.Build("NorthSea", setup: r =>
		{
			r.Event("NorthSea", LevelType.RaceOrCheckpoint, "High");
			r.Main.forceRace = true;
			speedUps(r);
		});
		// The run is returned once the vista is reached, and by then the race controller is
		// current.
		Assert.True(run.Until(() => run.Main.InVista));
		return run;
	}

	// Tutorial_Baked: Layer_Tutorial holding the tutorial manager and its lessons (their screens blank objects)
	static void TutorialScene()
	{
		GameObject layer = new GameObject("Layer_Tutorial");
		rcSnowmanTutorialManagerImpl impl = Scene.Child(layer, "TutorialManager").AddComponent<rcSnowmanTutorialManagerImpl>();
		// Lesson puts a lesson on its own child and fills its art with Blank before pointing it at
		// the manager.
		T Lesson<T>(string name) where T : rcTutorial { T t = Blank(Scene.Child(layer, name).AddComponent<T>()); t.tutorialManager = impl; return t; }
		impl.jumpTutorial = Lesson<rcJumpTutorial>("Jump");
		impl.runningTutorial = Lesson<rcRunningTutorial>("Running");
		// The running lesson refers to the jump lesson, so the jump lesson is made first.
		impl.runningTutorial.jumpTutorial = impl.jumpTutorial;
		impl.presentsTutorial = Lesson<rcPresentsTutorial>("Presents");
		impl.presentsTutorial.stringKey = "TUT_COLLECT_PRESENTS";
		impl.checkpointHighTutorial = Lesson<rcCheckpointTutorial>("CheckpointHigh");
		impl.checkpointLowTutorial = Lesson<rcCheckpointTutorial>("CheckpointLow");
		// Both hoop lessons share one text key. The presents lesson has its own key, and D6 checks
		// its text.
		impl.checkpointHighTutorial.stringKey = impl.checkpointLowTutorial.stringKey = "TUT_FLY_THROUGH_HOOPS";
		impl.raceTutorial = Lesson<rcRaceTutorial>("Race");
		impl.motorbikeTutorial = Lesson<rcMotorbikeTutorial>("Motorbike");
		impl.snowdogTutorial = Lesson<rcSnowdogTutorial>("Snowdog");
	}

	// a lesson's art: every unset GameObject, TextMesh and HUD-part field gets a blank child object
	static T Blank<T>(T c) where T : Component
	{
		// GetFields with no flags returns public fields, static ones included, hence the IsStatic
		// check. Fields that are already set are left as they are.
		foreach (var f in c.GetType().GetFields())
		{
			if (f.IsStatic || f.GetValue(c) != null) continue;
			Type t = f.FieldType;
			// A GameObject field gets a child named after the field, and a TextMesh field gets a
			// text.
			if (t == typeof(GameObject)) f.SetValue(c, Scene.Child(c.gameObject, f.Name));
			else if (t == typeof(TextMesh)) f.SetValue(c, Scene.Text(c, f.Name));
			else if (t.Name.StartsWith("rcHud") && !t.IsAbstract)
			{
				Component part = Scene.Child(c, f.Name).AddComponent(t);
				// A texture part gets a 1x1 texture so that it is not left without one.
				if (part is rcHudTexture) ((rcHudTexture)part).m_Texture = new Texture2D(1, 1);
				f.SetValue(c, part);
			}
		}
		return c;
	}

	// the AchievementManager system prefab with these entries, started as the home screen starts it together with the game services
	static rcAchievementManager Achievements(params (Achievement type, int target, string id)[] entries)
	{
		// A prefab holds the given entries; each entry's type name becomes its title and its
		// Google Play id comes from the entry.
		GameObject prefab = Host.Prefab("AchievementManager");
		prefab.AddComponent<rcAchievementManager>().achievementDetails = entries.Select(e => new rcAchievementManager.AchievementDetails
		{
			achievementType = e.type, target = e.target, displayTitle = e.type.ToString(), displayDescription = "",
			gameServicesID = new rcAchievementManager.AchievementDetails.AchievementGameServicesID { idGooglePlay = e.id }
		}).ToList();
		// The prefab is registered before Go, so the entries are in place when the managers start.
		Host.RegisterResource("SystemPrefabs/AchievementManager", prefab);
		rcObjectMgr.gameServicesManager.Go();
		rcObjectMgr.achievementManager.Go();
		// Init and Login run as the home screen runs them. Reports then go to whoever is signed in
		// at that moment.
		rcObjectMgr.gameServicesManager.GameServicesManager.Init();
		rcObjectMgr.gameServicesManager.GameServicesManager.Login();
		return rcObjectMgr.achievementManager;
	}
	#endregion
}
