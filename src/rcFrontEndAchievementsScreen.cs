/*
 * Lists each achievement from the front end's achievement manager as a row in a scrolling list,
 * and offers back navigation and the platform's achievements view. Rows are created once, on the
 * first activation that finds a manager, stacked downward by gap and parented under the scroller.
 * Every activation then re-reads each achievement's completion and updates its row. Rows are
 * matched to achievements by list index, so both lists must keep the same order and count.
 */
using UnityEngine;
using System.Collections.Generic;

public class rcFrontEndAchievementsScreen : rcFrontEndScreen
{
    public rcFrontEnd frontEndController;
    public rcHudButton backButton;
    public ChallengeIconManager ChallengeIconManager;
    public rcHudButton gameServicesButton;


    public GameObject achievementPrefab;
    public float startY;
    public float gap;

    /// <summary>
    /// Set only after the rows are built, so an activation without an achievement manager leaves
    /// the build to a later activation.
    /// </summary>
    bool bInit = false;

    rcHudScrollingSelection scrollingSelection;

    List<GameObject> createdAchievements = new List<GameObject>();



    protected override void AwakeVirtual()
    {
        base.AwakeVirtual();
    }

    protected override void StartVirtual()
    {
        base.StartVirtual();

        // Fetched here, so the first activation that builds rows must come after Start.
        scrollingSelection = GetComponent<rcHudScrollingSelection>();
    }

    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();

        if (backButton.Released)
        {
            frontEndController.ChangeScreen(rcFrontEnd.SCREEN.MAIN_MENU);
        }

        // The services button is read only while the player is logged in; otherwise taps on it do
        // nothing.
        if (rcObjectMgr.gameServicesManager.GameServicesManager.IsLoggedIn == true)
        {
            if (gameServicesButton.JustReleased == true)
            {
                rcObjectMgr.eventMgr.FireTap();
                rcObjectMgr.gameServicesManager.GameServicesManager.ShowAchievements();
            }
        }

    }

    public override void OnActivate(bool firstScreen)
    {
        if (!bInit)
        {
            // Each row sits gap below the previous one; with startY 0 and gap 0.5, the third row
            // is at -1.
            float y = startY;
            if (frontEndController.AchievementManager != null)
            {
                foreach (rcBaseChallenge challenge in frontEndController.AchievementManager.Achievements)
                {
                    GameObject newObj = (GameObject)Instantiate(achievementPrefab, transform.position + new Vector3(0, y, 0), Quaternion.identity);

                    rcFrontEndAchievementsItem challengeInfo = newObj.GetComponent<rcFrontEndAchievementsItem>();
                    // The row takes the icon object stored in the dictionary itself, with no copy
                    // made, and the code below reparents that object into the row.
                    challengeInfo.AchievementIcon = ChallengeIconManager.ChallengeIconDictionary[challenge.iconType];

                    challengeInfo.boughtNameText.SetText(challenge.Title);
                    challengeInfo.nameText.SetText(challenge.Title);
                    challengeInfo.boughtSubTitleText.SetText(challenge.Description);
                    challengeInfo.subTitleText.SetText(challenge.Description);
                    // The cost label is blanked, so achievement rows show no price.
                    challengeInfo.costText.SetText(string.Empty);

                    if (challenge.IsComplete() == true)
                    {
                        // A completed achievement's icon goes in the row's icon slot, otherwise
                        // under the padlock. The zero local position below then centres it on that
                        // parent.
                        challengeInfo.AchievementIcon.transform.parent = challengeInfo.Icon;
                    }
                    else
                    {
                        challengeInfo.AchievementIcon.transform.parent = challengeInfo.PadlockIcon.transform;
                    }
                    challengeInfo.AchievementIcon.transform.localPosition = Vector3.zero;

                    challengeInfo.AchievementIcon.gameObject.SetActive(true);

                    if (challenge.iconType != rcChallengeManager.IconType.NONE)
                    {
                        challengeInfo.SetIcon(challenge.iconType, challenge.largeIcon);
                    }

                    newObj.transform.parent = hudScroller.scroller.transform;
                    createdAchievements.Add(newObj);

                    y -= gap;
                }

                // The scrolling selection is initialised once, after all rows exist.
                scrollingSelection.Initialise(true);
                bInit = true;
            }

            Debug.LogWarning("achievements inited");
        }


        // refresh every time screen becomes active
        if (frontEndController.AchievementManager != null)
        {
            for (int i = 0; i < frontEndController.AchievementManager.Achievements.Count; i++)
            {
                rcBaseChallenge achievement = frontEndController.AchievementManager.Achievements[i];
                rcLogger.Log("createdAchievements=" + createdAchievements.Count);
                // Indexing the created rows by i assumes the manager's list has not grown or been
                // reordered since the rows were built.
                GameObject chl = createdAchievements[i];
                rcFrontEndAchievementsItem challengeInfo = chl.GetComponent<rcFrontEndAchievementsItem>();

                // Completion can change between visits, so the bought state and icon placement are
                // recomputed on every activation.
                challengeInfo.SetBought(achievement.IsComplete());

                if (achievement.IsComplete() == true)
                {
                    challengeInfo.AchievementIcon.transform.parent = challengeInfo.Icon;
                }
                else
                {
                    challengeInfo.AchievementIcon.transform.parent = challengeInfo.PadlockIcon.transform;
                }
                challengeInfo.AchievementIcon.transform.localPosition = Vector3.zero;


                challengeInfo.AchievementIcon.gameObject.SetActive(true);

                if (achievement.iconType != rcChallengeManager.IconType.NONE)
                {
                    challengeInfo.SetIcon(achievement.iconType, achievement.largeIcon);
                }

            }
        }
    }
}
