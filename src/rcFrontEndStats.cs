/*
 * Builds the front-end stats screen. Each activation destroys the previous stat lines and
 * instantiates a fresh set under the "Scroller" child, stacking them downward from startY. Five
 * sections run in a fixed order; each adds lines with localised labels and values read from the
 * player settings, then leaves a gap. The first section's header line shows a weighted completion
 * percentage computed from the four lines below it. The scrolling selection is initialised on the
 * first update after a rebuild, and the back button returns to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class rcFrontEndStats : rcFrontEndScreen {

    public rcFrontEnd frontEndController;
    public rcHudButton backButton;

    public GameObject statLinePrefab;

    public float startY;
    public float lineSpacing;
    public float gap;

    bool initialised;
    /// <summary>
    /// Y offset of the next line to place. It is reset to startY on each rebuild, lowered by
    /// lineSpacing for each line and lowered by gap after each section.
    /// </summary>
    float currentY;

    List<GameObject> statsObjects;

    rcHudScrollingSelection scrollingSelection;
    int ingoreTicks;

    float xOffset = 0.035f;

    /// <summary>
    /// Cleared on each rebuild so the next update initialises the scroller once over the new lines.
    /// </summary>
    bool initScroller;

    protected override void AwakeVirtual()
    {
        base.AwakeVirtual();
    }

    protected override void StartVirtual()
    {
        base.StartVirtual();

        scrollingSelection = GetComponent<rcHudScrollingSelection>();
    }
    
    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();

        if (ingoreTicks > 0)
        {
            ingoreTicks--;
        }

        if (initialised && !initScroller)
        {
            initScroller = true;
            scrollingSelection.Initialise(true);
        }
        
        // A released back button fires the tap event and switches to the main menu screen.
        if (backButton.Released)
        {
            rcObjectMgr.eventMgr.FireTap();

            frontEndController.ChangeScreen(rcFrontEndBase.SCREEN.MAIN_MENU);
        }
    }

    public override void OnActivate(bool firstScreen)
    {
        Reinitialise();
        ingoreTicks = 1;
    }

    /// <summary>
    /// Destroys existing lines, rebuilds them and resets the scroller flag; OnActivate also ignores
    /// the next tick's input.
    /// </summary>
    public void Reinitialise()
    {
        // Lines from an earlier activation are destroyed first so a rebuild does not stack a
        // second set on top.
        if (initialised)
        {
            foreach (var i in statsObjects)
            {
                Destroy(i);
            }
            statsObjects.Clear();
            initialised = false;
        }

        statsObjects = new List<GameObject>();
        Transform scroller = transform.FindChild("Scroller");

        currentY = startY;

        ProgressSection(scroller);
        RecordsSection(scroller);
        SnowflakesSection(scroller);
        ExtrasSection(scroller);
        FriendsSection(scroller);

        initScroller = false;
        initialised = true;
    }

    private void CreateLine(Transform scroller, string textKey, string valueStr)
    {        
        // Each line is placed at the screen's position offset by xOffset and currentY, then
        // parented to the scroller. Unity keeps the world position when the parent changes, so
        // each line stays where it was placed and then moves with the scroller.
        GameObject go = (GameObject)Instantiate(statLinePrefab, transform.position + new Vector3(xOffset, currentY, 0.0f), Quaternion.identity);
        rcFrontEndStatsLine line = go.GetComponent<rcFrontEndStatsLine>();
        line.SetText(rcStringMgr.GetString(textKey));
        line.SetValue(valueStr);
        currentY -= lineSpacing;
        go.transform.parent = scroller;
        statsObjects.Add(go);
    }

    private void ProgressSection(Transform scroller)
    {
        float completion = 0.0f;
        // The header line is created without a value; SetValue is called at the end, once the four
        // ratios below it are known.
        GameObject go = (GameObject)Instantiate(statLinePrefab, transform.position + new Vector3(xOffset, currentY, 0.0f), Quaternion.identity);
        rcFrontEndStatsLine line = go.GetComponent<rcFrontEndStatsLine>();
        line.SetText(rcStringMgr.GetString("FE_STATS_GROUP_01_STAT_01"));
        currentY -= lineSpacing;
        go.transform.parent = scroller;
        statsObjects.Add(go);

        // % of levels complete - Weighting 60%
        int numLevelComplete = rcObjectMgr.playerSettings.TotalLevelReached + 1; 

        const int kExpectedTotalLevels = 14;       
        float levelRatio = (float)numLevelComplete / (float)kExpectedTotalLevels;      
        CreateLine(scroller, "FE_STATS_GROUP_01_STAT_02", numLevelComplete.ToString() + "/" + kExpectedTotalLevels);

        // % of achievements complete - Weighting 20%
        int numAchievementsComplete = frontEndController.AchievementManager.GetNbCompleteAchievements();
        int totalAchievements = frontEndController.AchievementManager.Achievements.Count;
        // With no achievements this divides 0 by 0 and gives NaN, which the check below turns into
        // 0%.
        float achievementRatio = (float)numAchievementsComplete / (float)totalAchievements;
        CreateLine(scroller, "FE_STATS_GROUP_01_STAT_03", numAchievementsComplete.ToString() + "/" + totalAchievements);
        
        // % of shop items complete - Weighting 15%
        int numShopItemsComplete = rcObjectMgr.playerSettings.GetNumBoughtItems() + 5;
        // Both counts have 5 added, so 3 bought of 10 items shows as 8/15 and scores 15 × 8/15 = 8
        // points.
        int totalShopItems = rcObjectMgr.playerSettings.GetNumClothItems() + 5;

        float shopItemsRatio = (float)numShopItemsComplete / (float)totalShopItems;
        CreateLine(scroller, "FE_STATS_GROUP_01_STAT_04", numShopItemsComplete.ToString() + "/" + totalShopItems);

        // % of upgrades bought - Weight 5%
        int numUpgadesBought = rcObjectMgr.playerSettings.GetUpgradesBought();
         float totalNumUpgrades = 9.0f;

        float upgradesRatio = (float)numUpgadesBought / totalNumUpgrades;
        CreateLine(scroller, "FE_STATS_GROUP_01_STAT_05", numUpgadesBought.ToString() + "/" + (int)totalNumUpgrades);

        // The weights add up to 100, so full ratios give 100%. Example: levels 0.5, achievements
        // 0.25, shop 8/15 and upgrades 3/9 give 30 + 5 + 8 + 1.67 = 44.67%.
        completion = levelRatio * 60.0f + achievementRatio * 20.0f + shopItemsRatio * 15.0f + upgradesRatio * 5.0f;

        if (float.IsNaN(completion))
        {
            completion = 0.0f;
        }
        line.SetValue(completion.ToString("0.00") + "%");
        currentY -= gap;
    }

    /// <summary>
    /// Formats a time in whole seconds as hh:mm:ss, dropping the fraction. For example, 3725.9
    /// becomes 3725, which is 1 h 2 min 5 s, shown as "01:02:05". From 100 hours up the text is
    /// clamped to "99:59:59".
    /// </summary>
    private string timeToString(float flightTime)
    {
		int i = (int)flightTime;
		int num = i % 60;
		int num2 = (i/60) % 60;
		int num3 = (i/60/60);

        if(num3 >= 100)
        {
            num = 59;
            num2  = 59;
            num3 = 99;
        }

        return num3.ToString("00") + ":" + num2.ToString("00") + ":" + num.ToString("00"); 
    }

    private void RecordsSection(Transform scroller)
    {
        CreateLine(scroller, "FE_STATS_GROUP_02_STAT_01", rcObjectMgr.playerSettings.TotalGamesPlayed.ToString());
        CreateLine(scroller, "FE_STATS_GROUP_02_STAT_02", timeToString(rcObjectMgr.playerSettings.TotalFlightTime));
        // The unit is appended with no space, giving text such as "12.3miles".
        CreateLine(scroller, "FE_STATS_GROUP_02_STAT_03", rcObjectMgr.playerSettings.TotalDistance.ToString("0.0") + "miles");
        CreateLine(scroller, "FE_STATS_GROUP_02_STAT_04", rcObjectMgr.playerSettings.BestDistance.ToString("0.0") + "miles");
        CreateLine(scroller, "FE_STATS_GROUP_02_STAT_05", rcObjectMgr.playerSettings.BestSnowflakesCollected.ToString());

        currentY -= gap;
    }

    private void SnowflakesSection(Transform scroller)
    {
        CreateLine(scroller, "FE_STATS_GROUP_03_STAT_01", rcObjectMgr.playerSettings.TotalSnowflakeCount.ToString());
        CreateLine(scroller, "FE_STATS_GROUP_03_STAT_02", rcObjectMgr.playerSettings.TotalSnowflakesCumulated.ToString());
        CreateLine(scroller, "FE_STATS_GROUP_03_STAT_03", rcObjectMgr.playerSettings.TotalSnowflakesSpent.ToString());
        CreateLine(scroller, "FE_STATS_GROUP_03_STAT_04", rcObjectMgr.playerSettings.TotalSnowflakesEverCollected.ToString());
        CreateLine(scroller, "FE_STATS_GROUP_03_STAT_05", rcObjectMgr.playerSettings.TotalSnowflakesEverTapped.ToString());
        CreateLine(scroller, "FE_STATS_GROUP_03_STAT_06", rcObjectMgr.playerSettings.TotalSnowflakesBonus.ToString());

        currentY -= gap;
    }

    private void ExtrasSection(Transform scroller)
    {
        CreateLine(scroller, "FE_STATS_GROUP_04_STAT_01", rcObjectMgr.playerSettings.TotalCompletedChallenges.ToString());
        CreateLine(scroller, "FE_STATS_GROUP_04_STAT_02", rcObjectMgr.playerSettings.TotalRaceWins.ToString());
        CreateLine(scroller, "FE_STATS_GROUP_04_STAT_03", rcObjectMgr.playerSettings.TotalCheckpointCourseWins.ToString());
        CreateLine(scroller, "FE_STATS_GROUP_04_STAT_04", rcObjectMgr.playerSettings.TotalPresentPickupWins.ToString());
        CreateLine(scroller, "FE_STATS_GROUP_04_STAT_05", rcObjectMgr.playerSettings.TotalSnowdogTriggered.ToString());
        CreateLine(scroller, "FE_STATS_GROUP_04_STAT_06", rcObjectMgr.playerSettings.TotalMotorbikeTriggered.ToString());
        CreateLine(scroller, "FE_STATS_GROUP_04_STAT_07", rcObjectMgr.playerSettings.TotalGoldenSnowflakeCollected.ToString());

        currentY -= gap;
    }

    private void FriendsSection(Transform scroller)
    {
        CreateLine(scroller, "FE_STATS_GROUP_05_STAT_01", rcObjectMgr.playerSettings.TotalTwitterCardSent.ToString());
        CreateLine(scroller, "FE_STATS_GROUP_05_STAT_02", rcObjectMgr.playerSettings.TotalFacebookGiftsSent.ToString());
        // Shows how many entries the accepted-gifts collection holds.
        CreateLine(scroller, "FE_STATS_GROUP_05_STAT_03", rcObjectMgr.playerSettings.GiftsAccepted.Count.ToString());

        currentY -= gap;
    }
}
