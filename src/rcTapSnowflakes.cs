/*
 * Spawns and removes tap snowflakes at the position markers under this object. InitSnowflakes
 * takes one object per rcTapSnowflakePosition child from objectCreater, initialises it, places and
 * parents it at the marker, and records it. RemoveShowflakes hands each recorded flake back to
 * objectCreater. The yields spread this work over several frames.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class rcTapSnowflakes : MonoBehaviour
{
	#region Private Variables
	private List<GameObject> tapSnowflakes = new List<GameObject>();
	#endregion

	#region Unity NonPublic Methods
	void Start()
	{
	
	}
	
	void Update()
	{
	}
	#endregion

	#region Public Methods
	public IEnumerator RemoveShowflakes(rcObjectCreater objectCreater)
	{
		// Returns one flake per frame.
		foreach(GameObject tapFlake in tapSnowflakes)
		{
			yield return null;
			objectCreater.ReturnObject(tapFlake);
		}

        yield return null;

        // The list is cleared after the loop, because changing it inside the foreach would throw.
        tapSnowflakes.Clear();
	}

	public IEnumerator InitSnowflakes(int difficultyLevel , rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs)
	{
		// Leftover entries mean the previous flakes were not removed; the error is logged and the
		// references are discarded.
		if(tapSnowflakes.Count > 0)
		{
			rcLogger.LogError("There shouldn't be any tap snowflakes in "+transform.parent.name, rcLogger.LogFilters.all);
		}
		
		tapSnowflakes.Clear();

		yield return null;
		
		rcTapSnowflakePosition[] positions = gameObject.GetComponentsInChildren<rcTapSnowflakePosition>();
		
		foreach(rcTapSnowflakePosition position in positions)
		{
			yield return null;

			// Always uses the first tap snowflake prefab.
			GameObject newFlake = objectCreater.GetObjectFromPrefab(collectablePrefabs.tapSnowflakePrefabs[0]);

			newFlake.GetComponent<rcTapSnowflake>().Init();

			yield return null;
			
			// Position is set before parenting, so the flake sits exactly on the marker.
			newFlake.transform.position = position.transform.position;
			newFlake.transform.parent = position.transform;
		
			tapSnowflakes.Add(newFlake);
		}

		yield return null;
	}
	#endregion
}
