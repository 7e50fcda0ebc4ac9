/*
 * Runs a plain high-altitude level timed by the clock. ManualStart shows the pause button, sets a
 * fixed camera above and behind the player and stores the duration, and HasFinished ends the level
 * once that many seconds have passed.
 */
using UnityEngine;

public class rcLevelControllerHighLevel : rcLevelControllerBase 
{
	private rcHUDController hudController = null;

#region Overrides Base
	protected override void StartVirtual()
	{
		base.StartVirtual();
		mainController = rcObjectMgr.FindObjectOfType(typeof(RunningGameMainController)) as RunningGameMainController;
		hudController = rcHUDController.GetInstance();
	}

	public override void ManualStart(rcSplineFollower player, int levelDurationSecs)
	{
        base.ManualStart(player, levelDurationSecs);
		rcLogger.LogWarning("rcLevelControllerHighLevel::ManualStart", rcLogger.LogFilters.all);
		durationSecs = levelDurationSecs;

		hudController.respawnDisplay.gameObject.SetActive(false);
		hudController.pauseDisplay.gameObject.SetActive(true);
		rcCameraController rccamera = player.GetComponent<rcCameraController>();
		rccamera.SetNewCameraMode(new rcCameraController.CamerModeFixedPoint(new Vector3(0.0f, 1.5f, -5.0f)), 2f);
		
		timeLevelStart = Time.time;
	}

	public override void ManualUpdate(rcSplineFollower player)
	{
		base.ManualUpdate(player);
	}

	public override void ManualEnd (rcSplineFollower player)
	{
	}

	public override bool HasFinished(rcSplineFollower player)
	{
		// The level never finishes before minDuration, even with debugSkip set. After that it ends
		// on the stored duration or on debugSkip.
		if ((Time.time - timeLevelStart) < minDuration)
		{
			return false;
		}

		return (Time.time - timeLevelStart) >= durationSecs || debugSkip;
	}
	public override bool IsHigh()
	{
		return true;
	}
#endregion
}
