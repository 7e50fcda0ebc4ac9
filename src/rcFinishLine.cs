/*
 * Builds a finish line on a spline. Initialise places a ring of cube markers at one point along
 * the spline and makes this object a trigger box. OnTriggerEnter then sets triggered when the
 * player passes through, and nothing in this class clears it. OnDrawGizmos repeats the ring maths
 * to preview the marker positions in the editor.
 */
using UnityEngine;
using System.Collections;

public class rcFinishLine : rcSnowflakeCircle
{
    public BoxCollider colliderRef;
    public bool triggered;

    public rcFinishLine()
    {
    }
	
	// Use this for initialization
	void Start ()
    {
	}

    /// <summary>
    /// There is no yield here, so this is an ordinary method. Every marker and the collider exist
    /// as soon as it returns, before the caller iterates the returned base enumerator.
    /// </summary>
    public override IEnumerator Initialise(rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs, float trackWidth)
    {
        if (spline != null)
        {
            for (int i = 0; i < numberInCircle; i++)
            {
                // Marker i sits at angle 2πi/numberInCircle, measured from the top. With 4 markers
                // and radius 2, i=0 gives (0,2) and i=1 gives (2,0).
                float flakeX = radius * Mathf.Sin(Mathf.PI*2 * i / numberInCircle);
                float flakeY = radius * Mathf.Cos(Mathf.PI*2 * i / numberInCircle);

                // get spline positioning (for rotation)
                rcSplineBaked.DataPoint splinePoint = spline.GetDataPointAtTime(startingDistance, rcSplineBaked.AddressMode.Clamp, false);
                // The point 0.1 further along gives the facing direction. Clamp keeps both lookups
                // on the spline near its end.
                rcSplineBaked.DataPoint splinePointAfter = spline.GetDataPointAtTime(startingDistance + 0.1f, rcSplineBaked.AddressMode.Clamp, false);
                // create a new flake for the circle
                GameObject flake = Instantiate(Resources.Load("Obstacles/SplineObsticals/1x1Cube")) as GameObject;
                flake.transform.parent = this.transform;
                flake.transform.localScale = Vector3.one;
                // The cube's own collider is removed so the markers do not collide with anything.
                if (flake.collider)
                {
                    Destroy(flake.collider);                    
                }
                flake.transform.position = splinePoint.Pos;
                Vector3 forward = splinePointAfter.Pos - splinePoint.Pos;
                // This is skipped when both points coincide, for example when both are clamped at
                // the spline's end, because a zero forward vector gives no usable rotation.
                if (forward != Vector3.zero) flake.transform.forward = forward;

                // position flake in the circle
                flake.transform.localPosition += new Vector3(flakeX, flakeY, 0);

                rcLogger.Log("rcFinishline:" + i + " | pos1: " + splinePoint.Pos + " | pos2: " + splinePointAfter.Pos);
                rcLogger.Log("rcFinishline:" + i + " | dir: " + forward);
            }
        }

       // An existing BoxCollider is reused; otherwise a new one is added. Either way it becomes a
       // 4×4×1 trigger centred on this object.
       if(gameObject.GetComponent<Collider>() == null) {
			colliderRef = gameObject.AddComponent < BoxCollider > () as BoxCollider;
       }
	else
	{
		colliderRef = gameObject.GetComponent < BoxCollider > () as BoxCollider;
	}

        rcLogger.Log("colliderRef: " + colliderRef );

        colliderRef.isTrigger = true;
        colliderRef.center = Vector3.zero;
        colliderRef.size = new Vector3(4, 4, 1);

        // A gravity-free Rigidbody lets Unity raise trigger events for this box.
        Rigidbody rigid_body = gameObject.AddComponent<Rigidbody>();

        rigid_body.useGravity = false;
		
		return base.Initialise(objectCreater, collectablePrefabs, trackWidth);
	}
	
	// Update is called once per frame
	void Update()
    {
	}

    void OnTriggerEnter(Collider other)
    {
        rcLogger.Log("Finish line trigger called by " + other.name);

        rcPlayerDragger pd = other.gameObject.GetComponent<rcPlayerDragger>();
        rcChildColliderPointer ccp = other.gameObject.GetComponent<rcChildColliderPointer>();

        // Hits on a child collider are traced through rcChildColliderPointer.head to the
        // rcPlayerDragger, so both direct hits and child hits count as the player.
        if ( pd == null && ccp != null )
        {
            pd = ccp.head.GetComponent<rcPlayerDragger>();
        }

        if(pd != null)
        {
            rcLogger.Log("Finish line passed by: " + other.gameObject.name );
            triggered = true;
        }
    }

    void OnDrawGizmos()
    {
        if (spline != null)
        {
            for (int i = 0; i < numberInCircle; i++)
            {
                float flakeX = radius * Mathf.Sin(Mathf.PI*2 * i / numberInCircle);
                float flakeY = radius * Mathf.Cos(Mathf.PI*2 * i / numberInCircle);

                rcSplineBaked.DataPoint splinePoint = spline.GetDataPointAtTime(startingDistance, rcSplineBaked.AddressMode.Clamp, false);
                // This uses a 0.05 step, while Initialise uses 0.1, so the previewed direction can
                // differ slightly on curves.
                rcSplineBaked.DataPoint splinePointAfter = spline.GetDataPointAtTime(startingDistance + 0.05f, rcSplineBaked.AddressMode.Clamp, false);
                // Drawing moves this object onto the spline point and aligns it, so the gizmo
                // matrix below places the spheres in the ring's frame.
                this.transform.position = splinePoint.Pos;
				
				
				
                Vector3 forward = splinePointAfter.Pos - splinePoint.Pos;
                if (forward != Vector3.zero) this.transform.forward = forward;
                Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
                Gizmos.matrix = m;
                Gizmos.color = Color.blue;
                Gizmos.DrawWireSphere( new Vector3( flakeX, flakeY,0), 0.75f);
            }
        }
    }
}
