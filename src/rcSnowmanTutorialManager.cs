/*
 * Gives tutorial and game code one object to query for player actions and to start, stop and track
 * tutorials. The base class answers every action property with true, sends every setter to one
 * shared field, and makes each start call a no-op, so a tutorial waiting on it passes its checks
 * at once. The Impl subclass keeps a real flag per action and starts each tutorial only while its
 * completed flag in playerSettings is clear. It also ends all eight tutorials it references, and
 * reports whether any of them is running, as a group.
 */
using UnityEngine;

public class rcSnowmanTutorialManager : MonoBehaviour
{
    /// <summary>
    /// Shared target of every base-class setter; the getters never read it.
    /// </summary>
    bool dummy = false;

    public virtual bool SnowdogCollection
    {
        get { return true; }
        set { dummy = value; }
    }

    public virtual bool BikeCollection
    {
        get { return true; }
        set { dummy = value; }
    }

    public virtual bool JumpCollection
    {
        get { return true; }
        set { dummy = value; }
    }

    public virtual bool Swiped
    {
        get { return true; }
        set { dummy = value; }
    }

    public virtual bool Tapped
    {
        get { return true; }
        set { dummy = value; }
    }

    public virtual bool CollectedSpeedup
    {
        get { return true; }
        set { dummy = value; }
    }

    public virtual bool HitSlowdown
    {
        get { return true; }
        set { dummy = value; }
    }

    public virtual bool ObstaclePresent
    {
        get { return true; }
        set { dummy = value; }
    }

	public virtual void StartRunningTutorial() { }
	public virtual void StartPresentsTutorial() { }
    public virtual void TransitionStarted() { }
	public virtual void StartCheckpointTutorial(bool high) { }
	public virtual void StartRaceTutorial() { }
	public virtual void StartJumpTutorial() { }
	public virtual void StartMotorbikeTutorial() { }
    public virtual void StartSnowdogTutorial() { }
	public virtual void RunAvoidTutorial() { }
	
	/// <summary>
	/// In the base class no tutorial is ever reported as running, so callers that wait on
	/// IsDoingAnyTutorial go ahead straight away.
	/// </summary>
	public virtual bool IsDoingRunningTutorial() { return false;}
    public virtual bool IsDoingAnyTutorial() { return false; }
	
   
}

public class rcSnowmanTutorialManagerImpl : rcSnowmanTutorialManager
{
	public rcRunningTutorial runningTutorial;
	public rcTimedTutorial presentsTutorial;
    public rcTimedTutorial checkpointHighTutorial;
    public rcTimedTutorial checkpointLowTutorial;
	public rcRaceTutorial raceTutorial;
	public rcJumpTutorial jumpTutorial;
	public rcMotorbikeTutorial motorbikeTutorial;
    public rcSnowdogTutorial snowdogTutorial;

    /// <summary>
    /// Action flags set by game code; each tutorial clears the one it needs before it waits for the
    /// matching action.
    /// </summary>
    bool snowdogCollection = false;
    bool bikeCollection = false;
    bool jumpCollection = false;
    bool swiped = false;
    bool tapped = false;
    bool collectedSpeedup = false;
    bool hitSlowdown = false;
    bool obstaclePresent = false;

    public override bool SnowdogCollection
    {
        get { return snowdogCollection; }
        set { snowdogCollection = value; }
    }

    public override bool BikeCollection
    {
        get { return bikeCollection; }
        set { bikeCollection = value; }
    }
    public override bool JumpCollection
    {
        get { return jumpCollection; }
        set{ jumpCollection = value; }
    }

    public override bool Swiped
    {
        get { return swiped; }
        set{ swiped = value; }
    }

    public override bool Tapped
    {
        get { return tapped; }
        set { tapped = value; }
    }

    public override bool CollectedSpeedup
    {
        get { return collectedSpeedup; }
        set { collectedSpeedup = value; }
    }

    public override bool HitSlowdown
    {
        get { return hitSlowdown; }
        set { hitSlowdown = value; }
    }

    public override bool ObstaclePresent
    {
        get { return obstaclePresent; }
        set { obstaclePresent = value; }
    }

	// Use this for initialization
    void Start()
    {
        // Spawning starts blocked for a player who has not finished the running tutorial; the
        // running tutorial then releases it stage by stage.
        rcObjectMgr.playerSettings.TutorialBlockingObstacleSpawning = !rcObjectMgr.playerSettings.RunningTutorialCompleted;
        rcObjectMgr.playerSettings.TutorialBlockingOffTrackSnowflakesSpawning = !rcObjectMgr.playerSettings.RunningTutorialCompleted;
        rcObjectMgr.playerSettings.TutorialBlockingTrackSnowflakesSpawning = !rcObjectMgr.playerSettings.RunningTutorialCompleted;
	}

	public override void StartRunningTutorial()
	{
		Debug.LogWarning("StartRunningTutorial called");
		// A finished tutorial is not restarted; each Start method below follows the same pattern
		// with its own completed flag.
		if(!rcObjectMgr.playerSettings.RunningTutorialCompleted)
			runningTutorial.StartTutorial();
		else
			Debug.LogWarning("already completed");
	}
	
	public override void StartPresentsTutorial()
	{
		if(!rcObjectMgr.playerSettings.PresentsTutorialCompleted)
			presentsTutorial.StartTutorial();
	}

    public override void TransitionStarted()
    {
        // EndTutorial only requests a skip, and only on tutorials already in progress; each one
        // stops at its next skip check rather than at once.
        runningTutorial.EndTutorial();
        presentsTutorial.EndTutorial();
        checkpointHighTutorial.EndTutorial();
        checkpointLowTutorial.EndTutorial();
        raceTutorial.EndTutorial();
        jumpTutorial.EndTutorial();
        motorbikeTutorial.EndTutorial();
        snowdogTutorial.EndTutorial();
    }

	public override void StartCheckpointTutorial(bool high)
	{
		// Both checkpoint variants are gated by the same CheckpointTutorialCompleted flag, and
		// high picks which one runs.
		if(!rcObjectMgr.playerSettings.CheckpointTutorialCompleted)
        {
			if(high)
                checkpointHighTutorial.StartTutorial();
            else
                checkpointLowTutorial.StartTutorial();
        }
	}
	
	public override void StartRaceTutorial()
	{
		if(!rcObjectMgr.playerSettings.RaceTutorialCompleted)
			raceTutorial.StartTutorial();
	}
	
	public override void StartJumpTutorial()
	{
		if(!rcObjectMgr.playerSettings.JumpTutorialCompleted)
			jumpTutorial.StartTutorial();
	}
	
	public override void StartMotorbikeTutorial()
	{
		if(!rcObjectMgr.playerSettings.MotorbikeTutorialCompleted)
			motorbikeTutorial.StartTutorial();
	}

    public override void StartSnowdogTutorial()
    {
        if (!rcObjectMgr.playerSettings.SnowdogTutorialCompleted)
            snowdogTutorial.StartTutorial();
    }

    // Avoid obstacles related
	public override void RunAvoidTutorial()
	{
		// Routes to the running tutorial's paused avoid prompt whether or not the running tutorial
		// itself is in progress.
		runningTutorial.RunAvoidTutorial();
	}
    
    // What tutorials are going on?
	
	public override bool IsDoingRunningTutorial()
	{
		return runningTutorial.IsDoingTutorial();
	}

    public override bool IsDoingAnyTutorial()
    {
        // True while any of the eight tutorials has its in-progress flag set; tutorials check this
        // before starting their stages.
        return runningTutorial.IsDoingTutorial() || presentsTutorial.IsDoingTutorial() || checkpointHighTutorial.IsDoingTutorial() || checkpointLowTutorial.IsDoingTutorial() || raceTutorial.IsDoingTutorial() || jumpTutorial.IsDoingTutorial() || motorbikeTutorial.IsDoingTutorial() || snowdogTutorial.IsDoingTutorial();
    }

    // DEBUG FUNCTIONS
    public void DebugMenu_Reset_Tutorial()
    {
        // Clears the completed flags the Start methods check and blocks spawning again, matching
        // what Start sets up for a new player.
        rcObjectMgr.playerSettings.RunningTutorialCompleted = false;
        rcObjectMgr.playerSettings.PresentsTutorialCompleted = false;
        rcObjectMgr.playerSettings.CheckpointTutorialCompleted = false;
        rcObjectMgr.playerSettings.RaceTutorialCompleted = false;
        rcObjectMgr.playerSettings.JumpTutorialCompleted = false;
        rcObjectMgr.playerSettings.MotorbikeTutorialCompleted = false;
        rcObjectMgr.playerSettings.SnowdogTutorialCompleted = false;


        rcObjectMgr.playerSettings.TutorialBlockingObstacleSpawning = true;
        rcObjectMgr.playerSettings.TutorialBlockingOffTrackSnowflakesSpawning = true;
        rcObjectMgr.playerSettings.TutorialBlockingTrackSnowflakesSpawning = true;

    }
}
