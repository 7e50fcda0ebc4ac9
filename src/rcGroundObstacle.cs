/*
 * Places a ground obstacle prefab chosen by lane, height, scene and size, taking the object from a
 * pool and parenting it here. Initialise asks the shared dictionary for a prefab, then registers
 * the placed obstacle with every observer in a static list. ReturnObject deregisters it and gives
 * the object back to the pool. All instances share the observers, so they should be unregistered
 * before ClearStatics, which only logs when any remain.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcGroundObstacle : rcObstacle
{
    public rcObstacleDictionary.ObstacleLRPos objectLRPos;
    public rcObstacleDictionary.ObstacleHeight objectHeight;
    public GameObject overrideRandomPrefab;
    public rcSpline trackSpline;
    /// <summary>
    /// This is static so the FindObjectOfType lookup in Start runs once for all instances.
    /// </summary>
    private static rcObstacleDictionary obstacleDistionary = null;
    private GameObject prefabToUse;
    public bool initialised;

    static private List<rcObstacleObserver> s_obstacleObservers = new List<rcObstacleObserver>();

    static public void RegisterObstacleObserver(rcObstacleObserver observer)
    {
        s_obstacleObservers.Add(observer);
    }

    static public void UnregisterObstacleObserver(rcObstacleObserver observer)
    {
        s_obstacleObservers.Remove(observer);
    }

    static public void ClearStatics()
    {
        if (s_obstacleObservers.Count > 0)
        {
            rcLogger.LogError("rcGroundObstacle: s_obstacleObservers is not empty - count is " + s_obstacleObservers.Count);
        }
    }

    // Use this for initialization
    void Start()
    {
        initialised = false;
        if (obstacleDistionary == null)
        {
            obstacleDistionary = rcObjectMgr.FindObjectOfType<rcObstacleDictionary>();
        }
    }

    public void ReturnObject(rcObjectCreater objectCreater)
    {
        foreach(rcObstacleObserver obstacleObserver in s_obstacleObservers)
        {
            obstacleObserver.DeactiveRegistration(this);
        }

        if (obstacleObject != null)
        {
            objectCreater.ReturnObject(obstacleObject);
        }
        obstacleObject = null;
    }

	public IEnumerator Initialise(rcSectionInfo.SectionScene scene, rcObjectCreater objectCreater)
    {
        prefabToUse = null;
        // The dictionary reports its pick through bestObstacle rather than a return value, so the
        // field is read straight after the coroutine finishes.
        yield return StartCoroutine(obstacleDistionary.GetBestObstacle(objectLRPos, objectHeight, scene, size));
        prefabToUse = obstacleDistionary.bestObstacle;
        obstacleObject = objectCreater.GetObjectFromPrefab(prefabToUse);

        // The prefab's own local rotation is kept, because reparenting would otherwise change it.
        Quaternion prefabValue = prefabToUse.transform.localRotation;
        obstacleObject.transform.parent = transform;
        obstacleObject.transform.localPosition = Vector3.zero;
        obstacleObject.transform.localRotation = prefabValue;

        foreach(rcObstacleObserver observer in s_obstacleObservers)
        {
            observer.InitRegistration(this);
        }

        initialised = true;
	}

    void OnDrawGizmos()
    {
        Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        Gizmos.matrix = m;
        Gizmos.color = Color.red;
        // The cube is raised by half its height so its base sits on the pivot.
        Gizmos.DrawWireCube(new Vector3(0,size.y*0.5f,0), size);
    }
}
