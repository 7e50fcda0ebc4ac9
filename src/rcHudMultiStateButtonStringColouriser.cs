#if !SHOW_OGRE3D_ONLY

using UnityEngine;

public class rcHudMultiStateButtonStringColouriser : MonoBehaviour
{
	public rcHudMultiStateButton buttonToMirror;
	public Material state1Material;
	public Material state2Material;
	public GameObject changingObject;
	
	private int currentState;
	
	private void Start()
	{
		if(buttonToMirror != null) {
			ChangeState(buttonToMirror.State);
		}
	}
	
	private void Update()
	{
		if(buttonToMirror != null && currentState != buttonToMirror.State) {
			ChangeState(buttonToMirror.State);
		}
	}
	
	public void ChangeState(int state)
	{
		if(state == 0) {
			Debug.LogWarning(changingObject.name + " material being changed to " + state1Material.name);
			changingObject.renderer.material = state1Material;
		}
		else if(state == 1) {
			Debug.LogWarning(changingObject.name + " material being changed to " + state2Material.name);
			changingObject.renderer.material = state2Material;
		}
		
		currentState = state;
	}
}
#endif
