using UnityEngine;
using System.Collections.Generic;

/*
 * PlayerInput.cs - Provides device tracking capabilities using the MatchTouches() function.
 * The device is typically sandwiched between the thumb and some or all of the index, middle, ring and pinky fingers.
 * The finger contacts are termed back0, back1 and front due to their approximate relative positions.
 * 
 * Implementation concepts:
 * 
 * PlayerInput can calibrate itself automatically as fingers come into contact with the device.
 * 
 * Capabilities include:
 * - Configurable "button" touch regions defined by the calibrated footprint
 * - Ability to track the device if fingers are lost for a time. This is helpful since touch glitches
 *   are often when the player snugs up their grip, perhaps to avoid dropping the device, and may 
 *   lose contact in the process. The alternative approach of using a centroid with the current 
 *   active touches creates the effect of the device appearing to jump around.
 */

public struct TouchEntry
{
    /// <summary>
    /// One slot of the caller's touch table; inUse marks it as holding a live contact, and Clear
    /// resets it to an unused, cancelled state.
    /// </summary>
    public bool inUse;
    public bool calibrated;
    public bool extraTouch;
    public bool filtered;
    public Vector2 position;
    public Vector2 deltaPosition;
    public TouchPhase phase;

    public void SetTouch(Touch touch, bool bFiltered, bool bCalibrated)
    {
        inUse = true;
        calibrated = bCalibrated;
        filtered = bFiltered;
        position = touch.position;
        deltaPosition = touch.deltaPosition;
        phase = touch.phase;
    }

    /// <summary>
    /// Same as the Unity overload, so touches from rcTouchServer fill the table the same way.
    /// </summary>
    public void SetTouch(rcTouchServer.Touch touch, bool bFiltered, bool bCalibrated)
    {
        inUse = true;
        calibrated = bCalibrated;
        filtered = bFiltered;
        position = touch.position;
        deltaPosition = touch.deltaPosition;
        phase = touch.phase;
    }

    public void Clear()
    {
        inUse = false;
        calibrated = false;
        filtered = false;
        position = Vector2.zero;
        deltaPosition = Vector2.zero;
        phase = TouchPhase.Canceled;
    }
};

/// <summary>
/// Tracks the three calibrated contacts (back0, back1, front) frame to frame, keeping the last
/// known positions so the piece can still be followed when contacts drop out.
/// </summary>
public class PlayerInput
{
    // detect feature (2)
    enum CalibratedTouch
    {
        kNone,
        kBackPos0,
        kBackPos1,
        kFrontPos
    };

    /// <summary>
    /// One hypothesis for EstimateError: touches index0 and index1 are taken as calibratedTouch0
    /// and calibratedTouch1, and the third point is rebuilt from localPos2 relative to them.
    /// </summary>
    private struct MatchInput
    {
        public CalibrationTest test;
        public CalibratedTouch calibratedTouch0;
        public Vector2 calibratedPoint0;
        public CalibratedTouch calibratedTouch1;
        public Vector2 calibratedPoint1;
        public int index0;
        public int index1;
        public Vector2 calibratedPoint2;
        public Vector2 localPos2;

        public void SetPoint0(CalibratedTouch calibratedTouch, Vector2 calibratedPoint, int index)
        {
            calibratedPoint0 = calibratedPoint;
            calibratedTouch0 = calibratedTouch;
            index0 = index;
        }

        public void SetPoint1(CalibratedTouch calibratedTouch, Vector2 calibratedPoint, int index)
        {
            calibratedPoint1 = calibratedPoint;
            calibratedTouch1 = calibratedTouch;
            index1 = index;
        }

        public void SetPoint2(Vector2 calibratedPoint, Vector2 localPos)
        {
            calibratedPoint2 = calibratedPoint;
            localPos2 = localPos;
        }
    };

    enum CalibrationTest
    {
        kDistance,
        kAngle
    };
    // detect feature (2)
    private struct MatchResults
    {
        public float minDist;
        public CalibratedTouch match0;
        public CalibratedTouch match1;
        public int index0;
        public int index1;
        public Vector2 touch0;
        public Vector2 touch1;
        public Vector2 touch2;
    };

    // Locally track the player positions so we can track with missing finger contacts
    public Vector2 backPos0 = Vector2.zero;     // player's back finger
    public Vector2 backPos1 = Vector2.zero;     // player's back finger
    public Vector2 frontPos = Vector2.zero;     // player's front finger (middle finger)
    private Vector2 localBackPos0;              // position of back touch relative to other two touches (useful for recovering from lost individual finger(s))
    private Vector2 localBackPos1;              // position of back touch relative to other two touches 
    private Vector2 localFrontPos;              // position of front touch relative to other two touches 
    public Vector2 facing;                      // normal to the front (middle finger) touch
    public bool calibrated = false;             // true if calibrated
    public bool wasCalibrated = false;          // true if last frame was calibrated
    public float lostCalibrationTime = 0.0f;    // time the calibration was lost
    public float calibrationDistance = 0.0f;    // sum of distance between these two touches and pointing finger
    public float calibrationAngle = 0.0f;       // sum of angles

    public bool actionButton = false;           // action button pressed
    public bool weaponButton = false;           // weapon change button pressed
    public Vector2 floatingActionPos = Vector2.zero;    // touch down pos of floating action button
    public int actionButtonIndex;               // index of active touch associated with the action button
    public int weaponButtonIndex;               // index of active touch associated with the weapon change button
    public Vector2 singleTouchPoint = Vector2.zero;     // single point touch joystick
    public bool singleTouchPointButton = false;     // true if singleton touch detected

    public rcFootprintMgr footprintMgr;
    public rcFootprintInfo calibratedFootprint = null;

    private Vector2 savedBackPos0;
    private Vector2 savedBackPos1;
    private Vector2 savedFrontPos;

    // Precomputed index pairs for each number of active touches
    public static int[] pairs2 = GeneratePairs(2);
    public static int[] pairs3 = GeneratePairs(3);
    public static int[] pairs4 = GeneratePairs(4);
    public static int[] pairs5 = GeneratePairs(5);
    public static int[] pairs6 = GeneratePairs(6);
    public static int[] pairs7 = GeneratePairs(7);
    public static int[] pairs8 = GeneratePairs(8);
    public static int[] pairs9 = GeneratePairs(9);
    public static int[] pairs10 = GeneratePairs(10);
    public static int[] pairs11 = GeneratePairs(11);

    // Init every frame
    public void InitFrame()
    {
        // Snapshot before matching so CalcFacing can roll back to these positions if the new
        // facing diverges.
        savedBackPos0 = backPos0;
        savedBackPos1 = backPos1;
        savedFrontPos = frontPos;
        wasCalibrated = calibrated;
        // Once calibration is lost, the footprint is dropped at the start of the next frame;
        // MatchTouches then keeps reusing the last known points.
        if (!calibrated)
        {
            calibratedFootprint = null;
        }
        // Button states are per frame and are only set again by CheckExtraTouches.
        actionButton = false;
        weaponButton = false;
        actionButtonIndex = -1;
        weaponButtonIndex = -1;
        singleTouchPointButton = false;
    }

    public int[] CalibrateTouches(int numActiveTouches, int[] activeTouchIndices, TouchEntry[] touches)
    {
        int[] indices = null;

        if (numActiveTouches >= 3)
        {
            int[] candidatePairs = GetCandidatePairs(numActiveTouches);
            if (candidatePairs != null)
            {
                // do full footprint check
                // test every pair in both configurations
                for (int i = 0; i < candidatePairs.Length * 2; i += 2)
                {
                    int index0, index1;
                    if (i < candidatePairs.Length)
                    {
                        index0 = activeTouchIndices[candidatePairs[i]];
                        index1 = activeTouchIndices[candidatePairs[i + 1]];
                    }
                    else
                    {
                        int j = i - candidatePairs.Length;
                        index0 = activeTouchIndices[candidatePairs[j + 1]];
                        index1 = activeTouchIndices[candidatePairs[j]];
                    }

                    int frontIndex;
                    rcFootprintInfo footprint = footprintMgr.FindMatchingFootprint(index0, index1, numActiveTouches, activeTouchIndices, touches, out frontIndex);
                    if (footprint != null && frontIndex >= 0)
                    {
                        // Abort if we already have a calibrated footprint different than this one
                        if (!calibrated || calibratedFootprint == footprint)
                        {
                            calibratedFootprint = footprint;
                            Vector2 bp0 = touches[index0].position;
                            Vector2 bp1 = touches[index1].position;
                            Vector2 fp = touches[frontIndex].position;
                            indices = new int[] { index0, index1, frontIndex };
                            SetCalibrationPoints(bp0, bp1, fp);
                            // The first footprint accepted wins; later pairs are not tried.
                            break;
                        }
                    }
                }
            }
        }
        else if (numActiveTouches == 2)
        {
            // Two finger footprint check
            rcFootprintInfo footprint = footprintMgr.FindMatchingFootprint2(0, 1, touches);
            if (footprint != null)
            {
                // Abort if we already have a calibrated footprint different than this one
                if (!calibrated || calibratedFootprint == footprint)
                {
                    calibratedFootprint = footprint;
                    Vector2 bp0 = touches[0].position;
                    Vector2 bp1 = touches[1].position;
                    // The leftmost touch becomes back0, so the synthesised front point lands on a
                    // fixed side of the pair.
                    bool horizontalFootprint = bp0.x < bp1.x; // back0 is the leftmost touch
                    if (horizontalFootprint)
                    {
                        Vector2 fp = CalcFrontPos(bp0, bp1);
                        SetCalibrationPoints(bp0, bp1, fp);
                    }
                    else
                    {
                        Vector2 fp = CalcFrontPos(bp1, bp0);
                        SetCalibrationPoints(bp1, bp0, fp);
                    }
                    indices = new int[] { 0, 1 };
                }
            }
        }

        return indices;

    }

    // CalcFrontPos
    // Figure out front position
    public Vector2 CalcFrontPos(Vector2 bp0, Vector2 bp1)
    {
        Vector2 dir = bp1 - bp0;
        // The front point is two back-pair lengths away, perpendicular to the pair. Example:
        // bp0=(0,0), bp1=(10,0) gives (0,20).
        Vector2 fp = bp0 + 2.0f * new Vector2(-dir.y, dir.x);

        return fp;
    }

    // CalibrateMinDist
    // Treat the backmost 2 touches as the backPoints and the frontmost as the middle finger (front) point
    public void CalibrateMinDist(TouchEntry[] touches, int t0, int t1, int t2)
    {
        Vector2 a = touches[t0].position;
        Vector2 b = touches[t1].position;
        Vector2 p = touches[t2].position;

        float tpDist01 = Vector2.Distance(a, b);
        float tpDist02 = Vector2.Distance(a, p);
        float tpDist12 = Vector2.Distance(b, p);

        // The two closest touches are taken as the back pair and the remaining one as front. If
        // the shortest distances tie, no branch matches and nothing changes.
        if (tpDist01 < tpDist02 && tpDist01 < tpDist12)
        {
            SetCalibrationPoints(a, b, p);
        }
        else if (tpDist02 < tpDist01 && tpDist02 < tpDist12)
        {
            SetCalibrationPoints(a, p, b);
        }
        else if (tpDist12 < tpDist01 && tpDist12 < tpDist02)
        {
            SetCalibrationPoints(b, p, a);
        }
    }

    /// <summary>
    /// Sets the three points and stores each one in the local frame of the other two, so any one
    /// can be rebuilt from the remaining pair. It also stores the perimeter and angle sum used by
    /// ValidateTouches3.
    /// </summary>
    public void SetCalibrationPoints(Vector2 bp0, Vector2 bp1, Vector2 fp)
    {
        // make sure bp0 is counter-clockwise from bp1 (so, to the right of the dir from bp1 to fp).
        float t = CalcWinding(bp0, bp1, fp);
        // Swapping on a positive winding fixes the order of back0 and back1, so local coordinates
        // and facing keep a consistent sign.
        if (t > 0)
        {
            Vector2 swap = bp0;
            bp0 = bp1;
            bp1 = swap;
        }

        backPos0 = bp0;
        backPos1 = bp1;
        frontPos = fp;

        localFrontPos = CalcLocalCoord(backPos0, backPos1, frontPos);
        localBackPos1 = CalcLocalCoord(frontPos, backPos0, backPos1);
        localBackPos0 = CalcLocalCoord(backPos1, frontPos, backPos0);
        calibrationDistance = CalcAccumulatedDist(backPos0, backPos1, frontPos);
        calibrationAngle = CalcAccumulatedAngle(backPos0, backPos1, frontPos);
        calibrated = true;
    }

    public void LostCalibration()
    {
        calibrated = false;
        lostCalibrationTime = Time.time;
    }

    public float MinDistToCalibratedPoints(Vector2 touchPos)
    {
        float distMin = float.MaxValue;
        // The last positions are still used for one second after calibration is lost. Otherwise
        // the result is float.MaxValue, which means no nearby point.
        if (calibrated || Time.time - lostCalibrationTime < 1.0f)
        {
            float distToBackPos0 = Vector2.Distance(touchPos, backPos0);
            float distToBackPos1 = Vector2.Distance(touchPos, backPos1);
            float distToFrontPos = Vector2.Distance(touchPos, frontPos);
            distMin = Mathf.Min(distToBackPos0, distToBackPos1);
            distMin = Mathf.Min(distMin, distToFrontPos);
        }
        return distMin;
    }

    // Check the sum of the time elapsed since we lost calibration and the distance and angle of hypothetical calibrationn
    // to ensure that we can reasonably expect touches at the current positions to match the positions of the last known configuration.
    public bool ValidateTouches3(TouchEntry[] touches, int t0, int t1, int t2)
    {
        bool bValidTouches = true;
        // This check applies only within 5 s of losing calibration. Before the first loss, or
        // after 5 s, any triple passes.
        if (!calibrated && lostCalibrationTime > 0.0f)
        {
            float dt = Time.time - lostCalibrationTime;
            if (dt < 5.0f)
            {
                float _calibrationDistance = CalcAccumulatedDist(touches[t0].position, touches[t1].position, touches[t2].position);
                float _calibrationAngle = CalcAccumulatedAngle(touches[t0].position, touches[t1].position, touches[t2].position);
                float dist = Mathf.Abs(_calibrationDistance - calibrationDistance);
                float anglerelative = Mathf.Abs(_calibrationAngle - calibrationAngle);
                // Ten pixels of perimeter and ten degrees of angle sum. The angle sum of a
                // non-degenerate triangle is always about 180, so in practice mostly the distance
                // term rejects.
                if (dist > 10 || anglerelative > 10)
                {
                    bValidTouches = false;
                }
            }
        }
        return bValidTouches;
    }

    // EstimateError
    // Tests how closely the effect of the match corresponds to the calibrated backPoints and frontPoint.
    // The results are returned in matchResults.
    private void EstimateError(TouchEntry[] touches, MatchInput input, ref MatchResults results)
    {
        Vector2 t0pos = touches[input.index0].position;
        Vector2 t1pos = touches[input.index1].position;
        
        float currentDist = Vector2.Distance(t0pos, t1pos);
        float calibratedDist = Vector2.Distance(input.calibratedPoint0, input.calibratedPoint1);
        // The name is misleading: this is true when the pair spacing is within distanceThreshold
        // of the calibrated spacing, meaning the pair is plausible.
        bool needCalibration = Mathf.Abs(currentDist - calibratedDist) < footprintMgr.distanceThreshold;
        // Calibrated but with no footprint means the points come from the fallback in
        // MatchTouches. In that case spacing is not required.
        bool lostGrip = calibrated && calibratedFootprint == null;
        
        // Only proceed if we are given a distance close to our calibrated distance (or if calibration has been lost)
        if (needCalibration || lostGrip)
        {
            Vector2 guessOtherTouch = CalcWorldCoord(t0pos, t1pos, input.localPos2);
            float err = 0.0f;
            if (input.test == CalibrationTest.kAngle)
            {
                float angleError0 = AngleBetween(t0pos, t1pos, input.calibratedPoint0, input.calibratedPoint1);
                float angleError1 = AngleBetween(t0pos, guessOtherTouch, input.calibratedPoint0, input.calibratedPoint2);
                float angleError2 = AngleBetween(t1pos, guessOtherTouch, input.calibratedPoint1, input.calibratedPoint2);
                err = angleError0 * angleError0 + angleError1 * angleError1 + angleError2 * angleError2;
            }
            else if (input.test == CalibrationTest.kDistance)
            {
                float dist0 = Vector2.Distance(input.calibratedPoint0, t0pos);
                float dist1 = Vector2.Distance(input.calibratedPoint1, t1pos);
                float dist2 = Vector2.Distance(input.calibratedPoint2, guessOtherTouch);
                err = dist0 * dist0 + dist1 * dist1 + dist2 * dist2;
            }

            // results.minDist carries the best error across calls, so only a strictly better
            // candidate replaces it.
            if (err < results.minDist)
            {
                float angleCheck = AngleBetween(t0pos, t1pos, input.calibratedPoint0, input.calibratedPoint1);
                // This stops a pair that is reversed or rotated far from the calibrated pair from
                // winning on distance alone.
                if (angleCheck < 90.0f)         // sanity check: pair must be within 90 deg of target pair
                {
                    results.minDist = err;
                    results.match0 = input.calibratedTouch0;
                    results.match1 = input.calibratedTouch1;
                    results.index0 = input.index0;
                    results.index1 = input.index1;
                    results.touch0 = t0pos;
                    results.touch1 = t1pos;
                    results.touch2 = guessOtherTouch;
                }
            }
        }
    }

    // FindBestPair
    // Try every pair among our backPos and frontPos and each activeTouchIndices combination to see which gives us our minimum error.
    // For each candidate, calibrate by checking the distance of each point to the known calibration set.
    private MatchResults FindBestPair(int[] pairs, int[] activeTouchIndices, TouchEntry[] touches)
    {
        // matchResults
        MatchResults matchResults = new MatchResults();
        matchResults.minDist = float.MaxValue;
        matchResults.match0 = CalibratedTouch.kNone;
        matchResults.match1 = CalibratedTouch.kNone;

        MatchInput input = new MatchInput();
        // Only the distance test is ever selected here; kAngle stays available in EstimateError.
        input.test = CalibrationTest.kDistance;
        // In the fallback state only the back-pair hypothesis is tested.
        bool skipFrontCheck = calibrated && calibratedFootprint == null;

        for (int i = 0; i < pairs.Length * 2; i += 2)
        {
            int index0, index1;

            // For 0..n-1 test pairs[i],pairs[i+1]
            if (i < pairs.Length)
            {
                index0 = activeTouchIndices[pairs[i]];
                index1 = activeTouchIndices[pairs[i + 1]];
            }

            // For n..2n-1 test pairs[i+1],pairs[i]
            else
            {
                int j = i - pairs.Length;
                index0 = activeTouchIndices[pairs[j+1]];
                index1 = activeTouchIndices[pairs[j]];
            }

            input.SetPoint0(CalibratedTouch.kBackPos0, backPos0, index0);
            input.SetPoint1(CalibratedTouch.kBackPos1, backPos1, index1);
            input.SetPoint2(frontPos, localFrontPos);
            EstimateError(touches, input, ref matchResults);

            // If our calibration has been lost, skip checking the normal/reversed orientations
            if (!skipFrontCheck)
            {
                // test the reverse combination of points
                input.SetPoint0(CalibratedTouch.kFrontPos, frontPos, index0);
                input.SetPoint1(CalibratedTouch.kBackPos0, backPos0, index1);
                input.SetPoint2(backPos1, localBackPos1);
                EstimateError(touches, input, ref matchResults);

                input.SetPoint0(CalibratedTouch.kBackPos1, backPos1, index0);
                input.SetPoint1(CalibratedTouch.kFrontPos, frontPos, index1);
                input.SetPoint2(backPos0, localBackPos0);
                EstimateError(touches, input, ref matchResults);
            }
        }
        return matchResults;
    }

    /// <summary>
    /// Returns null for fewer than 2 or more than 11 touches. FindBestPair would then throw on
    /// pairs.Length, so callers must check.
    /// </summary>
    public int[] GetCandidatePairs(int numActiveTouches)
    {
        int[] pairs = null;

        // match candidates are precomputed, so this method does not allocate any memory
        if (numActiveTouches == 2)
        {
            pairs = pairs2;
        }
        else if (numActiveTouches == 3)
        {
            pairs = pairs3;
        }
        else if (numActiveTouches == 4)
        {
            pairs = pairs4;
        }
        else if (numActiveTouches == 5)
        {
            pairs = pairs5;
        }
        else if (numActiveTouches == 6)
        {
            pairs = pairs6;
        }
        else if (numActiveTouches == 7)
        {
            pairs = pairs7;
        }
        else if (numActiveTouches == 8)
        {
            pairs = pairs8;
        }
        else if (numActiveTouches == 9)
        {
            pairs = pairs9;
        }
        else if (numActiveTouches == 10)
        {
            pairs = pairs10;
        }
        else if (numActiveTouches == 11)
        {
            pairs = pairs11;
        }
        return pairs;
    }

    // MatchTouches
    // Correlate the current active touches to our set of calibration points by finding the minimum variance between this points the backPos and frontPos positions.
    // Returns the indices of the matched touches
    public int[] MatchTouches(int numActiveTouches, int[] activeTouchIndices, TouchEntry[] touches)
    {
        int[] calibratedIndices = null;
        if (numActiveTouches >= 3)
        {
            int[] indices = CalibrateTouches(numActiveTouches, activeTouchIndices, touches);
            if (indices != null)
            {
                calibratedIndices = indices;
            }
        }

        // If footprint calibration fails, the tracker falls back to tracking by the best matching
        // pair, which allows for touches that dropped out.
        if (calibratedIndices == null && numActiveTouches >= 2)
        {
            int[] candidatePairs = GetCandidatePairs(numActiveTouches);

            // find best pair (2 finger match)
            MatchResults matchResults = FindBestPair(candidatePairs, activeTouchIndices, touches);

            // figure out frontPoint
            CalibratedTouch match0 = matchResults.match0;
            CalibratedTouch match1 = matchResults.match1;
             
            // The matched roles are mapped back to back0, back1 and front order. If no candidate
            // passed, both matches stay kNone, the points are left unchanged, and the returned
            // indices default to 0.
            if (match0 == CalibratedTouch.kBackPos0 && match1 == CalibratedTouch.kBackPos1)
            {
                UpdateCalibrationPoints(matchResults.touch0, matchResults.touch1, matchResults.touch2);
            }
            else if (match0 == CalibratedTouch.kFrontPos && match1 == CalibratedTouch.kBackPos0)
            {
                UpdateCalibrationPoints(matchResults.touch1, matchResults.touch2, matchResults.touch0);
            }
            else if (match0 == CalibratedTouch.kBackPos1 && match1 == CalibratedTouch.kFrontPos)
            {
                UpdateCalibrationPoints(matchResults.touch2, matchResults.touch0, matchResults.touch1);
            }
            calibratedIndices = new int[2];
            calibratedIndices[0] = matchResults.index0;
            calibratedIndices[1] = matchResults.index1;

        }

        if (calibratedIndices != null)      // If we had a successful scan; check any remaining touches for activation of the buttons.
            CheckExtraTouches(numActiveTouches, activeTouchIndices, touches, calibratedIndices);

        // If we don't have a calibration, use the last known
        if (calibratedFootprint == null)
        {
            SetCalibrationPoints(backPos0, backPos1, frontPos);
        }
        return calibratedIndices;
    }

    // CheckExtraTouches
    // determines whether any touches not contained within the calibrated set are within proximity of the additional elements in a footprint
    public void CheckExtraTouches(int numActiveTouches, int[] activeTouchIndices, TouchEntry[] touches, int [] calibratedIndices)
    {
        for (int i = 0; i < numActiveTouches; ++i)
        {
            // This flag is true when the touch is not one of the calibrated indices, meaning it is
            // an extra touch.
            bool isCalibratedTouch = true;
            for (int j = 0; j < calibratedIndices.Length; ++j)
            {
                if (activeTouchIndices[i] == calibratedIndices[j])
                {
                    isCalibratedTouch = false;
                    break;
                }               
            }

            if (isCalibratedTouch)
            {
                Vector2 touchPos = touches[activeTouchIndices[i]].position;
                // The local frame is based on the back pair, so button positions follow the
                // piece's rotation.
                Vector2 localTouchPos = CalcLocalCoord(backPos0, backPos1, touchPos);
                
                // If we're using a footprint, check the secondary touches
                if (calibratedFootprint != null)
                {
                    // Footprint action "button"
                    if (calibratedFootprint.actionPos >= 0)
                    {
                        float distToActionPos = Vector2.Distance(localTouchPos, calibratedFootprint.localActionPos);
                        if (distToActionPos < footprintMgr.actionTolerance)
                        {
                            actionButton = true;
                            actionButtonIndex = activeTouchIndices[i];
                        }
                    }

                    // Footprint weapon "button"
                    if (calibratedFootprint.weaponPos >= 0)
                    {
                        float distToWeaponPos = Vector2.Distance(localTouchPos, calibratedFootprint.localWeaponPos);
                        if (distToWeaponPos < footprintMgr.actionTolerance)
                        {
                            weaponButton = true;
                            weaponButtonIndex = activeTouchIndices[i];
                        }
                    }
                }

                // Otherwise by default treat secondary touches as fire
                else if (Vector2.Distance(touchPos, this.floatingActionPos) < footprintMgr.floatingActionTolerance)
                {  
                    actionButton = true;
                }
                

                // Initial attempt to support single touch mode.
                // Since we don't support any tracking with less than 3 touches until a match, extra touches are harmless.
                if (numActiveTouches == 4)
                {
                    singleTouchPoint = touches[activeTouchIndices[i]].position;
                    singleTouchPointButton = true;
                }
            }
        }
    }

    // UpdateCalibrationPoints
    // Smooth out minor changes in our tracking of the fingers.
    public void UpdateCalibrationPoints(Vector2 bp0, Vector2 bp1, Vector2 fp)
    {
        // A value of 1 makes Lerp return the target directly, so no smoothing is applied at
        // present.
        float lerpFraction = 1.0f;
        backPos0 = Vector2.Lerp(backPos0, bp0, lerpFraction);
        backPos1 = Vector2.Lerp(backPos1, bp1, lerpFraction);
        frontPos = Vector2.Lerp(frontPos, fp, lerpFraction);
    }
    

    // CalcFacing
    // Determine the forward direction of the device as the normal to the line connecting the two back fingers
    public void CalcFacing()
    {
            // facing is perpendicular to the line connecting back 0 and back 1
            Vector2 dir = backPos1 - backPos0;
            // Identical back points give a zero direction, so newFacing becomes zero and fails the
            // dot check.
            dir.Normalize();

            // 90 deg rot
            Vector2 newFacing;
            newFacing.x = dir.y;
            newFacing.y = -dir.x;
            
            if (wasCalibrated)   
            {
                float tolerance;

                bool shortCheck = calibrated && calibratedFootprint == null;
                // The fallback state gets a looser threshold (about 75 degrees) than footprint
                // tracking (about 41 degrees).
                if (shortCheck)
                {
                    tolerance = 0.25f;
                }
                else
                {
                    tolerance = 0.75f;
                }     
                
                float dot = Vector2.Dot(facing, newFacing);
                // A sudden flip means the match is wrong. The positions saved in InitFrame are
                // restored and calibration is dropped.
                if (dot < tolerance)
                {
                    rcLogger.Log("Diverged " + Time.frameCount, rcLogger.LogFilters.all);
                    backPos0 = savedBackPos0;
                    backPos1 = savedBackPos1;
                    frontPos = savedFrontPos;
                    LostCalibration();
                }
                else
                {
                    facing = newFacing;
                }
            }
            else
            {
                facing = newFacing;
            }
    }

    // CalcWinding
    // return sign of the cross product of the vectors p0,p1 and p1,p2.
    // A positive value is returned if the vector p0,p1 is to the right of the vector p1,p2 (counter-clockwise winding).
    public static float CalcWinding(Vector2 p0, Vector2 p1, Vector2 p2)
    {
        // Z of (p1-p0) x (p2-p1). Example: (0,0),(1,0),(1,1) gives 1.
        return ((p1.x - p0.x) * (p2.y - p1.y) - (p1.y - p0.y) * (p2.x - p1.x));
    }

    // CalcWorldCoord
    // Convert a local coordinate to screen coordinates (world coordinates are synonymous with screen coordinates for our 2D system).
    public static Vector2 CalcWorldCoord(Vector2 src, Vector2 dst, Vector2 localCoord)
    {
        Vector2 dir = dst - src;
        dir.Normalize();
        Vector2 origin = src + dir * localCoord.x;
        Vector2 side;
        side.x = dir.y;
        side.y = -dir.x;
        Vector2 world = origin + side * localCoord.y;
        return world;
    }

    public static Vector2 CalcLocalCoord(Vector2 src, Vector2 dst, Vector2 pt)
    {
        Vector2 dirOrigin = dst - src;
        Vector2 dirSelected = pt - src;

        Vector2 normBase = dirOrigin.normalized;
        float distIntoBase = Vector2.Dot(normBase, dirSelected);
        float origin = distIntoBase;
        Vector2 originCoord = src + normBase * origin;     // origin of perpendicular axis

        Vector2 localPos;
        localPos.x = origin;
        // The magnitude loses the side, so the sign is recovered below by rebuilding the point and
        // checking it matches within 1 pixel.
        localPos.y = (pt - originCoord).magnitude;

        // Check that point overlaps calculated point: if not make lateral coordinate -ive
        Vector2 testpt = CalcWorldCoord(src, dst, localPos);
        float err = (pt - testpt).magnitude;
        if (err > 1.0f)
        {
            localPos.y *= -1.0f;
            testpt = CalcWorldCoord(src, dst, localPos);
            err = (pt - testpt).magnitude;

            if (err > 1.0f)
            {
                rcLogger.Log("CalcLocalCoord() failed!", rcLogger.LogFilters.all);
            }
        }
        return localPos;
    }

    // AngleBetween
    // returns the angles in degrees between two vectors defined by their src and dst pairs
    public static float AngleBetween(Vector2 src0, Vector2 dst0, Vector2 src1, Vector2 dst1)
    {
        Vector2 v0 = dst0 - src0;
        Vector2 v1 = dst1 - src1;
        float angle = Vector2.Angle(v0, v1);
        return angle;
    }

    // CalcAccumulatedDist
    // Returns the sum of the sides of the triangle created by the three points
    public static float CalcAccumulatedDist(Vector2 t0, Vector2 t1, Vector2 t2)
    {
        float d0 = Vector2.Distance(t0, t1);
        float d1 = Vector2.Distance(t0, t2);
        float d2 = Vector2.Distance(t1, t2);
        float d = d0 + d1 + d2;
        return d;
    }

    // CalcAccumulatedAngle
    // Returns the sum of the angles of the triangle created by the three points
    public static float CalcAccumulatedAngle(Vector2 bp0, Vector2 bp1, Vector2 fp)
    {
        float a0 = Vector2.Angle(bp1 - bp0, fp - bp0);
        float a1 = Vector2.Angle(bp0 - bp1, fp - bp1);
        float a2 = Vector2.Angle(bp0 - fp, bp1 - fp);
        float a = a0 + a1 + a2;
        return a;
    }

    /// <summary>
    /// Divides by numActiveTouches, so zero gives NaN.
    /// </summary>
    private static Vector2 CalcCentroid(int numActiveTouches, int[] activeTouchIndices, TouchEntry[] touches)
    {
        Vector2 centroid = Vector2.zero;
        for (int i = 0; i < numActiveTouches; ++i)
        {
            centroid += touches[activeTouchIndices[i]].position;
        }
        centroid /= numActiveTouches;
        return centroid;
    }

    // Name of detected footprint
    public string footprintName
    {
        get
        {
            return calibratedFootprint != null ? calibratedFootprint.toyName : "None";
        }
    }

    // Id of detected footprint
    public int footprintId
    {
        get
        {
            return calibratedFootprint != null ? calibratedFootprint.GetToyId() : -1;
        }
    }

    // GeneratePairs(n)
    // Generates an array containing all index pairs without repetition among 0-n
    // GeneratePairs(3) => { 0,1, 0,2, 1,2 }
    private static int[] GeneratePairs(int ct)
    {
        List<int> ifooter = new List<int>();

        // ordering of pairs no longer matters
        for (int i = 0; i < ct - 1; ++i)
        {
            for (int j = i + 1; j < ct; ++j)
            {
                ifooter.Add(i);
                ifooter.Add(j);
            }
        }

        return ifooter.ToArray();

    }
};
