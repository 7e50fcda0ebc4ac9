using UnityEngine;

/*
 *	This places a collectable golden snowflake, chosen by the player's current golden snowflake level.
 */

public class rcGoldenSnowflakeObstacle : MonoBehaviour
{
    private GameObject obstacleObject;

    /// <summary>
    /// Safe to call twice; the reference is cleared after returning it to the pool.
    /// </summary>
    public void ReturnObject(rcObjectCreater objectCreater)
    {
        if(obstacleObject != null)
        {
            objectCreater.ReturnObject(obstacleObject);
        }
        obstacleObject = null;
    }

    public void Initialise(rcSectionInfo.SectionScene scene, rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs)
    {
        RunningGameMainController runningGameMainController = RunningGameMainController.GetInstance();
        obstacleObject = null;

        //Obtain a golden snowflake based on what level the player has currently collected
        obstacleObject = objectCreater.GetObjectFromPrefab(collectablePrefabs.goldenSnowflakePrefabs[rcObjectMgr.playerSettings.CurrentGoldenSnowflakeLevel-1]);

        //The snowflakes don't have the right local space so this stores the quaternion 
        //value that is local to the prefabs orientation and resets it after setting the parent
        Quaternion localRotation = obstacleObject.transform.localRotation;
        obstacleObject.transform.parent = transform;
        obstacleObject.transform.localPosition = Vector3.zero;
        obstacleObject.transform.localRotation = localRotation;

        // Counts the pickup with the main controller before the snowflake itself is initialised.
        runningGameMainController.PickupSpawned();

        rcGoldenSnowflake sfl = obstacleObject.GetComponent<rcGoldenSnowflake>();
        sfl.Initialise();
    }

    void OnDrawGizmos()
    {
        Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        Gizmos.matrix = m;
        Gizmos.color = new Color(1.0f, 0.7f, 0.0f);
        Gizmos.DrawWireSphere(Vector3.zero, 2.0f);
    }
}
