/*
 * Holds sizing and crash data for an obstacle prefab. On Start it gets a kinematic Rigidbody if
 * one is missing, gathers its child colliders and snaps to its parent's origin. Any entry from
 * layer 11 passes those colliders to the player dragger's HitObstacle.
 */
using UnityEngine;

public class rcObstacleInfo : MonoBehaviour
{
    public enum CrashSound
    {
        NONE,
        METAL,
        TREE,
        ICE,
        XMAS
    }

    public float xSize;
    public float ySize;
    public float zSize;
    public bool canRotate;

    public CrashSound crashSound;

    protected Collider[] colliders;

    void Start()
    {
        Init();
    }

    public virtual void Init()
    {
        if (gameObject.rigidbody == null)
        {
            gameObject.AddComponent<Rigidbody>();
            gameObject.rigidbody.useGravity = false;
            gameObject.rigidbody.isKinematic = true;
        }

        colliders = gameObject.GetComponentsInChildren<Collider>();

        // This centres the obstacle on its holder, whatever offset the prefab had.
        transform.localPosition = Vector3.zero;

    }

	// Update is called once per frame
	void Update ()
    {
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 11)
        {
            rcPlayerDragger.GetInstance().HitObstacle(this, colliders);
        }
    }
}
