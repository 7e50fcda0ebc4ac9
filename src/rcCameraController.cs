/*
 * Places the follow camera around the snowman. The current mode object supplies an offset in the
 * snowman's local axes, and GetCameraOffset turns it into world space. SetCameraPos eases from the
 * previous mode's position to the current one over panTime seconds, adds a smoothed lift when a
 * tall obstacle is near, and pushes along the player's offset scaled by cameraFocusAmount.
 * SetNewCameraMode, SetUseTransitionCamera and SetCameraMode switch modes, saving the outgoing one
 * in lastCameraMode. The class has no Update, so an owner must call UpdateManual after Start has
 * built the modes.
 */
using UnityEngine;

public class rcCameraController : MonoBehaviour
{
    public Vector3 additionalCameraDisplacement = Vector3.zero;
    public Vector3 camreaLookDisplacement = Vector3.zero;
    public rcPlayerDragger player;
    public rcSpline highSpline;
    public rcSpline transitionSpline;
    public rcSpline transitionSplineFrontEnd;
    public Camera cam;
    public RunningGameMainController mainController;
    
    /// <summary>
    /// World height above which SetCameraMode picks the high mode rather than the low one.
    /// </summary>
    private float heightSwitch = 500f;
    private CameraModeBase lowCameraMode;
    private CameraModeBase highCameraMode;
    private CameraModeBase transitionCameraMode;
    private CameraModeBase transitionCameraModeFrontEnd;

    public CameraModeBase currentCameraMode;
    private CameraModeBase lastCameraMode;
    private bool isLow;
    /// <summary>
    /// Starts at -100 while panTime is 0, so before any mode change t comes out as positive
    /// infinity and no blend is attempted.
    /// </summary>
    private float timeCameraChange = -100f;
    private float panTime;

    public float cameraFocusAmount = 0f;

    private bool usingTransitionCamera;

    public rcObstacleObserver obstacleObserver;
    private rcSnowmanController snowController;

    /// <summary>
    /// Awake assigns it, so the last controller to wake is the one returned; ClearInstance resets
    /// it to null.
    /// </summary>
    private static rcCameraController s_Instance = null;

    /// <summary>
    /// Values are Unity layer indices, used as bit positions in the camera's culling mask; unlisted
    /// indices are not named here.
    /// </summary>
    public enum CameraLayers
    {
        defaultLayer = 0,
        transparentFX,
        IgnoreRaycast,
        Water = 4,
        Hud = 8,
        HudOrtho = 9,
        HudHidden = 10,
        Snowman = 11,
        SnowDog = 12,
        HightIntro = 13,
        HighVista = 14,
        LowLevels = 15,
        Obstacles = 16,
    }

    public static rcCameraController GetInstance()
    {
        return s_Instance;
    }

    public static void ClearInstance()
    {
        s_Instance = null;
    }

    void Awake()
    {
        s_Instance = this;
    }

	// Use this for initialization
	void Start ()
    {
        // Both height modes use the same offset: 2 units along the snowman's up and 5 units
        // opposite its forward.
        lowCameraMode = new CamerModeFixedPoint(new Vector3(0f, 2f, -5f));
        highCameraMode = new CamerModeFixedPoint(new Vector3(0f, 2f, -5f));
        // Transition modes move along their splines at 1.5 units per second unless
        // SetUseTransitionCamera passes another speed.
        transitionCameraMode = new CamerModeSplineFollower(transitionSpline, 1.5f);
        transitionCameraModeFrontEnd = new CamerModeSplineFollower(transitionSplineFrontEnd, 1.5f);
        usingTransitionCamera = false;
        snowController = rcSnowmanController.GetInstance();
    }

    public void AddVisibleLayers(int layer)
    {
        // For example, layer 11 gives mask 2048; OR-ing sets that bit and leaves every other
        // visible layer unchanged.
        int layerMask = 1 << layer;
        cam.cullingMask = cam.cullingMask | layerMask;
    }

    public void AddVisibleLayers(CameraLayers layer)
    {
        AddVisibleLayers((int)layer);
    }

    public void RemoveVisibleLayers(int layer)
    {
        int layerMask = 1 << layer;
        // AND with the complement clears only this layer's bit.
        cam.cullingMask = cam.cullingMask & ~layerMask;
    }

    public void RemoveVisibleLayers(CameraLayers layer)
    {
        RemoveVisibleLayers((int)layer);
    }

    public Vector3 GetDisplacement()
    {
        return GetCameraOffset(currentCameraMode);
    }

    public void UpdateManual(float zDT)
    {
        // t is the time since the last mode change as a fraction of panTime, scaled to 0..1.
        float t = (Time.time - timeCameraChange) / panTime;
        // t is not clamped. One second after a change with panTime 2 gives 0.5, and once panTime
        // has passed t exceeds 1 and SetCameraPos stops blending.
        SetCameraPos(t, zDT);
    }

    public void SetUseTransitionCamera(bool val, bool fromFrontEnd, float speed = 1.5f)
    {
        // On entry the current mode is saved as the one to return to. On exit current and last are
        // swapped, so the saved mode comes back, the spline mode becomes lastCameraMode and the
        // camera eases away from it over 2 seconds.
        usingTransitionCamera = val;
        if (usingTransitionCamera)
        {
            lastCameraMode = currentCameraMode;
            if (fromFrontEnd)
            {
                ((CamerModeSplineFollower)transitionCameraModeFrontEnd).speed = speed;
                currentCameraMode = transitionCameraModeFrontEnd;
            }
            else
            {
                ((CamerModeSplineFollower)transitionCameraMode).speed = speed;
                currentCameraMode = transitionCameraMode;
            }
            // Restarting the mode's clock makes the spline follower begin again from the start of
            // its spline.
            currentCameraMode.StartMode();
            timeCameraChange = Time.time;
            panTime = 2f;
        }
        else
        {
            CameraModeBase temp = currentCameraMode;
            currentCameraMode = lastCameraMode;
            lastCameraMode = temp;
            currentCameraMode.StartMode();
            timeCameraChange = Time.time;
            panTime = 2f;
        }
    }

    public void SetNewCameraMode(CameraModeBase newCameraMode, float newPanTime)
    {
        Debug.Log("SetNewCameraMode. " + newCameraMode);

        // While a transition is active, the new mode is only stored in lastCameraMode; leaving the
        // transition then swaps it in.
        if (usingTransitionCamera)
        {
            lastCameraMode = newCameraMode;
        }
        else
        {
            lastCameraMode = currentCameraMode;
            currentCameraMode = newCameraMode;
            currentCameraMode.StartMode();
            timeCameraChange = Time.time;
            panTime = newPanTime;
        }
    }

    /// <summary>
    /// With firstTime the mode is assigned without a blend. Otherwise a change of side saves the
    /// outgoing mode and restarts the pan clock, reusing whatever panTime was last set.
    /// </summary>
    public void SetCameraMode(bool firstTime)
    {
        if (transform.position.y > heightSwitch)
        {
            if (!firstTime && isLow)
            {
                lastCameraMode = currentCameraMode; 
                currentCameraMode = highCameraMode;
                currentCameraMode.StartMode();
                timeCameraChange = Time.time;
            }
            currentCameraMode = highCameraMode;
            isLow = false;
        }
        else
        {
            if (!firstTime && !isLow)
            {
                lastCameraMode = currentCameraMode; 
                currentCameraMode = lowCameraMode;
                currentCameraMode.StartMode();
                timeCameraChange = Time.time;
            }
            currentCameraMode = lowCameraMode;
            isLow = true;
        }
    }

    private void SetCameraPos(float t, float zDT)
    {
        // Before any mode exists, one is chosen by height, with no blend.
        if (currentCameraMode == null)
        {
            SetCameraMode(true);
        }
        if (currentCameraMode != null)
        {
            Vector3 diff;
            // Both positions are recomputed from the snowman's current transform each call, so the
            // blend follows a moving target.
            if (t < 1f && lastCameraMode != null)
            {
                Vector3 lastCameraPos = snowController.transform.position + GetCameraOffset(lastCameraMode);
                Vector3 currentCameraPost = snowController.transform.position + GetCameraOffset(currentCameraMode);
                diff = Vector3.Lerp(lastCameraPos, currentCameraPost, Easing.EaseInOut(t, EasingType.Cubic));
            }
            else
            {
                diff = snowController.transform.position + GetCameraOffset(currentCameraMode);
            }

            Vector3 cameraObstacleAvoidDisp = Vector3.zero;

            rcGroundObstacle nearestCentreObstacle = obstacleObserver.nearestCentreObstacle;
            float centreObstacleDistance = obstacleObserver.centreObstacleDistance;
            // Only an obstacle taller than 4 units that is closer than avoidDistance lifts the
            // camera, by 3 units.
            if (nearestCentreObstacle != null && nearestCentreObstacle.initialised)
            {
                if (nearestCentreObstacle.size.y > 4f && centreObstacleDistance < avoidDistance)
                {
                    cameraObstacleAvoidDisp = new Vector3(0, 3f, 0f);
                }
            }
            // Each call closes 5% of the gap, so a lift toward 3 goes 0, 0.15, 0.2925 and onward.
            // The rate is per call, not per second.
            avoidanceFollower += (cameraObstacleAvoidDisp - avoidanceFollower) * 0.05f;

            float cameraDisFor = 0.5f;
            // player displacement
            diff += player.playerToBase * cameraDisFor * cameraFocusAmount;

            // If the camera has a parent, the additive offsets on the next line are applied in the
            // parent's space.
            cam.transform.position = diff;
            cam.transform.localPosition += additionalCameraDisplacement + avoidanceFollower;

            // The look target is raised by half the current avoidance lift, and this object's up
            // vector serves as the camera's up.
            cam.transform.LookAt(snowController.transform.position + camreaLookDisplacement + additionalCameraDisplacement + new Vector3(0, 0.5f + avoidanceFollower.y * 0.5f, 0), transform.up);
        }
    }

    public float avoidDistance = 10f;
    Vector3 avoidanceFollower = Vector3.zero;

    /// <summary>
    /// Matches the look target in SetCameraPos, but without camreaLookDisplacement.
    /// </summary>
    public Vector3 GetDefaultCameraLookAt()
    {
        return snowController.transform.position + additionalCameraDisplacement +
        new Vector3(0, 0.5f + avoidanceFollower.y * 0.5f, 0);
    }

    /// <summary>
    /// Offset (0, 2, -5) becomes 2 units along the snowman's up plus 5 units opposite its forward,
    /// in world space.
    /// </summary>
    private Vector3 GetCameraOffset(CameraModeBase cameraMode)
    {
        Vector3 modeOffset = cameraMode.GetCameraPos(snowController.transform);
        return (snowController.transform.right * modeOffset.x +
                snowController.transform.up * modeOffset.y +
                snowController.transform.forward * modeOffset.z);
    }



    /// <summary>
    /// Subclasses return an offset in the parent's local axes. StartMode records the time that
    /// time-driven modes measure from.
    /// </summary>
    public abstract class CameraModeBase
    {
        private float timeModeStarted;
        protected float TimeModeStarted
        {
            get
            {
                return timeModeStarted;
            }
            set
            {
                timeModeStarted = value;
            }
        }

        public abstract Vector3 GetCameraPos(Transform parentTransform);

        public void StartMode()
        {
            TimeModeStarted = Time.time;
        }
    }

    public class CamerModeFixedPoint : CameraModeBase
    {
        public Vector3 cameraOffset;

        public CamerModeFixedPoint(Vector3 offset)
        {
            cameraOffset = offset;
        }

        public override Vector3 GetCameraPos(Transform parentTransform)
        {
            return cameraOffset;
        }
    }

    public class CamerModeSplineFollower : CameraModeBase
    {
        public rcSpline spline;
        public float speed;

        public CamerModeSplineFollower(rcSpline splineToFollow, float speedToUse)
        {
            spline = splineToFollow;
            speed = speedToUse;
        }

        public override Vector3 GetCameraPos(Transform parentTransform)
        {
            // For example, speed 1.5 after 4 seconds on a 12-unit spline gives travel 6 and time
            // 0.5. Later times go past 1 and are passed with AddressMode.Clamp.
            float travel = speed * (Time.time - TimeModeStarted);
            float length = spline.splineLength;
            
            float timeToUse = travel / length;
                
            rcSplineBaked.DataPoint point = spline.GetDataPointAtTime(timeToUse, rcSplineBaked.AddressMode.Clamp,  true);
            Vector3 offset = point.Pos;

            return offset;
        }
    }

    /// <summary>
    /// Position depends on splineProgress, which the caller writes directly, rather than on elapsed
    /// time.
    /// </summary>
    public class CamerModeManualSplineFollower : CameraModeBase
    {
        public rcSpline spline;
        public float splineProgress;

        public CamerModeManualSplineFollower(rcSpline splineToFollow)
        {
            spline = splineToFollow;
        }

        public override Vector3 GetCameraPos(Transform parentTransform)
        {
            rcSplineBaked.DataPoint point = spline.GetDataPointAtTime(splineProgress,rcSplineBaked.AddressMode.Clamp, true);
            Vector3 offset = point.Pos;

            return offset;
        }
    }
}
