using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 *  This Class is a type of rcItemPattern and does trail collectables for the snowflake and the presents.
 *  These items can be different lengths and thicknesses and can fly out left and right.
 * */
public class rcItemTrail : rcItemPattern
{
    //This is the number that are being displayed and collected. Each one will be separated by even amounts
    public int numberInTrail;                           
    // This displaces the whole trail by an amount when  spawned on the spline
    public Vector2 gridDisplacement;                    
    // This is the amount that each item will be displaced in the spawning grid.
    public Vector2 gridExpansionNegative = Vector2.zero;
    // This is the amount that each item will be displaced in the spawning grid.
    public Vector2 gridExpansionPositive = Vector2.zero;

    // This is the amount that each item will be rotated about the central point as it spawns to form a spiral
    public float spiralFactor;
    // This is amount that each item will be expanded from the central point as it spawns to form a spiral
    public float expansionSize;
    // This is on a sinwave over time and moves the collectable side to side
    public float arcX;
    // This is on a sinwave over time and moves the collectable up and down
    public float arcY;
    // This will move snap the x displacement to the nearest lane on the grid
    public bool snapToLanes;

    // The base string of the gameobject title
    protected string gameobjectTitle = String.Empty;

    // This is the colour for the gizmo in the editor
    protected Color gizmoColour = Color.blue;

    // This flag detemrines if the initialisation has already been performed
    protected bool initialised = false;

    //this is a magic number
    public float arcXMultiplier = 1f;

    public rcItemTrail()
    {
    }
	// Use this for initialization
	void Start()
    {
        
	}

    // This Returns all of the items in the trial back to the object pool
    public override IEnumerator ReturnObjects(rcObjectCreater objectCreater)
    {
        // Waits one frame first and then returns one item per frame to spread pooling work.
        yield return null;
        foreach (GameObject snowFlake in items)
        {
            objectCreater.ReturnObject(snowFlake);
            yield return null;
        }
        items.Clear();
        yield return null;
    }

    //This is the function that creates a new trail of items
    protected IEnumerator RespawnItems(rcObjectCreater objectCreater, List<GameObject> prefabsToUse, float trackWidth, OnObstacleCreateCallback callback=null)
    {
        yield return null;

        // adjust for prologue
        float newStartingDistance = splineStartingPercentage + startingDistance * (1 - splineStartingPercentage);
        float newEndingDistance = splineStartingPercentage + endingDistance * (1 - splineStartingPercentage);

        // Only logged; new items are still appended to any left over.
        if (items.Count != 0)
        {
            rcLogger.LogError("There are already flakes in this rcSnowflakeTrail. " + name);
        }


        for (int i = 0; i < numberInTrail; i++)
        {
            // Upper bounds are exclusive; a grid from -1 to 2 gives columns -1, 0, 1. Equal bounds
            // spawn nothing.
            for (int col = (int)gridExpansionNegative.x; col < (int)gridExpansionPositive.x ; col++)
            {
                for (int row = (int)gridExpansionNegative.y; row < (int)gridExpansionPositive.y; row++)
                {

                    GameObject prefabToUse = prefabsToUse[UnityEngine.Random.Range(0, prefabsToUse.Count)];
                    GameObject snowFlake = objectCreater.GetObjectFromPrefab(prefabToUse);
                    snowFlake.transform.parent = transform;

                    rcSplineObstacle flakeScript = snowFlake.GetComponent<rcSplineObstacle>();

                    // Spacing leaves out the end point: 10 items over 0.6 to 0.8 are 0.02 apart,
                    // the last at 0.78.
                    flakeScript.distance = newStartingDistance + (newEndingDistance - newStartingDistance) / numberInTrail * i;

                    // Grid offsets are a third of expansionSize per step, then the whole offset
                    // turns by i * spiralFactor radians.
                    Vector2 rotateDisplacement = RotateVector2( gridDisplacement + new Vector2(col * expansionSize, row * expansionSize) * 0.333f, i * spiralFactor);

                    // A half sine from start to end, peaking midway; arcXMultiplier of 2 makes a
                    // full wave. Equal start and end divide by zero.
                    float arcDisplaceX = Mathf.Sin(Mathf.PI * (1.0f / (newEndingDistance - newStartingDistance)) * (flakeScript.distance - newStartingDistance) * arcXMultiplier) * arcX;
                    float arcDisplaceY = Mathf.Sin(Mathf.PI * (1.0f / (newEndingDistance - newStartingDistance)) * (flakeScript.distance - newStartingDistance)) * arcY;

                    Vector2 arcDisplacement = new Vector2(arcDisplaceX, arcDisplaceY) + rotateDisplacement;

                    if (snapToLanes)
                    {
                        // Divided by three and rounded to a lane index, then scaled by trackWidth
                        // and clamped to one lane either side.
                        arcDisplacement.x = Mathf.RoundToInt(arcDisplacement.x * 0.333f) * trackWidth;
                        arcDisplacement.x = Mathf.Max(-trackWidth, Mathf.Min(trackWidth, arcDisplacement.x));
                    }

                    if (spline != null)
                    {
                        rcSplineBaked.DataPoint splinePoint = spline.GetDataPointAtTime(flakeScript.distance, rcSplineBaked.AddressMode.Clamp, false);
                        rcSplineBaked.DataPoint splinePointAfter = spline.GetDataPointAtTime(flakeScript.distance + 0.05f, rcSplineBaked.AddressMode.Clamp, false);

                        Vector3 splineDir = (splinePointAfter.Pos - splinePoint.Pos);
                        Vector3 rightDir = Vector3.zero;
                        Vector3 upDir = Vector3.zero;

                        // Right is taken against world up, so the spline direction should not be
                        // vertical.
                        if (arcDisplacement.x != 0) rightDir = Vector3.Cross(Vector3.up, splineDir).normalized * arcDisplacement.x;
                        if (arcDisplacement.y != 0) upDir = Vector3.Cross(splineDir, Vector3.right).normalized * arcDisplacement.y;

                        snowFlake.transform.position = splinePoint.Pos + rightDir + upDir;

                        snowFlake.transform.forward = splinePointAfter.Pos - splinePoint.Pos;
                    }

                    items.Add(snowFlake);

                    if (flakeScript)
                    {
                        flakeScript.realDisplacement = arcDisplacement;
                        flakeScript.Initialise();

                        if (callback != null)
                        {
                            callback(flakeScript);
                        }

                    }
                    else
                    {
                        rcLogger.LogError("not an obstacle");
                    }

                    rcSnowflakePickup sfl = snowFlake.GetComponent<rcSnowflakePickup>();
                    if (sfl != null)
                    {
                        sfl.trail = this;
                        if (gridDisplacement.y > 0)
                        {
                            sfl.mustJumpToGet = true;
                        }
                    }

                    // Waits a frame so the item's own setup has run before its active state is
                    // read.
                    yield return null;

                    if (snowFlake.activeInHierarchy)
                    {
                        if (sfl != null)
                        {
                            // Items without a snowflake pickup are treated as presents for
                            // shadows.
                            rcShadowController.S_AddSnowflake(snowFlake);
                        }
                        else
                        {
                            rcShadowController.S_AddPresent(snowFlake);
                        }
                    }


                }
            }
        }
        GetScriptReference();
    }

    // Use this for member specific script references
    protected virtual void GetScriptReference()
    {
    }

    // This function will return if a trail has been completely/partially collected
    public override bool IsTrailCollected()
    {
        return false;
    }

    // This Rotates a Vector2 by a given angle. used for the spiral function on the trail
    private Vector2 RotateVector2(Vector2 baseVector, float rotation)
    {
        // Get the sin and cos to avoid doing it twice
        float xDisplace = Mathf.Cos(rotation);
        float yDisplace = Mathf.Sin(rotation);

        // Calculate the new X and Y              
        float newX = baseVector.x * xDisplace - baseVector.y * yDisplace;
        float newY = baseVector.x * yDisplace + baseVector.y * xDisplace;

        return new Vector2(newX, newY);
    }
 
    // Update is called once per frame
    void Update()
    {
    }

    public delegate void OnObstacleCreateCallback(rcSplineObstacle obstacle);

    protected virtual GameObject AttachScript(GameObject g)
    {
        return null;
    }

    protected virtual Color GetGizmoColour()
    {
        return Color.blue;
    }
}
