/*
 * Registers the front end's screens in the base class's screen table and picks the first screen
 * from how the scene is used. Start runs Prepare before the base start, so every screen is
 * registered by the time the base activates all of them. Prepare also caches scene objects and
 * managers that screens read through this controller's properties. Each update mirrors the
 * challenges screen's active state onto a separate challenges section object.
 */
using UnityEngine;

/// <summary>
/// rcFrontend - Keeps handler of all the screens in the ftonend and a reference to the
/// snowflakeDisplay
/// </summary>
public class rcFrontEnd : rcFrontEndBase
{
    public rcFrontEndScreen homeScreen;
    public rcFrontEndScreen mainMenuScreen;
    public rcFrontEndOptionsScreen optionsScreen;
    public rcFrontEndScreen resultsScreen;
    public GameObject challengesSection;
    public rcFrontEndScreen challengesScreen;
    public rcFrontEndScreen achievementsScreen;
    public rcFrontEndScreen friendsScreen;
    public rcFrontEndScreen creditsScreen;

    public rcFrontEndMapScreen mapScreen;
    public rcFrontEndStats statsScreen;

    public rcSnowflakeDisplay snowflakeDisplay;

    /// <summary>
    /// Set per scene; Prepare uses it to decide which screen, if any, is opened first.
    /// </summary>
    public FrontEndUse frontEndUse;
    bool startGameSelected;

    rcPlayerDragger playerDragger;
    rcSnowmanController snowmanController;
    rcTwitterManager twitterManager;
    rcAchievementManager achievementManager;
    rcChallengeManager challengeManager;

    public enum FrontEndUse
    {
        mainGame,
        shopScene,
        menuScene,
        resultsScreen
    }

    public bool StartGameSelected
    {
        get
        {
            return startGameSelected;
        }
        set
        {
            startGameSelected = value;
        }
    }

    /// <summary>
    /// Reads and writes the shared player settings rather than a field of this object.
    /// </summary>
    public string SelectedStartLocation
    {
        get
        {
            return rcObjectMgr.playerSettings.selectedStartLocation;
        }
        set
        {
            rcObjectMgr.playerSettings.selectedStartLocation = value;
        }
    }

    public rcPlayerDragger PlayerDragger
    {
        get
        {
            return playerDragger;
        }
    }

    public rcSnowmanController SnowmanController
    {
        get
        {
            return snowmanController;
        }
    }

    public rcTwitterManager TwitterManager
    {
        get
        {
            return twitterManager;
        }
    }

    public rcAchievementManager AchievementManager
    {
        get
        {
            return achievementManager;
        }
    }

    public rcChallengeManager ChallengeManager
    {
        get
        {
            return challengeManager;
        }
    }

    protected override void AwakeVirtual()
    {
        base.AwakeVirtual();
    }

    public override void Prepare()
    {
        playerDragger = rcObjectMgr.FindObjectOfType<rcPlayerDragger>();
        snowmanController = rcSnowmanController.GetInstance();
        twitterManager = rcObjectMgr.FindObjectOfType<rcTwitterManager>();

        snowflakeDisplay = rcObjectMgr.FindObjectOfType<rcSnowflakeDisplay>();

        // Dictionary.Add throws if a key is already present, so Prepare must run only once per
        // instance.
        screens.Add(SCREEN.HOME, homeScreen);
        screens.Add(SCREEN.MAIN_MENU, mainMenuScreen);
        screens.Add(SCREEN.OPTIONS, optionsScreen);
        screens.Add(SCREEN.RESULTS, resultsScreen);
        screens.Add(SCREEN.CHALLENGES, challengesScreen);
        screens.Add(SCREEN.ACHIEVEMENTS, achievementsScreen);
        screens.Add(SCREEN.FRIENDS, friendsScreen);
        screens.Add(SCREEN.MAP, mapScreen);
        screens.Add(SCREEN.STATS, statsScreen);
        screens.Add(SCREEN.CREDITS, creditsScreen);

        switch (frontEndUse)
        {
            // mainGame opens no screen here while the other cases each open one. Only
            // resultsScreen passes firstScreen as true, to the map screen.
            case FrontEndUse.mainGame:
                break;
            case FrontEndUse.menuScene:
                ChangeScreen(SCREEN.MAIN_MENU);
                break;
            case FrontEndUse.shopScene:
                // The shop scene shows the snowflake display with its ticket count and opens
                // whichever screen the player settings name.
                rcFrontEndMapScreen.GetInstance().ResultMap = false;
                snowflakeDisplay.Show(-1, 0);
                snowflakeDisplay.ShowTicketCount(true);
                Debug.LogWarning("FrontEndLoadInto: " + rcObjectMgr.playerSettings.FrontEndLoadInto);
                ChangeScreen(rcObjectMgr.playerSettings.FrontEndLoadInto);
                break;
            case FrontEndUse.resultsScreen:
                // The map screen's ResultMap flag is set before the map is activated, so its
                // activation sees the results mode.
                rcFrontEndMapScreen.GetInstance().ResultMap = true;
                ChangeScreen(SCREEN.MAP, true);
                break;
        }

        // The achievement manager is optional and stays null if no object of that name exists. The
        // challenge manager lookup has no such check and expects its object to be present.
        GameObject achievementManagerGO = GameObject.Find("AchievementManager");

        achievementManager = null;

        if (achievementManagerGO)
        {
            achievementManager = achievementManagerGO.GetComponent<rcAchievementManager>();
        }
        GameObject challengeManagerGO = GameObject.Find("ChallengeManager");
        challengeManager = challengeManagerGO.GetComponent<rcChallengeManager>();


        startGameSelected = false;
    }

    protected override void StartVirtual()
    {
        // Must come before base.StartVirtual, which activates every screen in the table; screens
        // added later would not be activated there.
        Prepare();
        base.StartVirtual();
    }


    protected override void UpdateVirtual()
    {
        // The section is toggled only when assigned. It follows the challenges screen every frame,
        // including while the base keeps all screens active during its first updates.
        if (challengesSection)
        {
            if (challengesScreen.gameObject.activeSelf == false)
            {
                challengesSection.SetActive(false);
            }
            else
            {
                challengesSection.SetActive(true);
            }
        }

        base.UpdateVirtual();
    }

    void OnDestroy()
    {
        // Drops the table's references to the screens when this front end is destroyed.
        screens.Clear();
    }



}
