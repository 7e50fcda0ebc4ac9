/*
 * A pre-play screen with a single action, its ticket button. On release it plays the tap event and
 * asks the start front end to switch to the ticket screen. The other overrides only call their
 * base.
 */
using UnityEngine;

public class rcFrontEndPrePlayScreen : rcFrontEndScreen
{
	public rcFrontEndOnStart frontEndController;

	// main buttons
    public rcHudButton useTicketButton;
    
	protected override void AwakeVirtual()
	{
		base.AwakeVirtual();
	}
	
	protected override void StartVirtual()
	{
		base.StartVirtual();
		
    }

	protected override void UpdateVirtual()
	{
		base.UpdateVirtual();
        
        if (useTicketButton.Released)
        {
            rcObjectMgr.eventMgr.FireTap();
            frontEndController.ChangeScreen(rcFrontEndOnStart.SCREEN.USE_TICKET);
            
        }
	}
	
	override public void OnActivate(bool firstScreen)
	{
		base.OnActivate(firstScreen);
    }
}
