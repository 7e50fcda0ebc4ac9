/*
 * Shows a per-location HUD panel with a localised title and slides it horizontally between a
 * resting offset and targetXOffset. Start maps location keys to screen objects and records the
 * resting offset. ShowLocation, EnterNewLocation and ShowDistanceUpdate activate one screen, set
 * the title and start MoveOn; the latter two schedule EndResult after stayUpTime to run MoveOff.
 * The coroutines share offsetFromAnchor, the movingIn and movingOut guards, and onScreen, which
 * changes only when a slide finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class rcNewLocationDisplay : rcHudElement
{

    public GameObject titleObj;

    public rcHudText titleText;

    public GameObject hastingsScreen;

    public GameObject homeCountiesScreen;

    public GameObject londonSouthScreen;

    public GameObject londonCentreScreen;

    public GameObject londonNorthScreen;

    public GameObject wessexScreen;

    public GameObject midlandsScreen;

    public GameObject blackpoolSouthScreen;

    public GameObject blackpoolCentreScreen;

    public GameObject blackpoolNorthScreen;

    public GameObject yorkshireScreen;

    public GameObject northumberlandScreen;

    public GameObject newcastleSouthScreen;

    public GameObject newcastleCentreScreen;

    public GameObject newcastleNorthScreen;

    public GameObject boardersScreen;

    public GameObject edinburghSouthScreen;

    public GameObject edinburghCentreScreen;

    public GameObject northSeaScreen;

    public GameObject arcticCircleScreen;

    public GameObject northPoleScreen;

    public bool onScreen = false;
    bool showingDistanceUpdate = false;

    /// <summary>
    /// Keys are the location identifiers callers pass in; Add throws on a duplicate key, so each
    /// key appears once in Start.
    /// </summary>
    SortedDictionary<string, GameObject> locationsMap = new SortedDictionary<string, GameObject>();

    bool shown = false;

    bool movingIn = false;
    bool movingOut = false;
    float startXOffset;
    public float targetXOffset;

    GameObject screenInUse = null;

    public RunningGameMainController mainController = null;

    public bool moveOn = false;
    public bool moveOff = false;

    public float moveTime = 0.75f;
    public float stayUpTime = 4.0f;



    void Start()
    {
        mainController = FindObjectOfType(typeof(RunningGameMainController)) as RunningGameMainController;

        locationsMap.Add("Hastings", hastingsScreen);
        locationsMap.Add("HomeCounties", homeCountiesScreen);
       
        locationsMap.Add("LondonSouth", londonSouthScreen);
        locationsMap.Add("LondonCentre", londonCentreScreen);
        locationsMap.Add("LondonNorth", londonNorthScreen);

        locationsMap.Add("Wessex", wessexScreen);
        locationsMap.Add("Midlands", midlandsScreen);

        locationsMap.Add("BlackpoolSouth", blackpoolSouthScreen);
        locationsMap.Add("BlackpoolCentre", blackpoolCentreScreen);
        locationsMap.Add("BlackpoolNorth", blackpoolNorthScreen);

        locationsMap.Add("Yorkshire", yorkshireScreen);
        locationsMap.Add("Northumberland", northumberlandScreen);

        locationsMap.Add("NewcastleSouth", newcastleSouthScreen);
        locationsMap.Add("NewcastleCentre", newcastleCentreScreen);
        locationsMap.Add("NewcastleNorth", newcastleNorthScreen);

        locationsMap.Add("ScottishBorders", boardersScreen);


        locationsMap.Add("EdinburghSouth", edinburghSouthScreen);
        locationsMap.Add("EdinburghCentre", edinburghCentreScreen);

        locationsMap.Add("NorthSea", northSeaScreen);
        locationsMap.Add("ArcticCircle", arcticCircleScreen);
        locationsMap.Add("NorthPole", northPoleScreen);


        // Every screen field must be assigned, since this calls SetActive on each mapped value.
        TurnAllScreensOff();

        // The offset set in the inspector is the resting position; targetXOffset is the shown
        // position.
        startXOffset = this.offsetFromAnchor.x;

    }

    void TurnAllScreensOff()
    {
        foreach (var obj in locationsMap.Values)
        {
            obj.SetActive(false);
        }
    }

    private IEnumerator MoveOn(float altMoveTime = 0)
    {
        if (movingIn)
            yield break;

        // When already shown, this only delays by one frame; it does not stop the slide.
        if (shown)
            yield return null;

        movingIn = true;

        // Zero means use moveTime; callers pass 0 for the default, and 1 or 0.001 for fixed
        // durations.
        if (altMoveTime == 0f)
            altMoveTime = moveTime;

        float timer = 0f;

        // Already at the target: a timer of 1 makes the loop run once, placing the panel exactly
        // at targetXOffset.
        if (offsetFromAnchor.x == targetXOffset)
            timer = 1.0f;

        while (timer <= 1f)
        {
            offsetFromAnchor.x = Mathf.Lerp(startXOffset, targetXOffset, timer);

            yield return null;

            // timer is the 0-to-1 progress; each frame adds elapsed time over the duration, e.g.
            // 0.02 s frames with 0.75 s give about 0.027 per frame, about 38 frames. When
            // deltaTime is zero, fixedDeltaTime is used so the slide still advances.
            timer += (((Time.deltaTime == 0f) ? Time.fixedDeltaTime : Time.deltaTime) / altMoveTime);
        }

        yield return null;


        // The last lerp usually used a timer below 1, so the offset is snapped to the exact end.
        offsetFromAnchor.x = targetXOffset;

        shown = true;

        onScreen = true;

        movingIn = false;




        yield break;
    }

    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();


        if (Application.isPlaying)
        {
            if (moveOn)
            {
                // moveOn and moveOff act as one-shot triggers that are cleared after starting a
                // one-second slide.
                StartCoroutine(MoveOn(1f));
                moveOn = false;
            }
            if (moveOff)
            {
                StartCoroutine(MoveOff(1f));
                moveOff = false;
            }

        }



    }

    /// <summary>
    /// Mirror of MoveOn; it always interpolates from targetXOffset, whatever the current offset,
    /// and movingOut blocks only another MoveOff.
    /// </summary>
    private IEnumerator MoveOff(float altMoveTime = 0)
    {
        if (movingOut)
            yield break;

        if (!shown)
            yield return null;

        movingOut = true;

        if (altMoveTime == 0f)
            altMoveTime = moveTime;

        float timer = 0f;

        if (offsetFromAnchor.x == startXOffset)
            timer = 1.0f;


        while (timer <= 1f)
        {
            offsetFromAnchor.x = Mathf.Lerp(targetXOffset, startXOffset, timer);

            yield return null;

            timer += (((Time.deltaTime == 0f) ? Time.fixedDeltaTime : Time.deltaTime) / altMoveTime);
        }

        yield return null;


        offsetFromAnchor.x = startXOffset;

        shown = false;

        onScreen = false;

        movingOut = false;




        yield break;
    }

    public void ShowLocation(string newLocation, string localisedName, bool show, bool onPause = false)
    {

        // Null or empty keys do nothing; an unknown key still updates the title and slides, but
        // keeps the previously active screen.
        if (!string.IsNullOrEmpty(newLocation))
        {
            

            if (locationsMap.ContainsKey(newLocation))
            {
                TurnAllScreensOff();

                screenInUse = locationsMap[newLocation];

                screenInUse.SetActive(true);
           
            }
            titleText.SetText(rcStringMgr.GetString(localisedName));

            float timeMove = moveTime;
            if (onPause)
            {
                // 0.001 s is shorter than a typical frame step, so the slide ends after about one
                // frame.
                timeMove = 0.001f;
            }


            // A slide starts only if the requested state differs from onScreen; since onScreen
            // changes only at the end of a slide, a call during a slide can start another, which
            // the moving flags then ignore.
            if ((show == true) && (onScreen == false))
            {
                StartCoroutine(MoveOn(timeMove));
            }
            else if ((show == false) && (onScreen == true))
            {
                StartCoroutine(MoveOff(timeMove));
            }
        }

    }

    public void EnterNewLocation(string newLocation, string localisedName, bool firstTime)
    {


        if (firstTime)
        {
            // First visits use the unlock message with Priority behaviour, and later visits the
            // reached message with None.
            rcNotificationDisplay.PushNotification(new rcBaseNotification("FE_NEW_LOCATION_UNLOCKED", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.Priority);

        }
        else
        {
            rcNotificationDisplay.PushNotification(new rcBaseNotification("FE_NEW_LOCATION_REACHED", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);

        }
        
        // Unlike ShowLocation, this indexer throws KeyNotFoundException for an unknown key, so
        // newLocation must be mapped.
        screenInUse = locationsMap[newLocation];
        rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Success_Medium_3", rcAction.AudioType.SFX);

        ShowLocation(newLocation, localisedName, true, false);

        // Invoke calls by name, so EndResult must keep that name; it slides the panel off after
        // stayUpTime seconds.
        Invoke("EndResult", stayUpTime);
    }

    public void ShowDistanceUpdate(string currentLocation, string localisedLocation)
    {


        // The flag lets one distance update through; this class never clears it, so later calls
        // are ignored.
        if ((showingDistanceUpdate == false)&&(locationsMap.ContainsKey(currentLocation))) {

            showingDistanceUpdate = true;

            screenInUse = locationsMap[currentLocation];


            titleText.SetText(rcStringMgr.GetString(localisedLocation));

            Debug.LogError("Activate Screen: " + currentLocation);
            screenInUse.SetActive(true);

            StartCoroutine(MoveOn(0f));

            Invoke("EndResult", stayUpTime);
        }
    }


    protected void EndResult()
    {
        // 0 selects moveTime as the slide-off duration.
        StartCoroutine(MoveOff(0.0f));
    }
}
