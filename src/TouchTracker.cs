/*
 * Reads up to eleven concurrent touches each frame, from either a shared touch-server component or
 * Unity's Input, and stores them in a 180-frame ring buffer indexed by frame slot and finger slot.
 * Each frame UpdateManual first fills and advances the buffer, then DetectTouches copies the
 * newest row, optionally smooths it, collects the active slots and drives a PlayerInput object
 * through footprint matching, re-calibration or two-finger "fingerplay" calibration. The
 * calibrated points become screen-space position, forward and right vectors plus button state for
 * other code to read. Touches outside the calibrated set go to the hit-test and extra-touch
 * delegates. Update and outside callers of UpdateManual share HasUpdatedThisFrame, which
 * LateUpdate clears, so processing runs once per frame, and a coroutine draws GL debug overlays
 * after rendering.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class TouchTracker : MonoBehaviour
{
    /// <summary>
    /// Sizes every per-finger array. Finger ids at or above it are folded with modulo, so ids 3 and
    /// 14 share slot 3 and the later one read in a frame overwrites the earlier.
    /// </summary>
    public const int MAX_TOUCHES = 11;
    /// <summary>
    /// Number of frame rows kept; the debug drawers walk 179 consecutive pairs, which covers the
    /// whole ring.
    /// </summary>
    const int MAX_HISTORY = 180;
    const float kFingerplayDist = 30; // max pixel distance for finger target hits

    public bool useTouchServer = true;
    public bool debugTouches = false;
    /// <summary>
    /// Chooses between footprint matching through CalibrateTouches and the plain three-touch
    /// ValidateTouches3/CalibrateMinDist path in DetectTouches.
    /// </summary>
    public bool footprintCalibration = true;
    public bool debugAction = false;
    public bool drawTouchHistory = false;

    /// <summary>
    /// Written from playerInput each frame by UpdateInputState and forced false while uncalibrated;
    /// ActionButtonHud is not written in this class and is only ORed in by ActionButton.
    /// </summary>
    public bool ActionButtonPlayer = false;
    public bool ActionButtonHud = false;
    public bool InputCalibrated = false;

    public bool fingerplay = false;
    public bool wasFingerplay = false; // set when going from PLAY_FINGERPLAY to other camera states
    /// <summary>
    /// Used as the center offset only when calibration has no footprint and fingerplay is set: x
    /// moves along the right vector, y along the facing vector.
    /// </summary>
    public Vector2 fingerplayCenterOffset;

    /// <summary>
    /// Start copies this into InputScreenSpacePosition, so it is the position reported before the
    /// first calibration.
    /// </summary>
    public Vector3 InitialInputScreenSpacePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);

    /// <summary>
    /// Outputs; UpdateInputState overwrites their x and y only while calibrated, so after
    /// calibration is lost they keep their last values.
    /// </summary>
    public Vector3 InputScreenSpacePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
    public Vector3 InputScreenSpaceForward = new Vector3(0, 1,0); // (0,1, 0)

    public Vector3 InputScreenSpaceRight = new Vector3(1, 0,0);

    /// <summary>
    /// When set, a touch only counts as active once its stats hold more than
    /// TouchStats.totalNumSamples samples, and its position is replaced by the running mean.
    /// </summary>
    public bool bSmoothTouches = false;

    /// <summary>
    /// Can be changed at runtime: UpdateManual compares it with the static
    /// TouchStats.totalNumSamples and re-initialises every history when they differ.
    /// </summary>
    public int numSmoothedSamples = 3;

    /// <summary>
    /// PreCalibration hit-tests every raw touch while it is read; PostCalibration hit-tests only
    /// the touches left over after calibration and skips those within 10 px of a calibrated point.
    /// </summary>
    public HitTestMode hitTestMode = HitTestMode.PostCalibration;

    /// <summary>
    /// Multicast: every subscriber is called and the results are ORed. Once per frame it is first
    /// called with (zero, -1, Canceled) before any real touch.
    /// </summary>
    public HitTestDelegate hitTestDelegate = null;

    /// <summary>
    /// Every subscriber is called for each leftover touch and the returned flags are ORed together.
    /// </summary>
    public ExtraTouchDelegate extraTouchDelegate = null;

    /// <summary>
    /// Rows are frame slots and columns finger slots; touchIndex is the row being written next and
    /// lastTouchIndex the row most recently filled.
    /// </summary>
    private TouchEntry[,] touchCache = new TouchEntry[MAX_HISTORY, MAX_TOUCHES];
    private PlayerInput playerInput = new PlayerInput();

    private Color ltGray = new Color(0.75f,0.75f,0.75f);
    private Color dkGray = new Color(0.25f, 0.25f, 0.25f);

    private Color[] touchColors = { Color.red,
                                    Color.green,
                                    Color.blue,
                                    Color.yellow,
                                    Color.cyan,
                                    Color.black,
                                    Color.white,
                                    Color.magenta,
                                    new Color(1,0.5f,0),
                                    new Color(1,0.25f,0.5f),
                                    new Color(0,1,0.5f)
                                    };

    /// <summary>
    /// Only the first activeTouchCount entries of activeTouchIndices are meaningful each frame.
    /// </summary>
    private int activeTouchCount = 0;

    /// <summary>
    /// Refilled from the newest cache row at the start of each DetectTouches. The cache elements
    /// are used without being constructed, so TouchEntry is a value type: smoothing and the
    /// calibrated and extraTouch flags set on these copies never reach the history.
    /// </summary>
    private TouchEntry[] touches = new TouchEntry[MAX_TOUCHES];
    private int[] activeTouchIndices = new int[MAX_TOUCHES];

    private int touchIndex = 0;
    private int lastTouchIndex = 0;

    private Texture2D blankTexture = null;

    /// <summary>
    /// One stats object per slot, created in Awake; sample counts from here gate smoothing,
    /// calibration and extra-touch decisions.
    /// </summary>
    private TouchStats[] touchStats = new TouchStats[MAX_TOUCHES];

    /// <summary>
    /// Holds the matched slots from the previous frame; if at most one of them is still active,
    /// calibration is dropped.
    /// </summary>
    private int[] currentCalibratedIndices = null;

    public Vector3 singleTouchPoint;
    public bool singleTouchPointButton;

    /// <summary>
    /// Set to 30 when a slot is matched into calibration. It counts down each frame while that
    /// touch is unmatched and has enough samples, and at zero the touch is flagged as extra. It is
    /// reset to 0 when the slot goes idle.
    /// </summary>
    private int[] calibrationCountdown = new int[MAX_TOUCHES];

    public enum HitTestMode
    {
        PreCalibration,
        PostCalibration
    }

    /// <summary>
    /// Set by UpdateManual and cleared in LateUpdate, so a script that calls UpdateManual earlier
    /// in the frame keeps Update from processing twice.
    /// </summary>
    public bool HasUpdatedThisFrame { get; set; }

    /// <summary>
    /// An id of -1 with TouchPhase.Canceled marks the start-of-frame call made before any touch is
    /// tested.
    /// </summary>
    public delegate bool HitTestDelegate(Vector2 pos, int id, TouchPhase phase);

    /// <summary>
    /// Decides how two fingers are ordered into back and front points in
    /// CheckFingerplayCalibration; kNone turns that fallback off.
    /// </summary>
    public enum FingerplayMode
    {
        kNone = 0,

        kAutoUp,
        kAutoDown,
        kAutoLeft,
        kAutoRight,

        kFingerTargets
    }

    private FingerplayMode fingerplayMode = FingerplayMode.kNone;

    /// <summary>
    /// Compared directly with touch positions and with Camera.main.pixelRect, so these are treated
    /// as screen pixel coordinates.
    /// </summary>
    private Vector3 leftFingerTarget;
    private Vector3 rightFingerTarget;

    /// <summary>
    /// Flags combined with OR across subscribers. NoHitTest skips the hit test, and ProcessHitTest
    /// keeps extraTouch set even when a hit is found. ProcessHitTestAndRemoveExtraTouch is not
    /// tested here, so it acts like no flag: the hit test runs and a hit clears extraTouch.
    /// </summary>
    public enum ExtraTouchState
    {
        NoHitTest = 1 << 0,
        ProcessHitTest = 1 << 1,
        ProcessHitTestAndRemoveExtraTouch = 1 << 2

    }
    public delegate ExtraTouchState ExtraTouchDelegate(Vector2 pos, int id);

    public int ActiveTouchCount
    {
        get { return activeTouchCount; }
    }

    /// <summary>
    /// Static, so all instances share one server; only the first instance that wants it while it is
    /// null adds the component.
    /// </summary>
    private static rcTouchServer touchServer = null;

    /// <summary>
    /// Only updated on the touch-server path; with Unity touches it keeps its previous value.
    /// </summary>
    public Quaternion RawGyroAttitude { get; private set; }

    /// <summary>
    /// On iPhone and Android Unity's Input is used and debugTouches keeps its inspector value. On
    /// any other platform the touch server stays as configured and debug drawing is turned on.
    /// </summary>
    void Awake ()
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			useTouchServer = false;
		}
        else if (Application.platform == RuntimePlatform.Android)
        {
            useTouchServer = false;
        } else
        {
            debugTouches = true;
        }

        if (useTouchServer && touchServer == null)
        {
            touchServer = gameObject.AddComponent<rcTouchServer>();
        }

        // Stats are created before the first UpdateManual, which indexes them for every slot.
        for (int i = 0; i < MAX_TOUCHES; i++)
        {
            touchStats[i] = new TouchStats();
            touchStats[i].InitHistory(numSmoothedSamples);
        }

        if (Application.isEditor)
        {
            debugTouches = true;
        }
    }

	// Use this for initialization
	void Start ()
    {
        // Reuses any footprint manager already in the scene; otherwise it adds one to this
        // GameObject, so PlayerInput always has one.
        rcFootprintMgr footprintMgr = FindObjectOfType(typeof(rcFootprintMgr)) as rcFootprintMgr;
        if (footprintMgr == null)
        {
            playerInput.footprintMgr = this.transform.gameObject.AddComponent<rcFootprintMgr>();
        } else
        {
            playerInput.footprintMgr = footprintMgr;
        }

        blankTexture = new Texture2D(1, 1);
        blankTexture.SetPixel(0, 0, Color.white);
        blankTexture.Apply();

        // Started by name, so the coroutine runs for the life of this component and draws only
        // while debugTouches is set.
        StartCoroutine("RenderDebug");

        // Resets the outputs to the initial position with axis-aligned forward (0,1) and right
        // (1,0).
        InputScreenSpacePosition = InitialInputScreenSpacePosition;
        InputScreenSpaceForward = new Vector3(0, 1, 0);
        InputScreenSpaceRight = new Vector3(1, 0, 0);
    }

    public PlayerInput GetPlayerInput()
    {
        return playerInput;
    }

    /// <summary>
    /// Waiting for end of frame puts the GL overlay after the scene has rendered; the loop never
    /// exits.
    /// </summary>
    private IEnumerator RenderDebug()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (debugTouches)
            {
                OnPostRenderGUI();
            }
        }
    }

    void Update()
    {
        if (!HasUpdatedThisFrame)
        {
            UpdateManual();
        }
    }

    void LateUpdate()
    {
        HasUpdatedThisFrame = false;
    }

    /// <summary>
    /// The order matters: ProcessTouches writes the new row and then advances, so lastTouchIndex
    /// points at that row when DetectTouches reads it.
    /// </summary>
    public void UpdateManual()
    {
        HasUpdatedThisFrame = true;

        // Re-initialises all histories whenever the inspector value differs from the static count,
        // so a runtime change takes effect on the next frame.
        if (numSmoothedSamples != TouchStats.totalNumSamples)
        {
            for (int i = 0; i < MAX_TOUCHES; i++)
            {
                touchStats[i].InitHistory(numSmoothedSamples);
            }
        }

        ProcessTouches();
        DetectTouches();
    }

    /// <summary>
    /// Writes one frame row of touches and advances the ring.
    /// </summary>
    void ProcessTouches()
    {
        // The row is cleared first because only fingers present this frame get SetTouch; otherwise
        // the data from 180 frames earlier would remain in use.
        for(int j = 0; j < MAX_TOUCHES; j++)
        {
            touchCache[touchIndex, j].Clear();
        }

        if (useTouchServer)
        {
            GetTouches();

            RawGyroAttitude = touchServer.Gyro.attitude;
        }
        else
        {
            GetUnityTouches();
        }

        // scroll history, assuming we are calling update():  once a frame
        lastTouchIndex = touchIndex;
        if (++touchIndex >= MAX_HISTORY)
            touchIndex = 0;
    }

    /// <summary>
    /// Reads the live source directly, not the cache, so positions are unsmoothed and unfolded, in
    /// the source's order. touchIndiciesOut is only filled on the touch-server path and must hold
    /// at least touchCount entries.
    /// </summary>
    public Vector2[] GetTouchPositions(int[] touchIndiciesOut = null)
    {
        Vector2[] pos = null;

        if (useTouchServer)
        {
            int count = touchServer.touchCount;

            pos = new Vector2[count];
            for (int i = 0; i < count; ++i)
            {
                rcTouchServer.Touch touch = touchServer.GetTouch(i);
                pos[i] = touch.position;
            }

            if (touchIndiciesOut != null)
            {
                for (int i = 0; i < touchServer.touchCount; ++i)
                {
                    touchIndiciesOut[i] = touchServer.TouchIndices[i];
                }
            }
        } else
        {
            int count = Input.touchCount;

            pos = new Vector2[count];
            for (int i = 0; i < count; ++i)
            {
                Touch touch = Input.GetTouch(i);
                pos[i] = touch.position;
            }
        }

        return pos;
    }

    /// <summary>
    /// Takes a slot index 0..10, not a raw finger id, and reports the newest row.
    /// </summary>
    public bool IsInUse(int id)
    {
        return touchCache[ lastTouchIndex, id ].inUse;
    }



    public bool ActionButton
    {
        get
        {
            return (ActionButtonPlayer || ActionButtonHud);
        }
    }

    /// <summary>
    /// Fills the current row from the touch server, calling the hit-test delegate first with the
    /// start-of-frame values.
    /// </summary>
    void GetTouches()
    {
        if (hitTestDelegate != null)
            hitTestDelegate(Vector2.zero, -1, TouchPhase.Canceled);

        int touchCount = touchServer.touchCount;

        for (int i = 0; i < touchCount; ++i)
        {
            rcTouchServer.Touch touch = touchServer.GetTouch(i);
            int id = touch.fingerId;
            if (id >= MAX_TOUCHES)
                id %= MAX_TOUCHES;

            bool hitFound = false;
            if (hitTestMode == HitTestMode.PreCalibration)
                hitFound = ProcessHitTest(touch.position, id, false, touch.phase);

            touchCache[touchIndex, id].SetTouch(touch, hitFound, false);
        }
    }

    /// <summary>
    /// Same as GetTouches but fed by Unity's Input; gyro attitude is not updated on this path.
    /// </summary>
    void GetUnityTouches()
    {
        if (hitTestDelegate != null)
            hitTestDelegate(Vector2.zero, -1, TouchPhase.Canceled);

        int touchCount = Input.touchCount;

        for (int i = 0; i < touchCount; ++i)
        {
            Touch touch = Input.GetTouch(i);
            int id = touch.fingerId;
            if (id >= MAX_TOUCHES)
                id %= MAX_TOUCHES;

            bool hitFound = false;
            if (hitTestMode == HitTestMode.PreCalibration)
                hitFound = ProcessHitTest(touch.position, id, false, touch.phase);

            touchCache[touchIndex, id].SetTouch(touch, hitFound, false);
        }
    }

    public TouchEntry[] GetTouchEntries()
    {
        return touches;
    }

    /// <summary>
    /// framesAgo counts back from lastTouchIndex, so 0 returns the row DetectTouches used this
    /// frame. The row passes through rcMath.Wrap with bounds 0 and MAX_HISTORY before indexing, and
    /// fingerId is a slot index.
    /// </summary>
    public TouchEntry GetTouchNFramesAgo(int framesAgo, int fingerId)
    {
        int newPos = rcMath.Wrap(lastTouchIndex - framesAgo, 0, MAX_HISTORY);
        return touchCache[newPos, fingerId];
    }

    /// <summary>
    /// Returns true if any subscriber reports a hit. With excludeCalibratedPoints, a touch under 10
    /// px from a calibrated point skips the delegates and returns false.
    /// </summary>
    bool ProcessHitTest(Vector2 pos, int id, bool excludeCalibratedPoints, TouchPhase phase)
    {
        bool touchFound = false;
        bool excludeExtraTouch = false;

        if (excludeCalibratedPoints)
        {
            float minCalibratedDist = 10;
            float minDist = playerInput.MinDistToCalibratedPoints(pos);
            excludeExtraTouch = (minDist < minCalibratedDist);
        }

        if (hitTestDelegate != null && !excludeExtraTouch)
        {
            // Each subscriber is called even after an earlier one hits, so all see the touch.
            foreach (HitTestDelegate hitTestFn in hitTestDelegate.GetInvocationList())
            {
                bool hitTestRetVal = hitTestFn(pos, id, phase);
                touchFound |= hitTestRetVal;
            }
        }

        return touchFound;
    }

    /// <summary>
    /// An out-of-range index returns Vector2.zero, which can't be told apart from a real touch at
    /// the origin.
    /// </summary>
    public Vector2 GetActiveTouch(int index)    // index on  0 <= x < ActiveTouchCount
    {
        Vector2 pos = Vector2.zero;
        if (0 <= index && index < activeTouchCount)
        {
            pos = touches[activeTouchIndices[index]].position;
        }
        return pos;
    }

    /// <summary>
    /// Builds the frame's active set, updates or drops calibration, sets the published input state
    /// and sorts out leftover touches.
    /// </summary>
    private void DetectTouches()
    {
        activeTouchCount = 0;
        for (int i = 0; i < MAX_TOUCHES; i++)
        {
            touches[i] = touchCache[lastTouchIndex, i];

            if (bSmoothTouches)
            {
                TouchStats stats = touchStats[i];
                // A touch that is idle or filtered clears its stats, so smoothing and sample gates
                // restart when the finger comes back.
                if (touches[i].inUse && !touches[i].filtered)
                {
                    stats.Update(touches[i].position);
                    // With totalNumSamples 3, a touch becomes active on its fourth consecutive
                    // sampled frame and reports the mean from then on.
                    if (stats.sampleCount > TouchStats.totalNumSamples)
                    {
                        activeTouchIndices[activeTouchCount++] = i;
                        touches[i].position = stats.mean;
                    }
                    else if (fingerplayMode == FingerplayMode.kFingerTargets)
                    {
                        // For fingerplay (e.g. foam ruler play), we need to track before stats
                        // are initialized (10 updates) because players can instantly get their fingers to the targets
                        activeTouchIndices[activeTouchCount++] = i;
                    }
                }
                else
                {
                    stats.Clear();
                }
            }
            else
            {
                if (touches[i].inUse && !touches[i].filtered)
                {
                    activeTouchIndices[activeTouchCount++] = i;
                }
            }
        }

        // Without smoothing, stats are still fed for active touches so sample-count gates and
        // DrawStats keep working.
        if (debugTouches && !bSmoothTouches)
        {
            // Continue collecting stats for debug menu
            for (int i = 0; i < activeTouchCount; i++)
            {
                TouchStats stats = touchStats[activeTouchIndices[i]];
                stats.Update(touches[activeTouchIndices[i]].position);
            }
        }

        // Reset 
        if (playerInput.calibrated)
        {
            // If last frame's matched set has at most one touch still active, calibration is
            // dropped. Example: three matched slots with only one still down gives numMatches 1.
            if (currentCalibratedIndices != null)
            {
                int numMatches = 0 ;
                for (int i = 0; i < currentCalibratedIndices.Length; ++i)
                {
                    for (int j = 0; j < activeTouchCount; ++j)
                    {
                        if (currentCalibratedIndices[i] == activeTouchIndices[j])
                        {
                            ++numMatches;
                            break;
                        }
                    }
                }

                if (numMatches <= 1)
                {
                    playerInput.calibrated = false;
                }
            }
        }

        playerInput.InitFrame();

        int[] matchedIndices = null;
        if (playerInput.calibrated)
        {
            // Matching needs at least two active touches; with fewer, LostCalibration is called
            // instead.
            if (activeTouchCount >= 2 && activeTouchCount <= MAX_TOUCHES)
            {
                matchedIndices = playerInput.MatchTouches(activeTouchCount, activeTouchIndices, touches);
            } else
            {
                playerInput.LostCalibration();
            }
        } else
        {
            if (footprintCalibration)
            {
                // Three or more touches try footprint calibration at once. Exactly two need more
                // than 10 samples each, a fixed count independent of totalNumSamples.
                if (activeTouchCount >= 3)
                {
                    matchedIndices = playerInput.CalibrateTouches(activeTouchCount, activeTouchIndices, touches);
                } else if (activeTouchCount == 2)
                {
                    // Test mode
                    bool statsValid = (touchStats[activeTouchIndices[0]].sampleCount > 10 &&
                                      touchStats[activeTouchIndices[1]].sampleCount > 10);

                    if (statsValid)
                        matchedIndices = playerInput.CalibrateTouches(activeTouchCount, activeTouchIndices, touches);
                }
            } else
            {
                // Without footprint calibration, only exactly three active touches are checked.
                if (activeTouchCount == 3)
                {
                    if (playerInput.ValidateTouches3(touches, activeTouchIndices[0], activeTouchIndices[1], activeTouchIndices[2]))
                    {
                        playerInput.CalibrateMinDist(touches, activeTouchIndices[0], activeTouchIndices[1], activeTouchIndices[2]);
                    }
                }
            }

            // Fingerplay is a fallback tried only when the attempts above left input uncalibrated
            // and a mode is set.
            if (!playerInput.calibrated && fingerplayMode != FingerplayMode.kNone)
            {
                CheckFingerplayCalibration();               
            }
        }

        if (playerInput.calibrated)
        {
            playerInput.CalcFacing();

            if (matchedIndices != null)
            {
                // When only two points matched, each of back0, back1 and front is mapped to the
                // nearest touch within 30 px. If any has none, the two-entry set is kept.
                if (matchedIndices.Length == 2)
                {
                    // Fill in missing point
                    int p0Idx = FindClosestTouchIndex(playerInput.backPos0);
                    int p1Idx = FindClosestTouchIndex(playerInput.backPos1);
                    int fpIdx = FindClosestTouchIndex(playerInput.frontPos);

                    if (p0Idx >= 0 && p1Idx >= 0 && fpIdx >= 0)
                    {
                        matchedIndices = new int[3] { p0Idx, p1Idx, fpIdx } ;
                    }
                }

				// Marks the matched copies and restarts their countdown so a briefly unmatched
				// touch is not flagged extra at once.
				for(int i = 0; i < matchedIndices.Length; ++i)
				{
					touches[matchedIndices[i]].calibrated = true;
                    calibrationCountdown[matchedIndices[i]] = 30;
				}
            }
        }

        // Update calibration countdown
        for (int i = 0; i < MAX_TOUCHES; ++i)
        {
            if (touches[i].inUse)
            {
                if (!touches[i].calibrated)
                {
                    if (touchStats[i].sampleCount > TouchStats.totalNumSamples)
                    {
                        if (calibrationCountdown[i] > 0)
                        {
                            calibrationCountdown[i]--;
                        } else
                        {
                            touches[i].extraTouch = true;
                        }
                    }
                }
            } else
            {
                calibrationCountdown[i] = 0;
            }
        }

            // Publishes the primary calibration before leftover touches are handled;
            // CheckExtraTouches calls it again if it switches footprint.
            UpdateInputState();

        // With no matched set, every active touch counts as extra.
        List<int> extraTouchIndices = FindExtraTouches(matchedIndices);
        if (hitTestMode == HitTestMode.PostCalibration)
        {
            foreach (int idx in extraTouchIndices)
            {
                Vector2 pos = touches[idx].position;
                TouchPhase phase = touches[idx].phase;

                // Starts with no flags, so with no subscribers the hit test runs.
                ExtraTouchState hitTestState = 0;
                if (extraTouchDelegate != null)
                {
                    foreach (ExtraTouchDelegate customDelegate in extraTouchDelegate.GetInvocationList())
                    {
                        hitTestState |= customDelegate(pos, idx);
                    }
                }

                if ((hitTestState & ExtraTouchState.NoHitTest) == 0)
                {
                    bool hitFound = ProcessHitTest(pos, idx, true, phase);
                    // extraTouch is cleared only when something was hit and no subscriber asked to
                    // keep it with ProcessHitTest.
                    if (hitFound && (hitTestState & ExtraTouchState.ProcessHitTest) == 0)
                    {
                        // Reset extra touch only if it matches an object
                        touches[idx].extraTouch = false;
                    }
                }
            }
        }

        CheckExtraTouches(extraTouchIndices, matchedIndices);

        // Kept for next frame's drop check; this may be the filled-in three-entry set.
        currentCalibratedIndices = matchedIndices;
    }

    /// <summary>
    /// Returns active slots that are not in the matched set and not the action or weapon button
    /// slot. The button checks apply only when a matched set exists.
    /// </summary>
    private List<int> FindExtraTouches(int[] calibratedIndices)
    {
        List<int> outIndices = new List<int>();

        for (int i = 0; i < activeTouchCount; i++)
        {
            bool addToExtraTouches = true;
            if (calibratedIndices != null)
            {
                for (int j = 0; j < calibratedIndices.Length; j++)
                {
                    if (activeTouchIndices[i] == calibratedIndices[j])
                    {
                        addToExtraTouches = false;
                        break;
                    }
                }

                if (playerInput.actionButton)
                {
                    if (activeTouchIndices[i] == playerInput.actionButtonIndex)
                    {
                        addToExtraTouches = false;
                    }
                }

                if (playerInput.weaponButton)
                {
                    if (activeTouchIndices[i] == playerInput.weaponButtonIndex)
                    {
                        addToExtraTouches = false;
                    }
                }
            }

            if (addToExtraTouches)
            {
                int extraTouch = activeTouchIndices[i];
                outIndices.Add(extraTouch);
            }
        }

        return outIndices;
    }

    /// <summary>
    /// Tries to re-calibrate on the leftover touches when there are at least two and none has been
    /// tracked longer than the longest-tracked matched touch. Example: matched counts 40 and 55,
    /// extras 12 and 20 gives max 55, so they are tried.
    /// </summary>
    void CheckExtraTouches(List<int> extraTouchIndices, int[] calibratedIndices)
    {
        if (extraTouchIndices.Count >= 2 &&
            calibratedIndices != null &&
            footprintCalibration &&
            playerInput.calibrated)
        {

            int maxCalibratedTouchSampleCount = -1;
            // This loop variable hides the touchIndex field, so here it is a slot number, not the
            // ring row.
            foreach (int touchIndex in calibratedIndices)
            {
                maxCalibratedTouchSampleCount = Mathf.Max(maxCalibratedTouchSampleCount, touchStats[touchIndex].sampleCount);
            }

            bool resetTouches = true;
            foreach (int touchIndex in extraTouchIndices)
            {
                if (touchStats[touchIndex].sampleCount > maxCalibratedTouchSampleCount)
                {
                    resetTouches = false;
                }
            }

            // None of the counts is greater than max
            if (resetTouches)
            {
                rcFootprintInfo prevFootprint = playerInput.calibratedFootprint;

                playerInput.calibratedFootprint = null;
                playerInput.calibrated = false;
                // The returned indices are ignored, so the currentCalibratedIndices stored
                // afterwards still hold the previous set.
                playerInput.CalibrateTouches(extraTouchIndices.Count, extraTouchIndices.ToArray(), touches);

                // A different footprint is accepted and republished; the same footprint or a
                // failure restores the previous footprint and the calibrated flag.
                if (playerInput.calibrated && prevFootprint != playerInput.calibratedFootprint)
                {
                    rcLogger.Log("Re-calibrating: " + prevFootprint.toyName + " => " + playerInput.calibratedFootprint.toyName, rcLogger.LogFilters.all);
                    playerInput.CalcFacing();
                    UpdateInputState();
                } else
                {
                    playerInput.calibrated = true;
                    playerInput.calibratedFootprint = prevFootprint;
                }
            }
        }
    }

    /// <summary>
    /// Returns the in-use, unfiltered slot nearest to pos, or -1 when there is none or the nearest
    /// is over 30 px away; at 31 px the result is -1.
    /// </summary>
    private int FindClosestTouchIndex(Vector3 pos)
    {
        int matchIndex = -1;
        float minDist = float.MaxValue;

        for (int i = 0; i < MAX_TOUCHES; i++)
        {
            if (touches[i].inUse && !touches[i].filtered)
            {
                float distFromTouch = Vector3.Distance(touches[i].position, pos);
                if (distFromTouch < minDist)
                {
                    minDist = distFromTouch;
                    matchIndex = i;
                }
            }
        }

        float kTooClose = kFingerplayDist;

        if (minDist > kTooClose)
        {
            matchIndex = -1;
        }

        return matchIndex;
    }

    public void SetFingerplayMode(FingerplayMode mode)
    {
        fingerplayMode = mode;
    }

    /// <summary>
    /// Also switches the mode, so the targets are used from the next uncalibrated frame.
    /// </summary>
    public void SetFingerTargets(Vector3 left, Vector3 right)
    {
        fingerplayMode = FingerplayMode.kFingerTargets;
        leftFingerTarget = left;
        rightFingerTarget = right;
    }

    /// <summary>
    /// Sets the mode to kNone, which turns off the auto modes too; the stored targets remain.
    /// </summary>
    public void ClearFingerTargets()
    {
        fingerplayMode = FingerplayMode.kNone;
    }

    /// <summary>
    /// Works only with exactly two active touches, both with more than 15 samples, and passes them
    /// to PlayerInput as a back point, a front point and a derived front position. Each branch that
    /// calibrates also sets fingerplay.
    /// </summary>
    public void CheckFingerplayCalibration()
    {
        if (activeTouchCount == 2)
        {
            Vector2 pos0 = touches[activeTouchIndices[0]].position;
            Vector2 pos1 = touches[activeTouchIndices[1]].position;

            TouchStats stats0 = touchStats[activeTouchIndices[0]];
            TouchStats stats1 = touchStats[activeTouchIndices[1]];

            int kMinSampleCount = 15;

            if (stats0.sampleCount > kMinSampleCount && 
                stats1.sampleCount > kMinSampleCount)
            {
                // Tries both pairings, so either finger may sit on the left target; the touch on
                // the left target is passed first.
                if (fingerplayMode == FingerplayMode.kFingerTargets)
                {
                    if (HitFingerplayTargets(pos0, pos1))
                    {
                        Vector2 frontPos = playerInput.CalcFrontPos(pos0, pos1);
                        playerInput.SetCalibrationPoints(pos0, pos1, frontPos);
                        fingerplay = true;
                    }
                    else if (HitFingerplayTargets(pos1, pos0))
                    {
                        Vector2 frontPos = playerInput.CalcFrontPos(pos1, pos0);
                        playerInput.SetCalibrationPoints(pos1, pos0, frontPos);
                        fingerplay = true;
                    }
                }
                else if (fingerplayMode == FingerplayMode.kAutoUp || fingerplayMode == FingerplayMode.kAutoDown)
                {
                    bool kItemRearFront = false;

                    // e.g. Touch ruler.  Straight line with x0 < x1, means finger0==back, finger1=front
                    if (fingerplayMode == FingerplayMode.kAutoUp)    // cup is lower than handle...pour front is higher x
                    {
                        // Example: pos0.x 100 and pos1.x 300 in kAutoUp gives true, so touch 0 is
                        // passed first.
                        kItemRearFront = pos0.x < pos1.x;
                    }
                    else // (fingerplayMode == FingerplayMode.kAutoDown)     // cup is above handle...pour front is lower x
                    {
                        kItemRearFront = pos0.x > pos1.x;
                    }

                    if (kItemRearFront)
                    {
                        Vector2 frontPos = playerInput.CalcFrontPos(pos0, pos1);
                        playerInput.SetCalibrationPoints(pos0, pos1, frontPos);
                        fingerplay = true;
                    }
                    else
                    {
                        // e.g. Touch ruler.  Straight line with x0 > x1 means finger0==front, finger1==back
                        Vector2 frontPos = playerInput.CalcFrontPos(pos1, pos0);
                        playerInput.SetCalibrationPoints(pos1, pos0, frontPos);
                        fingerplay = true;
                    }

                }
                else if (fingerplayMode == FingerplayMode.kAutoLeft || fingerplayMode == FingerplayMode.kAutoRight)
                {
                    bool kItemRearFront = false;

                    // For when the character is facing forward, and the item is facing to the side:
                    // e.g. Wrench, and paper towel.  Straight line with y0 < y1, means finger0==back, finger1==front
                    if (fingerplayMode == FingerplayMode.kAutoLeft)    // pointy side is towards positive y
                    {
                        // Example: pos0.y 400 and pos1.y 250 in kAutoLeft gives false, so touch 1
                        // is passed first.
                        kItemRearFront = pos0.y < pos1.y;

                    }
                    else // (fingerplayMode == FingerplayMode.kAutoRight)     // pointy side is towards negative y
                    {
                        kItemRearFront = pos0.y > pos1.y;
                    }

                    if (kItemRearFront)
                    {
                        Vector2 frontPos = playerInput.CalcFrontPos(pos0, pos1);
                        playerInput.SetCalibrationPoints(pos0, pos1, frontPos);
                        fingerplay = true;
                    }
                    else
                    {
                        // Otherwise finger0==front, finger1==back
                        Vector2 frontPos = playerInput.CalcFrontPos(pos1, pos0);
                        playerInput.SetCalibrationPoints(pos1, pos0, frontPos);
                        fingerplay = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both targets must be hit. A target counts as hit if the touch is within 30 px or the target
    /// lies outside the main camera's pixel rect. Example: left target off-screen and right touch
    /// 12 px away returns true. Logs an error and returns false without a main camera.
    /// </summary>
    public bool HitFingerplayTargets(Vector2 touchPos0, Vector2 touchPos1)
    {
        // Convert left and right targets to screen pos
        if (Camera.main == null)
        {
            rcLogger.LogError("Bad Camera", rcLogger.LogFilters.all);
            return false;
        }

        // Check if touch is close screen position of left and right targets ==> if both then we're playing the game
        float leftDist = Vector2.Distance(leftFingerTarget, touchPos0);
        float rightDist = Vector2.Distance(rightFingerTarget, touchPos1);

        bool isOnLeft = !Camera.main.pixelRect.Contains(leftFingerTarget);
        bool isOnRight = !Camera.main.pixelRect.Contains(rightFingerTarget);

        bool hitLeft = (leftDist < kFingerplayDist || isOnLeft);
        bool hitRight = (rightDist < kFingerplayDist || isOnRight);

        bool hitFingerTargets = (hitLeft && hitRight);

        return hitFingerTargets;
    }

    /// <summary>
    /// Copies the calibration into the public outputs. The center is the midpoint of the two back
    /// points, moved by the offset along facing and right.
    /// </summary>
    private void UpdateInputState()
    {
        InputCalibrated = playerInput.calibrated;

        if (InputCalibrated)
        {
            // Get Align object to orient player to
            float facingOffset = 0;
            // Default offset when there is neither a footprint nor fingerplay. Example: back
            // points (100,200) and (300,200) with facing (0,1) give a center of (200,280).
            Vector2 centerOffset = new Vector2(0.0f, 80.0f);
            if (playerInput.calibratedFootprint != null)
            {
                facingOffset = playerInput.calibratedFootprint.facingOffset;
                centerOffset = playerInput.calibratedFootprint.centerOffsetDist;
                // A footprint calibration takes priority and clears fingerplay.
                fingerplay = false;
            } else  if (fingerplay)
            {
                centerOffset = fingerplayCenterOffset;
            }

            // facingOffset is in degrees about the screen normal. facing is not normalized here,
            // so the offset scales with its length.
            Vector2 playerInputFacing = Quaternion.Euler(0, 0, facingOffset) * playerInput.facing;
            Vector2 playerInputRight = Quaternion.Euler(0, 0, 90) * playerInputFacing;
            		
            // Center on footprint, 
            Vector2 footprintCenter = (playerInput.backPos0 + 0.5f * (playerInput.backPos1 - playerInput.backPos0));
                 
            Vector2 inputCenter = footprintCenter;
            inputCenter += centerOffset.y * playerInputFacing;
            inputCenter += centerOffset.x * playerInputRight;

            InputScreenSpacePosition.x = inputCenter.x;
            InputScreenSpacePosition.y = inputCenter.y;
			InputScreenSpaceForward.x = playerInputFacing.x;
			InputScreenSpaceForward.y = playerInputFacing.y;
			// (-y, x) is the facing vector turned 90 degrees counterclockwise, the same as
			// playerInputRight.
			InputScreenSpaceRight.x = -playerInputFacing.y;
			InputScreenSpaceRight.y = playerInputFacing.x;

            ActionButtonPlayer = playerInput.actionButton;

            singleTouchPoint.x = playerInput.singleTouchPoint.x;
            singleTouchPoint.y = playerInput.singleTouchPoint.y;
            singleTouchPointButton = playerInput.singleTouchPointButton;

        } else
        {
            // wasFingerplay keeps the fingerplay flag only when playerInput reports it was
            // calibrated, just before the flag is cleared below.
            if (playerInput.wasCalibrated)
            {
                wasFingerplay = fingerplay;
            }

            ActionButtonPlayer = false;
            fingerplay = false;
            singleTouchPointButton = false;
        }
    }

    /// <summary>
    /// GL.LoadOrtho maps 0..1 to the screen and DrawVertex divides pixel positions by the screen
    /// size. The layout is scaled from a 768x1024 reference.
    /// </summary>
    void OnPostRenderGUI()
    {
        GL.PushMatrix();

        rcGL.SetMaterialSolidColorZTestOff ();

        GL.LoadOrtho();

        float xScale = (float)Screen.width / 768.0f;
        float yScale = (float)Screen.height / 1024.0f;

        float x = 25 * xScale;
        float y = (float)Screen.height - 25 * yScale;
        float width = 2 * xScale;
        float height = -30 * yScale;
        float yInset = 5 * yScale;
        float ySpacing = 5 * yScale;

        // One row per slot: a history bar when enabled, a trace of recent positions, and a 10 px
        // square at the current position.
        for (int i = 0; i < MAX_TOUCHES; ++i)
        {
            if (drawTouchHistory)
            {
                // Bar colour: light gray when the slot is down, dark gray when down but filtered,
                // mid gray when up.
                if (touchCache[lastTouchIndex, i].inUse)
                {
                    GL.Color((touchCache[lastTouchIndex, i].filtered) ? dkGray : ltGray);
                } else
                {
                    GL.Color(Color.gray);
                }
                DrawRect(x, y, width * 180, height);

                GL.Color(touchColors[i]);
                DrawTouchHistory(i, x, y, width, height, ySpacing);
            }

            GL.Color(touchColors[i]);
            DrawTouchTraces(i);

            if (touchCache[lastTouchIndex, i].inUse)
            {
                DrawRect((int)touchCache[lastTouchIndex, i].position.x - 5,
                         (int)touchCache[lastTouchIndex, i].position.y - 5,
                         10, 10);
            }

            // height is negative, so each row moves 30 reference pixels down plus a 5-pixel gap.
            y += height;
            y -= yInset;
        }

        // Repeats UpdateInputState's center calculation for drawing; changes to one should be
        // mirrored in the other.
        if (playerInput.calibrated)
        {
            GL.Color(Color.magenta);
            GL.Begin(GL.LINES);

            DrawVertex(playerInput.backPos0.x, playerInput.backPos0.y);
            DrawVertex(playerInput.backPos1.x, playerInput.backPos1.y);

            GL.End();

            // Get Align object to orient player to
            float facingOffset = 0;
            Vector2 centerOffset = new Vector2(0.0f, 80.0f);
            if (playerInput.calibratedFootprint != null)
            {
                facingOffset = playerInput.calibratedFootprint.facingOffset;
                centerOffset = playerInput.calibratedFootprint.centerOffsetDist;
            }
            else if (fingerplay)
            {
                centerOffset = fingerplayCenterOffset;
            }

            Vector2 playerInputFacing = Quaternion.Euler(0, 0, facingOffset) * playerInput.facing;
            Vector2 playerInputRight = Quaternion.Euler(0, 0, 90) * playerInputFacing;

            // Center on footprint, 
            Vector2 footprintCenter = (playerInput.backPos0 + 0.5f * (playerInput.backPos1 - playerInput.backPos0));
            // A 100-pixel arrow along the normalized facing, unlike the unnormalized vector used
            // for the center.
            Vector2 endPos = footprintCenter + 100.0f * playerInputFacing.normalized;

            Vector2 inputCenter = footprintCenter;
            inputCenter += centerOffset.y * playerInputFacing;
            inputCenter += centerOffset.x * playerInputRight;

            DrawRect(inputCenter.x-2, inputCenter.y-2, 5, 5);

            GL.Begin(GL.LINES);

            DrawVertex(footprintCenter.x, footprintCenter.y);
               DrawVertex(endPos.x, endPos.y);

            GL.End();

            // Floating action button
            GL.Color(new Color(1.0f, 0, 0.5f));
            DrawRect(playerInput.floatingActionPos.x - 2, playerInput.floatingActionPos.y - 2, 5, 5);


            GL.Color(Color.grey);
            DrawRect(playerInput.backPos0.x - 2, playerInput.backPos0.y - 2, 5, 5);

            GL.Color(Color.black);
            DrawRect(playerInput.backPos1.x - 2, playerInput.backPos1.y - 2, 5, 5);

            GL.Color(Color.white);
            DrawRect(playerInput.frontPos.x - 2, playerInput.frontPos.y - 2, 5, 5);

        }

        GL.PopMatrix();
    }

    /// <summary>
    /// Converts pixel coordinates into the 0..1 space set by GL.LoadOrtho.
    /// </summary>
    void DrawVertex(float x, float y)
    {
        Vector3 v3d = new Vector3(x / Screen.width, y / Screen.height, 0);
        GL.Vertex(v3d);
    }

    /// <summary>
    /// A negative width or height just draws the quad in the other direction, which the history
    /// rows rely on.
    /// </summary>
    void DrawRect(float x, float y, float width, float height)
    {
        GL.Begin(GL.QUADS);
        DrawVertex(x, y);
        DrawVertex(x + width, y);
        DrawVertex(x + width, y + height);
        DrawVertex(x, y + height);
        GL.End();
    }

    /// <summary>
    /// Walks from touchIndex, the oldest row, to lastTouchIndex: j 0 starts at the oldest and j 178
    /// ends at (touchIndex + 179) % 180, the newest. The last parameter receives ySpacing. Frames
    /// with the finger down sit at the top of the row and frames with it up at the bottom, since
    /// yStep is negative.
    /// </summary>
    void DrawTouchHistory(int i, float x, float y, float xStep, float yStep, float yInset)
    {
        // xyxy pair denotes a line, so 179 * 2 total vertices
        GL.Begin(GL.LINES);
        for (int j = 0; j < 179; j++)
        {
            int curr = (touchIndex + j) % MAX_HISTORY;
            int next = (touchIndex + j + 1) % MAX_HISTORY;

            // Same line with different offset
            float currX = x + (j * xStep);
            float currY = y - yInset;       // if touch is down
            if (!touchCache[curr, i].inUse)
                currY = y + yStep + yInset; // if touch is up

            float nextX = currX + xStep;
            float nextY = y - yInset;
            if (!touchCache[next, i].inUse)
                nextY = y + yStep + yInset; // if touch is up

            DrawVertex(currX, currY);
            DrawVertex(nextX, nextY);
        }
        GL.End();
    }

    /// <summary>
    /// A segment is drawn only when both consecutive frames have the finger down, so lifts break
    /// the trace.
    /// </summary>
    void DrawTouchTraces(int i)
    {
        GL.Begin(GL.LINES);
        for (int j = 0; j < 179; j++)
        {
            int curr = (touchIndex + j) % MAX_HISTORY;
            int next = (touchIndex + j + 1) % MAX_HISTORY;

            if (touchCache[curr, i].inUse && touchCache[next, i].inUse)
            {
                float currX = touchCache[curr, i].position.x;
                float currY = touchCache[curr, i].position.y;

                float nextX = touchCache[next, i].position.x;
                float nextY = touchCache[next, i].position.y;

                DrawVertex(currX, currY);
                DrawVertex(nextX, nextY);
            }
        }
        GL.End();
    }

    /// <summary>
    /// Uses GUI.Box, so it has to be called from an OnGUI handler. The column starts
    /// kFingerplayDist reference pixels down, in each slot's debug colour.
    /// </summary>
    public void DrawStats()
    {
        float xScale = (float)Screen.width / 768.0f;
        float yScale = (float)Screen.height / 1024.0f;

        int x = (int)(400 * xScale);
        int y = (int)(kFingerplayDist * yScale);

        GUIStyle style = new GUIStyle();
        style.alignment = TextAnchor.UpperLeft;

        for(int i = 0; i < MAX_TOUCHES; ++i)
        {
            TouchStats stats = touchStats[i];
            
            if (stats != null)
            {
                string statsStr = stats.mean.ToString() + " " + stats.stddev.ToString();
                Rect statsRect = new Rect(x, y, 150, 16);
                style.normal.textColor = touchColors[i];
                style.normal.background = null;
                GUI.Box(statsRect, statsStr, style);

                y += (int)(35 * yScale);
            }
        }
    }

    /// <summary>
    /// Action debugging follows touch debugging rather than toggling on its own.
    /// </summary>
    public void DebugMenu_Debug_Touches()
    {
        debugTouches = !debugTouches;
        debugAction = debugTouches;
    }

    public void DebugMenu_Toggle_Footprint_Calibration()
    {
        footprintCalibration = !footprintCalibration;
    }

    public void DebugMenu_Draw_Touch_History()
    {
        drawTouchHistory = !drawTouchHistory;
    }
}
