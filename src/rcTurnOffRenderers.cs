/*
 * Switches every Renderer under this GameObject on or off together, including inactive children,
 * using a list that is gathered once and cached.
 */
using UnityEngine;

public class rcTurnOffRenderers : MonoBehaviour 
{
	Renderer[] renderers;
	// Use this for initialization
	void Start () 
	{
		renderers = gameObject.GetComponentsInChildren<Renderer>(true);;
	}
	
	// Update is called once per frame
	void Update ()
	{	
	}
	
	public void TurnOffRenderers()
	{
		// Fills the cache when this is called before Start has run.
		if( renderers == null )
			renderers = gameObject.GetComponentsInChildren<Renderer>(true);
		
		foreach( Renderer r in renderers)
		{
			r.enabled = false;
		}
	}
	
	public void TurnOnRenderers()
	{
		if( renderers == null )
			renderers = gameObject.GetComponentsInChildren<Renderer>(true);
		
		foreach( Renderer r in renderers)
		{
			r.enabled = true;
		}
	}
}
