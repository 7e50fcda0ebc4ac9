/*
 * Drives the player character: it owns the current snowman and bike model, tracks motorbike,
 * speed-boost, slowdown and crash state, and forwards per-frame input to the movement system
 * chosen by currentControlMethod. Awake registers the singleton and calls Init, which builds the
 * snowman and fills only the New slot of movementSystems, so every lookup by currentControlMethod
 * relies on it being New. An outside caller runs UpdateManual each frame; it ticks timers, pushes
 * speed factors to mainController and ends with the movement system's own update. Trigger
 * callbacks keep a set of overlapping colliders, and HitObstacle turns a collision into a side
 * impact, bounce or crash.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class rcPlayerDragger : MonoBehaviour
{
    /// <summary>
    /// Each value indexes movementSystems, and MAX, the seventh value, gives the array length of
    /// six.
    /// </summary>
    public enum ControlMethod
    {
        grabAndDrag,            //< Grab and drag snowman around
		moveToTap,				//< Snowman moves to the position tapped
		accToTap,				//< Snowman uses screen acceleration to move towards tapped position
		point5,
		New,					//< Default movement system
		motorbike,				//< Motorbike handling
        MAX
    }

    /// <summary>
    /// The integer value of each entry is what SetJumpAnimation writes to the animator's
    /// "jumpChoice" parameter.
    /// </summary>
    public enum JumpAnimation
    {
        barrelRoll,
        tuck
    }

    private bool debugMenuInvincible = false;
    private bool isInvincible = false;

    /// <summary>
    /// Reads true if either gameplay or the debug menu granted invincibility; the setter only
    /// touches the gameplay flag, so RemoveInvincibility never clears debug invincibility.
    /// </summary>
    public bool IsInvincible
    {
        get { return isInvincible || debugMenuInvincible; }
        set { isInvincible = value; }
    }

    public bool autoAvoid = true;
	private bool costumeSnowman = true;

	/// <summary>
	/// Seconds of grace set by InvicibilityTimer; UpdateManual counts it down only while not in a
	/// crash, and HitObstacle skips crashes while it is above zero.
	/// </summary>
	public float invincibleTimer = 0f;
	public Transform baseObject;
	public Camera gameplayCamera;
    public bool hasGameStarted = false;
	public RunningGameMainController mainController;

    private rcGameDaemon gameDaemon;
    private rcLevelControllerRace raceController;

	private GameObject currentBikeModel, currentSnowmanModel;
	private Animator currentBikeAnimator, currentSnowmanAnimator;
	private Vector3 currentBikeOffset;
	private GameObject currentSnowmanCentrePos, currentBikeCentrePos;

	public GameObject CurrentBikeModel{
		get{ return currentBikeModel; }
	}
	public Animator CurrentBikeAnimator{
		get{ return currentBikeAnimator; }
	}
	public GameObject CurrentSnowmanModel{
		get{ return currentSnowmanModel; }
	}
	public Animator CurrentSnowmanAnimator{
		get{ return currentSnowmanAnimator; }
	}
	public Vector3 CurrentBikeOffset{
		get{ return currentBikeOffset; }
	}
	public GameObject CurrentSnowmanCentrePos{
		get{ return currentSnowmanCentrePos; }
	}
	public GameObject CurrentBikeCentrePos{
		get{ return currentBikeCentrePos; }
	}

	public Vector3 normalBikeOffset, dressingUpBikeOffset;

	public bool canTapPresents;

	private TouchTracker touchTracker;

	public int snowmanLayer;
	public Vector3 playerToBase;
    public rcSnowmanController snowmanController;
    public JumpAnimation currentJumpAnim;

	public rcMovementSystem[] movementSystems;

	/// <summary>
	/// Non-null from the moment the splutter sound is fired near the end of a bike ride until
	/// ReachingMotorbikeEnd stops it when the time runs out.
	/// </summary>
	private rcActionList splutterHandle;

	public float motorbikeTime = 0f;

	[UnityEngine.HideInInspector]
    public rcMotorbikeTrigger currentTrigger;

	/// <summary>
	/// Seconds left on the speed boost and slowdown; set by HitSpeedBoost and HitSlowDown and
	/// counted down in UpdateManual.
	/// </summary>
	private float speedboostTime, speeddownTime;

	public rcSpline currentSpline{
		get{ return snowmanController.SplineFollower.spline; }
	}

    public GameObject snowdogPrefab;

	/// <summary>
	/// Copy of this object's position, refreshed at the start of each UpdateManual.
	/// </summary>
	public static UnityEngine.Vector3 staticPosition;
 
    public ParticleSystem[] bikeSnowtrail
    {
        get { return snowmanController.bikeSnowtrail; }
    }

    public ParticleSystem[] bikeSputter
    {
        get { return snowmanController.bikeSputter; }
    }

    public ParticleSystem[] speedTrail
    {
        get { return snowmanController.speedTrail; }
    }

	private bool initialised;

	public ParticleSystem impactEffect;

    /// <summary>
    /// Replaced with the level's boost duration on each HitSpeedBoost, so the ramp in SpeedIncrease
    /// spans the actual boost length.
    /// </summary>
    private float maxSpeedboostTime = 10f;

    private float maxSpeeddownTime = 10f;

    public float maxMotorbikeTime
    {
        get { return mainController.currentMotorbikeDuration; }
    }

    public float motorbikeSpeedIncrease
    {
        get { return mainController.currentMotorbikeSpeed; }
    }

    public float snowdogRadius
    {
        get { return mainController.currentSnowdogRadius; }
    }

    public float snowdogDuration
    {
        get { return mainController.currentSnowdogDuration; }
    }
	
	/// <summary>
	/// Set by a real crash in HitObstacle and cleared by EndInCrash or ResetForNewGame; while set,
	/// further crashes are ignored and both the invincibility timer and the respawn speed ramp
	/// pause.
	/// </summary>
	private bool inCrash = false;
    public bool InCrash { get { return inCrash; } }

	/// <summary>
	/// Seconds for crashRespawnSpeedModifier to climb back to 1; Start caches its reciprocal. With
	/// 5, the modifier gains 0.2 per second, so from the 0.5 left by EndInCrash it reaches 1 after
	/// 2.5 seconds.
	/// </summary>
	public float crashSpeedUpTime = 5;
	private float crashSpeedUpTimeOverOne;
	[HideInInspector]
	public  float crashRespawnSpeedModifier = 1;

    public float CrashRespawnSpeedModifier
    {
        get { return crashRespawnSpeedModifier; }
    }

	public float horizontalSpeedMetersPerSec = 7.5f;

	public bool safemode = false;

	/// <summary>
	/// Colliders currently overlapping this object, keyed by instance ID so each is held once;
	/// numTriggersIn counts raw enter and exit events instead.
	/// </summary>
	private System.Collections.Generic.SortedDictionary<int, Collider> triggers = new System.Collections.Generic.SortedDictionary<int, Collider>();
	public Collider[] snowmanTapColliders{
		get{ return snowmanController.snowmanTapColliders; }
	}
	public Collider[] snowmanRunColliders{
		get{ return snowmanController.snowmanRunColliders; }
	}

	private int numTriggersIn = 0;
	public rcObstacleObserver obstacleObserver;

	/// <summary>
	/// Compared against the movement system's lane progression in HitObstacle to decide whether the
	/// player is leaving or entering the obstacle's lane.
	/// </summary>
	public float swipeIntoSafetyThreshold = 0.6f;
	public float swipeOutofSafetyThreshold = 0.4f;

    /// <summary>
    /// Compared in the tutorial slowdown against a squared distance, so it is in squared world
    /// units.
    /// </summary>
    public float slowdownDistance = 100.0f;

	public GameObject billySnowmanPrefab;
	public GameObject customSnowmanPrefab;

	public ControlMethod currentControlMethod = ControlMethod.New;

	public bool isEnabled = true;

	public float prejumpFactor = 0.3f;
	public float jumpDuration = 20f;
	public float jumpHeight = 0.2f;

    public float swipeLateralDistanceThresholdPercent = 0.1f;
    public float swipeJumpDistanceThresholdPercent = 0.1f;
    public float swipeLateralVelocityThreshold = 0.4f;
    public float swipeJumpVelocityThreshold = 0.4f;

	public bool inSetBoolCoroutine = false;

    /// <summary>
    /// Reads and writes the value on the active movement system.
    /// </summary>
    public float ReturnWait
    {
        get { return movementSystems[((int)currentControlMethod)].ReturnWait; }
        set { movementSystems[((int)currentControlMethod)].ReturnWait = value; }
    }
	
	/// <summary>
	/// Set by Awake, so the last rcPlayerDragger to wake is the one GetInstance returns until
	/// ClearInstance empties it.
	/// </summary>
	private static rcPlayerDragger s_Instance = null;
    public static rcPlayerDragger GetInstance()
    {
        return s_Instance;
    }
	
	public static void ClearInstance()
	{
		s_Instance = null;
	}

    /// <summary>
    /// True only when not crashed and the active movement system is not motorbiking.
    /// </summary>
    public bool GoodForTransition
    {
        get
        {
            return !inCrash && !movementSystems[((int)currentControlMethod)].motorbiking;
        }
    }
	
	/// <summary>
	/// Init runs during Awake, before any Start method in the scene.
	/// </summary>
	void Awake()
	{
		s_Instance = this;
        Init();
	}

    void Start()
    {
        crashSpeedUpTimeOverOne = 1f / crashSpeedUpTime;
    }
	
	public void Init()
	{
        // costumeSnowman is set to the opposite of the saved choice because ToggleCostumeSnowman
        // flips it again, so the snowman built is the one saved in playerSettings.
        costumeSnowman = !rcObjectMgr.playerSettings.UsingCustomSnowman;
        ToggleCostumeSnowman(false);

		touchTracker = rcObjectMgr.touchTracker;

        snowmanLayer = LayerMask.NameToLayer("Snowman");

        snowmanController = rcSnowmanController.GetInstance();

        raceController = rcObjectMgr.FindObjectOfType<rcLevelControllerRace>();

		// Sized by MAX, but only the New slot receives a movement system; the other slots stay
		// null.
		movementSystems = new rcMovementSystem[(int)ControlMethod.MAX];
		movementSystems[(int)ControlMethod.New] = new rcMovementNew(this);

        gameDaemon = rcObjectMgr.FindObjectOfType<rcGameDaemon>();

        // The bike starts hidden; currentBikeModel is set only because SetCostumeSnowman ran
        // through the toggle above.
        currentBikeModel.SetActive(false);

		initialised = true;
	}
	
	public void EnterShop(){
	}

	public void LeaveShop(){
    }

    /// <summary>
    /// During a transition only the tap colliders are active; otherwise only the run colliders are.
    /// </summary>
    public void InTransition(bool transitionStarting)
    {
        foreach (Collider col in snowmanTapColliders)
        {
            col.enabled = transitionStarting;
        }
        foreach (Collider col in snowmanRunColliders)
        {
            col.enabled = !transitionStarting;
        }
    }

    public void ResetPosition()
    {
        getControlSystem().ResetPosition();
    }

	/// <summary>
	/// Builds the chosen snowman prefab as a child at zero local offset and rereads the bike and
	/// snowman models, animators and centre markers from its controller. An old snowman is
	/// destroyed only when it is a child of this object, so a snowman parented elsewhere is left
	/// alone. The bike centre search includes inactive objects because the bike may be hidden. The
	/// choice is saved to playerSettings.
	/// </summary>
	public void SetCostumeSnowman(bool val, bool isShop)
	{
		costumeSnowman = val;

        if (snowmanController != null && snowmanController.transform.parent == transform)
        {
            Destroy(snowmanController.gameObject);
        }

        GameObject snowmanObject;
        if (costumeSnowman){
            snowmanObject = ((GameObject)Instantiate(customSnowmanPrefab));
            snowmanController = snowmanObject.GetComponent<rcSnowmanController>();
        }
        else{
            snowmanObject = ((GameObject)Instantiate(billySnowmanPrefab));
            snowmanController = snowmanObject.GetComponent<rcSnowmanController>();
        }

        snowmanObject.transform.parent = transform;
        snowmanObject.transform.localPosition = Vector3.zero;
        snowmanObject.transform.localRotation = Quaternion.identity;

        currentBikeModel = snowmanController.bikeModel;
        currentSnowmanModel = snowmanController.snowmanModel;

        currentBikeOffset = dressingUpBikeOffset;

        currentBikeAnimator = currentBikeModel.GetComponent<Animator>();
        currentSnowmanAnimator = currentSnowmanModel.GetComponentInChildren<Animator>();
        currentSnowmanCentrePos = currentSnowmanModel.GetComponentInChildren<rcCentrePos>().gameObject;
        currentBikeCentrePos = currentBikeModel.GetComponentsInChildren<rcCentrePos>(true)[0].gameObject;

        if(isShop) EnterShop();

		rcObjectMgr.playerSettings.UsingCustomSnowman = costumeSnowman;
	}
	
	/// <summary>
	/// Flips the flag and rebuilds; Init relies on this flip to restore the saved snowman.
	/// </summary>
	public void ToggleCostumeSnowman(bool isShop){
		costumeSnowman = (!costumeSnowman);
		SetCostumeSnowman(costumeSnowman, isShop);
	}
	
	public void SetEnabled(bool value){
		isEnabled = value;
	}

	public void MoveToSafePos()
	{
		movementSystems[((int)currentControlMethod)].MoveToSafePos();
	}

    public void UpdateCrashed(float zDT)
    {
        movementSystems[((int)currentControlMethod)].UpdateCrashed(zDT);
    }

    /// <summary>
    /// Below 30% of the full ride time, with no splutter active, starts the splutter sound and
    /// swaps the snow trail particles for sputter particles; once the time reaches zero it stops
    /// the sound and swaps them back. For a 10 second ride the swap starts under 3 seconds.
    /// </summary>
    void ReachingMotorbikeEnd(float maxTime, float prevTime, float curTime)
    {
        if (curTime < maxTime * 0.3f && splutterHandle == null)
        {
            splutterHandle = rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Motorbike_Splutter", rcAction.AudioType.SFX, true);
            foreach (ParticleSystem part in bikeSnowtrail)
            {
                part.gameObject.SetActive(false);
                part.Stop();
            }
            foreach (ParticleSystem part in bikeSputter)
            {
                part.gameObject.SetActive(true);
                part.Play();
            }
        }

        if (splutterHandle && curTime <= 0f)
        {
            rcObjectMgr.eventMgr.Stop(splutterHandle);
            splutterHandle = null;
            foreach (ParticleSystem part in bikeSnowtrail)
            {
                part.gameObject.SetActive(true);
                part.Play();
            }
            foreach (ParticleSystem part in bikeSputter)
            {
                part.gameObject.SetActive(false);
                part.Stop();
            }
        }
    }

    /// <summary>
    /// Runs the frame's logic when called by the owner; the class has no Update of its own. Timers,
    /// tutorial slowdown and speed factors are settled first, forcingCentre is computed, and the
    /// movement system's update runs last with this frame's touches.
    /// </summary>
    public void UpdateManual(float zDT, bool canDrag)
    {
        // Covers a call that arrives before Init has run.
        if (!initialised){
            Init();
        }

        staticPosition = transform.position;
		
		if(invincibleTimer > 0 && !inCrash){
			invincibleTimer -= Time.deltaTime;
		}

		// Tutorial only: slows game time as the player nears an obstacle in their own lane.
		if (!rcObjectMgr.playerSettings.RunningTutorialCompleted)
		{
			float nearestSqrDistance = 0f;
			GameObject nearestObj = null;
			switch (getControlSystem().CurrentHPosition)
			{
				case rcMovementSystem.horizontalPosition.centre:
					rcGroundObstacle nearCentre = obstacleObserver.nearestCentreObstacle;
					if (nearCentre != null && nearCentre.gameObject.activeInHierarchy)
					{
						nearestObj = nearCentre.gameObject;
						nearestSqrDistance = nearCentre.size.z * nearCentre.size.z;
					}
					break;
				case rcMovementSystem.horizontalPosition.left:
					rcGroundObstacle nearLeft = obstacleObserver.nearestLeftObstacle;
					if (nearLeft != null && nearLeft.gameObject.activeInHierarchy)
					{
						nearestObj = nearLeft.gameObject;
						nearestSqrDistance = nearLeft.size.z * nearLeft.size.z;
					}
					break;
				case rcMovementSystem.horizontalPosition.right:
					rcGroundObstacle nearRight = obstacleObserver.nearestRightObstacle;
					if (nearRight != null && nearRight.gameObject.activeInHierarchy)
                    {
						nearestObj = nearRight.gameObject;
						nearestSqrDistance = nearRight.size.z * nearRight.size.z;
					}
					break;
			}
			float timeScale = 1;
			if (nearestObj != null)
			{
				// Squared distance to the obstacle minus its depth squared and a further 9.
				// Example: squared distance 80 to an obstacle 4 deep gives 80 - 16 - 9 = 55; with
				// slowdownDistance 100 and no jump under way, timeScale is 0.55, which is below
				// 0.6 and triggers the avoid tutorial. Jump progression under 0.55 is added, so an
				// early jump keeps time closer to normal.
				float distance = (nearestObj.transform.position - transform.position).sqrMagnitude - nearestSqrDistance - 9f;
				if (distance < slowdownDistance)
                {
					float fraction = getControlSystem().GetJumpProgression();
					timeScale = (distance / slowdownDistance) + (fraction < 0.55f ? fraction : 0);
				}
			}
			if (timeScale < 0.6f)
            {
				rcObjectMgr.snowmanTutorialManager.RunAvoidTutorial();
			}

            float tsRecord = Time.timeScale;
            // Time.timeScale is only written when both the new and current scales are non-zero and
            // differ, so a scale of 0 is left untouched; the value is clamped to 0..1.
            if (timeScale != 0 && tsRecord != 0 && tsRecord != timeScale)
            {
                Time.timeScale = Mathf.Clamp(timeScale, 0f, 1f);
            }
        }
		
		// After a crash ends, the respawn speed modifier climbs linearly back to 1 at
		// crashSpeedUpTimeOverOne per second.
		if(crashRespawnSpeedModifier < 1 && !inCrash){
			crashRespawnSpeedModifier += crashSpeedUpTimeOverOne * Time.deltaTime;
			if(crashRespawnSpeedModifier > 1){
				crashRespawnSpeedModifier = 1;
			}
		}
		
		// Keyboard shortcuts: M starts a bike ride, refilling the timer only if it has run out,
		// and D activates the snowdog for the configured duration.
		if(Input.GetKeyDown(KeyCode.M))
        {
            if (motorbikeTime <= 0)
            {
                motorbikeTime = maxMotorbikeTime;
            }
            movementSystems[((int)currentControlMethod)].InitBike();
        }

        if (Input.GetKeyDown(KeyCode.D))
        {
			rcSnowdogNew.GetInstance().SetActive(RunningGameMainController.GetInstance().currentSnowdogDuration);
		}
		
		// Any active timer runs this block; when none is active the else branch zeroes all three
		// speed contributions every frame.
		if(motorbikeTime > 0 || speedboostTime > 0 || speeddownTime > 0)
		{
            bool motorbiked = false, sped = false;

            float prevMotorbikeTime = motorbikeTime;
			if(motorbikeTime > 0){
				motorbikeTime -= Time.deltaTime;

                // With rampOn 0.85 and rampOff 0.15, the bike speed eases in over the first 15% of
                // the ride and out over the last 15%.
                mainController.SetMotorbikeSpeedFactor(SpeedFactor(maxMotorbikeTime, motorbikeTime, 0.85f, 0.15f));

                motorbiked = true;
			}
            else
            {
                mainController.SetMotorbikeSpeedFactor(0f);
            }

            ReachingMotorbikeEnd(maxMotorbikeTime, prevMotorbikeTime, motorbikeTime);

            if (raceController == null)
            {
                raceController = rcObjectMgr.FindObjectOfType<rcLevelControllerRace>();
            }

			// The boost uses 5% ramps at each end; it is computed before its timer drops, the
			// slowdown after.
			if(speedboostTime > 0)
			{
                float speedBoost = SpeedIncrease(raceController.speedBoostAmount, maxSpeedboostTime, speedboostTime, 0.95f, 0.05f);
                mainController.SetBoostSpeed(speedBoost);

				speedboostTime -= Time.deltaTime;
                sped = true;
			}
            else
            {
                mainController.SetBoostSpeed(0f);
            }

			if(speeddownTime > 0)
			{
				speeddownTime -= Time.deltaTime;

                mainController.SetSlowSpeed(SpeedIncrease(raceController.speedDampenAmount, maxSpeeddownTime, speeddownTime, 0.85f, 0.15f));

                sped = true;
			}
            else
            {
                mainController.SetSlowSpeed(0f);
            }
			
			// Obstacle distance for the player's current lane as reported by obstacleObserver,
			// used below to hold the ride's end.
			float rightD = obstacleObserver.rightObstacleDistance;
			float centreD = obstacleObserver.centreObstacleDistance;
			float leftD = obstacleObserver.leftObstacleDistance;
			float currentLaneD = 0;
			switch (getControlSystem().CurrentHPosition)
			{
				case rcMovementSystem.horizontalPosition.left:
					currentLaneD = leftD;
					break;
				case rcMovementSystem.horizontalPosition.centre:
					currentLaneD = centreD;
					break;
				case rcMovementSystem.horizontalPosition.right:
					currentLaneD = rightD;
					break;
			}

            // In the last half second of a ride with no boost or slowdown running, the timer is
            // held at 0.5 while the player is jumping or the lane obstacle is under 50 away.
            // Otherwise, on the frame the timer crosses zero, the ride ends, mainController is
            // told, and the invincibility from HitBike is removed 1.5 seconds later.
            if (motorbiked && motorbikeTime <= 0.5f)
            {
                if (!sped && (getControlSystem().jumping || currentLaneD < 50f))
                {
                    motorbikeTime = 0.5f;
                }
                else if (motorbikeTime <= 0f && prevMotorbikeTime > 0f)
                {
                    getControlSystem().EndBikeRide();
                    mainController.PickupSpawned();
                    Invoke("RemoveInvincibility", 1.5f);
                }
            }
		}
        else if (mainController != null)
        {
            mainController.SetBoostSpeed(0f);
            mainController.SetSlowSpeed(0f);
            mainController.SetMotorbikeSpeedFactor(0f);
		}
		
        // forceCentre on the level or a running transition cancels any ride by zeroing the timer;
        // PickupSpawned and the delayed RemoveInvincibility are invoked on every frame the centre
        // is forced.
        bool forcingCentre = false;
        if (mainController != null && mainController.CurrentLevelController != null)
        {
            forcingCentre = mainController.CurrentLevelController.forceCentre || mainController.DoingTransition;
        }

        if (forcingCentre)
        {
            if (motorbikeTime > 0)
            {
                motorbikeTime = float.Epsilon;
            }
            mainController.PickupSpawned();
            Invoke("RemoveInvincibility", 1.5f);
            motorbikeTime = 0;
        }

		// The tracker updates once per frame no matter which caller reaches it first.
		if(!touchTracker.HasUpdatedThisFrame){
			touchTracker.UpdateManual();
		}
		TouchEntry[] touches = touchTracker.GetTouchEntries();
		movementSystems[((int)currentControlMethod)].UpdateManual(zDT, touches, canDrag, autoAvoid, forcingCentre);
    }

    /// <summary>
    /// currentTime counts down from maxTime. Above rampOn × maxTime the value eases up, below
    /// rampOff × maxTime it eases down, and in between it is the full maxSpeedIncrease. Callers
    /// pass rampOn + rampOff = 1, so the ramp-up argument runs from 0 to 1. Example with maxTime
    /// 10, rampOn 0.85, rampOff 0.15: at 10 s the result is SigmoidCurve(0) ≈ 0.047 of the maximum,
    /// at 8.5 s about 0.953, at 0.75 s exactly 0.5.
    /// </summary>
    public float SpeedIncrease(float maxSpeedIncrease, float maxTime, float currentTime, float rampOn, float rampOff)
    {
        if (currentTime > maxTime * rampOn)
        {
            return maxSpeedIncrease * SigmoidCurve(1f - (currentTime - maxTime * rampOn) / (maxTime * rampOff));
        }

        if (currentTime < maxTime * rampOff)
        {
            return maxSpeedIncrease * SigmoidCurve(currentTime / (maxTime * rampOff));
        }

        return maxSpeedIncrease;
    }

    /// <summary>
    /// Same timing curve as SpeedIncrease, scaled to 1 instead of to a maximum increase.
    /// </summary>
    public float SpeedFactor(float maxTime, float currentTime, float rampOn, float rampOff)
    {
        if (currentTime > maxTime * rampOn)
        {
            return SigmoidCurve(1f - (currentTime - maxTime * rampOn) / (maxTime * rampOff));
        }

        if (currentTime < maxTime * rampOff)
        {
            return SigmoidCurve(currentTime / (maxTime * rampOff));
        }

        return 1f;
    }

    /// <summary>
    /// Logistic curve centred on 0.5 with steepness 6: inputs 0, 0.5 and 1 give about 0.047, 0.5
    /// and 0.953, so the ramps never quite reach 0 or 1 and the value steps to full at the ramp
    /// boundaries.
    /// </summary>
    public float SigmoidCurve(float x)
    {
        float exponent = 0;
        float rate = 6;
        x -= 0.5f;
        exponent = Mathf.Exp(-x * rate);
        return 1f / (1f + exponent);
    }

    /// <summary>
    /// Ignored before the game starts. Makes the player invincible until the ride ends, and refills
    /// the timer only when it has run out, so a second pickup mid-ride does not extend it. Updates
    /// bike statistics, including a per-level count when the level name contains "Midlands".
    /// </summary>
    public void HitBike(rcMotorbikeTrigger motorbike)
	{
		if (hasGameStarted)
		{
			currentTrigger = motorbike;
            isInvincible = true;
            if (motorbikeTime <= 0)
            {
                motorbikeTime = maxMotorbikeTime;
            }
            rcObjectMgr.snowmanTutorialManager.BikeCollection = true;
            rcObjectMgr.playerSettings.TotalMotorbikeTriggered++;
            if (mainController.currentLevelInfo.levelName.Contains("Midlands"))
            {
                rcObjectMgr.playerSettings.TotalMotorbikeLandInMidlands++;
            }
            
            movementSystems[((int)currentControlMethod)].InitBike();
		}
	}

	/// <summary>
	/// Each pickup restarts the boost at the level's full duration and starts another trail
	/// coroutine; the sound is optional.
	/// </summary>
	public void HitSpeedBoost(rcPowerupSpeed speedboost, bool playSound = true)
	{
        rcObjectMgr.snowmanTutorialManager.CollectedSpeedup = true;
        StartCoroutine(SpeedParticlesCoroutine());

        speedboostTime = maxSpeedboostTime = rcLevelControllerRace.GetInstance().speedBoostDuration;
        if (playSound)
        {
            rcActionList ham = rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Race_Speedup", rcAction.AudioType.SFX, true);
            rcObjectMgr.eventMgr.SetVolume(ham, 0.7f);
        }
	}

    /// <summary>
    /// Number of SpeedParticlesCoroutine runs still waiting; only the run that finishes while it is
    /// 1 turns the trail off, so overlapping boosts keep it lit until the last one ends.
    /// </summary>
    int speedParticlesQueueCount = 0;

    IEnumerator SpeedParticlesCoroutine()
    {
        if (speedTrail != null) {
            foreach (ParticleSystem part in speedTrail)
            {
                part.gameObject.SetActive(true);
                part.Play();
            }
        }
        speedParticlesQueueCount++;

        yield return new WaitForSeconds(speedBoostEffectTime);
        if (speedParticlesQueueCount == 1 && speedTrail != null)
        {
            foreach (ParticleSystem part in speedTrail)
            {
                part.gameObject.SetActive(false);
                part.Stop();
            }
        }
        speedParticlesQueueCount--;
    }

    public float speedBoostEffectTime = 0.5f;

    /// <summary>
    /// Everything, including the slowdown timer, sits inside the playSound check, so a call with
    /// playSound false has no effect.
    /// </summary>
    public void HitSlowDown(rcPowerupSlow slowDown, bool playSound = true)
	{
        if (playSound)
        {
            rcObjectMgr.snowmanTutorialManager.HitSlowdown = true;
            speeddownTime = maxSpeeddownTime = rcLevelControllerRace.GetInstance().speedDampenDuration;
            rcActionList msgBoardLine = rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Race_Slowdown", rcAction.AudioType.SFX, true);
            rcObjectMgr.eventMgr.SetVolume(msgBoardLine, 0.7f);
        }
	}
	
	public void MoveSnowmanUp(float height, float timeToTake){
		StartCoroutine(movementSystems[((int)currentControlMethod)].MoveSnowmanUp(height, timeToTake));
	}
	
	/// <summary>
	/// Ignored before the game starts, during a crash, while restarting or while on a bike. Moving
	/// out of the obstacle's lane past swipeOutofSafetyThreshold only plays the impact effect;
	/// being in its lane below swipeIntoSafetyThreshold bounces the player back; being between 0.55
	/// and 1 of a jump over an obstacle lower than 4.5 gives a top bounce. Anything else is a crash
	/// unless invincible, and the running tutorial swaps the crash for one second of invincibility.
	/// </summary>
	public void HitObstacle(rcObstacleInfo info, Collider[] colliders){
		
		if (hasGameStarted && !inCrash && !mainController.RestartingGame && motorbikeTime <= 0)
		{
			if (info)
			{
                rcGroundObstacle hitObstacle = rcObjectMgr.FindParentOfType<rcGroundObstacle>(info.gameObject);
                rcMovementSystem.horizontalPosition obstaclePos = rcMovementSystem.ClassObstacle(hitObstacle);

                //Effects
                switch (info.crashSound)
                {
                    case rcObstacleInfo.CrashSound.METAL:
                        rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Collision_Metal", rcAction.AudioType.SFX, true);
                        break;
                    case rcObstacleInfo.CrashSound.TREE:
                        rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Collision_Tree", rcAction.AudioType.SFX, true);
                        break;
                    case rcObstacleInfo.CrashSound.XMAS:
                        rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Collision_Metal", rcAction.AudioType.SFX, true);
                        break;
                    case rcObstacleInfo.CrashSound.ICE:
                        rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Collision_Ice", rcAction.AudioType.SFX, true);
                        break;
                    default:
                        break;
                }

                float jumpPos = getControlSystem().GetJumpProgression();
                float lanePos = getControlSystem().GetLaneProgression();

                if (lanePos > swipeOutofSafetyThreshold && obstaclePos != getControlSystem().CurrentHPosition)
                {
                    if (impactEffect != null)
                    {
                        impactEffect.Play();
                    }
                }
                else if (lanePos < swipeIntoSafetyThreshold && obstaclePos == getControlSystem().CurrentHPosition)
                {
                    getControlSystem().BounceBack();
                    if (impactEffect != null)
                    {
                        impactEffect.Play();
                    }
                    rcObjectMgr.playerSettings.TotalSideBounces++;
                    if (mainController.currentLevelInfo.levelName.Contains("HomeCounties"))
                    {
                        rcObjectMgr.playerSettings.TotalSideBounceInHomeCounties++;
                    }
                }
                else if (jumpPos < 1 && jumpPos > 0.55f && info != null && info.ySize < 4.5f)
                {
                    getControlSystem().DoBounceJump();
                    rcObjectMgr.playerSettings.TotalTopBounces++;
                    if (mainController.currentLevelInfo.levelName.Contains("Newcastle"))
                    {
                        rcLogger.LogWarning("Player top bounced in Newcastle", rcLogger.LogFilters.all);
                        rcObjectMgr.playerSettings.TotalTopBounceInNewcastle++;
                    }
                }
                else
                {

                    if (IsInvincible || invincibleTimer > 0f)
                    {
                        return;
                    }

                    //if Running tutorial, no crash just swipe then avoid
                    if (rcObjectMgr.snowmanTutorialManager.IsDoingRunningTutorial())
                    {
                        isInvincible = true;
                        Invoke("RemoveInvincibility", 1f);
                        rcObjectMgr.snowmanTutorialManager.RunAvoidTutorial();
                    }
                    else
                    {
                        // A real crash counts the death, notifies mainController, pulses the
                        // animator's "crashed" flag for half a second and zeroes the respawn speed
                        // modifier, which stays at 0 until EndInCrash.
                        mainController.DeathsThisRun++;
                        if (mainController != null)
                        {
                            mainController.ObstacleHit();
                        }
                        snowmanController.Crashed(colliders);
                        CurrentSnowmanAnimator.speed = 1f;
                        StartCoroutine(SetAnimatorBoolFor(currentSnowmanAnimator, "crashed", 0.5f));
                        inCrash = true;
                        crashRespawnSpeedModifier = 0;
                        movementSystems[((int)currentControlMethod)].ReactToCrash();
                    }
                }
			}
		}
	}

	void OnTriggerEnter(Collider other){

		// Colliders on layer 12 are not tracked, and nothing is tracked before the game starts.
		if(hasGameStarted && other.gameObject.layer != 12)
        {
            numTriggersIn++;
			if(!triggers.ContainsKey(other.GetInstanceID()))
            {
				triggers.Add(other.GetInstanceID(), other);
			}
		}
	}
	
	void OnTriggerExit(Collider other){
		if(hasGameStarted && other.gameObject.layer != 12){
            numTriggersIn--;
			triggers.Remove(other.GetInstanceID());
		}
	}
	
	/// <summary>
	/// True when any of the given colliders is in the overlap set; false for an empty array.
	/// </summary>
	public bool IsHittingCollider(Collider[] colliders){
		foreach(Collider other in colliders){
			if(triggers.ContainsKey(other.GetInstanceID()))
            {
				return true;
			}
		}
		
		return false;
	}

    public int GetNumTriggersIn()
    {
        return numTriggersIn;
    }


	/// <summary>
	/// Clears the crash and restores full speed without the ramp before resetting the movement
	/// system.
	/// </summary>
	public void ResetForNewGame()
    {
        inCrash = false;
        crashRespawnSpeedModifier = 1f;
        movementSystems[((int)currentControlMethod)].ReturnToDefault();
	}

    /** \returns Current Lane the player is in.
     */
	public rcMovementSystem.horizontalPosition GetLane()
	{
        return movementSystems[((int)currentControlMethod)].CurrentHPosition;
	}

	/// <summary>
	/// Moves to a safe position, pulses the "restart" animator flag for half a second and starts
	/// the movement system's snapback.
	/// </summary>
	public void RespawnSnowman()
	{
        MoveToSafePos();
		StartCoroutine(SetAnimatorBoolFor(currentSnowmanAnimator, "restart", 0.5f));
        movementSystems[((int)currentControlMethod)].InitialiseSnapback(false);
	}
	
	/// <summary>
	/// Sets the flag, waits the given seconds, then clears it; WaitForSeconds runs on scaled time,
	/// so the tutorial slowdown stretches the wait.
	/// </summary>
	public IEnumerator SetAnimatorBoolFor(Animator anim, string variable, float time){
		anim.SetBool(variable, true);
		yield return new WaitForSeconds(time);
        anim.SetBool(variable, false);
    }
    
    public void SetAnimationBoolFor(Animator animator, string key, float time)
    {
        StartCoroutine(SetBoolFor(animator, key, time));
    }

    /// <summary>
    /// Like SetAnimatorBoolFor but also raises inSetBoolCoroutine, a single bool cleared by
    /// whichever call finishes first.
    /// </summary>
    private IEnumerator SetBoolFor(Animator animator, string key, float time)
    {
        inSetBoolCoroutine = true;
        animator.SetBool(key, true);
        yield return new WaitForSeconds(time);
        animator.SetBool(key, false);
        inSetBoolCoroutine = false;
    }

    public void SetJumpAnimation(JumpAnimation newJump)
    {
        currentJumpAnim = newJump;
        currentSnowmanAnimator.SetInteger("jumpChoice", (int)newJump);
    }

    public void SetAnimation(Animator animator, string key, float time)
    {
        StartCoroutine(SetBoolFor(animator, key, time));
    }
	
	/// <summary>
	/// Jumps the snowman animator's current state to the given normalised time.
	/// </summary>
	public void ForceAnimationTime(float time){
		currentSnowmanAnimator.ForceStateNormalizedTime(time);
	}

    /// <summary>
    /// Both overloads index movementSystems directly, so a control method whose slot is empty
    /// yields null.
    /// </summary>
    public rcMovementSystem getControlSystem()
    {
        return getControlSystem(currentControlMethod);
    }
	public rcMovementSystem getControlSystem(ControlMethod controlMethod){
		return movementSystems[(int)controlMethod];
	}

	#region debugging stuff

	/// <summary>
	/// Renames every debug menu entry containing "Invincible" to offer the opposite action, then
	/// sets the flag IsInvincible reads.
	/// </summary>
	public void DebugMenu_Invincible_mode_on()
    {
        for (int i = 0; i < gameDaemon.DebugMenuItems.Length; i++)
        {
            string item = gameDaemon.DebugMenuItems[i];
            if (item.Contains("Invincible"))
            {
                gameDaemon.DebugMenuItems[i] = "Invincible mode off";
            }
        }
        debugMenuInvincible = true;
    }

    /// <summary>
    /// Reverses the mode-on handler, restoring the entry text and clearing the flag.
    /// </summary>
    public void DebugMenu_Invincible_mode_off()
    {
        for(int i=0;i<gameDaemon.DebugMenuItems.Length;i++)
        {
            string item = gameDaemon.DebugMenuItems[i];
            if (item.Contains("Invincible"))
            {
                gameDaemon.DebugMenuItems[i] = "Invincible mode on";
            }
        }
        debugMenuInvincible = false;
    }

	#endregion

    /// <summary>
    /// Leaves the crash at half speed; UpdateManual then ramps the modifier back to 1.
    /// </summary>
    public void EndInCrash()
    {
        inCrash = false;
        crashRespawnSpeedModifier = 0.5f;
    }

    /// <summary>
    /// Called by name through Invoke after rides end and after tutorial near misses; clears only
    /// gameplay invincibility.
    /// </summary>
    public void RemoveInvincibility()
    {
        isInvincible = false;
    }

    public Vector3 GetLaneDisplacement()
    {
        return getControlSystem().laneDisplacement;
    }

    public Vector2 GetMovementBounds()
    {
        return getControlSystem().movementBounds;
    }

    /// <summary>
    /// Stores the new sideways speed here and the bounds on the active movement system.
    /// </summary>
    public void SetNewMovementBounds(Vector2 newBounds, float horizontalMetersPerSec)
    {
        horizontalSpeedMetersPerSec = horizontalMetersPerSec;
        getControlSystem().movementBounds = newBounds;
    }

    /// <summary>
    /// Delegates to the active movement system's SafestPath, passing jumpDuration and the centre
    /// lane.
    /// </summary>
    public rcMovementSystem.horizontalPosition GetSafestPath()
    {
        return getControlSystem().SafestPath(true, jumpDuration, rcMovementSystem.horizontalPosition.centre, false);
    }

    /// <summary>
    /// Starts the countdown HitObstacle checks; it pauses while crashed.
    /// </summary>
    public void InvicibilityTimer(float time)
    {
        invincibleTimer = time;
    }
}
