using UnityEngine;
using System.Collections;

/// <summary>
/// Asks the player to collect a bike within 10 seconds; on success it shows a confirmation for up
/// to 5 seconds.
/// </summary>
public class rcMotorbikeTutorial : rcTutorial
{
    public GameObject screen01_collectBikeMessage;
    public GameObject screen02_collectedBikeMessage;

    public rcMotorbikeTutorial()
    {

    }

    // Use this for initialization
    protected override void StartVirtual()
    {
        base.StartVirtual();

        screen01_collectBikeMessage.SetActive(false);
        screen02_collectedBikeMessage.SetActive(false);
    }

    // Update is called once per frame
    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();

    }

    /// <summary>
    /// This tutorial is dropped rather than queued if another one is already running.
    /// </summary>
    protected override IEnumerator DoTutorial()
    {
        // Cannot show the Motorbike tutorial if other tutorials are running
        if (tutorialManager.IsDoingAnyTutorial())
            yield break;

        rcLogger.LogWarning("Start Motorbike Tutorial", rcLogger.LogFilters.all);

        // Tell all other tutorials that we are doing a tutorial
        tutorialInProgress = true;


        // Wait a frame before sending to see screen 
        yield return null;

        // Current stage and total stages. This is so that the tutorial player can go to particular stage
        int currentStage = 0;

        if (currentStage == 0)
        {
            screen01_collectBikeMessage.SetActive(true);

            // Tell the player what to do and how long to do it
            rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_COLLECT_BIKE", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);

            // Wait for success or 10 seconds to max
            float timeStarted, timeMax;
            timeStarted = Time.time;
            timeMax = 10f;

            // Clears the flag first, so an earlier collection does not count as success.
            tutorialManager.BikeCollection = false;

            // Skipping does not end this first wait; only the 10 second timeout or a collection
            // does.
            while ((tutorialManager.BikeCollection == false) && (Time.time - timeStarted < timeMax))
                yield return null;

            screen01_collectBikeMessage.SetActive(false);
            rcNotificationDisplay.PopNotification(new rcBaseNotification("TUT_COLLECT_BIKE", string.Empty, 4.0f), false);

            currentStage++;

            if (tutorialManager.BikeCollection == true)
            {
                //wait half a second before showing the success to give the swipe animation time to play out
                yield return new WaitForSeconds(0.5f); 
                rcObjectMgr.playerSettings.MotorbikeTutorialCompleted = true;
                rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Success_Small_2", rcAction.AudioType.SFX);
                // The timer is restarted for the confirmation screen, which stays up for 5 seconds
                // unless skipped.
                timeStarted = Time.time;
                timeMax = 5f;

                // Tell the tutorial player that we collected the Motorbike
                screen02_collectedBikeMessage.SetActive(true);

                // Tell the tutorial player that we collected the Motorbike
                rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_BIKE_COLLECTED", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);

                // Wait for 5 seconds or skip
                while ((Time.time - timeStarted < timeMax) && (skipTutorial == false))
                    yield return null;

                screen02_collectedBikeMessage.SetActive(false);
                rcNotificationDisplay.PopNotification(new rcBaseNotification("TUT_BIKE_COLLECTED", string.Empty, 4.0f), false);

            }

            yield return new WaitForSeconds(1f);

        }
 
        // This has to be reset on every exit path, or the other tutorials stay blocked.
        tutorialInProgress = false;

    }
}
