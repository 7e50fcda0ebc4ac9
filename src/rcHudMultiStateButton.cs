#if !SHOW_OGRE3D_ONLY

using System;
using UnityEngine;
using System.Collections.Generic;

public class rcHudMultiStateButton : rcHudTexture
{
	public static class ButtonState
	{
		public const int kNormal = 0;
		public const int kSelected = 1;
	}

	private int currentButtonState;
	public int State
	{
		get
		{
			return currentButtonState;
		}
		set
		{
			currentButtonState = value;
			if(currentButtonState == numButtonStates-1) {
				direction = -1;
			}
			else if(currentButtonState == 0) {
				direction = 1;
			}
		}
	}
	
	public int numButtonStates = 2;
	public bool initVisible = true;
	public bool changeStateOnRelease = false;
	
	public Texture2D multiStatetexture;
	
	public bool touchMode = false;
	public bool showHitting = false;

	private enum internalButtonState
	{
		Touch,
		NoTouch,
	};
	
	private internalButtonState stateInternalCurrent  = internalButtonState.NoTouch;
	private internalButtonState stateInternalPrevious = internalButtonState.NoTouch;
	
	private int inputID							= -1;
	private int direction						= 1;

	//#########################################################
	// Static Methods

	public static void Init()
	{
		if (Application.isPlaying) {
			rcObjectMgr.touchTracker.hitTestDelegate += rcHudMultiStateButton.HitTest;
		}
	}
	
	private static List<rcHudMultiStateButton> allButtons = new List<rcHudMultiStateButton>();

	#region Engine Hooks
	
	protected override void AwakeVirtual()
	{
		shareMaterials = false;
		
		base.AwakeVirtual();
	}

	protected override void StartVirtual()
	{
		base.StartVirtual();
		
		
		// Set this buttons visibility
		visible = Application.isPlaying ? initVisible : true;
		
		// add this button to the static list
		allButtons.Add(this);
		
		// sort the static list from lowest z to highest z
		allButtons.Sort(delegate(rcHudMultiStateButton p1, rcHudMultiStateButton p2) { return p1.gameObject.transform.position.z.CompareTo(p2.gameObject.transform.position.z); });
	}

	protected override void UpdateVirtual()
	{
		base.UpdateVirtual();
	}
	
    protected override void PostUpdate(Camera camera)
    {
		base.PostUpdate(camera);
				
		if(touchMode) {
			bool touching = (stateInternalCurrent == internalButtonState.Touch);
			Vector2 yOffset = new Vector2(0, -((touching ? 1 : 0) * GetTexelHeight()));
			material.SetTextureOffset("_MainTex", yOffset);
		} else {
			//this usually expects material property updates every frame
			Vector2 yOffsetCurrent = new Vector2(0, -currentButtonState * GetTexelHeight());
			material.SetTextureOffset("_MainTex", yOffsetCurrent);
		}
		
		// set the just pressed state to be true if the button is being pressed now and previous was not
		justPressed = (stateInternalPrevious == internalButtonState.NoTouch) && (stateInternalCurrent == internalButtonState.Touch);

		// also need to take into account the position moving off button
		justReleased = ((stateInternalPrevious == internalButtonState.Touch) && 
		                (stateInternalCurrent  == internalButtonState.NoTouch) && 
						(screenExtent.Contains( lastTouchPosition )));

		// if release switch mode use just released var
		if(!touchMode && ((justPressed && !changeStateOnRelease) || (justReleased && changeStateOnRelease))) {
			currentButtonState+= direction;
			if(currentButtonState == numButtonStates-1 || currentButtonState == 0) {
				direction = -direction;
			}
		}
		
		// update values for next frame
		stateInternalPrevious = stateInternalCurrent;
		stateInternalCurrent = internalButtonState.NoTouch;
    }
	
	#endregion
	
	#region Public Interface

	private Vector2 lastTouchPosition;
	private bool justPressed;
	private bool justReleased;
	
	public bool JustPressed
	{
		get { return justPressed; }
	}
	
	public bool JustReleased
	{
		get { return justReleased; }
	}
	
	public void AcceptInput(bool newVal)
	{
		acceptInput = newVal;
	}
	private bool acceptInput = true;

	#endregion
	
	#region MonoBehaviour

	private void OnDestroy()
	{
		// remove this button from the static list
		allButtons.Remove(this);
	}

	#endregion
	
	#region Input
	
	public static bool HitTest( Vector2 pos, int id, TouchPhase phase )
	{
		bool hasHit = false;
		
		foreach (rcHudMultiStateButton btn in allButtons)
		{
			// skip the button if it's deactivated, no longer accepting input, or its renderer is not enabled
			if (btn.acceptInput == false || !btn.gameObject.activeInHierarchy || !btn.renderer.enabled)
				continue;

			if (id >= 0 && btn.screenExtent.Contains( pos ))
			{
				if (phase != TouchPhase.Began && id != btn.inputID)		// wasn't in here before
					continue;
				
				btn.inputID = id;
				btn.stateInternalCurrent = internalButtonState.Touch;
				hasHit = true;
				btn.lastTouchPosition = pos;
				break;
			}
			else if (id >= 0 && btn.inputID == id)
			{
				// the touch has moved off this button
				btn.lastTouchPosition = pos;
				btn.inputID = -1;
			}
		}
		
		return hasHit;
	}
	
	#endregion
}
#endif
