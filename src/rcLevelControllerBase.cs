using UnityEngine;

/// <summary>
/// Base for level controllers. The main controller and dragger singletons are fetched again lazily
/// whenever either was missing.
/// </summary>
public abstract class rcLevelControllerBase : rcMonoBehaviourBase
{
	public bool allowDragging = true; // Needed in the head-to-head rcLowAltRunLevelController
	public bool showDistance = true; // Needed in the ascent and head-to-head rcLowAltRunLevelController
	
	protected float minDuration = 10.0f; // Used to enforce a sensible minimum time regardless of difficulty settings
	public bool enableJump = true;

	protected int durationSecs;
	protected RunningGameMainController mainController;
	private rcPlayerDragger dragger;

	public GameObject section;
	protected bool debugSkip;
	public bool forceCentre;
	public bool showSnowflakes;
	
	public int timeBeforeEvent;
	
	private bool hasInstances;
	
	// Variables pertaining to scoring
	public bool queuedEvent;
	
	protected bool timerPaused;
	protected float timeLevelStart;
	protected float currentLevelTime;


	
	// Debug only
	private int DEBUG_cachedTimeBeforeEvent;
	
	protected bool timerStarted;
	
	public abstract bool IsHigh();

	public float CurrentLevelTime
	{
		get { return currentLevelTime; }
	}
	
	protected override void AwakeVirtual()
	{
		base.AwakeVirtual();
		GetInstances();
	}
	
	protected void GetInstances()
	{
		mainController = RunningGameMainController.GetInstance();
		dragger = rcPlayerDragger.GetInstance();
		// True only when both singletons were found. Methods using them fetch again until this
		// holds.
		hasInstances = (mainController != null && dragger != null);
	}


	public void RegisterSection( GameObject newSection)
	{
		section = newSection;
	}

	// Called during Preload to give the levels a chance to do additional prep
	public virtual void PrepareLevel( rcSplineFollower player)
	{
		// Do nothing by default
	}

	// Called when next spline is placed to give the level a chance to spawn things (tutorials, etc)
	public virtual void GetReady( int difficultyLevel)
	{
		// Do nothing by default
	}

	// Does this level need tutorials
	public virtual bool NeedsTutorialsLoaded()
	{
		return true;
	}
	
	// Called when box or player is ready to enter/leave spline.
	public virtual void ManualStart( rcSplineFollower player, int levelDurationSecs)
	{
		if(hasInstances == false)
		{
			GetInstances();
		}	
		
		timeLevelStart = Time.time;
		timerStarted = true;
		mainController.GameTimer.playTimer();
	
		// For example, 120 seconds gives 30 to 89, because the int Random.Range excludes the
		// maximum. Exactly 60 would give Range(30,30).
		if(levelDurationSecs > 60)
		{
			timeBeforeEvent = Random.Range(30, levelDurationSecs - 30);
		}
		else
		{
			// Can't use standard random if mintime - maxtime == 0
			timeBeforeEvent = levelDurationSecs/2;
		}

		debugSkip = false;
		// Paused here but unpaused when game starts with timer function
		timerPaused = false;
	}
	
	public void DebugMenu_Force_Early_Checkpoint_On()
	{
		for(int i=0;i<rcObjectMgr.gameDaemon.DebugMenuItems.Length;i++)
		{
			string menuItem = rcObjectMgr.gameDaemon.DebugMenuItems[i];
			if(menuItem.Contains("Force Early Checkpoint"))
			{
				rcObjectMgr.gameDaemon.DebugMenuItems[i] = "Force Early Checkpoint Off";
			}
		}
		// Cached so the Off option can restore the value. Using Off without On first restores the
		// field default.
		DEBUG_cachedTimeBeforeEvent = timeBeforeEvent;
		
		timeBeforeEvent = 10;
	}
	
	public void DebugMenu_Force_Early_Checkpoint_Off()
	{
		for(int i=0;i<rcObjectMgr.gameDaemon.DebugMenuItems.Length;i++)
		{
			string menuItem = rcObjectMgr.gameDaemon.DebugMenuItems[i];
			if(menuItem.Contains("Force Early Checkpoint"))
			{
				rcObjectMgr.gameDaemon.DebugMenuItems[i] = "Force Early Checkpoint On";
			}
		}
		
		timeBeforeEvent = DEBUG_cachedTimeBeforeEvent;
	}

	/// <summary>
	/// 100 means "not soon". It is returned when the singletons are missing, no event is queued, a
	/// transition is running, the dragger is not ready, or time is frozen.
	/// </summary>
	public float TimeUntilEvent()
	{
		if(hasInstances == false)
		{
			GetInstances();
			return 100.0f;
		}

		if(queuedEvent && !mainController.DoingTransition && dragger.GoodForTransition && Time.timeScale != 0.0f)
		{
			// Seconds remaining; for example, timeBeforeEvent 45 with 20 seconds elapsed gives 25.
			// The value goes negative once the event time has passed.
			return timeBeforeEvent - (Time.time - timeLevelStart);
		}
		return 100.0f;
	}

	// Called when box or player is within spline
	public virtual void ManualUpdate( rcSplineFollower player)
	{	
		if (timerPaused)
		{
			// Add on the deltaTime to the start time so that it is paused.
			mainController.GameTimer.PauseTimer();
			timeLevelStart += Time.deltaTime;
		}
		else if(timerStarted)
		{
			mainController.GameTimer.playTimer();
		}
		
		// Excludes paused time, because pausing shifts timeLevelStart forward.
		currentLevelTime = Time.time - timeLevelStart;
	}
	
	// Called when box or player is ready to enter/leave spline.
	public virtual void ManualEnd( rcSplineFollower player)
	{
		debugSkip = false;
	}
	
	/** Returns whether or not this level has finished, and so should be transitioning to the next.
			NOTE: Assumes that ManualUpdate has been applied this frame. */
	public virtual bool HasFinished( rcSplineFollower player)
	{
		return debugSkip;
	}

	// Does this level need the next scene loading
	public virtual bool ShouldLoadNextScene()
	{
		return true;
	}

	public void DebugMenu_Skip_current_level()
	{
		debugSkip = true;
	}

	public void PauseTimer()
	{
		timerPaused = true;
	}

	public void ContinueTimer()
	{
		timerPaused = false;
	}

	public virtual bool CanUseSection(string sectionName)
	{
		return true;
	}

	public virtual void TransitionOver()
	{

	}
}
