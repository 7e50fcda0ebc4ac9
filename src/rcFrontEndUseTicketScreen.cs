/*
 * Lets the player spend a ticket to pick one of the levels they have reached. Activation pauses
 * time and shows only the buttons whose trimmed names appear in the reached levels. Releasing a
 * button with a ticket available spends it and stores that level for a single read through
 * SelectedLevel. With no tickets, it hides this screen and opens the shop on its boosts section
 * while staying paused.
 */
using UnityEngine;
using System.Collections.Generic;

public class rcFrontEndUseTicketScreen : rcFrontEndScreen {

    public rcFrontEndOnStart frontEndController;
    public GameObject locationButtonRoot;
    public GameObject buttonPrefab;

    public rcFrontEndShopScreen shopLink;
    
    public rcHudButton backButton;

    Dictionary<string, rcHudButton> buttonMapping = new Dictionary<string, rcHudButton>();

    bool dbg_unlockAll = false;

    public TextMesh snowflakesDisplay;
    
    string selectedLevel;
    /// <summary>
    /// Reading returns the stored level and clears it, so any later read gets an empty string until
    /// another button is used.
    /// </summary>
    public string SelectedLevel
    {
        get
        {
            string str = selectedLevel;
            selectedLevel = string.Empty;
            return str;
        }
    }

    protected override void AwakeVirtual()
    {
        base.AwakeVirtual();
    }

    protected override void StartVirtual()
    {
        base.StartVirtual();

        rcHudButton[] buttons = locationButtonRoot.GetComponentsInChildren<rcHudButton>();

        foreach (var b in buttons)
        {
            // Dictionary.Add throws if two trimmed names match, and Substring throws for a name
            // shorter than six characters.
            string nameWithoutColons = b.name.Substring(0, b.name.Length - 6); //Remove "Column" from the end of the string

            buttonMapping.Add(nameWithoutColons, b);
        }
    }

    protected override void UpdateVirtual()
    {
        // No input is handled and the counter text is not refreshed until player settings have
        // finished loading.
        if (!rcObjectMgr.playerSettings.FinishedLoading)
        {
            return;
        }

        if (backButton.Released)
        {
            rcObjectMgr.eventMgr.FireTap();
            frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.PRE_PLAY);
        }

                
        foreach (KeyValuePair<string, rcHudButton> kvp in buttonMapping)
        {
            if(kvp.Value.Released)
            {
                rcObjectMgr.eventMgr.FireTap();
                if(rcObjectMgr.playerSettings.TicketCount > 0)
                {
                    rcObjectMgr.playerSettings.TicketCount--;
                    selectedLevel = kvp.Key;
                    // Leaves the loop so only one level is chosen and one ticket spent per update.
                    break;
                }
                else
                {  
                    shopLink.prePauseActiveObjects.Clear();
                    shopLink.prePauseActiveObjects.Add(this.gameObject);

                    frontEndController.menuFrontend.gameObject.SetActive(true);
                    
                    // OnExit sets the time scale back to 1, so the pause below must come after it
                    // for the shop to open paused.
                    OnExit ();
                    gameObject.SetActive(false);                    

                    Time.timeScale = 0.0f; // Pause the time here otherwise we get the "hitch" effect from the end of the level / mainmenu                  

                    shopLink.initialSubShop = rcFrontEndShopScreen.SubShops.BOOSTS;
                    shopLink.stayPaused = true;
                    frontEndController.menuFrontend.ChangeScreen(rcFrontEndBase.SCREEN.SHOP);                    
                }
            }
        }
        snowflakesDisplay.text = "Snowflakes: " + rcObjectMgr.playerSettings.TotalSnowflakeCount.ToString() + "\n Tickets: " + rcObjectMgr.playerSettings.TicketCount.ToString();
    }

    public override void OnActivate(bool firstScreen)
    {
        Time.timeScale = 0.0f; // Pause the time here otherwise we get the "hitch" effect from the end of the level / mainmenu

        selectedLevel = string.Empty;

        foreach (rcHudButton b in buttonMapping.Values)
        {
            b.gameObject.SetActive(false);
        }

        // Level names with no matching button are skipped.
        foreach (string str in rcObjectMgr.playerSettings.reachedLevels)
        {
            if(buttonMapping.ContainsKey(str))
            {
                buttonMapping[str].gameObject.SetActive(true);
            }
        }
        
        if(dbg_unlockAll)
        {
            foreach (string str in buttonMapping.Keys)
            {
                buttonMapping[str].gameObject.SetActive(true);                
            }
        }    
    }

    public override void OnExit()
    {
        Time.timeScale = 1.0f; // Restart time      
    }
}
