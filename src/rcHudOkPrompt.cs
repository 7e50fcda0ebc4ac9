#if !SHOW_OGRE3D_ONLY

using UnityEngine;

public class rcHudOkPrompt : MonoBehaviour
{
    public rcHudButton okButton;
	
	private rcFrontEndShopScreen owner;
	
	private void Update()
	{
		// dismiss when the user presses ok
		if (okButton.JustReleased) {
			owner.ResumeControl();
			gameObject.SetActive( false );
		}
	}
	
	public void Show(rcFrontEndShopScreen launcher)
	{
		owner = launcher;

		gameObject.SetActive( true );		
	}
}
#endif
