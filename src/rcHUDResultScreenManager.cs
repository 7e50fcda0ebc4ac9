using UnityEngine;

public class rcHUDResultScreenManager : MonoBehaviour
{
	public rcFrontEnd frontEndMain;
	
	/// <summary>
	/// Stops running audio, starts the shop music and makes sure a start location is set
	/// </summary>
	void Start ()
	{
		// When we play using editor or on iOS, we may jump straight into a game level
		//  page without going thru the start screens.  We must
		//  kill off any music to accommodate this fact.
		rcObjectMgr.eventMgr.StopAllPlayingAudio();
		
		rcObjectMgr.eventMgr.Fire("ID_Event_Music_Shop",rcAction.AudioType.Music,true);
		
		// on iOS only we may come to this page w/out ever jumping to the world map page.
		// Force a location (to Hastings) on iOS for now
		if (string.IsNullOrEmpty(rcObjectMgr.playerSettings.SelectedStartLocation))
		{
			rcObjectMgr.playerSettings.SelectedStartLocation = "Hastings";
		}
	}
	
	// Update is called once per frame
	void Update ()
	{		
	}
}
