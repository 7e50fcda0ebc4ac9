/*
 * Lays out a trail of snowflake pickups along a spline and reports when the player has collected
 * all of them. Initialise waits for the inherited RespawnItems to spawn objects from the snowflake
 * prefabs, then sets the title and the initialised flag. AttachScript adds a pickup component to a
 * given object, and GetScriptReference gathers those components from items into a list.
 * IsTrailCollected reads that list. OnDrawGizmos previews the item positions in the editor with
 * the same spacing, arc and grid settings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class rcSnowflakeTrail : rcItemTrail
{
	#region Private Variables
	/// <summary>
	/// Filled by GetScriptReference, which adds only items that carry an rcSnowflakePickup.
	/// </summary>
	private List<rcSnowflakePickup> pickups = new List<rcSnowflakePickup>();
	#endregion

	#region Delegates
	public delegate void OnObstacleCreateCallback(rcSplineObstacle obstacle);
	#endregion
    
	#region Unity NonPublic Methods
	private void Start()
	{

	}

	private void OnEnable()
	{

	}
	#endregion

	#region Public Methods
	public override string GetItemType()
	{
		return "snowflake";
	}

	public override IEnumerator Initialise(rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs, float trackWidth)
	{
		// The coroutine waits here, so initialised becomes true only after respawning has
		// finished.
		yield return StartCoroutine(RespawnItems(objectCreater, collectablePrefabs.snowflakePrefabs, trackWidth, null));

		gameobjectTitle = "Snowflake";
		initialised = true;
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Standard counter-clockwise 2D rotation with the angle in radians. For example, (1,0) rotated
	/// by PI/2 gives (0,1).
	/// </summary>
	private Vector2 RotateVector2(Vector2 baseVector, float rotation)
	{
		float cos = Mathf.Cos(rotation);
		float sin = Mathf.Sin(rotation);

		float x = (baseVector.x * cos) - (baseVector.y * sin);
		float y = (baseVector.x * sin) + (baseVector.y * cos);

		return new Vector2(x, y);
	}
	private void Update()
	{

	}

	protected override void GetScriptReference()
	{
		foreach(GameObject go in items)
		{
			rcSnowflakePickup pickup = go.GetComponent<rcSnowflakePickup>();
			if(pickup)
				pickups.Add(pickup);
		}
	}

	public override bool IsTrailCollected()
	{
		// An empty list counts as not collected, so a trail with no pickups never reports
		// completion.
		if (pickups.Count <= 0)
		    return false;

		foreach(rcSnowflakePickup p in pickups)
		{
			if(!p.HasBeenCollected)
				return false;
		}

		return true;
	}

    protected override GameObject AttachScript(GameObject g)
    {
        g.AddComponent<rcSnowflakePickup>();
        return g;
    }


	#endregion

	#region Gizmos

	void OnDrawGizmos()
	{
		if(spline != null)
		{
			for(int n = 0; n < numberInTrail; n++)
			{
				// Spaces the samples evenly from startingDistance. For example, start 0, end 10
				// and 5 items give 0, 2, 4, 6, 8, so endingDistance itself is never sampled.
				float distance = startingDistance + (((endingDistance - startingDistance) / numberInTrail) * n);
				rcSplineBaked.DataPoint currentDP = spline.GetDataPointAtTime( distance, rcSplineBaked.AddressMode.Clamp , false);
				// Samples slightly further along to get the direction of travel.
				rcSplineBaked.DataPoint tempDP = spline.GetDataPointAtTime(distance + 0.05f, rcSplineBaked.AddressMode.Clamp, false);
				
				transform.position = currentDP.Pos;
				Vector3 splineUp = (tempDP.Pos - currentDP.Pos);
				
				// Clamped samples at the spline's end can coincide; skipping a zero direction
				// keeps the previous facing.
				if(splineUp != Vector3.zero)
					transform.forward = splineUp;
				
				// Draws the grid in the trail's local space at this point.
				Matrix4x4 LocalSpace = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
				Gizmos.matrix = LocalSpace;
				
				// The upper bounds are exclusive: -1 to 2 gives cells -1, 0 and 1.
				for(int i = (int)gridExpansionNegative.x; i < (int)gridExpansionPositive.x; i++)
				{
					for(int j = (int)gridExpansionNegative.y; j < (int)gridExpansionPositive.y; j++)
					{
						Gizmos.color = GetGizmoColour();
						
						// Sine of PI times the fraction of the trail covered. tempY is 0 at the
						// start and peaks at arcY halfway along; arcXMultiplier changes how many
						// half-waves x makes.
						float tempX = Mathf.Sin ((Mathf.PI * (1/(endingDistance - startingDistance)) * (distance - startingDistance)) * arcXMultiplier) * arcX;
						float tempY = Mathf.Sin ((Mathf.PI * (1/(endingDistance - startingDistance)) * (distance - startingDistance))) * arcY;
						Vector2 tmpDisplacement = new Vector2(tempX, tempY) + gridDisplacement;
						
						if(snapToLanes)
						{
							// Rounds x to a multiple of 3, then clamps it to -3..3. For example,
							// 4.2 becomes 1.399, which rounds to 1 and gives 3.
							tmpDisplacement.x = (Mathf.RoundToInt(tmpDisplacement.x * 0.333f) * 3);
							tmpDisplacement.x = Mathf.Max(-3, Mathf.Min(3, tmpDisplacement.x));
						}
						
						// Each item's grid is rotated by n*spiralFactor, so successive items
						// twist.
						Gizmos.DrawWireSphere(RotateVector2(new Vector2(i * expansionSize, j * expansionSize), (n * spiralFactor)) + tmpDisplacement, 0.75f);
					}
				}
			}
		}
	}

	protected override Color GetGizmoColour(){
		return Color.blue;
	}

	#endregion
}
