/*
 * Turns a drag on a three-part scroller knob into a scroll position for a linked list, and moves
 * the knob to match when the list moves. Initialise fits the scroller between a given screen top
 * and bottom, padded outward. It records the two extremes in the start and end anchors and
 * stretches the middle background piece to fill the gap. Update keeps hold of one touch that began
 * on the knob and maps its world y to a fraction passed to SetScrollerPos. SetProgression goes the
 * other way. Until Initialise has run, worldYRange is 0 and drags are ignored.
 */
using UnityEngine;

public class rcHudScrollbar : MonoBehaviour {
    public Transform start;
    public Transform end;
    public rcHudScrollingSelection scrollingSelection = null;
    public GameObject scroller;
    public rcHudButton scrollerTop;
    public rcHudButton scrollerMid;
    public rcHudButton scrollerBottom;         
    public GameObject background;
    public GameObject backgroundTop;
    public GameObject backgroundMid;
    public GameObject backgroundBottom;    

    Camera hudCam;
    float worldYRange;
    /// <summary>
    /// Index into the touch tracker's entry array, or -1 while no finger is held; once captured,
    /// the same finger keeps control until its entry is released.
    /// </summary>
    int touchIdInUse = -1;

    // Use this for initialization
	void Start () {
        hudCam = rcHudManager.GetCamera(true);
	}
	
	// Update is called once per frame
	void Update () {
        if (scrollingSelection != null)
        {
            TouchEntry[] allTouches = rcObjectMgr.touchTracker.GetTouchEntries();
            // A new touch is looked for only while none is held, so a second finger touching the
            // knob cannot take over mid-drag.
            if (touchIdInUse == -1)
            {
                touchIdInUse = GetTouchId();
            }

            if (touchIdInUse != -1)
            {
                TouchEntry te = allTouches[touchIdInUse];
                // The tracker marks the entry unused when the finger lifts; dropping the id here
                // lets a later touch on the knob be captured.
                if (!te.inUse)
                {
                    touchIdInUse = -1;
                }
            }

            if (touchIdInUse != -1)
            {
                TouchEntry te = allTouches[touchIdInUse];
                float worldY = hudCam.ScreenToWorldPoint(new Vector3(te.position.x, te.position.y, 0)).y;
                // Start is the upper anchor and end the lower, so the touch y is clamped into
                // end.y..start.y; with start 4 and end -4, a touch at world y 5 becomes 4.
                if (worldY > start.transform.position.y)
                {
                    worldY = start.transform.position.y;
                }

                if (worldY < end.transform.position.y)
                {
                    worldY = end.transform.position.y;
                }

                float dist = start.transform.position.y  - worldY;

                // At the very top dist is 0, which snaps the list back to its base position.
                if (dist >= 0 && worldYRange > 0)
                { 
                    // Example: start 4, end -4 gives worldYRange 8; a touch at y 0 gives dist 4
                    // and factor 0.5, so the list moves to half its positive travel.
                    float factor = dist/worldYRange;
                    scrollingSelection.SetScrollerPos(0, factor);
                }
            }                
        }	
	}

    /// <summary>
    /// Checks top, middle, then bottom button and returns the input id of the first one touched, or
    /// -1 when none is.
    /// </summary>
    int GetTouchId()
    {
        if (scrollerTop.Touched)
        {
            return scrollerTop.inputId;
        }
        else if (scrollerMid.Touched)
        {
            return scrollerMid.inputId;
        }
        else if (scrollerBottom.Touched)
        {
            return scrollerBottom.inputId;
        }
        return -1;
    }

    /// <summary>
    /// Grows the rectangle to cover the world bounds of every renderer under obj, including obj
    /// itself; topLeft.y keeps the highest max y and bottomRight.y the lowest min y. Callers seed
    /// it with inverted extremes, so the first renderer replaces them; with no renderers the seeds
    /// come back unchanged.
    /// </summary>
    public void GetBounds(GameObject obj, ref Vector2 topLeft, ref Vector2 bottomRight)
    {        
        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
        foreach (Renderer rendererObj in renderers)
        {
            if (rendererObj == null)
                continue;

            if (bottomRight.x < rendererObj.bounds.max.x)
                bottomRight.x = rendererObj.bounds.max.x;
            if (bottomRight.y > rendererObj.bounds.min.y)
                bottomRight.y = rendererObj.bounds.min.y;
            if (topLeft.x > rendererObj.bounds.min.x)
                topLeft.x = rendererObj.bounds.min.x;
            if (topLeft.y < rendererObj.bounds.max.y)
                topLeft.y = rendererObj.bounds.max.y;
        }
    }

    public void Initialise(float screenTopWorldPosY, float screenBottomWorldPosY)
    {        
        float screenRange = screenTopWorldPosY - screenBottomWorldPosY;
        // Padding is 5% of the range added at each end; top 5 and bottom -5 become 5.5 and -5.5.
        float halfScreenPadding = screenRange * 0.05f;
        screenTopWorldPosY += halfScreenPadding;
        screenBottomWorldPosY -= halfScreenPadding;

        Vector2 backgroundTopLeft = new Vector2(9999999f, -9999999f);
        Vector2 backgroundBottomRight = new Vector2(-9999999f, 9999999f);
        GetBounds(scroller, ref backgroundTopLeft, ref backgroundBottomRight);
        // Shifts the whole scroller so its rendered top edge sits on the padded top, and stores
        // that position as the start anchor.
        float deltaY = screenTopWorldPosY - backgroundTopLeft.y;
        scroller.transform.position = new Vector3(scroller.transform.position.x, scroller.transform.position.y + deltaY, scroller.transform.position.z);       
        start.transform.position = scroller.transform.position;

        // Cap backgrounds take the x and y of their matching knob pieces with z offset by -0.1.
        backgroundTop.transform.position = new Vector3(scrollerTop.transform.position.x, scrollerTop.transform.position.y, scrollerTop.transform.position.z - 0.1f);                        
        
        //do the following for the min/max
        backgroundTopLeft = new Vector2(9999999f, -9999999f);
        backgroundBottomRight = new Vector2(-9999999f, 9999999f);
        GetBounds(scroller, ref backgroundTopLeft, ref backgroundBottomRight);
        // Second pass: the scroller's rendered bottom now sits on the padded bottom, and this
        // becomes the end anchor. The scroller stays here until SetProgression moves it.
        deltaY = screenBottomWorldPosY - backgroundBottomRight.y;
        scroller.transform.position = new Vector3(scroller.transform.position.x, scroller.transform.position.y + deltaY, scroller.transform.position.z);        
        end.transform.position = scroller.transform.position;
        worldYRange = start.transform.position.y - end.transform.position.y;
        backgroundBottom.transform.position = new Vector3(scrollerBottom.transform.position.x, scrollerBottom.transform.position.y, scrollerBottom.transform.position.z - 0.1f);
        float midPosY = (end.transform.position.y + (start.transform.position.y - end.transform.position.y) * 0.5f);
        backgroundMid.transform.position = new Vector3(scrollerMid.transform.position.x, midPosY, scrollerMid.transform.position.z - 0.1f);
        // Scale is reset to 1 so the bounds measured below are the mid piece's unscaled height.
        backgroundMid.transform.localScale = Vector3.one;

        //Calculate scale factor for mid backgroung element
        Vector2 topTopLeft = new Vector2(9999999f, -9999999f);
        Vector2 topBottomRight = new Vector2(-9999999f, 9999999f);

        GetBounds(backgroundTop, ref topTopLeft, ref topBottomRight);

        Vector2 botTopLeft = new Vector2(9999999f, -9999999f);
        Vector2 botBottomRight = new Vector2(-9999999f, 9999999f);

        GetBounds(backgroundBottom, ref botTopLeft, ref botBottomRight);

        Vector2 midTopLeft = new Vector2(9999999f, -9999999f);
        Vector2 midBottomRight = new Vector2(-9999999f, 9999999f);
        GetBounds(backgroundMid, ref midTopLeft, ref midBottomRight);
        
        // Half the rendered height of the mid piece; if it is 0 the piece keeps scale 1 and no
        // stretch is applied.
        float midHeight = (midTopLeft.y - midBottomRight.y) * 0.5f;
        if (midHeight == 0)
            return;

        // Distance from the mid piece's centre down-to-up to the bottom edge of the top cap,
        // divided by its half-height: with delta 3 and half-height 0.5 the y scale is 6, so the
        // piece reaches the cap.
        float delta = topBottomRight.y - backgroundMid.transform.position.y;        
        float factor = delta / midHeight;
        backgroundMid.transform.localScale = new Vector3(1, factor, 1);
    }

    /// <summary>
    /// Progression 0 places the scroller at start and 1 at end; Vector3.Lerp clamps values outside
    /// 0..1.
    /// </summary>
    public void SetProgression(float progression)
    {
        scroller.transform.position = Vector3.Lerp(start.position, end.position, progression);        
    }

}
