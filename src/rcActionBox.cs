/*
 * Data for one stop on a camera spline; the follower reads splineTime, enterZoneM and exitZoneM
 * from it to shape speed.
 */
using UnityEngine;

public class rcActionBox : rcSplinePlacedObject
{
    public float tilt = 0;
    public bool fixedCameraAngle = false;
    public Vector3 fixedCameraEulers = new Vector3();
    public float enterZoneM = 2.0f;
    public float exitZoneM = 2.0f;

    public Vector3[] farPointWS = new Vector3[4];
    public bool landscapeAspect = true;
}
