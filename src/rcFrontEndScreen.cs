/*
 * A base class for front end screens. At Awake it caches any scroller on the same object, and
 * through activated it tracks whether OnActivate or OnExit ran last. Subclasses extend these
 * hooks.
 */
using UnityEngine;

public class rcFrontEndScreen : rcMonoBehaviourBase
{
	protected bool activated;
    protected rcHudScrollingSelection hudScroller;
        
	protected override void AwakeVirtual()
	{
        hudScroller = gameObject.GetComponent<rcHudScrollingSelection>();              
	}
	
	protected override void StartVirtual()
	{
	}
	
	protected override void UpdateVirtual()
	{
	}
	
	public virtual void OnActivate(bool firstScreen)
	{
		activated=true;
	}
	
	public virtual void OnExit()
	{
		activated=false;
	}
     
}
