/*
 * Runs the race mini game, in which the player chases a second snowman moved by its own spline
 * follower. ManualStart calls Initialise to set the difficulty, the finish line and the powerup
 * trails. IntroOver then places the bot ahead by a distance that depends on how many speed-ups are
 * still needed. Each ManualUpdate moves the bot toward that distance and sways its model. It then
 * checks the two outcomes: the player wins by collecting enough speed-ups and closing to within 3
 * of the bot's timeM, or loses by passing the finish line first. After a win the state moves
 * through outroPrep and outro, which bring the bot beside the player for a high-five animation.
 */
#pragma warning disable 0219

using UnityEngine;
using System.Collections;

/// <summary>
/// Level controller races.
/// </summary>
public class rcLevelControllerRace : rcLevelControllerBase
{
	#region defaulValues
	// How long the boost should last
	public float speedBoostDuration = 1f;
	// How long slowing should last
	public float speedDampenDuration = 1f;

	// Speed to boost player
	public float speedBoostAmount = 10f;
	// Speed to slow player
	public float speedDampenAmount = 10f;

	// The maximum amount of distance the AI should be ahead (before we can see them)
	public float maxDistanceAhead = 40f;

    /// <summary>
    /// The difficulty level for this level of the race
    /// </summary>
	public int currentDifficultyLevel = 1;
        
    /// <summary>
    /// Amount the AI will feel like it's dodging
    /// </summary>
    public float goalDodgeAmount = 1;
	// amount the AI is currently feeling like it's dodging    
	private float dodgeAmount = 1;
	#endregion

    /// <summary>
    /// Speed-ups required per difficulty, indexed by difficulty minus one. It needs an entry for
    /// every difficulty the main controller can report.
    /// </summary>
    public int[] speedUpsNeeded;

    public float spacePerPowerupNeeded = 7.5f;
    private int speedUpsNeededThisGame = 4;

    [HideInInspector]
    public GameObject splineRunner;
    [HideInInspector]
    public GameObject modelLayer;
    [HideInInspector]
    public GameObject CircleLayer;

    public float avoidSpread;

	public float centerDisplacement;
	public Vector3 highfiveDisplacement = new Vector3(-1.8f,-1.2f,0);

	/// <summary>
	/// Sign of the bot's sway direction. OnTriggerEnter flips it, which reverses the way time
	/// advances.
	/// </summary>
	private int rotateDirection = 1;

	private int award;
	private Vector3 goalLocation;
	private Vector3 dodgeVector;

	private bool initialised = false;

	/// <summary>
	/// Fraction of the remaining spline, measured from where the race starts, at which the player
	/// loses.
	/// </summary>
	private float goalFinishline = 0.82f;
	private float thisGoalFinishLine;

    public float dbg_cameraAngle;

	private bool hasFinished = false;

	private rcPlayerDragger pdragger;

    public rcTurnOffRenderers OtherSnowman;

	float outroTimer;

	/// <summary>
	/// Race phases in order: introTransition until IntroOver, raceMain while racing, outroPrep for
	/// about two seconds after a win, then outro for the high-five.
	/// </summary>
	private enum RaceState
	{
		introTransition,
		raceMain,
		outroPrep,
		outro
	};

	RaceState currentRaceState;		

	//info for powerups
	public rcPowerupTrail[] powerups;

	//the controlling AI for the other snowman
	public rcSplineFollower botFollower;

	//the players spline follower for the snowman he is controlling
	private rcSplineFollower playerFollower;

	private rcHUDController hudController;

	//race obstacles needed to generate the boost and dampen objects
	public rcObstacleLayout raceObstacles;
	/// <summary>
	/// Sway phase fed to Mathf.Sin in GetDodgeVector. It advances by deltaTime times
	/// rotateDirection.
	/// </summary>
	private float time;

    private bool playedIntroAnim;

    private bool snowflakesAwarded = false;

    public float cameraMinimum = 2;
    public float cameraMaximum = 3;
        
    private static rcLevelControllerRace s_Instance = null;
	public static rcLevelControllerRace GetInstance()
	{
		return s_Instance;  
	}

	public bool noUpdate;

	public Animator blankSnowmanAnimator;


	public rcRaceCostumeSelecter costumeSelecter;

	public static void ClearInstance()
	{
		s_Instance = null;
	}


	// Use this for initialization
	protected override void StartVirtual()
	{
		base.StartVirtual();

		s_Instance = this;

		initialised = false;

		hasFinished = false;

		pdragger = rcPlayerDragger.GetInstance();
        
        if(OtherSnowman)
	    {
            OtherSnowman.TurnOffRenderers();
	    }
	}


	public override void ManualStart(rcSplineFollower player, int levelDurationSecs)
	{
        base.ManualStart(player, levelDurationSecs);

        // Shadows are disabled for the race.
        rcShadowController.S_Enable(false);

		initialised = false;

		debugSkip = false;

		Initialise(player);

        snowflakesAwarded = false;

        playedIntroAnim = false;

		mainController = RunningGameMainController.GetInstance();

        currentRaceState = RaceState.introTransition;

		costumeSelecter.SetCostume(mainController.CurrentLevel.levelName);

        introOver = false;

        // The game timer is paused for the race, and ManualEnd resumes it.
        timerStarted = false;
        mainController.GameTimer.PauseTimer();
    }

	public void SetCostume(string levelName)
	{
		costumeSelecter.SetCostume (levelName);
	}

    public override bool NeedsTutorialsLoaded()
    {
        return !rcObjectMgr.playerSettings.RaceTutorialCompleted;
    }
    //Called upon the start of a race, and includes the loaded location
    private void Initialise(rcSplineFollower player)
    {
        // Returns without setting initialised when the spline or the powerup trails are missing,
        // so ManualUpdate keeps calling it until both exist.
        if (player.spline == null)
        {
            return;
        }

        // Powerup trails are looked up under the loaded section; a section with none stops setup
        // here.
        powerups = section.transform.GetComponentsInChildren<rcPowerupTrail>();
        if (powerups.Length == 0)
        {
            return;
        }

        rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Vista_Transition", rcAction.AudioType.SFX, true);

        outroTimer = 0;

        mainController = RunningGameMainController.GetInstance();
        currentDifficultyLevel = mainController.DifficultyLevel;

        //if this is the player's first race then it should be easier
        if (rcObjectMgr.playerSettings.TotalRaceDone == 0)
        {
            // On the first race, difficulty 4 becomes 2, difficulty 1 or 2 becomes 1, and
            // difficulty 7 becomes 5.
            currentDifficultyLevel = Mathf.Clamp(currentDifficultyLevel - 2, 1, 5);
        }

        // Win payout is 25 snowflakes per difficulty level, for example 75 at difficulty 3.
        award = currentDifficultyLevel * 25;

        speedUpsNeededThisGame = speedUpsNeeded[currentDifficultyLevel - 1];

		hudController = rcHUDController.GetInstance();
		playerFollower = rcCameraController.GetInstance().GetComponent<rcSplineFollower>();

        mainController.StartPlayingWind(RunningGameMainController.WindAmbience.high);

		hudController.respawnDisplay.gameObject.SetActive(false);
		hudController.pauseDisplay.gameObject.SetActive(true);

        playerFollower.timeM  = 0;

        playerFollower.Init();

        rcObjectMgr.snowmanTutorialManager.StartRaceTutorial();

        currentRaceState = RaceState.introTransition;

        //Set position of snowman
        float playerCurrentPos = playerFollower.GetSplineProgress();

        // If the player starts at progress 0.2, the finish line is 0.2 + 0.82 × 0.8 = 0.856.
        thisGoalFinishLine = playerFollower.GetSplineProgress() + goalFinishline*(1f -playerCurrentPos);

        playerFollower.GetComponentInChildren<rcPlayerDragger>().SetNewMovementBounds(new Vector2(mainController.laneWidthHigh,2f),7.5f);

		rcCameraController.GetInstance().cameraFocusAmount = 1f;
        
        pdragger = rcPlayerDragger.GetInstance();

        initialised = true;

		introOver = false;
    }

	public void SpeedUpCollected(rcPowerupSpeed powerup)
	{
		// Touching the same speed-up twice in a row counts once. Only the most recent one is
		// remembered.
		if(lastSpeedUp!=powerup)
			speedUpsNeededThisGame--;

        OnlyParticleNearestBoost(powerup.distance); 

        lastSpeedUp = powerup;
    }
    /// <summary>
    /// Switches on particles for the boost with the smallest distance greater than minDistance, and
    /// switches off boosts that fail that test when they are visited. Boosts at distance 1000 or
    /// more are never chosen.
    /// </summary>
    private void OnlyParticleNearestBoost(float minDistance = 0)
    {
        rcPowerupSpeed closestBoost = null;
        float closestBoostDist = 1000;
        foreach (rcPowerupTrail pwTrail in powerups)
        {
            foreach (GameObject obj in pwTrail.items)
            {
                rcPowerupSpeed boost = obj.GetComponent<rcPowerupSpeed>();

                if (boost != null)
                {
                    if (boost.distance < closestBoostDist && boost.distance > minDistance)
                    {
                        closestBoost = boost;
                        closestBoostDist = boost.distance;
                    }
                    else
                    {   // stop all particles but target
                        boost.EnableParticles(false);
                    }
                }
            }
        }

        if (closestBoost != null)
        {
            closestBoost.EnableParticles(true);
        }
    }

	rcPowerupSpeed lastSpeedUp = null;
	rcPowerupSlow lastSpeedDown = null;
	public void SpeedDownCollected(rcPowerupSlow powerup)
	{
		// A slow-down raises the number of speed-ups still needed, so the bot pulls further ahead
		// and the win takes one more boost.
		if(lastSpeedDown!=powerup)
        speedUpsNeededThisGame++;

		lastSpeedDown = powerup;

        StartCoroutine(FlickBool(pdragger.CurrentSnowmanAnimator, "raceCrash"));
        StartCoroutine(FlickBool(powerup.animator, "getHit"));
	}

	public void IntroOver()
	{
        currentRaceState = RaceState.raceMain;

        // The bot's visual layers are saved before the bot follower is moved and restored
        // afterwards, so the models do not jump.
        Vector3 circlePos = CircleLayer.transform.position;
        Vector3 goatPos   = modelLayer.transform.position;

        botFollower.spline = playerFollower.spline;
        botFollower.Init();

        speedUpsNeededThisGame = speedUpsNeeded[currentDifficultyLevel - 1];
        // At this point all speed-ups are still needed, so the bot starts the full
        // maxDistanceAhead in front, 40 by default.
        startingDistance = DistanceAhead(speedUpsNeededThisGame, speedUpsNeeded[currentDifficultyLevel - 1], maxDistanceAhead);
        // The bot's spline time is the player's plus the gap, so a larger timeM puts it further
        // along.
        botFollower.timeM = playerFollower.timeM + startingDistance;
        botFollower.UpdateManual(0.01f); //a little bit of an update forces snowmanAI obj position
        
        CircleLayer.transform.position = circlePos;
        modelLayer.transform.position = goatPos;

		// raceStartDampener climbs from 0 to 1 over the first second of raceMain.
		raceStartDampener = 0;

        rcCameraController cameraController = playerFollower.gameObject.GetComponentInChildren<rcCameraController>();

        cameraController.SetCameraMode(false);

        botFollower.speedM = 0;

		forceCentre = false;

		introOver = true;

        mainController.InVista = true;
        OnlyParticleNearestBoost(0f);
    }

    public void PrepareForNewRace()
    {
        rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RACE_START", string.Empty, 4f), rcNotificationDisplay.NotificationBehaviour.None);

        forceCentre = false;
        CircleLayer.transform.localPosition = Vector3.zero;
        modelLayer.transform.localPosition = Vector3.zero;
    }

	float raceStartDampener = 0;
	float startingDistance = 0;

    /* This Distance function will return a value between 0 and maxDistanceAhead.
     * The function is parabolic - which means it's steeper when teh number of pickups return is closer to the total
     * And always gradually approaches the total
     */
    public float DistanceAhead(int pickupsRemaining, int pickupsTotal, float maxDistance)
	{		
		// Quadratic in the remaining count. With 4 needed and maxDistance 40: 4 left gives 40, 2
		// left gives 10, and 0 gives 0. Below zero the square grows again, less 2: -1 gives 0.5
		// and -2 gives 8. A total of zero gives a float division by zero.
		float distTotal = pickupsRemaining * pickupsRemaining;
		float distMax = pickupsTotal * pickupsTotal;
		return ((distTotal / distMax) * maxDistance) + (pickupsRemaining < 0 ? -2 : 0);
	}


	private void doNewAI()
	{
		//create distance
		float distance = DistanceAhead(speedUpsNeededThisGame,speedUpsNeeded[currentDifficultyLevel-1],maxDistanceAhead);
		float dif = playerFollower.speedM;
		// A Lerp with t = deltaTime moves the bot a small fraction of the way each frame, about
		// 1/60 at 60 fps. The target is ahead of the player by the player's speedM plus the
		// DistanceAhead gap.
		botFollower.timeM = Mathf.Lerp(botFollower.timeM, playerFollower.timeM + dif + distance, Time.deltaTime);
		botFollower.UpdateManual(0.01f);
	}

	bool introOver = false;

	public override void ManualUpdate(rcSplineFollower player)
	{		
        // Until setup succeeds and the bot has a spline, each frame retries Initialise and does
        // nothing else.
        if (!initialised || botFollower.spline == null)
        {
            Initialise(player);
            return;
        }

        // Before IntroOver, and whenever noUpdate is set, the base update and all race logic are
        // skipped.
        if(noUpdate || !introOver)
        {
            return;
        }

		base.ManualUpdate(player);

		transform.localPosition = Vector3.zero;

		// Difficulty is recomputed each frame, with the same first-race easing as Initialise.
		currentDifficultyLevel = mainController.DifficultyLevel;

		//if this is the player's first race then it should be easier
		if(rcObjectMgr.playerSettings.TotalRaceDone == 0)
		{
			currentDifficultyLevel = Mathf.Clamp(currentDifficultyLevel-2,1,5);
		}

        if (playerFollower.spline != null)
        {
            time += Time.deltaTime * rotateDirection;

            if(!hasFinished)
            {
                UpdateCameraPosition();
            }

            switch(currentRaceState)
            {
				case RaceState.raceMain:

                doNewAI();
                
                CircleLayer.transform.localPosition = Vector3.Lerp(CircleLayer.transform.localPosition, Vector3.zero, Time.deltaTime  * 0.2f);

                // The bot's model sways around the circle layer; see GetDodgeVector.
                modelLayer.transform.localPosition = GetDodgeVector(botFollower.GetSplineProgress() - playerFollower.GetSplineProgress());

                // The start animation plays on both snowmen on the first frame any renderer under
                // this object is visible, and only once per race.
                bool botIsVisible = false;
                foreach(Renderer rend in GetComponentsInChildren<Renderer>())
                {
                    if (rend.isVisible)
                        botIsVisible = true;
                }

                if (!playedIntroAnim && botIsVisible)
                {
                    StartCoroutine(FlickBool(blankSnowmanAnimator, "raceStart"));
                    StartCoroutine(FlickBool(pdragger.CurrentSnowmanAnimator, "raceStart"));

                    playedIntroAnim = true;
                }

                if (raceStartDampener < 1)
                {
                    raceStartDampener += Time.deltaTime;
                    if (raceStartDampener > 1)
                    {
                        raceStartDampener = 1;
                    }
                }

                // Particles move to the next boost ahead of the player's current spline progress.
                OnlyParticleNearestBoost(playerFollower.GetSplineProgress());
                break;

            case RaceState.outroPrep:

                forceCentre = true;

                // outroTimer starts at 1 and drains at half speed, so outroPrep lasts about two
                // seconds.
                outroTimer -= Time.deltaTime * 0.5f;

                doNewAI();

                //move towards center

                Vector3 startCircle = CircleLayer.transform.localPosition;
                // Each frame the circle layer closes 5% of its gap to highfiveDisplacement. The
                // model below closes 7.5% of its gap to the matching point beside the player's
                // snowman. Both rates are per frame, not per second.
                startCircle = startCircle + ((highfiveDisplacement - startCircle) * 0.05f);

                CircleLayer.transform.localPosition = startCircle;

                Vector3 startModel = modelLayer.transform.position;
                Vector3 end = pdragger.CurrentSnowmanAnimator.transform.TransformPoint(highfiveDisplacement);

                startModel = startModel + (end - startModel) * 0.075f;

                modelLayer.transform.position = startModel;
                

                // When the timer runs out, both snowmen get the success trigger and outro starts
                // with a fresh one-second timer.
                if (outroTimer <= 0)
                {
                    StartCoroutine(FlickBool(blankSnowmanAnimator, "raceSuccess"));
                    StartCoroutine(FlickBool(pdragger.CurrentSnowmanAnimator, "raceSuccessPlayer"));
                    currentRaceState = RaceState.outro;
                    outroTimer = 1f;
                }


             break;

             case RaceState.outro:

             // While outroTimer is above zero, the else branch holds the bot at the high-five
             // point for about three seconds. After that, this branch moves it away.
             if (outroTimer <= 0)
             {
                float p = Mathf.Clamp01(-outroTimer);
                // Cosine ease: p is 0 at timer 0, 0.5 at -0.5 and 1 at -1, which is reached about
                // three seconds later.
                p = 1 - (Mathf.Cos(p * Mathf.PI) + 1) * 0.5f;

                // The offset is added to the current position each frame, so the bot drifts up and
                // forward faster as p grows.
                CircleLayer.transform.localPosition = CircleLayer.transform.localPosition + new Vector3(0,p*0.2f,p*0.4f);

                modelLayer.transform.position = pdragger.CurrentSnowmanAnimator.transform.TransformPoint(highfiveDisplacement) + CircleLayer.transform.localPosition;

                outroTimer -= Time.deltaTime * 0.33f;
             }
             else
             {
                CircleLayer.transform.localPosition = highfiveDisplacement;

                modelLayer.transform.position = pdragger.CurrentSnowmanAnimator.transform.TransformPoint(highfiveDisplacement);

                outroTimer -= Time.deltaTime * 0.33f;
                
                // On the frame the hold ends, the circle layer snaps back to zero before the drift
                // begins.
                if (outroTimer <= 0)
                {
                    CircleLayer.transform.localPosition = Vector3.zero;

                    modelLayer.transform.position = pdragger.CurrentSnowmanAnimator.transform.TransformPoint(highfiveDisplacement);
                }
             }

				 break;
            }
        }
        
        if(!snowflakesAwarded)
        {
            // Win check: the bot's timeM may lead the player's by less than 3, and no speed-ups
            // may remain. A slow-down after the last speed-up makes another one needed.
            float timeGap = botFollower.timeM - playerFollower.timeM;

            //Added check for powerups, cant win if there are powerups left
            bool wonRace = timeGap < 3f && !(speedUpsNeededThisGame > 0);

            if (wonRace)
            {
                snowflakesAwarded = true;

                rcKISSMetrics.SendEventWithParams("Tag Finished", "Tag Finished", "PASS");

                rcNotificationDisplay.PushNotification(new rcBaseNotification("EVENT_RESULT_RACE_WON", string.Empty, 4f), rcNotificationDisplay.NotificationBehaviour.None);

                mainController.StartPlayingMusic(RunningGameMainController.Music.LOW_FLYING);
                mainController.StartPlayingWind();

                rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Success_Large_1", rcAction.AudioType.SFX, true);
                
                if (mainController.currentLevelInfo.levelName.Contains("NorthSea"))
                {
                    rcObjectMgr.playerSettings.HasWonTagNorthSea = 1;
                }

                // EndResult is called by name five seconds later, here and on a loss.
                Invoke("EndResult", 5f);
               
                mainController.InVista = false;

                var playerSettings = rcObjectMgr.playerSettings;
                playerSettings.TotalRaceWins++;
                playerSettings.TotalRaceDone++;
				foreach(rcPowerupTrail pwr in powerups)
					pwr.DissolveRemainingCubes();

                currentRaceState = RaceState.outroPrep;
                outroTimer      = 1;
                pdragger.ResetPosition();
                mainController.SnowflakeAward(award, true, true);

                rcObjectMgr.playerSettings.RaceSnowflakesEarnedThisTurn += award;
            }          
        }		

        if(!snowflakesAwarded)
        {
			// Lose check, reached only if this frame did not award the win. Passing
			// thisGoalFinishLine, or having debugSkip set, ends the race as lost.
			if (playerFollower.GetSplineProgress() > thisGoalFinishLine || debugSkip)
            {
                if (playerFollower.GetSplineProgress() > thisGoalFinishLine || debugSkip)
				{
                    rcObjectMgr.playerSettings.TotalRaceDone++;
                    snowflakesAwarded = true;
                    
                    rcNotificationDisplay.PushNotification(new rcBaseNotification("EVENT_RESULT_RACE_LOST", string.Empty, 4f), rcNotificationDisplay.NotificationBehaviour.None);

					rcKISSMetrics.SendEventWithParams("Tag Finished", "Tag Finished", "FAIL");

                    Invoke("EndResult", 5f);

                    mainController.InVista = false;
                    mainController.StartPlayingMusic(RunningGameMainController.Music.LOW_FLYING);
                    mainController.StartPlayingWind();
				}
            }
        }
	}

	private bool IsVisible()
	{
		foreach(Renderer rend in GetComponentsInChildren<Renderer>())
		{
			if(rend.isVisible)
				return true;
		}


		return false;
	}

	void UpdateCameraPosition()
	{
		
		//1)get a triangle that comprises of the other snowman, the player snowman and a point to the side of the player snowman
		
		float playerForward = 6;
		
		//2)get the angle of this triangle measured at the other snowman (we know the angle we want at the player snowman - as we want that to be 90')
		float theta = 30 * Mathf.Deg2Rad;

		float heightDifference = botFollower.transform.position.y - playerFollower.transform.position.y;		
		float distToGoat = (botFollower.transform.position - playerFollower.transform.position).magnitude;

		// Law of sines on the triangle: the angle opposite the 6-unit forward leg is
		// asin(6·sin30°/d), and the third angle is π minus both; the height difference then tilts
		// it. For d = 12 and no height gap, asin(0.25) ≈ 0.253, giving π − 0.524 − 0.253 ≈ 2.36.
		float angle = (Mathf.PI - theta - Mathf.Asin((playerForward * Mathf.Sin(theta)) / distToGoat));
		angle -= Mathf.Asin(heightDifference / distToGoat);

		// Asin gives NaN when its argument leaves [-1, 1], for example when the bot is closer than
		// 3 units, so the previous angle is kept.
		if(float.IsNaN(angle))
		{
            return;
		}


        // Clamped to cameraMinimum..cameraMaximum, which is 2 to 3 radians by default.
        angle = Mathf.Clamp(angle, cameraMinimum, cameraMaximum);

        dbg_cameraAngle = angle;
	}

    #region rcLevelMonoBehavior

    private Vector3 GetDodgeVector(float distance)
    {
		Vector3 target = Vector3.zero;

        Vector3 hmLoc = playerFollower.transform.position - CircleLayer.transform.position;
        float hmDist = hmLoc.magnitude;
        hmLoc.Normalize();
		// The target sways sideways by up to centerDisplacement as time moves, and sits 3.5 units
		// down.
		target = new Vector3(Mathf.Sin(time) * centerDisplacement,-3.5f,0);
		goalDodgeAmount = 1;


        // Both values ease toward their goals by a deltaTime fraction each frame.
        dodgeAmount = dodgeAmount + (goalDodgeAmount - dodgeAmount) * Time.deltaTime;
        dodgeVector = dodgeVector + (target - dodgeVector) * Time.deltaTime;

        //if the values are not valid then we don't need to move the goat - will stop tripping unity's inspector
        if(!float.IsNaN(target.x) && !float.IsNaN(dodgeVector.y))
        {
            Vector3 result = Vector3.zero;

            // Beyond 2 units from the player the sway is scaled by dodgeAmount; closer in, it is
            // used at full size.
            if (hmDist > 2)
            {
                result = dodgeAmount * dodgeVector;
            }
            else
            {
                result = dodgeVector;
            }

            return result;
        }
        else
		    return Vector3.zero;
    }

		#endregion rcLevelMonoBehavior

    public override void ManualEnd(rcSplineFollower player)
    {
        OtherSnowman.TurnOffRenderers();

        timerStarted = true;
        mainController.GameTimer.playTimer();
    }

    public override bool HasFinished(rcSplineFollower player)
    {
        if (playerFollower != null)
        {
            // Finished once the player's progress passes the finish line set in Initialise,
            // whether the race was won or not.
            return playerFollower.GetSplineProgress() > thisGoalFinishLine;
        }

        return false;
    }

	void OnTriggerEnter(Collider other)
    {
		// If no dragger was found at start, the first trigger contact may supply one through a
		// child collider's head object.
		if (pdragger == null)
		{
			Debug.LogError(other.name);
			rcChildColliderPointer child = other.gameObject.GetComponent<rcChildColliderPointer>();
			if (child != null)
			{
				pdragger = child.head.GetComponent<rcPlayerDragger>();
			}
		}

		// Once the race references are set, each trigger contact reverses the bot's sway
		// direction.
		if (pdragger != null && botFollower != null && playerFollower != null)
		{
			rotateDirection = -rotateDirection;
		}
    }

    private System.Collections.IEnumerator FlickBool(Animator targetAnimator, string boolName)
    {
        // Holds the bool true for 0.2 seconds so the animator sees a short pulse, then clears it.
        targetAnimator.SetBool(boolName, true);
        yield return new WaitForSeconds(0.2f);
        targetAnimator.SetBool(boolName, false);
    }

    #region drawGizmos
    public void OnDrawGizmos()
    {
        if (dbgOut)
        {
            // dbgOut is a one-shot switch: set it in the inspector, and the next gizmo pass clears
            // it.
            dbgOut = false;
            for (float i = -3; i < 3; i += 0.1f)
            {
                float newI = i;
                if (newI < -Mathf.PI / 2)
                    newI = -Mathf.PI / 2;
                if (newI > Mathf.PI / 2)
                    newI = Mathf.PI / 2;
            }
        }
    }
	#endregion drawGizmos

    protected void EndResult()
	{
	}

    public bool dbgOut = false;

    public override bool IsHigh()
    {
        return true;
    }
}
