/*
 * Moves this object along a baked spline each frame, keeping progress as a distance timeM and a
 * signed direction. Init, run from Start unless called earlier, picks the baked spline, can snap
 * timeM to the nearest point and, for banking, scans the tangents for turn peaks. UpdateManual
 * then advances timeM by speed times the time step, wraps, bounces, chains to nextSpline or stops
 * at the ends, samples the spline at timeM divided by length, and sets position plus a rotation
 * from baked rotations or from the tangent. SetNewSpline and Reset restore progress, speed, roll
 * and finish state together.
 */
using UnityEngine;
using System.Collections.Generic;

public class rcSplineFollower : MonoBehaviour
{
	/// <summary>
	/// UseRotationPoints copies baked rotations, UseTangent faces along the travel tangent with
	/// optional banking, None leaves rotation alone.
	/// </summary>
	public enum RotationMode
	{
		UseTangent,
		UseRotationPoints,
		None
	}

    //-----------------------------------------------------------------------------------------------------
    // User-Adjustable
    //-----------------------------------------------------------------------------------------------------
    public bool useAutoUpdate = true;

    /// <summary>
    /// Distance per second along the spline, and the starting value of adjustedSpeed.
    /// </summary>
    public float speedM = 10.0f;
    /// <summary>
    /// +1 moves toward the end and -1 toward the start; copied into direction by Init and Reset.
    /// </summary>
    public int initialDirection = 1;
    public bool autoReturn = true; // if true, returns to start or end once it reaches one end

    public rcSpline spline;
    public rcSpline nextSpline;
    /// <summary>
    /// Distance from the spline start in the spline's length units, not a 0–1 time.
    /// </summary>
    public float timeM;

    public RotationMode rotationMode;
    /// <summary>
    /// When set, Init and the one-shot resync start at the spline point closest to this object's
    /// position.
    /// </summary>
    public bool findClosestPointOnSpline;

    /// <summary>
    /// When set, adjustedSpeed changes with slope and replaces speedM each step, clamped between
    /// the two limits below.
    /// </summary>
    public bool autoAdjustSpeed;
    public float slopeAcceleration = 2.0f;
    public float minAdjustedSpeed = 5.0f;
    public float maxAdjustedSpeed = 50.0f;

    /// <summary>
    /// Read by Init to build the turn peaks and by UpdateManual for banking, which only applies
    /// with RotationMode.UseTangent.
    /// </summary>
    public bool autoAdjustRoll;
    public float adjustedRollAcceleration;
    public float adjustedRollAmplitude;

    //Will force reseting the spline code from internal vars
    public bool isSecondarySplinePresent = false;

    /// <summary>
    /// Init may already have been called by other code; the flag keeps it from running twice.
    /// </summary>
    void Start()
    {
        if (!initialised)
            Init();
    }

    //-----------------------------------------------------------------------------------------------------
    // Public Vars
    //-----------------------------------------------------------------------------------------------------
    [System.NonSerialized]
	public int finishCount;
	/// <summary>
	/// Set once an open, non-returning spline reaches an end; UpdateManual then does nothing unless
	/// nextSpline is set.
	/// </summary>
	[System.NonSerialized]
	public bool finished;

	private rcSplineBaked _splineBaked;

    /// <summary>
    /// Current speed when autoAdjustSpeed is on; starts at speedM.
    /// </summary>
    public float adjustedSpeed  {get; private set;}
    public float AdjustedRoll   {get; private set;} // Called Roll in this instance but it is actually Bank

    //-----------------------------------------------------------------------------------------------------
    // Hidden Vars
    //-----------------------------------------------------------------------------------------------------
    private struct RollLimit
    {
        /// <summary>
        /// A turn peak: the distance where it occurs and the signed angle in degrees between
        /// consecutive tangents there.
        /// </summary>
        public float timeOnSpline;
        public float rollLimit;
    }

    /// <summary>
    /// timeM before the latest UpdateManual step, exposed through prevTimeM.
    /// </summary>
    private float _prevTimeM;
	private float _direction = 1.0f;

    private bool initialised = false;

    /// <summary>
    /// Turn peaks in order of increasing distance, built by InitAutoRoll.
    /// </summary>
    private List<RollLimit> rollLimits;
    /// <summary>
    /// The peaks ahead of and behind timeM, used as bank targets and refreshed when timeM leaves
    /// the span between them.
    /// </summary>
    private RollLimit forwardLimit;
    private RollLimit behindLimit;
    /// <summary>
    /// Velocity state that SmoothDampAngle carries between frames.
    /// </summary>
    private float adjustedRollSpeed;

    /// <summary>
    /// Measures the angle between each pair of consecutive baked tangents, negative when their
    /// cross product points along this object's up. Within a run of same-sign angles it keeps the
    /// largest magnitude and its distance; when the sign flips and that peak exceeds 0.05 degrees,
    /// the peak is stored. Needs _splineBaked with an allocated tangent list, so Init assigns the
    /// spline first.
    /// </summary>
    private void InitAutoRoll()
    {
        rollLimits = new List<RollLimit>();

        Vector3 prevTangent = _splineBaked._dataPoints_Tangent[0];
        float prevRollLimit = 0.0f;
        float localMaxRoll = -1.0f;
        RollLimit localRollLimit = new RollLimit();

        for (int i = 1; i < _splineBaked._dataPoints_Tangent.Count; ++i)
        {
            float angleDiff = Vector3.Angle(prevTangent, _splineBaked._dataPoints_Tangent[i]);

            if (Vector3.Dot(Vector3.Cross(prevTangent, _splineBaked._dataPoints_Tangent[i]).normalized, transform.up) > 0.0f)
                angleDiff = -angleDiff;

            prevTangent = _splineBaked._dataPoints_Tangent[i];

            if (Mathf.Abs(localRollLimit.rollLimit) > 0.05f)
            {
                // A sign change since the previous angle ends a run, with zero counting as either
                // sign; a peak is skipped only when it equals both of the last two stored values.
                if ((prevRollLimit <= 0.0f && angleDiff >= 0.0f) || (prevRollLimit >= 0.0f && angleDiff <= 0.0f))
                {
                    // we've reached a local maximum, so store it
                    if (rollLimits.Count < 2 || (rollLimits[rollLimits.Count - 1].rollLimit != rollLimits[rollLimits.Count - 2].rollLimit ||
                            rollLimits[rollLimits.Count - 1].rollLimit != localRollLimit.rollLimit))
                    {
                        rollLimits.Add(localRollLimit);
                        // Resetting to -1 lets the next angle start the new run's maximum.
                        localMaxRoll = -1.0f;
                    }
                }
            }

            prevRollLimit = angleDiff;

            // take the max roll
            if (Mathf.Abs(prevRollLimit) >= localMaxRoll)
            {
                localMaxRoll = Mathf.Abs(prevRollLimit);
                // The distance is the spacing times the index of the later tangent, so spacing 0.5
                // and i = 7 give 3.5.
                localRollLimit.timeOnSpline = _splineBaked.bakedSeperation[0] * i;
                localRollLimit.rollLimit = prevRollLimit;
            }
        }

        // The last run has no sign change after it, so its peak is stored here under the same
        // tests.
        if (Mathf.Abs(localRollLimit.rollLimit) > 0.05f)
        {
            if (rollLimits.Count < 2 || (rollLimits[rollLimits.Count - 1].rollLimit != rollLimits[rollLimits.Count - 2].rollLimit ||
                rollLimits[rollLimits.Count - 1].rollLimit != localRollLimit.rollLimit))
            {
                rollLimits.Add(localRollLimit);
                localMaxRoll = -1.0f;
            }
        }
    }

    /// <summary>
    /// Direction and speed are reset but timeM is kept unless findClosestPointOnSpline is set; the
    /// search returns a 0–1 time, so it is multiplied back into distance.
    /// </summary>
    public void Init()
    {
        _direction = initialDirection;
        adjustedSpeed = speedM;

        if (spline != null)
        {
            splineBaked = spline;
        }

        if (_splineBaked != null && findClosestPointOnSpline)
        {
            timeM = _splineBaked.FindClosestTimeToPoint(this.transform.position) * _splineBaked.length;
        }

        if (autoAdjustRoll)
        {
            InitAutoRoll();
        }

	    initialised = true;
    }

	/// <summary>
	/// A null newSpline keeps the previous baked spline; progress is a 0–1 fraction handed to
	/// Reset, which also restores direction, speed, roll and finish state.
	/// </summary>
	public void SetNewSpline(rcSpline newSpline, float progress = 0.0f)
	{
		spline = newSpline;

		if (spline != null)
		{
			splineBaked = spline;
		}

		Reset(progress);
	}


    /// <summary>
    /// Normalised 0–1 position; needs a baked spline with nonzero length.
    /// </summary>
    public float GetSplineProgress()
    {
        return timeM / _splineBaked.length;
    }

    /// <summary>
    /// Reads the baked spline's length, so a baked spline must be set first.
    /// </summary>
    public void Reset(float progress = 0.0f)
    {
        finishCount = 0;
        finished = false;

        direction = initialDirection;
        adjustedSpeed = speedM;
        AdjustedRoll = 0.0f;
        adjustedRollSpeed = 0.0f;
        // Putting the forward peak at 0 and the behind peak at the full length means the first
        // banking step after a move searches for new peaks.
        forwardLimit.rollLimit = 0.0f;
        forwardLimit.timeOnSpline = 0.0f;
        behindLimit.rollLimit = 0.0f;
        behindLimit.timeOnSpline = _splineBaked.length;
        timeM = progress*_splineBaked.length;
    }

    void Update()
    {
        // One-shot request to re-read the spline and optionally snap to the closest point, cleared
        // after use.
        if (isSecondarySplinePresent)
        {
            if (spline != null)
            {
                splineBaked = spline;
            }

            if (_splineBaked != null && findClosestPointOnSpline)
            {
                timeM = _splineBaked.FindClosestTimeToPoint(this.transform.position) * _splineBaked.length;
            }

            isSecondarySplinePresent = false;
        }
        
        // With useAutoUpdate off, callers drive movement through UpdateManual themselves.
        if (useAutoUpdate)
            UpdateManual(Time.deltaTime);
    }

    /// <summary>
    /// Debug records of finishCount and of the lowest, highest and latest normalised time seen.
    /// </summary>
    public int dbgFinishCount;
    public float dbgMaxTime;
    public float dbgMinTime = 9999.9f;
    public float dbgNormalisedTime;

    /// <summary>
    /// Advances by zDT seconds and returns the distance moved, or 0 when no baked spline is set or
    /// the follower has finished with no nextSpline.
    /// </summary>
    public float UpdateManual(float zDT)
	{
		// Saved before any early return, so prevTimeM equals timeM after a step that moved
		// nothing.
		_prevTimeM = timeM;

	    float dist = 0.0f;

        if (!_splineBaked)
            return dist;

	    float splineLength = _splineBaked.length;

		if (finished && nextSpline == null)
		{
            return dist;
		}

	    bool autoClose = _splineBaked.autoClose;

	    if (autoAdjustSpeed)
	        dist = adjustedSpeed * zDT;
	    else
            dist = speedM * zDT;

		// On a loop the position wraps: length 4.8 and timeM 4.7 plus 0.3 give 5.0, stored as 0.2.
		if (autoClose)
		{
			timeM += dist * direction;
			if (timeM > splineLength)
			{
				timeM -= splineLength;
			}
			else if (timeM < 0.0f)
			{
				timeM += splineLength;
			}
		}
		else
		{
			timeM += dist * direction;
			if (direction > 0.0f && timeM > splineLength)
			{
				// Overshoot is reflected back: length 4.8 and timeM 5.0 give 4.6, and the follower
				// turns round.
				if (autoReturn)
				{
					timeM = splineLength - (timeM - splineLength);
					direction = -direction;
				}
				else if (nextSpline != null)
				{
				    // Carries the overshoot onto the next spline; SetNewSpline resets finishCount
				    // to 0, and the decrement here cancels the increment below, so finished stays
				    // false.
				    float remainder = timeM - splineLength;
					SetNewSpline(nextSpline);
                    timeM = remainder;
				    nextSpline = null;
			        finishCount--;
				}
                else
                {
                    // With neither a return nor a next spline, the follower stops at the end.
                    timeM = splineLength;

                }


				finishCount++;
			}
			else if (direction < 0.0f && timeM < 0.0f)
			{
				// Reflects the overshoot past the start; without autoReturn the direction stays
				// negative, but finished is set below, so movement stops unless nextSpline is set.
				timeM = -timeM;
				if (autoReturn)
				{
					direction = -direction;
				}
				finishCount++;
			}

            dbgFinishCount = finishCount;

			// Any nonzero count ends an open spline when autoReturn is off; with autoReturn it
			// keeps bouncing.
			if (!autoReturn && finishCount != 0)
			{
				finished = true;
			}
		}



		float normTime = timeM / (splineLength);

        if (normTime < dbgMinTime)
            dbgMinTime = normTime;

        if (normTime > dbgMaxTime)
            dbgMaxTime = normTime;

	    dbgNormalisedTime = normTime;

        // Sampled in world space; clamped addressing keeps the end points exact on open splines.
        rcSplineBaked.DataPoint splineData = _splineBaked.GetDataPointAtTime(normTime, rcSplineBaked.AddressMode.Clamp);

	    if (autoAdjustSpeed)
	    {
	        // Angle between world up and the travel tangent: 0° is straight up and slows by
	        // slopeAcceleration per second, 90° is level with no change, 180° is straight down and
	        // speeds up at the same rate. E.g. 45° removes half of slopeAcceleration × zDT.
	        float angle = Vector3.Angle(new Vector3(0.0f, 1.0f, 0.0f), splineData.Tangent * direction);
            if (angle <= 90.0f)
            {
                adjustedSpeed -= (1.0f-(angle/90.0f))*slopeAcceleration*zDT;
            }
            else
            {
                adjustedSpeed += ((angle/90.0f)-1.0f)*slopeAcceleration*zDT;
            }
	        adjustedSpeed = Mathf.Clamp(adjustedSpeed, minAdjustedSpeed, maxAdjustedSpeed);
	    }

		transform.position = splineData.Pos;

	    // The sampled rotation is the baked value, since GetDataPointAtTime converts only position
	    // and tangent.
	    if (rotationMode == RotationMode.UseRotationPoints)
	    {
	        transform.rotation = splineData.Rotation;
	    }

        if (rotationMode == RotationMode.UseTangent)
        {
            if (autoAdjustRoll)
            {
                // Peaks are searched only after passing the current forward peak when moving
                // forward, or the behind peak when moving back, or on crossing an end.
                if (rollLimits.Count > 0 &&
                    ((direction > 0.0f && (timeM > forwardLimit.timeOnSpline || (timeM - dist * direction < 0.0f))) ||
                    (direction < 0.0f && (timeM < behindLimit.timeOnSpline || (timeM + dist * direction > splineLength)))))
                {
                    // find the closest roll limits
                    RollLimit localForwardLimit = new RollLimit();
                    RollLimit localBehindLimit = new RollLimit();

                    localForwardLimit.rollLimit = 0.0f;
                    localForwardLimit.timeOnSpline = 0.0f;

                    localBehindLimit.rollLimit = 0.0f;
                    localBehindLimit.timeOnSpline = splineLength;

                    // Before the first peak, the peak ahead becomes the first one; behind is the
                    // last peak on a loop, else a zero peak at distance 0.
                    if (timeM <= rollLimits[0].timeOnSpline)
                    {
                        if (autoClose)
                        {
                            localForwardLimit = rollLimits[rollLimits.Count - 1];
                        }
                        localBehindLimit = rollLimits[0];
                    }
                    else if (timeM >= rollLimits[rollLimits.Count - 1].timeOnSpline)
                    {
                        // After the last peak, that peak is behind; ahead is the first peak on a
                        // loop, else a zero peak at the spline end.
                        localForwardLimit = rollLimits[rollLimits.Count - 1];
                        if (autoClose)
                        {
                            localBehindLimit = rollLimits[0];
                        }
                    }
                    else
                    {
                        // Between peaks the surrounding pair is found; a timeM exactly on a peak
                        // matches no pair and keeps the zero defaults.
                        for (int i = 0; i < rollLimits.Count - 1; ++i)
                        {
                            if (timeM > rollLimits[i].timeOnSpline && timeM < rollLimits[i + 1].timeOnSpline)
                            {
                                localForwardLimit = rollLimits[i];
                                localBehindLimit = rollLimits[i + 1];
                                break;
                            }
                        }
                    }

                    // The local names are swapped on assignment: forwardLimit ends up as the later
                    // peak and behindLimit as the earlier one.
                    behindLimit = localForwardLimit;
                    forwardLimit = localBehindLimit;
                }


                // now adjust roll to those limits
                float timeDist = Mathf.Abs(forwardLimit.timeOnSpline - behindLimit.timeOnSpline);

                //timeDist should be adjusted to the speed we are currently travelling on this spline in order
                //to smoothly transition across bank regions
                if (autoAdjustSpeed)
                    timeDist /= adjustedSpeed;
                else
                    timeDist /= speedM;

                // Peak spacing divided by speed is the time to cross it, and times
                // adjustedRollAcceleration that is the smoothing time: peaks 10 apart at speed 5
                // give 2 s. The target is the peak ahead when moving forward and the negated peak
                // behind when moving back, multiplied by adjustedRollAmplitude twice in total.
                float adjRoll = 0.0f;
                if (direction > 0.0f)
                {
                    adjRoll = forwardLimit.rollLimit * adjustedRollAmplitude;
                }
                else
                {
                    adjRoll = -behindLimit.rollLimit * adjustedRollAmplitude;
                }
                AdjustedRoll = Mathf.SmoothDampAngle(AdjustedRoll, adjRoll * adjustedRollAmplitude, ref adjustedRollSpeed, timeDist * adjustedRollAcceleration);

                // Falls back to the current forward when the tangent is near zero, and reverses
                // the tangent when travelling backward.
                Vector3 lookVec = transform.forward;

                if (splineData.Tangent.sqrMagnitude > 0.01f)
                {
                    if (direction > 0.0f)
                    {
                        lookVec = splineData.Tangent;
                    }
                    else
                    {
                        lookVec = -splineData.Tangent;
                    }
                }

                // Right and up are rebuilt from world up so the heading is level before the bank;
                // the roll is then applied in degrees about the new forward.
                Vector3 right = Vector3.Cross(lookVec, Vector3.up).normalized;
                Vector3 up = Vector3.Cross(right, lookVec).normalized;

                transform.rotation = Quaternion.LookRotation(lookVec, up);
                transform.Rotate(transform.forward, AdjustedRoll, Space.World);
            }
            else
            {
                // Without banking, faces a point 10 units along the tangent, reversed when
                // travelling backward; near-zero tangents leave rotation unchanged.
                if (splineData.Tangent.sqrMagnitude > 0.01f)
                {
                    if (direction > 0.0f)
                    {
                        transform.LookAt(transform.position + splineData.Tangent * 10.0f, Vector3.up);
                    }
                    else
                    {
                        transform.LookAt(transform.position - splineData.Tangent * 10.0f, Vector3.up);
                    }
                }
            }
        }
		return dist;
	}

	/// <summary>
	/// Write-only; setting it does not rerun Init or Reset, so timeM and the peaks keep their old
	/// values.
	/// </summary>
	public rcSplineBaked splineBaked
	{
		set
		{
			_splineBaked = value;
		}
	}

	public float prevTimeM
	{
		get
		{
			return _prevTimeM;
		}
	}

	/// <summary>
	/// Only the sign is tested, but the magnitude also scales each step, since timeM changes by
	/// dist times direction.
	/// </summary>
	public float direction
	{
		set
		{
			_direction = value;
		}

		get
		{
			return _direction;
		}
	}
}
