/*
 * Starts with its first child's material colour at zero alpha, then checks its child renderers
 * each frame until one is visible to any camera, sets messageSent, and stops checking.
 */
using UnityEngine;

public class rcWarningSign : MonoBehaviour {
	
	bool messageSent;
	// Use this for initialization
	void Start ()
	{
		messageSent = false;
		Color newColour = transform.GetChild(0).renderer.material.GetColor("_Color");
		newColour.a = 0;
		transform.GetChild(0).renderer.material.SetColor("_Color", newColour);
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if(!messageSent)
		{
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			foreach(Renderer renderer in renderers)
			{
				if(renderer.isVisible)
				{
					messageSent = true;
					break;
				}
					
			}
			
			
		}
		
	}
}
