/*
 * Handles one location icon on the map screen. Unless it is debug-unlocked, each Update recomputes
 * whether it is locked: it is unlocked if it can always be played or if
 * playerSettings.reachedLevels contains its name, which is the GameObject name minus its first
 * three characters. A locked icon is greyed and shows LockedIcon, and a tap opens the map screen's
 * lock screen. An unlocked icon is coloured, and a tap records affordable-item totals before
 * calling PlaySelected. The pulse helper grows the icon while pressed and follows the public
 * PulseIcon flag.
 */
using UnityEngine;

public class rcFrontEndMapLocation : MonoBehaviour
{
	public enum LocationState
	{
		Locked,
		Unlocked,
		DEBUG_UNLOCKED
	}

	private	LocationState	locationState;
	private rcHudButton		iconHudButton;
	private rcFrontEndMapScreen mapScreen;
	private PulseIcon		pulseIcon;

	public bool CanAlwaysPlay
	{ 
		get 
		{ 
			return canAlwaysPlay; 
		}
	}


	public GameObject	CentrePosition;
	public GameObject	LockedIcon;
	
	private string		locationName;
	private bool		canAlwaysPlay;

	public bool PulseIcon = false;
	
	private int ignoreTicks = 0;
	
	public LocationState MapLocationState
	{
		get
		{
			return locationState;
		}
	}

	public void SetIgnoreTicks(int newTicks)
	{
		ignoreTicks = newTicks;
	}

	/// <summary>
	/// Flips between DEBUG_UNLOCKED and Locked. Leaving debug lands on Locked, but the next Update
	/// recomputes the real state from reachedLevels.
	/// </summary>
	public void ToggleDebugOn()
	{
		if (locationState != LocationState.DEBUG_UNLOCKED)
		{
			locationState = LocationState.DEBUG_UNLOCKED;
		}
		else
		{
			locationState = LocationState.Locked;
		}
	}

    /// <summary>
    /// Does nothing when the location has no child button.
    /// </summary>
    public void SetLocationDisabledTint(Color colour, float greyTint)
    {
        if (iconHudButton)
        {
            iconHudButton.disabledTint = colour;
            iconHudButton.greyScaleValue = greyTint;
        }
    }

	// Use this for initialization
	void Awake () 
	{
		iconHudButton = GetComponentInChildren<rcHudButton>();
		pulseIcon = iconHudButton.gameObject.GetComponent<PulseIcon>();
		
		if(LockedIcon)
		{
			LockedIcon.SetActive(false);
			LockedIcon.transform.position = CentrePosition.transform.position;
		}
		
		if(iconHudButton)
		{
			iconHudButton.disabledTint = new Color(0.511f, 0.511f, 0.511f, 0.8f);
		}
		// Substring(3) drops the first three characters, so a name like "abcHastings" becomes
		// "Hastings". It throws if the name is shorter than three characters.
		locationName = name.Substring(3);
		
		if(locationName == "Hastings")
		{
			canAlwaysPlay = true;
		}
		
		mapScreen = (rcFrontEndMapScreen)FindObjectOfType(typeof(rcFrontEndMapScreen));
	}
	
	// Update is called once per frame
	void Update()
	{
		if (ignoreTicks > 0) 
		{
			ignoreTicks--;
			return;
		}
		
		// DEBUG_UNLOCKED is sticky and is never overwritten by the reachedLevels check.
		if (locationState != LocationState.DEBUG_UNLOCKED)
		{
			if (canAlwaysPlay == true)
			{
				locationState = LocationState.Unlocked;
			}
            else if (rcObjectMgr.playerSettings.reachedLevels.Contains(locationName))
            {
                locationState = LocationState.Unlocked;
            }
            else
            {
                locationState = LocationState.Locked;
            }
		}
		
		if (pulseIcon != null)
		{
			if (iconHudButton.pressed == true)
			{
				pulseIcon.MakeBig();
			}
			else
			{
				pulseIcon.MakeNormal();
			}
		}
		
		switch(locationState)
		{
		case LocationState.Locked:
			if(iconHudButton)
			{
				if(iconHudButton.JustReleased && !rcObjectMgr.gameDaemon.LevelLoadInProgress)
				{
					rcObjectMgr.eventMgr.FireTap();
					
					mapScreen.ShowLockScreen();

					// Resets the button to normal after the lock screen is shown.
					iconHudButton.state = rcHudButton.ButtonState.kNormal;
				}
				
				iconHudButton.ForceGreyscale(true);
				
				if(LockedIcon)
				{
					LockedIcon.SetActive(true);
				}
			}
			break;
		case LocationState.Unlocked:
		case LocationState.DEBUG_UNLOCKED:
			if (iconHudButton)
			{
				iconHudButton.ForceGreyscale(false);

				if (iconHudButton.JustReleased && !rcObjectMgr.gameDaemon.LevelLoadInProgress)
				{
					rcObjectMgr.eventMgr.FireTap();
					rcObjectMgr.playerSettings.UnlockedNewLocations = false;
					// The combined count of affordable boosts, upgrades and clothing is stored
					// before PlaySelected is called.
					rcObjectMgr.playerSettings.AffordableItemsAtStart = rcObjectMgr.playerSettings.GetNumAffordableBoosts() + rcObjectMgr.playerSettings.GetNumAffordableUpgrades() + rcObjectMgr.playerSettings.GetNumAffordableClothing();
					mapScreen.PlaySelected(locationName, this);


				}
		
				if (LockedIcon)
				{
					LockedIcon.SetActive(false);
				}
			}
			break;
		}
		
		if (pulseIcon != null)
		{
			if (PulseIcon == true)
			{
				pulseIcon.PulseActive = true;
			}
			else
			{
				pulseIcon.PulseActive = false;
			}
		}
	}
}
