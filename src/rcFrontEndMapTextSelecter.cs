/*
 * Shows whether one map location can be played and reacts to its play button. Awake adds a
 * PulseIcon to every grandchild of canPlayObjs and keeps the last one added in ticketIcon. Start
 * finds the map screen five parents up and takes the location from the parent's name. Update
 * mirrors the map screen's PulseTickets flag onto that icon while the playable objects are shown.
 */
using UnityEngine;

public class rcFrontEndMapTextSelecter : MonoBehaviour
{
    public GameObject canPlayObjs;
    public GameObject canNotPlayObjs;
	public PulseIcon ticketIcon;
	
	public rcHudButton playButton;
    public bool canAlwaysPlay;
		
    private rcFrontEndMapScreen mapScreen;
    private string location;

    void Awake()
    {
        foreach (Transform t in canPlayObjs.transform)
		{
			foreach (Transform t2 in t.transform)
		    {
				ticketIcon = t2.gameObject.AddComponent<PulseIcon>();
		    }
		}
    }
	
    void Start()
    {
        mapScreen = transform.parent.parent.parent.parent.parent.GetComponent<rcFrontEndMapScreen>();
        
        // Drops the first three characters of the parent's name; a name shorter than three
        // characters makes Substring throw.
        location = transform.parent.name.Substring(3);
        rcLogger.Log("name=" + name + ". location=" + location, rcLogger.LogFilters.all);
    }

    // Update is called once per frame
    void Update()
    {
        if (playButton.Released) 
        {
			rcObjectMgr.eventMgr.FireTap();
            rcLogger.Log("Selected = " + location, rcLogger.LogFilters.all);
        }

        if (canPlayObjs.activeSelf && ticketIcon)
        {
            if (mapScreen.PulseTickets)
            {
                ticketIcon.PulseActive = true;
            }
            else
            {
                ticketIcon.PulseActive = false;
            }
        }
    }

    public void Initialise(bool forceNotPlay, bool forcePlay)
    {
        // forcePlay wins over forceNotPlay. Otherwise the location is playable when canAlwaysPlay
        // is set or the player has reached it. Before Start runs, location is still null.
        if (forcePlay || (!forceNotPlay && (canAlwaysPlay || rcObjectMgr.playerSettings.reachedLevels.Contains(location))))
        {
            this.canPlayObjs.SetActive(true);
            this.canNotPlayObjs.SetActive(false);
        }
        else
        {
            this.canPlayObjs.SetActive(false);
            this.canNotPlayObjs.SetActive(true);
        }
    }
	
	void OnEnable()
    {
    }
}
