/*
 * Marks a spot in a section where a motorbike obstacle can appear. Initialise takes a random bike
 * prefab from the object pool when the main controller allows one for this section, and
 * ReturnObject hands it back.
 */
using UnityEngine;

public class rcBikeObstacle : MonoBehaviour 
{
	GameObject obstacleObject;
	
	public void ReturnObject(rcObjectCreater objectCreater)
	{
		if (obstacleObject != null) 
		{
			// Clearing the reference makes a second call do nothing.
			objectCreater.ReturnObject(obstacleObject);
			obstacleObject = null;
		}
	}
	
	public void Initialise(rcSectionInfo sInfo, rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs)
	{
		RunningGameMainController controller = RunningGameMainController.GetInstance();
		obstacleObject = null;
		if (controller.CanSpawnMotorbike(sInfo))
		{
			// Integer Range excludes its maximum, so every prefab index can be chosen.
			obstacleObject = objectCreater.GetObjectFromPrefab(collectablePrefabs.bikePrefabs[UnityEngine.Random.Range(0, collectablePrefabs.bikePrefabs.Count)]);
			obstacleObject.transform.parent = transform;
			rcMotorbikeTrigger motorbikeTrigger = obstacleObject.GetComponent<rcMotorbikeTrigger>();
			motorbikeTrigger.Initialise();
			obstacleObject.transform.localPosition = Vector3.zero;
			obstacleObject.transform.localRotation = Quaternion.identity;
			// Counts as a spawned pickup in the main controller.
			controller.PickupSpawned();
		}
	}
	
	void OnDrawGizmos()
	{
		// The gizmo draws in this object's local space: a wire box raised 1 unit and set 0.6
		// forward.
		Matrix4x4 rotationMatrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
		Gizmos.matrix = rotationMatrix;
		
		Gizmos.color = new Color (1.0f, 0.4f, 0.8f);
		Gizmos.DrawWireCube(new Vector3(0, 1.0f, 0.6f), new Vector3(1.0f,1.5f,3f));
	}
}
