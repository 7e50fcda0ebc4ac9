/*
 * Runs the snowdog tutorial as a single stage. It shows a prompt for up to ten seconds, then, if
 * the tutorial manager reports a snowdog collection, plays a success sound and shows a follow-up
 * message for five seconds.
 */
using UnityEngine;
using System.Collections;

public class rcSnowdogTutorial : rcTutorial
{
    public GameObject screen01_collectSnowdogMessage;
    public GameObject screen02_collectedSnowdogMessage;
    
    // Use this for initialization
    protected override void StartVirtual()
    {
        base.StartVirtual();
        screen01_collectSnowdogMessage.SetActive(false);
        screen02_collectedSnowdogMessage.SetActive(false);
    }
    
    // Update is called once per frame
    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();
    }

    protected override IEnumerator DoTutorial()
    {
        // Unlike the other tutorials, this one does not wait for a running tutorial to finish: it
        // drops this attempt and leaves tutorialInProgress unset.
        if (tutorialManager.IsDoingAnyTutorial())
            yield break;

        rcLogger.LogWarning("Start Snowdog Tutorial");

        tutorialInProgress = true;
        yield return null;

        int currentStage = 0;

        if (currentStage == 0)
        {
            screen01_collectSnowdogMessage.SetActive(true);
            rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_COLLECT_SNOWDOG", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);

            float timeStarted = Time.time;
            // Cleared before waiting, so only a collection made during this prompt counts.
            tutorialManager.SnowdogCollection = false;
            while (!tutorialManager.SnowdogCollection && Time.time - timeStarted < 10 && !skipTutorial)
                yield return null;

            screen01_collectSnowdogMessage.SetActive(false);
            currentStage++;

            if (tutorialManager.SnowdogCollection)
            {
                yield return new WaitForSeconds(0.5f);
                // The completed flag is set only after a collection, so a timeout or skip leaves
                // it clear and StartSnowdogTutorial can run the tutorial again later.
                rcObjectMgr.playerSettings.SnowdogTutorialCompleted = true;

                rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Success_Small_2", rcAction.AudioType.SFX, true);

                timeStarted = Time.time;
                screen02_collectedSnowdogMessage.SetActive(true);
                rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_SNOWDOG_COLLECTED", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);
                while (Time.time - timeStarted < 5 && !skipTutorial)
                    yield return null;

                screen02_collectedSnowdogMessage.SetActive(false);
            }

            yield return new WaitForSeconds(1f);
        }

        tutorialInProgress = false;
    }
}
