/*
 * Drives the running-mode tutorial as one coroutine with five stages: swipe to move, collect five
 * snowflakes, tap, dodge an obstacle, and a closing message. While it runs, spawning of obstacles
 * and both kinds of snowflake is turned off through playerSettings and released stage by stage.
 * Player input reaches it only through the tutorial manager's Swiped and Tapped flags, and each
 * stage clears the flag before it waits. An obstacle-registration delegate and the
 * nearestObstacle1 field link obstacle spawning to stages three and four. RunAvoidTutorial adds a
 * separate prompt that pauses the game and can cut into the main sequence.
 */
using UnityEngine;
using System.Collections;

public class rcRunningTutorial : rcTutorial
{
    public GameObject screen01_swipeToMove;
    public GameObject screen07_avoidTutorial;
    public GameObject screen06_arrowCentre;
	public GameObject screen06_arrowLeft;
	public GameObject screen06_arrowRight;
	public rcJumpTutorial jumpTutorial;

	public Material moveLeft;
	public Material moveRight;
	public Material moveEither;

    /// <summary>
    /// Screen shown by the current stage; DoAvoidTutorial hides it while its own prompt is up and
    /// shows it again afterwards.
    /// </summary>
    GameObject activeScreen = null;
    rcPlayerDragger dragger;
	/// <summary>
	/// While true, the registration delegate records the next active obstacle. Stage three sets it,
	/// and it is cleared once an obstacle is stored or when stage four ends.
	/// </summary>
	bool placeWarningSigns;

	rcSnowmanController snowmanController;
	rcObstacleObserver obstacleObserver;
	RunningGameMainController mainController;

	/// <summary>
	/// First obstacle captured after placeWarningSigns was set; stages three and four compare its z
	/// position with the player dragger's.
	/// </summary>
	GameObject nearestObstacle1;

    // Use this for initialization
    protected override void StartVirtual()
    {
        base.StartVirtual();
        // Set our screens to inactive
        screen01_swipeToMove.SetActive(false);
        screen07_avoidTutorial.SetActive(false);

		placeWarningSigns = false;

        // Cache player dragger
        dragger = rcObjectMgr.FindObjectOfType<rcPlayerDragger>();

		// Cache snowman controller
		snowmanController = rcSnowmanController.GetInstance();

		// Find main controller
        mainController = rcObjectMgr.FindObjectOfType<RunningGameMainController>();

		// Find observer
        obstacleObserver = rcObjectMgr.FindObjectOfType<rcObstacleObserver>();

		// Find child of observer on snowman
		mainController.player.GetComponentInChildren<rcObstacleObserver>();

		// Observe new obstacles
		rcObstacleObserver.RegistrationDelegate obstacleRegDelegate = delegate(rcGroundObstacle justInit)
        {
			// Registrations outside the capture window are ignored and only the first active
			// obstacle is kept; clearing placeWarningSigns closes the window so later obstacles do
			// not replace it.
			if(!placeWarningSigns)
				return;

			if(!justInit.gameObject.activeInHierarchy)
				rcLogger.Log("Registration delegate called with inactive");
			else if(nearestObstacle1 == null)
			{
				nearestObstacle1 = justInit.gameObject;
				placeWarningSigns = false;
			}
        };
        obstacleObserver.NewRegistrationDelegate(obstacleRegDelegate);
	}
	
	// Update is called once per frame
    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();
	}
	
	/// <summary>
	/// Stays set for one whole DoAvoidTutorial run, so repeated calls neither stack prompts nor
	/// restore the time scale early.
	/// </summary>
	private bool inDoavoid = false;

	public void RunAvoidTutorial()
	{
		StartCoroutine(DoAvoidTutorial());
	}
	
	IEnumerator DoAvoidTutorial()
	{
		if(inDoavoid)
			yield break;
		
		inDoavoid = true;
		// Freezes game time until the player swipes. The wait below yields null, which still
		// resumes every frame at time scale zero; a WaitForSeconds would not.
		Time.timeScale = 0;
		
		if(activeScreen != null)
			activeScreen.SetActive(false);
		
		screen07_avoidTutorial.SetActive(true);
		rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RUNNING_SWIPE_AVOID", string.Empty, -1));
		
		tutorialManager.Swiped = false;

		rcMovementSystem.horizontalPosition currentLane = dragger.GetLane();

		// The arrows point away from the current lane: in the right lane only the left arrow
		// shows, in the left lane only the right arrow, and in the centre only the centre arrow.
		screen06_arrowLeft.SetActive(currentLane == rcMovementSystem.horizontalPosition.right);
		screen06_arrowCentre.SetActive(currentLane == rcMovementSystem.horizontalPosition.centre);
		screen06_arrowRight.SetActive(currentLane == rcMovementSystem.horizontalPosition.left);
		
		while(!tutorialManager.Swiped)
		{
			yield return null;
		}
		
		screen07_avoidTutorial.SetActive(false);
        rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RUNNING_TUT_DODGE_OBSTACLES", string.Empty, -1));

		if(activeScreen != null)
		{
		    activeScreen.SetActive(true);
            rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RUNNING_TUT_DODGE_OBSTACLES", string.Empty, -1));
		}
		
		Time.timeScale = 1.0f;
		inDoavoid = false;

	}
    /// <summary>
    /// Stages run in order, each gated by currentStage. Between stages a skip check clears
    /// skipTutorial and tutorialInProgress and ends the coroutine, so EndTutorial stops the
    /// sequence at the next stage boundary.
    /// </summary>
    protected override IEnumerator DoTutorial()
    {
        // Wait till any other tutorial has finished
        while (tutorialManager.IsDoingAnyTutorial())
            yield return null;

        tutorialInProgress = true;

		// All spawning stays blocked until stages two and three release it, so the player starts
		// on an empty track.
		rcObjectMgr.playerSettings.TutorialBlockingObstacleSpawning = true;
		rcObjectMgr.playerSettings.TutorialBlockingOffTrackSnowflakesSpawning = true;
		rcObjectMgr.playerSettings.TutorialBlockingTrackSnowflakesSpawning = true;
        rcLogger.Log("Start of run tutorial\n BlockingObstacleSpawning: " + rcObjectMgr.playerSettings.TutorialBlockingObstacleSpawning + "\n BlockingOffTrackSnowflakesSpawning: " + rcObjectMgr.playerSettings.TutorialBlockingOffTrackSnowflakesSpawning + "\n BlockingTrackSnowflakesSpawning: " + rcObjectMgr.playerSettings.TutorialBlockingTrackSnowflakesSpawning + "\n RunningTutorialCompleted: " + rcObjectMgr.playerSettings.RunningTutorialCompleted);

		yield return null;

		// Waits until the snowman is flying and no mode transition is running, then allows five
		// more seconds of play before stage one.
		while (snowmanController.MovementMode != rcSnowmanController.SnowmanMovementMode.flying || mainController.DoingTransition)
            yield return null;

        yield return new WaitForSeconds(5);

		int currentStage = 0;

        // skip tutorial
        if (skipTutorial)
        {
            skipTutorial = false;
            tutorialInProgress = false;
            yield break;
        }

		// STAGE 1 - Swipe to move around
		if(currentStage == 0)
		{
            screen01_swipeToMove.SetActive(true);
			rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RUNNING_SWIPE_TO_MOVE", string.Empty, -1), rcNotificationDisplay.NotificationBehaviour.None);
            
			activeScreen = screen01_swipeToMove;
			tutorialManager.Swiped = false;
			
			// Swiped was cleared just above, so a swipe made before this stage cannot end it at
			// once.
			while(!tutorialManager.Swiped && !skipTutorial)
				yield return null;

			screen01_swipeToMove.SetActive(false);
            rcNotificationDisplay.PopNotification(new rcBaseNotification("TUT_RUNNING_SWIPE_TO_MOVE", string.Empty, 4.0f), false);
			activeScreen = null;
			currentStage++;
			
			if(tutorialManager.Swiped && !skipTutorial)
			{ 
                yield return StartCoroutine(ShowWellDoneScreen());
            }
			
			// Set whether the stage ended by a swipe or by a skip.
			rcObjectMgr.playerSettings.SwipeTutorialCompleted = true;
			
			if(!skipTutorial)
                yield return new WaitForSeconds(1f);
		}

        // skip tutorial
        if (skipTutorial)
        {
            skipTutorial = false;
            tutorialInProgress = false;
            yield break;
        }

		// STAGE 2 - Get snowflake outside track
		if(currentStage == 1 )
		{
			// Make sure no other notifications
			while(rcNotificationDisplay.CountNotificationsInStack() > 0)
				yield return null;
			
			rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RUNNING_AIM_FOR_SNOWFLAKES", string.Empty, 0), rcNotificationDisplay.NotificationBehaviour.None);

			// Only on-track snowflakes are released here; off-track snowflakes and obstacles stay
			// blocked until stage three.
			rcObjectMgr.playerSettings.TutorialBlockingTrackSnowflakesSpawning = false;

			// The goal is relative to the count at the start of the stage: with 12 snowflakes
			// already held, the loop ends at 17.
			int numSnowflakes = rcObjectMgr.playerSettings.TotalSnowflakeCount;
			while(rcObjectMgr.playerSettings.TotalSnowflakeCount < numSnowflakes + 5 && !skipTutorial)
			{
				yield return null;
			}
			
			rcNotificationDisplay.PopNotification(new rcBaseNotification("TUT_RUNNING_AIM_FOR_SNOWFLAKES", string.Empty, 4.0f), false);
			
			activeScreen = null;
			currentStage ++;
			
			// Praise follows only when the goal was reached, not when the loop ended by a skip.
			if(rcObjectMgr.playerSettings.TotalSnowflakeCount >= numSnowflakes + 5)
                yield return StartCoroutine(ShowWellDoneScreen());
			
            if(!skipTutorial)
                yield return new WaitForSeconds(1f);
		}

		if(skipTutorial)
        {
            skipTutorial = false;
            tutorialInProgress = false;
            yield break;
        }
		
		// STAGE 3 - Snowflake on track
		if(currentStage == 2)
		{
            rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RUNNING_TAP_SNOWFLAKES", string.Empty, 0), rcNotificationDisplay.NotificationBehaviour.None);

			// Releases the remaining spawning, and placeWarningSigns lets the registration
			// delegate capture the first obstacle that appears.
			rcObjectMgr.playerSettings.TutorialBlockingOffTrackSnowflakesSpawning = false;
			rcObjectMgr.playerSettings.TutorialBlockingObstacleSpawning = false;

			placeWarningSigns = true;

            tutorialManager.Tapped = false;

            // Ends on a tap, on a skip, or once the captured obstacle is within 50 units ahead.
            // With the dragger at z 100, an obstacle at z 160 keeps it waiting and one at z 140
            // ends it.
            while (!tutorialManager.Tapped && (nearestObstacle1 == null || nearestObstacle1.transform.position.z > dragger.transform.position.z + 50) && !skipTutorial)
                yield return null;

            rcNotificationDisplay.PopNotification(new rcBaseNotification("TUT_RUNNING_TAP_SNOWFLAKES", string.Empty, 4.0f), false);

		    activeScreen = null;
			currentStage ++;
            // The spend prompt and sound follow only a tap made while no obstacle was yet within
            // range.
            if (tutorialManager.Tapped)
            {
                if (nearestObstacle1 == null || nearestObstacle1.transform.position.z > dragger.transform.position.z + 50)
                {
                    if (!skipTutorial)
                    {
                        yield return new WaitForSeconds(0.2f);

                        rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_SPEND", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);
                        rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Success_Small_2", rcAction.AudioType.SFX, true);
                        yield return new WaitForSeconds(3);
                    }
                }
            }
        
			if (nearestObstacle1 == null || nearestObstacle1.transform.position.z > dragger.transform.position.z + 50 && !skipTutorial)
				yield return new WaitForSeconds(1f);

		}

        if (skipTutorial)
        {
            skipTutorial = false;
            tutorialInProgress = false;
            yield break;
        }
		
		// STAGE 4 - Obstacles
		if(currentStage == 3)
        {

            yield return new WaitForSeconds(0.5f);

            rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RUNNING_TUT_DODGE_OBSTACLES", string.Empty, 0), rcNotificationDisplay.NotificationBehaviour.None);

            // Waits for the captured obstacle to come within 50 units of the dragger before timing
            // the dodge.
            while (nearestObstacle1 == null || nearestObstacle1.transform.position.z > dragger.transform.position.z + 50)
				yield return null;
			
            float timeStarted = Time.time;
            // Runs for at least 5.5 seconds. After that, unless skipped, it keeps waiting while
            // capture is still open or the obstacle is still ahead of the dragger in z.
            while (Time.time - timeStarted < 5.5f || ((placeWarningSigns || (nearestObstacle1 != null && nearestObstacle1.transform.position.z > dragger.transform.position.z)) && !skipTutorial))
            {
                yield return null;
            }
			
			if(!skipTutorial)
				yield return new WaitForSeconds(0.5f);

            rcNotificationDisplay.PopNotification(new rcBaseNotification("TUT_RUNNING_TUT_DODGE_OBSTACLES", string.Empty, 4.0f), false);
			// Completion is recorded here, so a skip after this stage still leaves the running
			// tutorial marked done.
			rcObjectMgr.playerSettings.RunningTutorialCompleted = true;
			
			activeScreen = null;
			currentStage ++;

			if (tutorialManager.Tapped)
			{  
                yield return StartCoroutine(ShowWellDoneScreen());
            }
			
			rcObjectMgr.playerSettings.RunningTutorialCompleted = true;
			yield return new WaitForSeconds(1);
		}

        if (skipTutorial)
        {
            skipTutorial = false;
            tutorialInProgress = false;
            yield break;
        }

		// Closes the capture window in case no obstacle was registered during stage four.
		placeWarningSigns = false;

		// STAGE 5 - let'sgo
		if(currentStage == 4)
		{
			rcLogger.LogWarning("Lets go active");

            rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RUNNING_LETS_GO", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);

            
            float timeStarted = Time.time;
            while (Time.time - timeStarted < 3f && !skipTutorial)
            {
                yield return null;
            }

			activeScreen = null;
			currentStage ++;
			
			yield return new WaitForSeconds(1);
		}

		// Reached only when no skip check fired; the spawning flags keep the values released in
		// stages two and three.
		rcObjectMgr.playerSettings.RunningTutorialCompleted = true;

        skipTutorial = false;
        tutorialInProgress = false;
    }
}
