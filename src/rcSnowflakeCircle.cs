/*
 * Item pattern describing snowflakes in a ring around the spline. Its Initialise spawns nothing
 * and only waits one frame, and the ring is shown only as editor gizmos.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class rcSnowflakeCircle : rcItemPattern
{
    public float radius;
    public int numberInCircle;

    // Use this for initialization
    void Start ()
    {
    }
	
    // Update is called once per frame
    void Update ()
    {
        
    }

    public override IEnumerator Initialise(rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs, float trackWidth)
    {
        yield return null;
    }

    void OnDrawGizmos()
    {
        // Each point sits at angle 2πi/numberInCircle on a circle of the given radius, in the
        // plane that faces along the spline. With 4 points and radius 2, the points fall at (0,2),
        // (2,0), (0,-2) and (-2,0), and a count of 0 draws nothing. Drawing also moves this object
        // to the spline point at startingDistance.
        if (spline != null)
        {
            for (int i = 0; i < numberInCircle; i++)
            {
                float x = radius * Mathf.Sin(2 * Mathf.PI * i / numberInCircle);
                float y = radius * Mathf.Cos(2 * Mathf.PI * i / numberInCircle);

                rcSplineBaked.DataPoint splinePos = spline.GetDataPointAtTime(startingDistance, rcSplineBaked.AddressMode.Clamp);
                rcSplineBaked.DataPoint splineHeading = spline.GetDataPointAtTime(startingDistance + 0.05f, rcSplineBaked.AddressMode.Clamp);
                transform.position = (splinePos.Pos);
                // The heading is sampled 0.05 further along; if both samples match, as can happen
                // when clamped at the end, forward is left unchanged because a zero direction has
                // no facing.
                Vector3 dir = splineHeading.Pos - splinePos.Pos;
                if (dir != Vector3.zero)
                {
                    transform.forward = dir;
                }

                Matrix4x4 matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
                Gizmos.matrix = matrix;
                Gizmos.color = Color.blue;
                Gizmos.DrawWireSphere(new Vector3(x, y, 0), 0.75f);

            }
        }
    }
}
