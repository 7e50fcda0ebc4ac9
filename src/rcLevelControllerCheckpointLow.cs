/*
 * Runs the low-altitude hoop course. Hoops ask to be placed through RegisterCheckpoint until the
 * wanted count for the difficulty is reached, and then the last one is swapped for a gold hoop.
 * Placed hoops sit in checkpointList keyed by their z position, so each frame ManualUpdate checks
 * only the nearest one. Passing that hoop uncollected loses the course, and emptying the list wins
 * it. PrepareLevel resets the result flags, GetReady picks the count and award and schedules a
 * hint, and ManualEnd clears the list, returns the gold hoop and resumes the game timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class rcLevelControllerCheckpointLow : rcLevelControllerLowLevel 
{
	public GameObject playerSnowman = null;

	private int checkpointsPlaced = 0;
	private int checkpointsCollected = 0;
	private bool placedAllSections = false;
	private GameObject goldCheckpointObj = null;

	public int maxDuration = 0;
	private int wantedNumCheckpoints = 0;
	private int award = 0;

	/// <summary>
	/// Keyed by world z, so the first entry is the nearest hoop and the last is the farthest. Two
	/// hoops at the same z share one entry.
	/// </summary>
	private SortedDictionary<float, rcCheckpointLow> checkpointList = new SortedDictionary<float, rcCheckpointLow>();

	private static rcLevelControllerCheckpointLow s_Instance = null;

	private bool missedACheckpoint = false;
	private bool snowflakesAwarded = false;
	public float CheckpointFlyAwayDistance = 20.0f;
	public float CheckpointFlyAwayRate = 0.8f;

	private int nextNoteIndex = 1;

	public static rcLevelControllerCheckpointLow GetInstance()
	{
		return s_Instance;
	}
	
	public static void ClearInstance()
	{
		s_Instance = null;
	}
	
	protected override void AwakeVirtual()
	{
		s_Instance = this;
	}

	#region Overrides Base
	protected override void StartVirtual ()
	{
		base.StartVirtual ();
	}

	public override void PrepareLevel(rcSplineFollower player)
	{
		missedACheckpoint = false;
		snowflakesAwarded = false;
		checkpointsCollected = 0;
	}

	public void ShowNotification()
	{
		rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_FLY_THROUGH_HOOPS", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);
	}

	public override void GetReady(int difficultyLevel)
	{
		placedAllSections = false;

		if(rcObjectMgr.playerSettings.TotalCheckpointCourseDone == 0)
		{
			// On the first course the difficulty drops by two within 1 to 5. A level of 3 becomes
			// 1, which gives 10 hoops and an award of 25.
			difficultyLevel = Mathf.Clamp(difficultyLevel - 2, 1, 5);																// Reduce the difficulty for the first course.
		}

		// Levels outside 1 to 7 leave wantedNumCheckpoints at its previous value.
		switch(difficultyLevel)
		{
		case 1:
		case 2:
			wantedNumCheckpoints = 10;
			break;
		case 3:
		case 4:
			wantedNumCheckpoints = 15;
			break;
		case 5:
		case 6: 
		case 7:
			wantedNumCheckpoints = 20;
			break;
		}

		award = difficultyLevel * 25;

		nextNoteIndex = 1;

		// The hint delay uses the main controller's difficulty, not the adjusted one. Level 1
		// waits 7 seconds, level 4 waits 4 and level 7 waits 1.
		float time = 7.0f - (6.0f * ((this.mainController.DifficultyLevel - 1) / 6.0f));
		Invoke ("ShowNotification", time);
	}
	
	public override bool NeedsTutorialsLoaded()
	{
		return !rcObjectMgr.playerSettings.CheckpointTutorialCompleted;
	}
	
	public override void ManualStart(rcSplineFollower player, int levelDurationSecs)
	{
		playerSnowman = player.gameObject;

		// The base is given maxDuration, not the levelDurationSecs argument.
		base.ManualStart(player, maxDuration);
		
		player.GetComponentInChildren<rcPlayerDragger> ().SetNewMovementBounds (new Vector2 (3, 2), 15f);

		rcCameraController.GetInstance ().cameraFocusAmount = 0.0f;
		
		hudController.checkpointsDisplay.gameObject.SetActive(true);
		
		ClearCheckpointsHud();

		rcObjectMgr.snowmanTutorialManager.StartCheckpointTutorial(false);
		
		timerStarted = false;
		mainController.GameTimer.PauseTimer ();
	}
	
	public override void ManualUpdate(rcSplineFollower player)
	{
		base.ManualUpdate(player);

		if (!snowflakesAwarded && checkpointList.Count > 0 && playerSnowman != null)
		{
			rcCheckpointLow checkpoint = null;
			foreach(rcCheckpointLow nextCheckpoint in checkpointList.Values)
			{
				//The list is sorted by position, so the first item is the one closest to the player.
				checkpoint = nextCheckpoint;
				break;
			}

			// A hoop is settled once the player is 3 units past it in z. A collected hoop leaves
			// the list, so the next hoop is checked on the following frame.
			if(playerSnowman.transform.position.z > checkpoint.transform.position.z + 3)
			{
				if(checkpoint.collected)
				{
					checkpointList.Remove(checkpoint.transform.position.z);
				}
				else
				{
					missedACheckpoint = true;
				}
			}
		}
		
		if(!snowflakesAwarded)
		{
			if(missedACheckpoint || debugSkip)
			{
				snowflakesAwarded = true;

				rcKISSMetrics.SendEventWithParams("Finished Checkpoint Low", "Finished Checkpoint Low", "FAIL");

				Invoke("EndResult", 5.0f);
			
				//Fly all the remaining checkpoints away
				rcObjectMgr.playerSettings.TotalCheckpointCourseDone++;
				
				// Marking all sections placed ends the level through HasFinished and makes later
				// registrations hide their hoops.
				placedAllSections = true;
				
				foreach(rcCheckpointLow checkpoint in checkpointList.Values)
				{
					checkpoint.StartFlyAway();
				}
			}
		}

		// A win is taken whenever the course is unsettled and no hoops remain in the list.
		if(!snowflakesAwarded && checkpointList.Count == 0)
		{
			snowflakesAwarded = true;

			rcKISSMetrics.SendEventWithParams("Finished Checkpoint Low", "Finished Checkpoint Low", "PASS");

			Invoke("EndResult", 5.0f);

			rcObjectMgr.eventMgr.Fire ("ID_Event_SFX_Success_Medium_2", rcAction.AudioType.SFX, true);
			
			mainController.SnowflakeAward(award, true, true, false);

			rcObjectMgr.playerSettings.CheckpointSnowflakesEarnedThisTurn += award;
			rcObjectMgr.playerSettings.TotalCheckpointCourseWins++;
			rcObjectMgr.playerSettings.TotalCheckpointCourseDone++;
		}
	}

	public void ClearCheckpointsHud()
	{
		hudController.checkpointsDisplay.SetPresentsNumber(checkpointsCollected, wantedNumCheckpoints);
	}

	public override void ManualEnd (rcSplineFollower player)
	{
		checkpointsPlaced = 0;
		checkpointList.Clear ();
		
		hudController.checkpointsDisplay.gameObject.SetActive(false);
		
		if(goldCheckpointObj != null)
		{
			mainController.objectCreater.ReturnObject(goldCheckpointObj);
			goldCheckpointObj = null;
		}

		timerStarted = true;
		mainController.GameTimer.playTimer ();
	}
	
	public bool RegisterCheckpoint(rcCheckpointLow checkpoint)
	{
		if(!placedAllSections)
		{
			// Every call counts toward the wanted total, even one whose z is already a key and so
			// is not stored.
			checkpointsPlaced++;

			if(!checkpointList.ContainsKey(checkpoint.transform.position.z))
			{
				checkpointList.Add (checkpoint.transform.position.z, checkpoint);
			}

			// At the wanted count the farthest hoop is replaced by a gold one with the same
			// position, scale and parent. Its key is removed and re-added under the gold hoop's z.
			if(checkpointsPlaced >= wantedNumCheckpoints)
			{
				placedAllSections = true;
				
				rcCheckpointLow last = checkpointList.Values.Last<rcCheckpointLow>();
				goldCheckpointObj = mainController.objectCreater.GetObjectFromPrefab (mainController.collectablePrefabs.checkpointLowFinalPrefabs[0]);
				
				rcCheckpointLow target = goldCheckpointObj.GetComponent<rcCheckpointLow>();
				target.transform.position = last.transform.position;
				target.Initialise();
				target.transform.localScale = last.transform.localScale;
				target.transform.parent = last.transform.parent;
				checkpointList.Remove (last.transform.position.z);
				checkpointList.Add (target.transform.position.z, target);
				last.gameObject.SetActive (false);
			}
		}
		else
		{
			// Hoops that arrive after placement is done, or after a loss, are hidden.
			checkpoint.gameObject.SetActive(false);
		}

		return true;
	}

	public void CheckpointCollected()
	{
		checkpointsCollected++;

		hudController.checkpointsDisplay.SetPresentsNumber(checkpointsCollected, wantedNumCheckpoints);

		int index = nextNoteIndex;
		nextNoteIndex = UnityEngine.Random.Range (1, 5);
		
		// The last six pickups play sounds 1 to 6 in turn. With 10 wanted, the 5th gives 6 - 5 =
		// 1; earlier pickups use the random note from 1 to 4.
		if(checkpointsCollected >= wantedNumCheckpoints - 5)
		{
			int presentNum = 6 - (wantedNumCheckpoints - checkpointsCollected);
			rcObjectMgr.eventMgr.Fire ("ID_Event_SFX_Checkpoint_" + presentNum, rcAction.AudioType.SFX, true);
		}
		else
		{
			rcObjectMgr.eventMgr.Fire ("ID_Event_SFX_Checkpoint_" + index, rcAction.AudioType.SFX, true);
		}
	}

	public override bool HasFinished(rcSplineFollower player)
	{
		// Finishes as soon as every hoop is placed or the course is lost, not when the player
		// reaches the last hoop.
		return placedAllSections;
	}
	protected void EndResult()
	{

	}
	
	public override bool IsHigh()
	{
		return false;
	}
	#endregion
}
