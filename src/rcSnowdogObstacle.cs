/*
 * Placeholder on the track that, when the running game allows another pickup, takes a random dog
 * prefab from the object creator, seats it at its own position and reports the spawn. ReturnObject
 * later hands that object back.
 */
using UnityEngine;

public class rcSnowdogObstacle : MonoBehaviour
{
	GameObject obstacleObject;
	
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void ReturnObject( rcObjectCreater objectCreater )
	{
		// The reference is cleared after the object is returned, so a second call, or a call when
		// nothing was spawned, does nothing.
		if ( obstacleObject != null )
		{
			objectCreater.ReturnObject( obstacleObject );
			obstacleObject = null;
		}
	}

	public void Initialise(rcSectionInfo.SectionScene scene, rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs)
	{
        RunningGameMainController runningGame = RunningGameMainController.GetInstance();

		obstacleObject = null;
        if (runningGame.CanSpawnPickup())
        {
            // Random.Range with integer arguments excludes the upper bound, so the index runs from
            // 0 to Count - 1.
            obstacleObject = objectCreater.GetObjectFromPrefab(collectablePrefabs.dogPrefabs[UnityEngine.Random.Range(0, collectablePrefabs.dogPrefabs.Count)]);
            // Setting the parent keeps the world rotation and changes the local one; restoring the
            // saved local rotation makes the prefab's own rotation apply relative to this
            // placeholder.
            Quaternion savedRotation = obstacleObject.transform.localRotation;
            obstacleObject.transform.parent = transform;
            obstacleObject.transform.localPosition = Vector3.zero;
            rcSnowdog snowdog = obstacleObject.GetComponent<rcSnowdog>();
            snowdog.Initialise();
            obstacleObject.transform.localRotation = savedRotation;
            runningGame.PickupSpawned();
        }
	}

	void OnDrawGizmos()
	{
		// Draws a yellow-green wire sphere of radius 0.5, raised by 0.5 in local space so it rests
		// on the placeholder's origin.
		Matrix4x4 matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
		Gizmos.matrix = matrix;
		Gizmos.color = new Color(0.7f, 1.0f, 0.0f);
		Gizmos.DrawWireSphere(new Vector3(0, 0.5f, 0), 0.5f);
	}
}
