/*
 * A front end that holds a pre-play screen and a ticket screen. AwakeVirtual registers both, they
 * are hidden after the base start-up has run, and DestinationSelected returns the level chosen on
 * the ticket screen.
 */
using UnityEngine;

public class rcFrontEndOnStart : rcFrontEndBase
{
    public rcFrontEndScreen prePlayScreen;
    public rcFrontEndUseTicketScreen useTicketScreen;
	public rcFrontEnd menuFrontend;

	protected override void AwakeVirtual()
	{
        base.AwakeVirtual();
		screens.Add(SCREEN.PRE_PLAY, prePlayScreen);
        screens.Add(SCREEN.USE_TICKET, useTicketScreen);
	}
	
	protected override void StartVirtual()
	{
		base.StartVirtual();
		
		foreach (rcFrontEndScreen screen in screens.Values)
		{
			screen.gameObject.SetActive(false);
        }
    }
    
    public string DestinationSelected()
    {
        return useTicketScreen.SelectedLevel;
    }
}
