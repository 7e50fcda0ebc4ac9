/*
 * Moves a camera along cameraSpline through the rcActionBox stops found under it, taking them in
 * order of distance along the spline and pausing at each. Each UpdateManual call works out a speed
 * scale from the slowdown zone before the current box and the speedup zone after the previous one,
 * then steps an internal rcSplineFollower. movementCount counts the stops already made, so
 * comparing it with curActionBox shows whether the camera has already paused at the current box.
 * Reset needs cameraSpline set and at least one rcActionBox child.
 */
using System.Collections.Generic;
using UnityEngine;

public class rcActionBoxSplineFollower : MonoBehaviour
{
    public bool stopMovementIfLostCalibration = true;

    private List<rcActionBox> _actionBoxes;
    public rcSpline cameraSpline;
    public int curActionBox;
    public bool movement = true;
    public float speedM = 2.0f;
    private rcSplineFollower _splineFollower;
    public rcSplineFollower.RotationMode rotationMode;
    public bool findClosestPointOnSpline;
    public bool useSlowdownZone = true;
    public bool useSpeedupZone = true;

    TouchTracker touchTracker;

    private int movementCount;

    public List<rcActionBox> actionBoxes
    {
        get
        {
            return _actionBoxes;
        }
        set
        {
            _actionBoxes = value;
        }
    }

    public rcSplineFollower splineFollower
    {
        get { return _splineFollower; }
    }

    private bool _hasReachedEndOfSpline = false;
    public bool hasReachedEndOfSpline
    {
        get { return _hasReachedEndOfSpline; }
    }

    private bool isInitialisedOnSpline = false;

    /// <summary>
    /// Auto-update is off so only UpdateManual moves the follower; rotationMode and
    /// findClosestPointOnSpline are copied just once here.
    /// </summary>
    void Awake()
    {
        touchTracker = rcObjectMgr.touchTracker;
        _splineFollower = gameObject.AddComponent<rcSplineFollower>();
        splineFollower.useAutoUpdate = false;
        splineFollower.autoReturn = false;
        splineFollower.rotationMode = this.rotationMode;
        splineFollower.findClosestPointOnSpline = findClosestPointOnSpline;
        Reset();
    }

    public void Reset()
    {
        curActionBox = 0;
        movementCount = 0;
        splineFollower.spline = cameraSpline;
        splineFollower.Init();
        splineFollower.Reset();

        // Sorting by splineTime makes the curActionBox index follow the order of travel.
        actionBoxes = new List<rcActionBox>(cameraSpline.GetComponentsInChildren<rcActionBox>());
        actionBoxes.Sort(delegate(rcActionBox a, rcActionBox b) { return a.splineTime.CompareTo(b.splineTime); });

        // A zero-time pass with movement on places the follower without advancing it; movement is
        // then left false, so the caller must set it true to start.
        movement = true;
        UpdateManual(0.0f);
        movement = false;
    }

    public void UpdateManual(float dt)
    {
        _hasReachedEndOfSpline = false;

        if (movement)
        {
            float speedScale = 1.0f;
            rcActionBox actionBox = actionBoxes[curActionBox];

            if (splineFollower.timeM < actionBox.splineTime)
            {
                // speedup
                if (curActionBox > 0)
                {
                    var prevActionBox = actionBoxes[curActionBox - 1];
                    // Distance travelled past the previous box; e.g. exitZoneM 2 and 0.5 past
                    // gives speedScale 0.25.
                    float timeThroughExitZone = splineFollower.timeM - prevActionBox.splineTime;
                    if (useSpeedupZone && (timeThroughExitZone < prevActionBox.exitZoneM))
                    {
                        speedScale = timeThroughExitZone / prevActionBox.exitZoneM;
                    }
                }

                // slowdown
                float timeToEnterZone = actionBox.splineTime - splineFollower.timeM;
                if (useSlowdownZone && (timeToEnterZone < actionBox.enterZoneM))
                {
                    float zoneScale = timeToEnterZone / actionBox.enterZoneM;
                    if (zoneScale < speedScale)
                    {
                        speedScale = zoneScale;
                    }
                    // Within 0.0001 the follower is snapped onto the box; the 0.1 floor below
                    // still nudges it past, so the next call takes the stop branch.
                    if (timeToEnterZone < 0.0001f)
                    {
                        speedScale = 0;
                        splineFollower.timeM = actionBox.splineTime;
                    }
                }
            }
            else if (movementCount == curActionBox)
            {
                // Incrementing movementCount marks this box as visited, so once movement is
                // resumed the next branch advances curActionBox instead of stopping again.
                movement = false;
                ++movementCount;
                // stop with camera at an action box
            }
            else if (curActionBox < actionBoxes.Count - 1)
            {
                // get to the next actionbox ASAP
                ++curActionBox;
                // Zero is lifted to the 0.1 floor below, so the camera creeps on; after the last
                // box no branch matches and it runs at full speed.
                speedScale = 0.0f;
            }
            if (movement)
            {
                if (speedScale < 0.1f)
                {
                    speedScale = 0.1f;
                }
                // Comes after the floor so that lost calibration halts the camera completely.
                if (stopMovementIfLostCalibration && !touchTracker.InputCalibrated)
                {
                    speedScale = 0.0f;
                }

                if (splineFollower.timeM < splineFollower.spline.length)
                {
                    splineFollower.speedM = speedM * speedScale;
                    splineFollower.UpdateManual(dt);
                    isInitialisedOnSpline = true;
                }
                else
                {
                    // True for this call only, because the flag is cleared at the top of each
                    // UpdateManual.
                    _hasReachedEndOfSpline = true;
                }
            }
        }

        // Dont want to do this every fixed update
        if (!isInitialisedOnSpline)
        {
            // Evaluates the follower once even while movement is false; nothing here clears the
            // flag, so this runs at most once.
            splineFollower.UpdateManual(dt);
            isInitialisedOnSpline = true;
        }
    }
}
