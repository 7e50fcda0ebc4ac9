/*
 * Tracks ground obstacles and snowflake pickups ahead of this object across three lanes, and
 * reports the nearest of each per lane plus the safest lane. Start registers this observer with
 * the obstacle and snowflake classes, and items then enter through InitRegistration and leave
 * through DeactiveRegistration or RemoveObstacle. Each item is stored in a SortedList keyed by its
 * z position, so the first entry is always the closest. Every Update, CheckNearest refreshes
 * distances from the cached values and flags stale lanes, then the dirty flags decide whether
 * UpdateSafestPath or UpdateNearestSnowflake rescans the lists. A distance of 999.9 means no
 * obstacle is known, and a z of 0 asks for a fresh search.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcObstacleObserver : MonoBehaviour
{
	/// <summary>
	/// Callback handed each newly registered ground obstacle; it is set through
	/// NewRegistrationDelegate.
	/// </summary>
	public delegate void RegistrationDelegate(rcGroundObstacle justInit);

	/// <summary>
	/// Per-lane obstacle lists keyed by world z. SortedList keeps keys ascending, so the first
	/// entry is the nearest, and Add rejects a second obstacle at exactly the same z in one lane.
	/// </summary>
	SortedList<float, rcGroundObstacle> groundObstaclesRight;
	SortedList<float, rcGroundObstacle> groundObstaclesCentre;
	SortedList<float, rcGroundObstacle> groundObstaclesLeft;
	/// <summary>
	/// All snowflakes share one list whatever their lane; the lane is worked out from grid
	/// displacement when the list is scanned.
	/// </summary>
	SortedList<float, rcSnowflakePickup> snowflakePickups;

	public rcGroundObstacle nearestCentreObstacle = null;
	public rcGroundObstacle nearestLeftObstacle = null;
	public rcGroundObstacle nearestRightObstacle = null;

	/// <summary>
	/// Distance and z of each lane's nearest obstacle. A distance of 999.9 means none is known, and
	/// a z of 0 marks the lane as needing a new search.
	/// </summary>
	public float centreObstacleDistance = 999.9f;
	public float nearestCentreObstacleZPos = 999.9f;
	public float leftObstacleDistance = 999.9f;
	public float nearestLeftObstacleZPos = 999.9f;
	public float rightObstacleDistance = 999.9f;
	public float nearestRightObstacleZPos = 999.9f;

	/// <summary>
	/// Smallest of the three lane distances and the z it came from, chosen in UpdateSafestPath.
	/// </summary>
	public float nearestObstacleDistance = 999.9f;
	public float nearestObstacleZPos = 0;

	public rcSnowflakePickup nearestSnowflakeRight = null;
	public rcSnowflakePickup nearestSnowflakeCentre = null;
	public rcSnowflakePickup nearestSnowflakeLeft = null;

	public float nearestSnowflakeDistanceRight = 999.9f;
	public float nearestSnowflakeDistanceCentre = 999.9f;
	public float nearestSnowflakeDistanceLeft = 999.9f;

	/// <summary>
	/// Only Start assigns this in this class; callers that want a current answer use GetSafestPath.
	/// </summary>
	public rcMovementSystem.horizontalPosition safestPosition;

	private bool snowflakeDirty;
	private bool obstaclesDirty;

	private RegistrationDelegate registrationDelegate = null;

	/// <summary>
	/// Guards UpdateSafestPath against re-entry.
	/// </summary>
	private bool inUpdateSafestPath = false;

	/// <summary>
	/// Creates the lists before registering, so any InitRegistration call finds them; both dirty
	/// flags make the first Update rescan.
	/// </summary>
	void Start()
	{
		groundObstaclesRight = new SortedList<float, rcGroundObstacle>();
		groundObstaclesCentre = new SortedList<float, rcGroundObstacle>();
		groundObstaclesLeft = new SortedList<float, rcGroundObstacle>();
		snowflakePickups = new SortedList<float, rcSnowflakePickup>();

		UpdateSafestPath();

		rcGroundObstacle.RegisterObstacleObserver(this);
		rcSnowflakePickup.RegisterObstacleObserver(this);
		rcGoldenSnowflake.RegisterObstacleObserver(this);

		obstaclesDirty = true;
		snowflakeDirty = true;

		safestPosition = rcMovementSystem.horizontalPosition.centre;
	}

	/// <summary>
	/// Mirrors the three registrations made in Start.
	/// </summary>
	void OnDestroy()
	{
		rcGroundObstacle.UnregisterObstacleObserver(this);
		rcSnowflakePickup.UnregisterObstacleObserver(this);
		rcGoldenSnowflake.UnregisterObstacleObserver(this);
	}

	/// <summary>
	/// Distances are refreshed before the dirty checks because CheckNearest is what sets the flags.
	/// </summary>
	void Update()
	{
		CheckNearest();

		if (obstaclesDirty || nearestObstacleZPos == 0) // if nearest = 0, then no sorted obstacles left; need to re-run the search again
		{
			// The search is skipped when all lanes are empty, but the flag is still cleared;
			// InitRegistration sets it again when the first obstacle arrives.
			if (groundObstaclesRight.Count > 0 || groundObstaclesCentre.Count > 0 || groundObstaclesLeft.Count > 0)
			{
				UpdateSafestPath();
			}
			obstaclesDirty = false;
		}

		if (snowflakePickups.Count > 0)
		{
			// Rescans whenever any lane slot is empty or holds a collected pickup, so while fewer
			// than three slots are filled the scan runs every frame.
			if (snowflakeDirty || nearestSnowflakeRight == null || nearestSnowflakeRight.HasBeenCollected ||
								nearestSnowflakeCentre == null || nearestSnowflakeCentre.HasBeenCollected ||
								nearestSnowflakeLeft == null || nearestSnowflakeLeft.HasBeenCollected)
			{
				UpdateNearestSnowflake();
				snowflakeDirty = false;
			}
		}
	}

	/// <summary>
	/// Distance is the cached z minus this object's z, so a positive value is ahead. With an
	/// obstacle at z 120 and this object at 100 the distance is 20; once this object reaches 125 it
	/// is -5, which drops the lane. Obstacles clear at -5 and snowflakes at -2.
	/// </summary>
	void CheckNearest()
	{
		// Skipped while the overall nearest z holds the 999.9 sentinel; once behind the object by 5
		// or more it resets to 0 to force a fresh search.
		if (nearestObstacleZPos != 999.9f)
		{
			nearestObstacleDistance = nearestObstacleZPos - transform.position.z;
			if (nearestObstacleDistance <= -5)
			{
				nearestObstacleDistance = 999.9f;
				nearestObstacleZPos = 0;
				obstaclesDirty = true;
			}
		}

		if (nearestCentreObstacle != null)
		{
			centreObstacleDistance = nearestCentreObstacleZPos - transform.position.z;
			if (centreObstacleDistance <= -5)
			{
				nearestCentreObstacle = null;
				centreObstacleDistance = 999.9f;
				nearestCentreObstacleZPos = 0;
				obstaclesDirty = true;
			}
		}

		if (nearestLeftObstacle != null)
		{
			leftObstacleDistance = nearestLeftObstacleZPos - transform.position.z;
			if (leftObstacleDistance <= -5)
			{
				nearestLeftObstacle = null;
				leftObstacleDistance = 999.9f;
				nearestLeftObstacleZPos = 0;
				obstaclesDirty = true;
			}
		}

		if (nearestRightObstacle != null)
		{
			rightObstacleDistance = nearestRightObstacleZPos - transform.position.z;
			if (rightObstacleDistance <= -5)
			{
				nearestRightObstacle = null;
				rightObstacleDistance = 999.9f;
				nearestRightObstacleZPos = 0;
				obstaclesDirty = true;
			}
		}

		// Snowflake distances read the pickup's live transform rather than a cached z; once the
		// pickup is 2 behind, its slot is emptied and a rescan is requested.
		if (nearestSnowflakeRight != null)
		{
			nearestSnowflakeDistanceRight = nearestSnowflakeRight.transform.position.z - transform.position.z;
			if (nearestSnowflakeDistanceRight <= -2)
			{
				snowflakeDirty = true;
				nearestSnowflakeRight = null;
			}
		}

		if (nearestSnowflakeCentre != null)
		{
			nearestSnowflakeDistanceCentre = nearestSnowflakeCentre.transform.position.z - transform.position.z;
			if (nearestSnowflakeDistanceCentre <= -2)
			{
				snowflakeDirty = true;
				nearestSnowflakeCentre = null;
			}
		}

		if (nearestSnowflakeLeft != null)
		{
			nearestSnowflakeDistanceLeft = nearestSnowflakeLeft.transform.position.z - transform.position.z;
			if (nearestSnowflakeDistanceLeft <= -2)
			{
				snowflakeDirty = true;
				nearestSnowflakeLeft = null;
			}
		}
	}

	/// <summary>
	/// Picks the lane whose nearest obstacle is farthest away; ties go to centre, then left. For
	/// example, centre 10, left 30 and right 30 gives left. It reads the cached distances, so the
	/// answer reflects the last CheckNearest or UpdateSafestPath.
	/// </summary>
	public rcMovementSystem.horizontalPosition GetSafestPath()
	{
		rcMovementSystem.horizontalPosition newSafePosition = rcMovementSystem.horizontalPosition.centre;
		if (centreObstacleDistance >= leftObstacleDistance && centreObstacleDistance >= rightObstacleDistance)
		{
			newSafePosition = rcMovementSystem.horizontalPosition.centre;
		}
		else if (leftObstacleDistance >= rightObstacleDistance)
		{
			newSafePosition = rcMovementSystem.horizontalPosition.left;
		}
		else
		{
			newSafePosition = rcMovementSystem.horizontalPosition.right;
		}
		return newSafePosition;
	}

	/// <summary>
	/// Lets outside code force an obstacle rescan on the next Update.
	/// </summary>
	public void SetObstaclesDirty()
	{
		obstaclesDirty = true;
	}

	/// <summary>
	/// Prunes each lane, caches the lane's first entry as its nearest obstacle, and then picks the
	/// overall nearest.
	/// </summary>
	void UpdateSafestPath()
	{
		if (inUpdateSafestPath)
		{
			return;
		}
		inUpdateSafestPath = true;

		// Keys are copied because removing from the SortedList while enumerating its Keys would
		// break the enumeration. Since keys ascend, pruning stops at the first key that is not
		// more than 5 behind.
		IList<float> deleteKeys = new List<float>(groundObstaclesCentre.Keys);
		foreach (float currKey in deleteKeys)
		{
			if (currKey - transform.position.z < -5)
			{
				groundObstaclesCentre.Remove(currKey);
			}
			else
			{
				break;
			}
		}

		// Only the first entry is read, which is the nearest remaining centre obstacle. A null
		// Value leaves the previous centre fields untouched.
		var itterator = groundObstaclesCentre.GetEnumerator();
		itterator.MoveNext();
		{
			if (itterator.Current.Value != null)
			{
				nearestCentreObstacle = itterator.Current.Value;
				centreObstacleDistance = itterator.Current.Key - transform.position.z;
				nearestCentreObstacleZPos = itterator.Current.Key;
			}
		}

		IList<float> deleteKeysRight = new List<float>(groundObstaclesRight.Keys);
		foreach (float currKey in deleteKeysRight)
		{
			if (currKey - transform.position.z < -5)
			{
				groundObstaclesRight.Remove(currKey);
			}
			else
			{
				break;
			}
		}
		var iterRight = groundObstaclesRight.GetEnumerator();
		iterRight.MoveNext();
		{
			if (iterRight.Current.Value != null)
			{
				nearestRightObstacle = iterRight.Current.Value;
				rightObstacleDistance = iterRight.Current.Key - transform.position.z;
				nearestRightObstacleZPos = iterRight.Current.Key;
			}
		}

		// The left lane prunes entries more than 2 behind, where the other lanes use 5.
		IList<float> deleteKeysLeft = new List<float>(groundObstaclesLeft.Keys);
		foreach (float currKey in deleteKeysLeft)
		{
			if (currKey - transform.position.z < -2)
			{
				groundObstaclesLeft.Remove(currKey);
			}
			else
			{
				break;
			}
		}
		var iterLeft = groundObstaclesLeft.GetEnumerator();
		iterLeft.MoveNext();
		{
			if (iterLeft.Current.Value != null)
			{
				nearestLeftObstacle = iterLeft.Current.Value;
				leftObstacleDistance = iterLeft.Current.Key - transform.position.z;
				nearestLeftObstacleZPos = iterLeft.Current.Key;
			}
		}

		// The smallest distance wins; ties go to centre, then left. For example, centre 15, left
		// 15 and right 8 picks right with 8.
		if (centreObstacleDistance <= rightObstacleDistance && centreObstacleDistance <= leftObstacleDistance)
		{
			nearestObstacleDistance = centreObstacleDistance;
			nearestObstacleZPos = nearestCentreObstacleZPos;
		}
		else if (leftObstacleDistance <= rightObstacleDistance)
		{
			nearestObstacleDistance = leftObstacleDistance;
			nearestObstacleZPos = nearestLeftObstacleZPos;
		}
		else
		{
			nearestObstacleDistance = rightObstacleDistance;
			nearestObstacleZPos = nearestRightObstacleZPos;
		}

		inUpdateSafestPath = false;
	}

	/// <summary>
	/// Clears slots holding collected pickups, prunes pickups more than 2 behind, then walks
	/// forward filling the empty lane slots.
	/// </summary>
	void UpdateNearestSnowflake()
	{
		if (nearestSnowflakeRight != null && nearestSnowflakeRight.HasBeenCollected)
			nearestSnowflakeRight = null;
		if (nearestSnowflakeCentre != null && nearestSnowflakeCentre.HasBeenCollected)
			nearestSnowflakeCentre = null;
		if (nearestSnowflakeLeft != null && nearestSnowflakeLeft.HasBeenCollected)
			nearestSnowflakeLeft = null;

		IList<float> deleteKeys = new List<float>(snowflakePickups.Keys);
		foreach (float currKey in deleteKeys)
		{
			if (currKey - transform.position.z < -2)
			{
				snowflakePickups.Remove(currKey);
			}
			else
			{
				break;
			}
		}

		var itterator = snowflakePickups.GetEnumerator();
		itterator.MoveNext();

        // The walk stops after 16 pickups, at the first pickup 40 or more ahead, or once all three
        // slots are filled.
        int count = 0;
		while (itterator.Current.Value != null && (nearestSnowflakeRight == null ||
                                                    nearestSnowflakeCentre == null || 
                                                    nearestSnowflakeLeft == null) &&
                                                    (itterator.Current.Key - transform.position.z < 40 &&
                                                    (count < 16)))
		{
			// assigned stops one pickup from filling more than one slot. A collected pickup starts
			// as assigned, so it cannot take the left or centre slot.
			bool assigned = itterator.Current.Value.HasBeenCollected;

			if (nearestSnowflakeRight == null)
			{
				// A pickup counts as right if it or its trail is displaced more than 2 in x, and
				// as left if less than -2; a value of exactly 2 or -2 matches neither.
				if (itterator.Current.Value.gridDisplacement.x > 2 ||
					itterator.Current.Value.trail.gridDisplacement.x > 2)
				{
					nearestSnowflakeRight = itterator.Current.Value;
					nearestSnowflakeDistanceRight = itterator.Current.Key - transform.position.z;
					assigned = true;
				}
			}
			
            if (!assigned && nearestSnowflakeLeft == null)
			{
				if (itterator.Current.Value.gridDisplacement.x < -2 ||
					itterator.Current.Value.trail.gridDisplacement.x < -2)
				{
					nearestSnowflakeLeft = itterator.Current.Value;
					nearestSnowflakeDistanceLeft = itterator.Current.Key - transform.position.z;
					assigned = true;
				}
			}

			if (!assigned && nearestSnowflakeCentre == null)
			{
				// A pickup counts as centre if a nonzero displacement on it or its trail lies
				// strictly between -2 and 2, or if both are 0. A pickup at 0 with trail 1.5 is
				// centre; a pickup at 0 with trail 3 has already been taken as right.
				if (((itterator.Current.Value.gridDisplacement.x != 0 &&
					itterator.Current.Value.gridDisplacement.x < 2 &&
					itterator.Current.Value.gridDisplacement.x > -2) ||
					(itterator.Current.Value.trail.gridDisplacement.x != 0 &&
					 itterator.Current.Value.trail.gridDisplacement.x < 2 &&
					itterator.Current.Value.trail.gridDisplacement.x > -2)) ||
					(itterator.Current.Value.trail.gridDisplacement.x == 0 && 
					 itterator.Current.Value.gridDisplacement.x == 0))
				{
					nearestSnowflakeCentre = itterator.Current.Value;
					nearestSnowflakeDistanceCentre = itterator.Current.Key - transform.position.z;
				}
			}

            count++;
			itterator.MoveNext();
		}
	}

	/// <summary>
	/// Files the obstacle under its lane, keyed by its current z. Marking dirty only when all lanes
	/// were empty restarts the search that Update skips for empty lanes; later arrivals wait for
	/// the next dirty flag or a z of 0.
	/// </summary>
	public void InitRegistration(rcGroundObstacle justInit)
	{
		switch(justInit.objectLRPos)
		{
			case rcObstacleDictionary.ObstacleLRPos.centre:
			{
				if(groundObstaclesCentre.Count + groundObstaclesLeft.Count + groundObstaclesRight.Count == 0)
				{
					obstaclesDirty = true;
				}
				groundObstaclesCentre.Add(justInit.transform.position.z,justInit);
				break;
			}
			case rcObstacleDictionary.ObstacleLRPos.left:
			{
				if(groundObstaclesCentre.Count + groundObstaclesLeft.Count + groundObstaclesRight.Count == 0)
				{
					obstaclesDirty = true;
				}
				groundObstaclesLeft.Add(justInit.transform.position.z,justInit);
				break;
			}
			case rcObstacleDictionary.ObstacleLRPos.right:
			{
				if(groundObstaclesCentre.Count + groundObstaclesLeft.Count + groundObstaclesRight.Count == 0)
				{
					obstaclesDirty = true;
				}
				groundObstaclesRight.Add(justInit.transform.position.z,justInit);
				break;
			}
		}
		
		if( registrationDelegate != null )	// registrationDelegate may be known of after the obstacle is registered
			registrationDelegate( justInit );
	}

	/// <summary>
	/// Removes by the obstacle's current z, so it must not have moved since registration. Unlike
	/// RemoveObstacle, it leaves the cached nearest fields and the dirty flag alone.
	/// </summary>
	public void DeactiveRegistration(rcGroundObstacle justDeactivated)
	{
		switch(justDeactivated.objectLRPos)
		{
			case rcObstacleDictionary.ObstacleLRPos.centre:
			{
				if(groundObstaclesCentre.ContainsKey(justDeactivated.transform.position.z))
				{
					groundObstaclesCentre.Remove(justDeactivated.transform.position.z);
				}
				break;
			}
			case rcObstacleDictionary.ObstacleLRPos.left:
			{
				if(groundObstaclesLeft.ContainsKey(justDeactivated.transform.position.z))
				{
					groundObstaclesLeft.Remove(justDeactivated.transform.position.z);
				}
				break;
			}
			case rcObstacleDictionary.ObstacleLRPos.right:
			{
				if(groundObstaclesRight.ContainsKey(justDeactivated.transform.position.z))
				{
					groundObstaclesRight.Remove(justDeactivated.transform.position.z);
				}
				break;
			}
		}
	}

    /// <summary>
    /// Removes the entry and resets that lane to its empty state, so the next Update searches
    /// again. The lane comes from pos, not from obj.objectLRPos.
    /// </summary>
    public void RemoveObstacle(rcGroundObstacle obj, rcObstacleDictionary.ObstacleLRPos pos)
    {
        switch (pos)
        {
            case rcObstacleDictionary.ObstacleLRPos.centre:
                {
                    groundObstaclesCentre.Remove(obj.transform.position.z);
                    nearestCentreObstacle = null;
                    centreObstacleDistance = 999.9f;
                    nearestCentreObstacleZPos = 0;
                    obstaclesDirty = true;
                    break;
                }
            case rcObstacleDictionary.ObstacleLRPos.left:
                {
                    groundObstaclesLeft.Remove(obj.transform.position.z);
                    nearestLeftObstacle = null;
                    leftObstacleDistance = 999.9f;
                    nearestLeftObstacleZPos = 0;
                    obstaclesDirty = true;
                    break;
                }
            case rcObstacleDictionary.ObstacleLRPos.right:
                {
                    groundObstaclesRight.Remove(obj.transform.position.z);
                    nearestRightObstacle = null;
                    rightObstacleDistance = 999.9f;
                    nearestRightObstacleZPos = 0;
                    obstaclesDirty = true;
                    break;
                }
        }
    }

	/// <summary>
	/// Snowflakes share one list, so only one can be kept per z. The existing pickup stays unless
	/// the checks below class it as neither centre nor right, in which case the new pickup replaces
	/// it.
	/// </summary>
	public void InitRegistration(rcSnowflakePickup justInit)
	{
		if (!snowflakePickups.ContainsKey(justInit.transform.position.z))
		{
			snowflakePickups.Add(justInit.transform.position.z, justInit);
		}
		else
		{
			rcSnowflakePickup existSnow = null;
			if (snowflakePickups.TryGetValue(justInit.transform.position.z, out existSnow))
			{
				bool existIsCentre = (existSnow.gridDisplacement.x > -2 || existSnow.trail.gridDisplacement.x > -2) &&
									 (existSnow.gridDisplacement.x < 2 || existSnow.trail.gridDisplacement.x < 2);
				bool existIsRight = existSnow.gridDisplacement.x > 2 || existSnow.trail.gridDisplacement.x > 2;
				if (!existIsCentre && !existIsRight)
				{
					snowflakePickups.Remove(justInit.transform.position.z);
					snowflakePickups.Add(justInit.transform.position.z, justInit);
				}
			}
		}
	}

	/// <summary>
	/// Golden snowflakes are registered with this observer but are not tracked.
	/// </summary>
	public void InitRegistration(rcGoldenSnowflake justInit)
	{
	}

	/// <summary>
	/// Holds a single delegate, and a new one replaces the old; the return value reports whether
	/// one was already set.
	/// </summary>
	public bool NewRegistrationDelegate( RegistrationDelegate newDel )
	{
		bool	overwrittenPrevious	=	registrationDelegate != null;
		
		registrationDelegate = newDel;
		return overwrittenPrevious;
	}

	/// <summary>
	/// Removes the pickup by its current z and requests a snowflake rescan; SortedList.Remove
	/// ignores a key that is not present.
	/// </summary>
	public void DeactiveRegistration(rcSnowflakePickup justDeactivated)
	{
		snowflakePickups.Remove(justDeactivated.transform.position.z);
		snowflakeDirty = true;
	}

	public void DeactiveRegistration(rcGoldenSnowflake justDeactivated)
	{
	}
}
