/*
 * Runs the presents mini game on top of the shared low-level controller. GetReady picks how many
 * presents a run uses from the difficulty. ManualStart shows the presents HUD and pauses the game
 * timer, and ManualEnd hides the HUD and resumes the timer. Presents report themselves through
 * RegisterPresent, which keeps them in a list ordered by z and turns the highest-z one into a big
 * gold present once enough have registered. PresentCollected plays notes, updates the HUD and, on
 * the big present, pays out snowflakes. ManualUpdate drops presents the player has passed and sets
 * placedAllSections, which HasFinished reports.
 */
#pragma warning disable 0219

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// The controller for the presents mini game.
/// </summary>
public class rcLevelControllerPresents : rcLevelControllerLowLevel
{
    public GameObject playerSnowman;

    public int maxDuration;

    private int presentsPerMiniDuration;
    private int realPresentsPerMiniDuration;

    public int presentsPerSection = 10;
    private int presentsPlaced = 0;
    private int presentsCollected = 0;
    private int nextNoteIndex;
    /// <summary>
    /// Pickup note numbers, 30 entries. nextNoteIndex walks through them and wraps to 0, so the
    /// 31st pickup plays the first note again.
    /// </summary>
    private int[] noteOrder = new int[] { 1, 2, 3, 4,
                                          2, 3, 4, 5,
                                          3, 4, 5, 6,
                                          4, 5, 6, 7,
                                          6, 5, 7, 6,
                                          5, 4, 6, 5,
                                          4, 3, 5, 4,
                                          3, 2 };
    private bool placedAllSections = false;
    private int numPresentsPlaced = 0;
    private int numPresentsCollected = 0;

	private int presentsRemoved = 0;

    private bool snowflakesAwarded;
    private int numMiniTrails = 1;

    /// <summary>
    /// Presents keyed by world z, so the sorted values run from lowest z to highest z. Two presents
    /// at the same z would make Add throw.
    /// </summary>
    private SortedDictionary<float, rcPresent> presentList = new SortedDictionary<float, rcPresent>();

    private static rcLevelControllerPresents s_Instance = null;

    /// <summary>
    /// Gets the level controller singleton.
    /// </summary>
    /// <returns>The level controller presents singleton.</returns>
    public static rcLevelControllerPresents GetInstance()
    {
        return s_Instance;  
    }

    //Cache our singleton (the base class does most of the work)
    protected override void AwakeVirtual()
    {
        s_Instance = this;
    }

    //General start
    protected override void StartVirtual()
    {     
        base.StartVirtual();
        presentList = new SortedDictionary<float, rcPresent>();
    }

    public override bool CanUseSection(string sectionName)
    {
        // presents can only use non sound sections
        return !sectionName.Contains("ound");
    }
    public override bool NeedsTutorialsLoaded()
    {
        return !rcObjectMgr.playerSettings.PresentsTutorialCompleted;
    }

    public static void ClearInstance()
    {
        s_Instance = null;
    }

    private void ResetTrialInfo()
    {
        placedAllSections = false;
        presentsPlaced = 0;
        presentList.Clear();
        numPresentsPlaced = 0;
        numPresentsCollected = 0;
        realPresentsPerMiniDuration = presentsPerMiniDuration;
    }

    public override void PrepareLevel(rcSplineFollower player)
    {
        // reset present trial info.
        presentsCollected = 0;
        nextNoteIndex = 0;
		presentsRemoved = 0;
        placedAllSections = false;
        snowflakesAwarded = false;
    }

    /// <summary>
    /// Difficulty actually used for this run. GetReady sets it, and the big-present payout
    /// multiplies by it.
    /// </summary>
    int setUpForDiffculty = 1;
    // used to setup how many presents you need to pick up depending upon difficulty
    public override void GetReady(int difficultyLevel)
    {
        goldPresentList.Clear();

        setUpForDiffculty = difficultyLevel;

        //if this is the player's first presents run then it should be easier
        if (rcObjectMgr.playerSettings.TotalPresentPickupDone == 0)
        {
            // For example, difficulty 4 becomes 2 and difficulty 2 is held at 1, giving 21 or 16
            // presents.
            setUpForDiffculty = Mathf.Clamp(difficultyLevel - 2, 1, 5);
        }

        // Each level adds five presents, from 16 at level 1 to 46 at level 7. A value outside 1 to
        // 7 leaves presentsPerMiniDuration at whatever it held before.
        switch (setUpForDiffculty)
        {
            case 1:
                presentsPerMiniDuration = 16;
                break;

            case 2:
                presentsPerMiniDuration = 21;
                break;

            case 3:
                presentsPerMiniDuration = 26;
                break;

            case 4:
                presentsPerMiniDuration = 31;
                break;

            case 5:
                presentsPerMiniDuration = 36;
                break;

            case 6:
                presentsPerMiniDuration = 41;
                break;

            case 7:
                presentsPerMiniDuration = 46;
                break;
        }

        // Must run after the switch, because it copies presentsPerMiniDuration into
        // realPresentsPerMiniDuration.
        ResetTrialInfo();

        // The delay falls linearly with the main controller's difficulty: 7 s at level 1, 4 s at
        // level 4, 1 s at level 7. ShowNotification is called by name, so renaming it breaks this
        // call.
        var delay = 7f - 6f * ((mainController.DifficultyLevel - 1) / 6f);

        //show notification
        Invoke("ShowNotification",delay);
    }

    public override void ManualStart(rcSplineFollower player, int levelDurationSecs)
    {
        playerSnowman = player.gameObject;

        // The base receives maxDuration, not levelDurationSecs.
        base.ManualStart(player, maxDuration);
        
        hudController.presentsDisplay.gameObject.SetActive(true);

        ClearPresentsHud();

        rcObjectMgr.snowmanTutorialManager.StartPresentsTutorial();

        player.GetComponentInChildren<rcPlayerDragger>().SetNewMovementBounds(new Vector2(3f,2f),15f);
        rcCameraController.GetInstance().cameraFocusAmount = 0f;

        // The game timer stays paused for the whole presents run. ManualEnd sets timerStarted back
        // and resumes it.
        timerStarted = false;
        mainController.GameTimer.PauseTimer();
    }

    public void ShowNotification()
    {
        rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_COLLECT_PRESENTS", string.Empty, 4f), rcNotificationDisplay.NotificationBehaviour.None);
    }

    public override void ManualUpdate(rcSplineFollower player)
    {
        base.ManualUpdate(player);

        if (playerSnowman == null)
        {
            return;
        }

        // remove presents behind the player
        if (!snowflakesAwarded)
        {
            // Only the lowest-z present is checked each frame, so at most one passed present
            // leaves the list per update.
            if(presentList.Count >0)
            {
                // remove top present - it will be first in the list as the dictionary is sorted
                rcPresent presentToRemove = presentList.Values.First();

                // A present counts as passed once the player is more than 3 units beyond it in z.
                if (playerSnowman.transform.position.z > presentToRemove.transform.position.z + 3f)
                {
                    presentList.Remove(presentToRemove.transform.position.z);
                    presentsRemoved++;

                    if (presentList.Count == 0)
                    {
                        // Called by name after one second, once the last tracked present has been
                        // passed.
                        Invoke("ClearPresentsHud", 1f);
                    }
                }
            }
        }

        if (!placedAllSections)
        {
            // Ends placement once the placed count reaches presentsPerMiniDuration times
            // numMiniTrails, or at once when debugSkip is set. RegisterPresent also sets the flag
            // when it creates the big present.
            if (presentsPlaced >= presentsPerMiniDuration * numMiniTrails || debugSkip)
            {
                placedAllSections = true;
            }
        }
    }

    public void ClearPresentsHud()
    {
        // The HUD total is one less than the run size, because one placed present is swapped for
        // the big present, which the HUD does not count.
        hudController.presentsDisplay.SetPresentsNumber(0, realPresentsPerMiniDuration - 1);
    }

    public override void ManualEnd(rcSplineFollower player)
    {
        rcLogger.Log("Finished presents run, collected " + presentsCollected.ToString() + " of " + presentsPlaced.ToString(), rcLogger.LogFilters.all);
        // Send Present Score to Kissmetrics
        rcKISSMetrics.SendEventWithParams("Present Score", "Present Score", presentsCollected.ToString());

        hudController.presentsDisplay.gameObject.SetActive(false);
        // Raising this counter on every run end means GetReady stops applying its first-run easing
        // next time.
        rcObjectMgr.playerSettings.TotalPresentPickupDone++;

        timerStarted = true;
        mainController.GameTimer.playTimer();
    }

    private IEnumerator DestroyGoldPresents()
    {
        foreach (GameObject goldPresent in goldPresentList)
        {
            mainController.objectCreater.ReturnObject(goldPresent);
            yield return null;
        }

        goldPresentList.Clear();
        yield return null;
    }

    public bool RegisterPresent(rcPresent present)
    {
        presentsPlaced++;
        // The present is keyed by its current z, so it must already be positioned when it
        // registers.
        presentList.Add(present.transform.position.z, present);

        numPresentsPlaced++;

        // With 16 presents, the 16th registration replaces whichever present in the list has the
        // highest z with the big present.
        if (numPresentsPlaced == realPresentsPerMiniDuration)
        {
            //create big present after the last normal present
            rcPresent lastPres = presentList.Values.Last();

            var matchedPres = mainController.objectCreater.GetObjectFromPrefab(mainController.collectablePrefabs.endPresentPrefabs[0]);

            goldPresentList.Add(matchedPres);

            rcPresent bigPresGood = matchedPres.GetComponent<rcPresent>();

            bigPresGood.transform.position = lastPres.transform.position;
            bigPresGood.Initialise();

            bigPresGood.transform.localScale = lastPres.transform.localScale;
            bigPresGood.isBig = true;

            // parent
            bigPresGood.transform.parent = lastPres.transform.parent;

            // The old entry must be removed before the big present is added, since both use the
            // same z key.
            presentList.Remove(lastPres.transform.position.z);
            presentList.Add(bigPresGood.transform.position.z, bigPresGood);
            
            lastPres.gameObject.SetActive(false);
            rcShadowController.S_AddPresent(matchedPres);

            // stop adding any more presents
            placedAllSections = true;
        }
        else if (placedAllSections)
        {
            // Presents that register after placement has ended are still counted but are hidden.
            present.gameObject.SetActive(false);
        }

        return true;
    }


    private List<GameObject> goldPresentList = new List<GameObject>();

    /// <summary>
    /// Presents the collected by the player
    /// </summary>
    /// <returns>The collected.</returns>
    /// <param name="collectedPresent">Collected present.</param>
    public void PresentCollected(rcPresent collectedPresent)
    {
        int targetNote = noteOrder[nextNoteIndex];

        // add points
        presentsCollected++;
        
        //play the note or the end jingle
        if(numPresentsCollected >= realPresentsPerMiniDuration - 5)
        {
            // numPresentsCollected has not yet been raised for this pickup. With 16 presents the
            // finish sounds start when 11 are already collected: 6 - (16 - 11) = 1, rising to 5
            // when 15 are collected; the clamp keeps it within 1 to 5.
            int missingPresents = 6 - (realPresentsPerMiniDuration - numPresentsCollected);
            missingPresents = Mathf.Clamp(missingPresents, 1, 5);

            rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Preset_Finish_" + missingPresents, rcAction.AudioType.SFX, true);
        }
        else
        {
            rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Preset_Pickup_" + targetNote, rcAction.AudioType.SFX, true);
        }

        nextNoteIndex++;
        if (nextNoteIndex >= noteOrder.Length)
        {
            nextNoteIndex = 0;
        }

        if (collectedPresent.isBig)
        {
            int snowflakesAward = 0;

            // Only normal presents are counted here; the big present is never added to
            // numPresentsCollected.
            float presentsPercentage = (float)numPresentsCollected / (float)(realPresentsPerMiniDuration-1);

            // With 16 presents the ratio is out of 15: 15 of 15 pays difficulty × 20, 14 of 15
            // (0.93) pays × 10, and 13 or fewer pay × 5.
            if (presentsPercentage == 1)
            {
                snowflakesAward = setUpForDiffculty * 20;
            }
            else if(presentsPercentage>0.9f)
            {
                snowflakesAward = setUpForDiffculty * 10;
            }
            else
            {
                snowflakesAward = setUpForDiffculty * 5;
            }

            rcObjectMgr.playerSettings.PresentsSnowflakesEarnedThisTurn += snowflakesAward;

            mainController.SnowflakeAward(snowflakesAward, true,true);


            //check for final present
            bool won = true;
            // The run is won only when every normal present was collected before the big one.
            if ((realPresentsPerMiniDuration-1) > numPresentsCollected)
            {
                won = false;
            }

            hudController.presentsDisplay.SetPresentsNumber(numPresentsCollected, (realPresentsPerMiniDuration-1));
            rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Success_Small_2", rcAction.AudioType.SFX, true); 
            if (won)
            {
                var playerSettings = rcObjectMgr.playerSettings;

                playerSettings.TotalPresentPickupWins++;
                playerSettings.TotalPresentPickupDone++;

                if (mainController.currentLevelInfo.levelName.Contains("Arctic"))
                {
                    playerSettings.HasWonPresentsRunInArcticCircle = 1;
                }
                
            }
        }
        else
        {
            numPresentsCollected++;
            hudController.presentsDisplay.SetPresentsNumber(numPresentsCollected, (realPresentsPerMiniDuration - 1));
        }
    }

    public override bool HasFinished(rcSplineFollower player)
    {
        // Finished as soon as placement ends, not when the last present is collected or passed.
        return placedAllSections;
    }

    /// <summary>
    /// Returns whether the next zone should be attached behind the load area or next to it,
    ///  i.e. in the direction the player is travelling or the alternate direction
    /// </summary>
    /// <returns>true if player direction, false otherwise</returns>
    public override bool IsHigh()
    {
        return false;
    }
}
