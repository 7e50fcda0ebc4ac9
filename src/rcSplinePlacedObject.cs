/*
 * Ties an object to a spline. Its distance along the spline is recomputed from its position at
 * Start and, in the editor, every frame, where the object is also snapped onto the curve.
 * Subclasses hook in through virtual Awake, Start and Update methods, and the last two are called
 * only while playing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class rcSplinePlacedObject : MonoBehaviour
{
	public float    splineTime = 0.0f;
	public rcSpline spline;
	public bool     setRotation = false;
	protected Quaternion onSplineRotation;
	protected Vector3    onSplineTangent;

	void Awake() { AwakeVirtual(); }
	protected virtual void AwakeVirtual() {}
	protected virtual void StartVirtual() {}
	protected virtual void UpdateVirtual() {}

	void Start()
	{
        if (spline == null)
        {
            // The fallback expects the rcSpline two levels up, e.g. the object sits under a child
            // of the spline object.
            spline = transform.parent.parent.GetComponent<rcSpline>();
        }
        float normalisedSplineTime = spline.FindClosestTimeToPoint(transform.position);
        // Normalised time is scaled to distance: 0.25 on a 40 m spline gives splineTime 10.
        splineTime = normalisedSplineTime * spline.length;

		if( Application.isPlaying ) {
			StartVirtual();
		}
		rcSplineBaked.DataPoint dp = spline.GetDataPointAtTime( normalisedSplineTime, rcSplineBaked.AddressMode.Clamp );
		onSplineRotation = dp.Rotation;
		onSplineTangent  = dp.Tangent;
	}
	void Update() {
		if( Application.isPlaying ) {
			UpdateVirtual();
		} else if( Application.isEditor ) {
            if (spline == null)
            {
                spline = transform.parent.parent.GetComponent<rcSpline>();
            }
            float normalisedSplineTime = spline.FindClosestTimeToPoint(transform.position);
            splineTime = normalisedSplineTime * spline.length;
			rcSplineBaked.DataPoint dp = spline.GetDataPointAtTime( normalisedSplineTime, rcSplineBaked.AddressMode.Clamp );
			transform.position = dp.Pos;
			onSplineRotation   = dp.Rotation;
			onSplineTangent    = dp.Tangent;
			if( setRotation ) {
				transform.forward  = dp.Tangent;
			}
		}
	}
}
