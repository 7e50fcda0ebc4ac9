using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 *  This is the base class for my new patterns of collectables
 * */

public class rcItemPattern : MonoBehaviour
{
    /// <summary>
    /// For a 0.2 start and 0.8 end the pattern covers that fraction of the spline.
    /// </summary>
    public float startingDistance;      // This is actually a percentage of the spline
    public float endingDistance;        // This is actually a percentage of the spline

    public rcSpline spline;                // thsis is the spline that the item is on, assigned in the editor

    public List<GameObject> items;

    /// <summary>
    /// Fraction of the spline used by a lead-in; pattern distances are rescaled into the remainder.
    /// </summary>
    public float splineStartingPercentage;


    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    // This will return the type of the item in the pattern
    public virtual string GetItemType()
    {
        return "item";
    }

    // This will initialise the trail
    public virtual IEnumerator Initialise(rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs, float trackWidth)
    {
        yield return null;
    }

    // This Returns all of the items in the trial back to the object pool
    public virtual IEnumerator ReturnObjects(rcObjectCreater objectCreater)
    {
        yield return null;
    }

    // This function will return if a trail has been completely/partially collected
    public virtual bool IsTrailCollected()
    {
        // Subclasses are expected to override; the base logs an error.
        rcLogger.LogError("Calling base of IsTrailCollected (always false)");
        return false;
    }

}
