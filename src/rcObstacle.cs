/*
 * A base obstacle that holds the spawned child object and the size used to choose it.
 */
using UnityEngine;

public class rcObstacle : MonoBehaviour
{
    protected GameObject obstacleObject;

    public Vector3 size;

    protected Vector3 internalSize
    {
        get
        {
            return size;
        }
    }
 
    void OnDrawGizmos()
    {
    }
}
