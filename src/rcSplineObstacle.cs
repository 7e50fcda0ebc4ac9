/*
 * Positions an obstacle at a distance along a spline with a 2D grid offset, and runs its appear
 * and dissolve life cycle. Initialise records the first local scale once, restores it on every
 * call and enables the child collider. StartDissolve disables that collider and shrinks the scale
 * to zero over a given period, so a later Initialise brings the obstacle back to full size. The
 * gizmo draws the obstacle's box at its displaced spot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcSplineObstacle : rcObstacle 
{
	#region Public Variables	
	public float distance = 0;
	public rcSpline modeSpline;
	
	public Vector2 gridDisplacement = Vector2.zero;
	protected Vector3 startScale;
	public Vector2 realDisplacement = Vector2.zero;

    #endregion

    protected string prefabLocation = "Obstacles/SplineObsticals/1x1Cube";

    private bool setStartSize = false;

    #region Private Variables

    private Vector2 internalDisplacement{
		get {
			return gridDisplacement;
		}
	}

    #endregion

    #region Public Methods

    public virtual void Initialise()
	{
        // The scale is captured only on the first call, so a call made after a dissolve does not
        // store the shrunken scale.
        if (!setStartSize)
        {
            startScale = transform.localScale;
            setStartSize = true;
        }

        transform.localScale = startScale;

        EnableColliders();
    }

    #endregion

    #region Gizmos Methods

    void OnDrawGizmos()
	{
		if(modeSpline != null)
		{
			rcSplineBaked.DataPoint currentDP = modeSpline.GetDataPointAtTime( distance, rcSplineBaked.AddressMode.Clamp, false);
            rcSplineBaked.DataPoint tempDP = modeSpline.GetDataPointAtTime(distance + 0.05f, rcSplineBaked.AddressMode.Clamp, false);
            // Identical samples give no direction, so the method returns before assigning a zero
            // forward vector.
            if(tempDP.Pos == currentDP.Pos)
            {
                return;
            }
			transform.position = currentDP.Pos;
			transform.forward = (tempDP.Pos - currentDP.Pos);
			
			Matrix4x4 LocalSpace = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
			Gizmos.matrix = LocalSpace;
			
			Gizmos.color = Color.red;
            Gizmos.DrawWireCube(new Vector3(internalDisplacement.x, internalDisplacement.y, 0), internalSize);
		}
	}

    #endregion

    public void DisableColliders()
    {
        // Only the first collider found on this object or its children is toggled.
        Collider collider = gameObject.GetComponentInChildren<Collider>();
        if (collider != null)
        {
            collider.enabled = false;
        }
    }

    public void EnableColliders()
    {
        Collider collider = gameObject.GetComponentInChildren<Collider>();
        if (collider != null)
        {
            collider.enabled = true;
        }
    }

    public void StartDissolve(float dissolvePeriod)
    {
        DisableColliders();
        StartCoroutine(Dissolve(dissolvePeriod));
    }




    private IEnumerator Dissolve(float dissolvePeriod)
    {
        // Waits one frame before starting the timer.
        yield return null;

        var timeStarted = Time.time;
        while (Time.time - timeStarted < dissolvePeriod)
        {
            // The factor runs from 0 towards 1. For example, a 2 s period with 0.5 s elapsed
            // leaves 75% of startScale.
            float factor = (Time.time - timeStarted) / dissolvePeriod;
            transform.localScale = startScale * (1 - factor);

            yield return null;
        }


        // The loop exits before the factor reaches 1, so the scale is set to zero explicitly.
        transform.localScale = Vector3.zero;
    }
}
