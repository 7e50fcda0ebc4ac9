/*
 * Trail of checkpoint items along a spline. Initialise spawns high or low checkpoint prefabs
 * through RespawnItems; low ones are registered with the low checkpoint controller through
 * OnLowCheckpointCreate, and high ones are gathered into pickups by GetScriptReference. For a high
 * trail, Update judges the run while the snowman follows this trail's spline: passing an
 * uncollected checkpoint loses, and collecting all of them wins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcCheckpointTrail : rcItemTrail
{
	public enum GameStatus
	{
		ongoing,
		won,
		lost,
	}
	
	rcSnowmanController snowmanController;
	public GameStatus status;
	
	/// <summary>
	/// Starts at 1; once DissolveCubes lowers it, DissolveRemainingCubes cannot start another run.
	/// </summary>
	private float deathCountdown = 1.0f;
		
	private List<rcCheckpointHigh> pickups;
	public List<rcCheckpointHigh> Pickups
	{
		get { return pickups; }
	}
	
	private static rcLevelControllerCheckpointLow checkPointLowController = null;
	
	public bool isHigh = false;
		
	void Start()
	{
		status = GameStatus.ongoing;
		snowmanController = rcSnowmanController.GetInstance();
	}
	
	void Update()
	{
		// initialised keeps Update from reading pickups before Initialise has filled it.
		if(isHigh && initialised && snowmanController.SplineFollower.spline == spline)
		{
			bool hasWon = true;
			int numCheckpoints = 0;
			foreach (rcCheckpointHigh checkpoint in pickups)
			{
				// Lost once progress is more than 0.02 past an uncollected checkpoint: distance
				// 0.4 loses at any progress above 0.42.
				if (snowmanController.SplineFollower.GetSplineProgress() > (checkpoint.distance+ 0.02f) && !checkpoint.collected)
				{
					status = GameStatus.lost;
				}
				
				if (!checkpoint.collected)
				{
					hasWon = false;
				}
				numCheckpoints++;
			}
			
			// A trail with no high checkpoints never counts as won.
			if (numCheckpoints == 0)
			{
				hasWon = false;
			}
			
			if (hasWon)
			{
				status = GameStatus.won;
			}
		}
	}
	
	public override string GetItemType()
	{
		return "checkpoint";
	}
	
	protected override void GetScriptReference()
	{
		foreach (GameObject pickup in items)
		{
			rcCheckpointHigh checkpointScript = pickup.GetComponent<rcCheckpointHigh>();
			if(checkpointScript)
			{
				pickups.Add(checkpointScript);
			}
		}
	}
	
	public override bool IsTrailCollected()
	{
		// The trail itself never reports as collected.
		return false;
	}
	
	protected override GameObject AttachScript(GameObject g)
	{
		g.AddComponent<rcCheckpointLow>();
		return g;
	}
	
	public void OnLowCheckpointCreate(rcObstacle obstacle)
	{
		rcCheckpointLow checkpoint = obstacle as rcCheckpointLow;
		if (checkPointLowController == null)
		{
			checkPointLowController = rcLevelControllerCheckpointLow.GetInstance();
		}
		
		checkPointLowController.RegisterCheckpoint(checkpoint);
	}
	
	public override IEnumerator Initialise(rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs, float trackWidth)
	{
		pickups = new List<rcCheckpointHigh>();
		status = GameStatus.ongoing;
		gameobjectTitle = "CheckpointLow";
		if (isHigh)
		{
			// High trails pass no creation callback, while low trails register each new
			// checkpoint.
			yield return StartCoroutine(RespawnItems(objectCreater, collectablePrefabs.checkpointHighPrefabs, trackWidth, null));
		}
		else
		{
            yield return StartCoroutine(RespawnItems(objectCreater, collectablePrefabs.checkpointLowPrefabs, trackWidth, OnLowCheckpointCreate));
        }
        initialised = true;
        yield return null;
    }
	
	protected override Color GetGizmoColour()
	{
		return Color.cyan;
	}
	
	public void DissolveRemainingCubes()
	{
		if (deathCountdown == 1.0f)
		{
			StartCoroutine(DissolveCubes());
		}
	}
	
	private IEnumerator DissolveCubes()
	{
		while (deathCountdown > 0.0f)
		{
			// Shrinks at 0.66 per second, so items vanish after about 1.5 seconds; the clamp at
			// zero ends the loop.
			deathCountdown = Mathf.Max(deathCountdown - Time.deltaTime * 0.66f, 0.0f);
			for(int i = 0; i < items.Count; i++)
	        {
	            GameObject flake = items[i];
				if (flake != null)
				{
		            // Colliders are disabled every frame, so shrinking items cannot be collected.
		            flake.GetComponent<rcCheckpointLow>().DisableColliders();
		            flake.transform.localScale = Vector3.one * deathCountdown;
				}
	        }
			yield return null;
		}
	}
	
	public void RemoveCheckpoint(rcCheckpointHigh badCheckpoint)
	{
		if (pickups.Contains(badCheckpoint))
		{
			// A removed checkpoint no longer affects win or loss in Update.
			pickups.Remove(badCheckpoint);
		}
	}
}
