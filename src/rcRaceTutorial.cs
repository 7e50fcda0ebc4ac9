using UnityEngine;
using System.Collections;

/// <summary>
/// Three stages: a 6 second intro, a timed prompt to collect a speedup, then up to 20 seconds
/// waiting for a slowdown. Each stage can be skipped.
/// </summary>
public class rcRaceTutorial : rcTutorial {

    public GameObject screen01_catchYourFriend;
    public GameObject screen02_collectSpeedups;
    public GameObject screen03_dodgeSlowdowns;

    public rcRaceTutorial () {}

    // Use this for initialization
    protected override void StartVirtual()
    {
        base.StartVirtual();

        screen01_catchYourFriend.SetActive(false);
        screen02_collectSpeedups.SetActive(false);
        screen03_dodgeSlowdowns.SetActive(false);
    }

    // Update is called once per frame
    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();

    }

    /// <summary>
    /// Unlike the jump and bike tutorials, this one waits for the others instead of giving up.
    /// </summary>
    protected override IEnumerator DoTutorial()
    {
        // If other tutorials are running, wait for them to finish
        while (tutorialManager.IsDoingAnyTutorial())
            yield return null;


        tutorialInProgress = true;



        // Wait a frame before sending to see screen 
        yield return null;

        // Current stage and total stages. This is so that the tutorial player can go to particular stage
        int currentStage = 0;

        if (currentStage == 0)
        {
            screen01_catchYourFriend.SetActive(true);

            // Tell the player what to do and how long to do it
            rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RACE_START", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);

            // Show the message for 6 seconds or skip
            tutorialManager.Swiped = false;
            float timeStarted, timeMax;
            timeStarted = Time.time;
            timeMax = 6f;
            while ((Time.time - timeStarted < timeMax) && (skipTutorial == false))
                yield return null;

            screen01_catchYourFriend.SetActive(false);
            rcNotificationDisplay.PopNotification(new rcBaseNotification("TUT_RACE_START", string.Empty, 4.0f), false);

            currentStage++;

            // Wait a bit before showing the next screen
            yield return new WaitForSeconds(1f);
        }

        // A skip ends the tutorial without marking it completed, and the skip request is used up.
        if (skipTutorial == true)
        {
            skipTutorial = false;
            tutorialInProgress = false;
            yield break;
        }

        if (currentStage == 1)
        {
            // Tell the tutorial player to collect speedups
            screen02_collectSpeedups.SetActive(true);

            rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RACE_COLLECT_SPEEDUPS", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);

            // Show the message for 15 seconds, extended by 5 seconds after hitting a slowdown
            // This happens because during a slowdown you can see your opponent and so it doesn't make sense to tell the player to get a speed up
            tutorialManager.CollectedSpeedup = false;
            tutorialManager.HitSlowdown = false;
            float showspeeduptime = 15f;
            float timeStarted = Time.time;
            bool hitSlowdownDuring = false;
            // Each run of this loop hides the speedup message when a slowdown is hit, and the
            // first hit also adds 5 seconds to the wait.
            while ((tutorialManager.CollectedSpeedup == false) && (Time.time - timeStarted < showspeeduptime) && (skipTutorial == false))
            {
                if ((hitSlowdownDuring == false) && (tutorialManager.HitSlowdown == true))
                {
                    hitSlowdownDuring = true;
                    // Turn off the message on collecting speedups
                    screen02_collectSpeedups.SetActive(false);
                    rcNotificationDisplay.PopNotification(new rcBaseNotification("TUT_RACE_COLLECT_SPEEDUPS", string.Empty, 4.0f), false);
                    // Show the message on dodging slowdowns
                    screen03_dodgeSlowdowns.SetActive(true);
                    // Tell the tutorial player that we hit a slowdown
                    rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RACE_DODGE_SLOWDOWNS", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);
                    // The whole 5 second wait counts toward the time limit, because timeStarted is
                    // not moved. After the extra 5 seconds the speedup message gets 15 seconds in
                    // total.
                    yield return new WaitForSeconds(5f);
                    // Turn off the message on dodging slowdowns
                    screen03_dodgeSlowdowns.SetActive(false);
                    // Tell the tutorial player to collect speedups
                    screen02_collectSpeedups.SetActive(true);
                    rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RACE_COLLECT_SPEEDUPS", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);
                    // Extend the speed up wat period
                    tutorialManager.CollectedSpeedup = false;
                    showspeeduptime += 5f;
                }
                yield return null;
            }
            // Turn off the message on collecting speedups
            screen02_collectSpeedups.SetActive(false);
            rcNotificationDisplay.PopNotification(new rcBaseNotification("TUT_RACE_COLLECT_SPEEDUPS", string.Empty, 4.0f), false);


            currentStage++;

            // If the player collected a speedup, then show the you did it message
            if (tutorialManager.CollectedSpeedup == true)
            {
                yield return StartCoroutine(ShowWellDoneScreen(null));
            }

            yield return new WaitForSeconds(1f);

        }

        // A skip ends the tutorial without marking it completed, and the skip request is used up.
        if (skipTutorial == true)
        {
            skipTutorial = false;
            tutorialInProgress = false;
            yield break;
        }

        // The tutorial counts as completed even if no slowdown was hit within 20 seconds.
        if (currentStage == 2)
        {
            // Wait 20 seconds for a slowdown
            tutorialManager.HitSlowdown = false;
            float timeStarted = Time.time;
            while ((tutorialManager.HitSlowdown == false) && (Time.time - timeStarted < 20f) && (skipTutorial == false))
            {
                yield return null;
            }
            // If the jockey has hit a slow down then show the message
            if (tutorialManager.HitSlowdown == true)
            {

                // Turn on the message on dodging slowdowns
                screen03_dodgeSlowdowns.SetActive(true);

                // Tell the tutorial player that we hit a slowdown
                rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_RACE_DODGE_SLOWDOWNS", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);
                timeStarted = Time.time;
                // This 5 second message cannot be skipped.
                while (Time.time - timeStarted < 5f)
                {
                    yield return null;
                }
                // Turn off the message on dodging slowdowns
                screen03_dodgeSlowdowns.SetActive(false);
                rcNotificationDisplay.PopNotification(new rcBaseNotification("TUT_RACE_DODGE_SLOWDOWNS", string.Empty, 4.0f), false);
            }

        }

        // The tutorial is now complete
        rcObjectMgr.playerSettings.RaceTutorialCompleted = true;

        tutorialInProgress = false;

    }

}
