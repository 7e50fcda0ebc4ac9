/*
 * Scrolls a block of HUD content with touch: one finger drags it, a release lets it coast with
 * damping, and a pinch runs the zoom branch. Every started instance is in a static list. The
 * static HitTest, hooked into the touch tracker by Init, stores touch positions inside each
 * instance's screenExtent and counts them. PostUpdate turns that count into a state, moves the
 * scroller for that state, then zeroes the count, so touches must be reported again for each
 * update. Initialise measures the content, aligns its top with the screen top and sets the scroll
 * range and optional scrollbar. PostUpdate does nothing until Initialise has run with a camera and
 * at least one renderer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class rcHudScrollingSelection : rcHudElement {
		
	private rcHudElement[] elementList;
	/// <summary>
	/// Scaled in SetupFrame into the half-width and half-height, in pixels, of the touch area
	/// centred on this object's screen position.
	/// </summary>
	public int xBounds;
	public int yBounds;
	/// <summary>
	/// How far the scroller may move from baseObjPos in each direction; Initialise overwrites both
	/// Y values, the X values are used as set.
	/// </summary>
	public float maxXPositiveMovement;
	public float maxXNegativeMovement;
	public float maxYPositiveMovement;
	public float maxYNegativeMovement;
	/// <summary>
	/// Speed in world units per second removed each second while coasting.
	/// </summary>
	public float velocityDampPerSec = 1.0f;
    public rcHudScrollbar scrollBar;

    float adjustedXBounds;
	float adjustedYBounds;	

	public GameObject scroller;
	public bool fadeScroller;
			
	//Contains a list of scrolling selection
	static List<rcHudScrollingSelection> allScrollingSelections = new List<rcHudScrollingSelection>();
	
	//Scroller
	Vector2 topLeft;
	Vector2 botRight;
	public Rect screenExtent;
	/// <summary>
	/// Slots 0 and 1 hold the latest positions of touch ids 0 and 1, written by HitTest.
	/// </summary>
	Vector2[] touches = {Vector2.zero, Vector2.zero};
	Vector2[] firstTouchPositions = {Vector2.zero, Vector2.zero};
	float lastDistanceBetween;	
	Vector3 startObjPos;
	/// <summary>
	/// Rest position of the scroller; SetScrollerPos offsets from it and the min/max limits are
	/// derived from it.
	/// </summary>
	Vector3 baseObjPos;
	Vector3 lastObjScale;
	Vector3 lastObjPos;
	/// <summary>
	/// World units per second from the last drag frame, used for coasting once all fingers lift.
	/// </summary>
	Vector3 velocity;
	Vector2 scrollerStartPixelPos;	
	int numTouches = 0;
	rcHudManager parentHudManager;	
	Vector2 resolutionScaleFactors;	
	/// <summary>
	/// HitTest only takes touches when both acceptInput and isInputEnabled are true.
	/// </summary>
	bool acceptInput = true;	
    bool isInputEnabled = true;

    float timeTouched;
	
	public enum ScrollingSelectionState
	{
	  kNotTouched = 0,
	  kMoving = 1,
	  kZooming = 2
	};
	
	ScrollingSelectionState state;

    public void AcceptInput(bool newVal)
    {
        acceptInput = newVal;
    }
	
    public float TimeTouched
    {
        get { return timeTouched;}
    }

    public void SetInputEnabled(bool enable)
    {
        isInputEnabled = enable;
    }
	
	rcHudButton[] childButtons;
	/// <summary>
	/// Set once a drag passes 2% of screen height and reported to child buttons through SetMoved.
	/// </summary>
	bool moved = false;
    float minX;
    float maxX;
    float minY;
    float maxY;
    bool isInitialised = false;
    /// <summary>
    /// When set, screenExtent is recomputed at the next initialised PostUpdate.
    /// </summary>
    bool isDirty = false;

    public bool WasMoved()
    {
        return moved;
    }

    public float GetMinScrollY()
    {
        // Initialise sets maxYNegativeMovement to 0, so after it this equals baseObjPos.y.
        float maxNeg = maxYNegativeMovement * -1.0f;
        Vector3 minPos = new Vector3(baseObjPos.x, baseObjPos.y + maxNeg, baseObjPos.z);
        return minPos.y;
    }

    public float GetMaxScrollY()
    {
        float maxPos = maxYPositiveMovement * 1.0f;
        Vector3 maxPosVec = new Vector3(baseObjPos.x, baseObjPos.y + maxPos, baseObjPos.z);
        return maxPosVec.y;
    }

    /// <summary>
    /// Factors are clamped to -1..1; a positive factor scales the positive limit and a negative one
    /// the negative limit. Example: maxYPositiveMovement 10 and yFactor 0.5 put the scroller at
    /// base y + 5, and with minY = base and maxY = base + 10 the scrollbar gets progression 0.5.
    /// </summary>
    public void SetScrollerPos(float xFactor, float yFactor)
    {
        xFactor = Mathf.Clamp(xFactor, -1.0f, 1.0f);
        yFactor = Mathf.Clamp(yFactor, -1.0f, 1.0f);

        float addXPixel;
        float addYPixel;

        if (xFactor >= 0)
            addXPixel = maxXPositiveMovement * xFactor;
        else
            addXPixel = maxXNegativeMovement * xFactor;

        if (yFactor >= 0)
            addYPixel = maxYPositiveMovement * yFactor;
        else
            addYPixel = maxYNegativeMovement * yFactor;

        Vector3 position = new Vector3(baseObjPos.x + addXPixel, baseObjPos.y + addYPixel, baseObjPos.z);
        scroller.transform.position = position;
        if (scrollBar != null)
        {
            // Progress is the scroller's share of minY..maxY; with nothing to scroll it is 0.
            scrollBar.SetProgression(maxY > minY ? Mathf.Clamp01((scroller.transform.position.y - minY) / (maxY - minY)) : 0f);
        }
    }

	protected override void StartVirtual() 
	{		
	  	elementList = GetComponents<rcHudElement>();

	    foreach (rcHudElement hudElem in elementList)
	    {
	      rcLogger.Log("Found " + hudElem.name,rcLogger.LogFilters.all);   
	    }
	  
		allScrollingSelections.Add(this);
		state = ScrollingSelectionState.kNotTouched;
		isDirty = true;
				
		// Walks up from this object, itself included, to the nearest transform carrying an
		// rcHudManager.
		for(Transform parentTransform = transform; parentHudManager == null && parentTransform != null; parentTransform = parentTransform.parent)
		{
			parentHudManager = parentTransform.GetComponent<rcHudManager>();			
		}
		
		if(hudCam == null && Application.isPlaying)
		{            		    
			hudCam = rcHudManager.GetCamera(parentHudManager.orthographic);
		}

		// Captures the scroller's position before Initialise, which can replace it when resetY is
		// true.
		baseObjPos = new Vector3(scroller.transform.position.x, scroller.transform.position.y, scroller.transform.position.z);

		rcLogger.Log("baseObjPos=" + baseObjPos,rcLogger.LogFilters.all);

	    SetupFrame();
   }

    /// <summary>
    /// Measures the content, aligns its top with the screen top and works out the scroll range.
    /// With resetY false the base position and current offset are kept and only the limits change.
    /// </summary>
    public void Initialise(bool resetY = true)
    {        
        isDirty = true;        
        float fe4ScreenWidth = Screen.width;
        float fe4ScreenHeight = Screen.height;                        

        childButtons = GetComponentsInChildren<rcHudButton>();

        // Inverted seeds so the first renderer's bounds replace them; topLeft.y ends as the
        // highest top edge and botRight.y as the lowest bottom edge.
        topLeft = new Vector2(9999999f, -9999999f);
        botRight = new Vector2(-9999999f, 9999999f);

        Renderer[] renderers = scroller.GetComponentsInChildren<Renderer>();
        foreach (Renderer rendererObj in renderers)
        {
            if (rendererObj == null)
                continue;

            if (botRight.x < rendererObj.bounds.max.x)
                botRight.x = rendererObj.bounds.max.x;
            if (botRight.y > rendererObj.bounds.min.y)
                botRight.y = rendererObj.bounds.min.y;
            if (topLeft.x > rendererObj.bounds.min.x)
                topLeft.x = rendererObj.bounds.min.x;
            if (topLeft.y < rendererObj.bounds.max.y)
                topLeft.y = rendererObj.bounds.max.y;
        }

        float screenPixelSize = 1;
        if (hudCam && renderers.Length > 0)
        {
            float pixelOffset = 0;
            // In that case the usable area is a 768-pixel band centred vertically; a 1080-pixel
            // screen gives pixelOffset 156 and a top of 924.
            if(rcHudScale.useHUDSize == rcHudScale.HUDSize.Normal && Screen.height > 768 && rcHudScale.applyFadeChav)
            {
                pixelOffset = (fe4ScreenHeight - 768)/2;
                fe4ScreenHeight = pixelOffset + 768;
            }

            float screenTopWorldPosY = hudCam.ScreenToWorldPoint(new Vector3(fe4ScreenWidth, fe4ScreenHeight, 0)).y;
            float screenBottomWorldPosY = hudCam.ScreenToWorldPoint(new Vector3(0.0f, pixelOffset, 0)).y;
            float screenRange = screenTopWorldPosY - screenBottomWorldPosY;

            if (fadeScroller)
            {
                // Trims 23% of the visible range from the top and 30% from the bottom, leaving 47%
                // of it as the visible band.
                screenTopWorldPosY -= screenRange * 0.23f; //vertically squash the size
                screenBottomWorldPosY += screenRange * 0.30f;
                screenRange = screenTopWorldPosY - screenBottomWorldPosY;
            } 

            screenPixelSize = screenRange;
            if (resetY) {
                // Moves the content so its top edge meets the visible top; that aligned position
                // becomes the new base.
                float deltaY = screenTopWorldPosY - topLeft.y;
                scroller.transform.position = new Vector3(scroller.transform.position.x, scroller.transform.position.y + deltaY, scroller.transform.position.z);
                baseObjPos = scroller.transform.position;
            }
            maxYNegativeMovement = 0.0f;
            // Scroll travel is the content height (top y minus bottom y) minus the visible height,
            // floored at 0.
            maxYPositiveMovement = (topLeft.y - botRight.y) - (screenPixelSize) - maxYNegativeMovement;
            if (maxYPositiveMovement < 0)
                maxYPositiveMovement = 0;
     
            //Set the min/max now.
            minX = baseObjPos.x - maxXNegativeMovement;
            maxX = baseObjPos.x + maxXPositiveMovement;

            // Example: base y 2 and 20 units of travel give minY 2 and maxY 22, so the content
            // only moves up from its top-aligned position.
            minY = baseObjPos.y - maxYNegativeMovement;
            maxY = baseObjPos.y + maxYPositiveMovement;

            if (scrollBar != null)
            {
                // The scrollbar gets the same visible band, so its track spans the area the
                // content is shown in.
                scrollBar.Initialise(screenTopWorldPosY, screenBottomWorldPosY);
                scrollBar.SetProgression(maxY > minY ? Mathf.Clamp01((scroller.transform.position.y - minY) / (maxY - minY)) : 0f);
            }
            // Only reached with a camera and renderers; otherwise PostUpdate stays idle.
            isInitialised = true;
        }
    }

    public static void Init()
    {
        // Each call adds one more subscription, so HitTest would then run that many times per
        // touch.
        if(Application.isPlaying)
            rcObjectMgr.touchTracker.hitTestDelegate += new TouchTracker.HitTestDelegate(HitTest);
    }
	
	/// <summary>
	/// Both axes use the height ratio Screen.height / baseHeight, so a 1536-pixel screen over a 768
	/// base doubles the touch area; a baseHeight of 0 gives factor 1.
	/// </summary>
	void SetResolutionScaleFactor()
	{		        
		if(scroller == null)
		{
            float heightFactor = parentHudManager.baseHeight != 0 ? ((float)Screen.height / (float)parentHudManager.baseHeight) : 1;
            resolutionScaleFactors = new Vector2(heightFactor, heightFactor);

			return;
		}
				
		rcHudManager hudMan = parentHudManager;
		
		if(hudMan)
		{
            float heightFactor = hudMan.baseHeight != 0 ? ((float)Screen.height / (float)hudMan.baseHeight) : 1;
            resolutionScaleFactors = new Vector2(heightFactor, heightFactor);
		}
		else
		{
			resolutionScaleFactors = new Vector2(1,1);
		}	
		
	}
	
	// Use this for initialization
	public void SetupFrame()
	{
        SetResolutionScaleFactor();
		
		//Set the up the box selector detection area 		
        float orthographicMultiplier = CalculateOrthographicMultiplier() * 0.5f;
        adjustedXBounds = xBounds * resolutionScaleFactors.x * orthographicMultiplier;
        adjustedYBounds = yBounds * resolutionScaleFactors.y * orthographicMultiplier;
	}
	
	protected override void UpdateVirtual()
	{
	}
		
	/// <summary>
	/// Runs only on the frame the state changes, with the new state. Entering kMoving records the
	/// finger's start, the scroller's world position and its pixel position, which PostUpdate
	/// offsets by the finger's travel. Entering kNotTouched clears the moved flag on child buttons.
	/// </summary>
	protected void ChangeState(Camera camera)
	{		
		switch(state)
		{
			case ScrollingSelectionState.kNotTouched:
				foreach(rcHudButton elem in childButtons)
				{
					elem.SetMoved(false);
				}
				break;
			case ScrollingSelectionState.kMoving:
				moved = false;
				firstTouchPositions[0] = touches[0];

                timeTouched = Time.time;

				startObjPos = scroller.transform.position;
				lastObjPos = scroller.transform.position;
				
				Vector3 scrollerViewPos = camera.WorldToViewportPoint(startObjPos);
                scrollerStartPixelPos = new Vector2(Screen.width * scrollerViewPos.x, Screen.height * scrollerViewPos.y); 
				break;
			case ScrollingSelectionState.kZooming:
				firstTouchPositions[0] = touches[0];
				firstTouchPositions[1] = touches[1];
				lastDistanceBetween = (touches[1] - touches[0]).magnitude;
                timeTouched = Time.time;
				lastObjScale = scroller.transform.localScale;
				break;
		}
	}
	
	protected override void PostUpdate(Camera camera)
	{
        if (!isInitialised)
            return;

        if (isDirty)
        {
            CalcScreenExtent(camera);                        
            isDirty = false;
        }
	
		ScrollingSelectionState lastState = state;
		// Three or more counted touches match no case, so the previous state carries on.
		switch(numTouches)
		{
			case 2:
			{								
				state = ScrollingSelectionState.kZooming;
				break;
			}
		 case 1:
            {                
				state = ScrollingSelectionState.kMoving;
				break;
            }
            case 0:
            {
                state = ScrollingSelectionState.kNotTouched;
                break;
            }
		}
		
		if(state != lastState)
		{
			ChangeState(camera);
		}
		
		switch(state)
		{
		case ScrollingSelectionState.kNotTouched:
			// Coasting: the scroller keeps moving by the last drag velocity and is clamped to the
			// limits each frame.
			if(velocity.magnitude > 0)
			{
				Vector3 newPos = scroller.transform.position;				
				newPos = newPos + velocity * Time.deltaTime;				
				scroller.transform.position = newPos;

                if (scrollBar != null)
                {
                    scrollBar.SetProgression(maxY > minY ? Mathf.Clamp01((newPos.y - minY) / (maxY - minY)) : 0f);
                }

				if(scroller.transform.position.x < minX)
				{
					scroller.transform.position = new Vector3(minX, scroller.transform.position.y, scroller.transform.position.z);
				}
				else if(scroller.transform.position.x > maxX)
				{
					scroller.transform.position = new Vector3(maxX, scroller.transform.position.y, scroller.transform.position.z);
				}
				
				if(scroller.transform.position.y < minY)
				{
					scroller.transform.position = new Vector3(scroller.transform.position.x, minY, scroller.transform.position.z);
				}
				else if(scroller.transform.position.y > maxY)
				{
					scroller.transform.position = new Vector3(scroller.transform.position.x, maxY, scroller.transform.position.z);
				}
				
				float velocityDampFixed = velocityDampPerSec * Time.deltaTime;

				float mag = velocity.magnitude;
				
				// Speeds above 2 are cut to exactly 2 in one step. Otherwise damping subtracts
				// velocityDampPerSec * deltaTime: at 1 per second and 0.02 s, speed 1.5 drops to
				// 1.48, and the scroller stops once the result reaches 0.
				if(mag > 2.0f)
				{					
					float scale = 2.0f/ mag;					
					velocity = velocity * scale;
				}
				else
				{
					float newMag = mag - velocityDampFixed;
					if(newMag <= 0)
					{
						velocity = Vector3.zero;
					}
					else
					{
						float scale = newMag/mag;
						velocity = velocity * scale;		
					}
				}
			}
			break;
		case ScrollingSelectionState.kMoving:
			
			float previousPositionY = scroller.transform.position.y;
			
			// Depth from the camera to this object, used as the viewport z so the dragged position
			// lands in this object's plane.
			float uiLayerCameraZPosition = transform.position.z - camera.transform.position.z;
	
			float deltaScreenY = touches[0].y - firstTouchPositions[0].y;				
			float deltaScreenX = touches[0].x - firstTouchPositions[0].x;				
			
			// The scroller follows the finger one-to-one in pixels from where it was when the
			// touch began.
			Vector2 newObjScreenPos = scrollerStartPixelPos;
			
			newObjScreenPos.x += (deltaScreenX);
			newObjScreenPos.y += (deltaScreenY);
			Vector3 newObjScreenPos_viewSpace = new Vector3(newObjScreenPos.x/Screen.width, newObjScreenPos.y/Screen.height, uiLayerCameraZPosition);
			Vector3 newWorldSpaceMov = camera.ViewportToWorldPoint(newObjScreenPos_viewSpace);
	
			scroller.transform.position = newWorldSpaceMov;
            if (scrollBar != null)
            {
                scrollBar.SetProgression(maxY > minY ? Mathf.Clamp01((newWorldSpaceMov.y - minY) / (maxY - minY)) : 0f);
            }
	
			Vector3 testPos = scroller.transform.position;
						
			if(testPos.x < minX)
			{
				scroller.transform.position = new Vector3(minX, scroller.transform.position.y, scroller.transform.position.z);
			}
			else if(testPos.x > maxX)
			{
				scroller.transform.position = new Vector3(maxX, scroller.transform.position.y, scroller.transform.position.z);
			}

			// A y limit is applied only when this frame moved further past it; a frame moving back
			// toward the range keeps its position.
			if(testPos.y < minY && previousPositionY > testPos.y)
			{
				scroller.transform.position = new Vector3(scroller.transform.position.x, minY, scroller.transform.position.z);
			}
			else if(testPos.y > maxY && previousPositionY < testPos.y)
			{
				scroller.transform.position = new Vector3(scroller.transform.position.x, maxY, scroller.transform.position.z);
			}
			
			// Velocity comes from the clamped movement since the last frame, so pressing against a
			// limit yields little coasting speed.
			velocity = (scroller.transform.position - lastObjPos) / Time.deltaTime;
			lastObjPos = scroller.transform.position;			
			
			float distance = (firstTouchPositions[0] - touches[0]).magnitude;
			// The moved threshold is 2% of screen height; on a 1080-pixel screen the finger must
			// travel more than 21.6 pixels from its start.
			float screenFactorY = distance/Screen.height;
			
			if(screenFactorY > 0.02 && !moved)
			{					
				moved = true;	
				foreach(rcHudButton elem in childButtons)
				{
					elem.SetMoved(true);
				}
			}
            
            break;
		
		case ScrollingSelectionState.kZooming:
					
			float newDistanceBetween = (touches[1] - touches[0]).magnitude;
			float scaleDiff = newDistanceBetween - lastDistanceBetween;			
			// Each pixel of change in finger spread gives 0.01 of scale, added to the scale from
			// the previous frame.
			float scaleFactor = scaleDiff * 0.01f;
			rcLogger.Log("scaleDiff=" + scaleFactor,rcLogger.LogFilters.all);
			rcLogger.Log("transform.localScale=" + transform.localScale,rcLogger.LogFilters.all);
			rcLogger.Log("lastObjScale=" + lastObjScale,rcLogger.LogFilters.all);
			
			Vector3 newScale = lastObjScale;
			newScale = newScale + new Vector3(scaleFactor, scaleFactor, 0.0f);
			
			if(newScale.x < 1.0f)
			{
				newScale = Vector3.one;
			}	
			else if(newScale.x > 1.0f)
			{
				newScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
			
			scroller.transform.localScale = newScale;
			lastDistanceBetween = newDistanceBetween;
			lastObjScale = scroller.transform.localScale;					
			
			break;
		}

	    // Cleared so the next update sees only touches HitTest reports after this point.
	    numTouches = 0;
	}
	
	void OnDestroy()
	{		
		allScrollingSelections.Remove(this);
	}

    /// <summary>
    /// The rect is centred on this object's own screen position, not the scroller's; at screen
    /// point (400,300) with adjusted bounds 100 and 50 it spans 300..500 by 250..350.
    /// </summary>
    void CalcScreenExtent(Camera camera)
    {
        Vector3 screenLoc = camera.WorldToScreenPoint(transform.position);
        screenExtent = Rect.MinMaxRect(screenLoc.x - adjustedXBounds, screenLoc.y - adjustedYBounds, screenLoc.x + adjustedXBounds, screenLoc.y + adjustedYBounds);
    }
	
	/// <summary>
	/// Only touch ids 0 and 1 are considered. Id 0 is taken whenever it lands inside an enabled,
	/// active instance's extent. Id 1 needs either a Began phase or at least one touch already
	/// counted. A touch can be taken by several overlapping instances, and the result is true if
	/// any took it.
	/// </summary>
	public static bool HitTest(Vector2 pos, int id, TouchPhase phase)
	{
		bool hit = false; 
		//sort through all of our available objects.
		foreach(rcHudScrollingSelection scrollingSelection in allScrollingSelections)
		{						
			if(scrollingSelection.acceptInput && scrollingSelection.gameObject.activeInHierarchy && scrollingSelection.isInputEnabled)
			{
				if(id == 0 || id == 1)
				{										
					if(scrollingSelection.screenExtent.Contains(pos))
					{		
						if(phase == TouchPhase.Began || scrollingSelection.numTouches>=id)
						{							
							scrollingSelection.touches[id] = pos;
							scrollingSelection.numTouches++;
							hit = true;						
						}
					}    				
				}
			}
		}		
		return hit;
	}
}
