/*
 * Drives the scrolling main menu. After a five-frame delay, the first active Update initialises
 * the scroller once. Then, while no level load is running, a released button switches
 * frontEndController to its screen, or the back button sets HOME as the front-end entry screen and
 * unloads into the level named by LevelToLoad. A release does not count if the scroller reports it
 * was moved.
 */
using UnityEngine;

public class rcFrontEndMainMenuScreen : rcFrontEndScreen
{
	public rcFrontEnd frontEndController = null;
	
	public rcHudButton backButton = null;
	
	public rcHudButton challengesButton = null;
	public rcHudButton achievementsButton = null;
	public rcHudButton friendsButton = null;
	public rcHudButton statsButton = null;
	public rcHudButton optionsButton = null;
	
	private bool init = false;
	
	/// <summary>
	/// Starts at 5, so input is also ignored for the first five updates after the screen is
	/// created, not just after OnActivate.
	/// </summary>
	private int ignoreTicks = 5;
	
	protected override void AwakeVirtual()
	{
		base.AwakeVirtual();
		// hudScroller is inherited and is used below by WasMoved to tell a drag from a tap.
		hudScroller = GetComponent<rcHudScrollingSelection>();
	}
	
	protected override void StartVirtual()
	{
		base.StartVirtual();
		activated = true;
	}
	
	protected override void UpdateVirtual()
	{
		base.UpdateVirtual();

		if (ignoreTicks > 0)
		{
			ignoreTicks--;
			return;
		}
		
		if(activated)
		{
			// Initialise(true) runs only on the first active update, guarded by init, and is never
			// repeated on later activations.
			if(init == false)
			{
				rcHudScrollingSelection tempScroller = transform.GetComponent<rcHudScrollingSelection>();
				tempScroller.Initialise(true);
				
				init = true;
			}
			
			if(rcObjectMgr.gameDaemon.LevelLoadInProgress == false)
			{
				if(backButton.Released)
				{
					rcObjectMgr.eventMgr.FireTap();
					
					rcObjectMgr.playerSettings.FrontEndLoadInto = rcFrontEndBase.SCREEN.HOME;
					
					rcObjectMgr.gameDaemon.LevelToLoad = "ChartBoost_Baked";
					rcObjectMgr.gameDaemon.UnloadLevel(true, false, false);
				}
				else if(challengesButton.Released && !hudScroller.WasMoved())
				{
					rcObjectMgr.eventMgr.FireTap();
					
					frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.CHALLENGES);
					// Clearing activated stops this screen from reading more button releases once
					// it has asked for another screen.
					activated = false;
				}
				else if(achievementsButton.Released && !hudScroller.WasMoved())
				{
					rcObjectMgr.eventMgr.FireTap();
					
					frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.ACHIEVEMENTS);
					activated = false;
				}
				else if(friendsButton.Released && !hudScroller.WasMoved())
				{
					rcObjectMgr.eventMgr.FireTap();
					
					frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.FRIENDS);
					activated = false;
				}
				else if(statsButton != null && statsButton.Released && !hudScroller.WasMoved())
				{
					rcObjectMgr.eventMgr.FireTap();
					
					frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.STATS);
					activated = false;
				}
				else if(optionsButton != null && optionsButton.Released && !hudScroller.WasMoved())
				{
					rcObjectMgr.eventMgr.FireTap();
					
					frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.OPTIONS);
					// The options screen's button strings are refreshed right after it is switched
					// to.
					frontEndController.optionsScreen.UpdateButtonStrings();
					activated = false;
				}
			}
		}
	}

	public override void OnActivate(bool firstScreen)
	{
		base.OnActivate(firstScreen);

		// Re-arms the five-frame delay, so input is ignored again for five updates on every
		// activation.
		ignoreTicks = 5;
	}
}
