using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a jump prompt for up to 10 seconds. The tutorial counts as completed only if a jump is
/// collected.
/// </summary>
public class rcJumpTutorial : rcTutorial
{

    public GameObject screen01_message;

    public rcJumpTutorial()
    {

    }

    // Use this for initialization
    protected override void StartVirtual()
    {
        base.StartVirtual();
        screen01_message.SetActive(false);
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
        // Cannot show the jump tutorial if other tutorials are running
        if (tutorialManager.IsDoingAnyTutorial())
            yield break;

        // Tell all other tutorials that we are doing a tutorial
        tutorialInProgress = true;


        // Wait a frame before sending to see screen 
        yield return null;

        // Current stage and total stages. This is so that the tutorial player can go to particular stage
        int currentStage = 0;


        if (currentStage == 0)
        {
            screen01_message.SetActive(true);

            // Tell the player what to do and how long to do it
            rcNotificationDisplay.PushNotification(new rcBaseNotification("TUT_JUMP", string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);

            // Wait for success or 10 seconds to max
            float timeStarted, timeMax;
            timeStarted = Time.time;
            timeMax = 10f;

            // Clears the flag first, so an earlier jump does not count as success.
            tutorialManager.JumpCollection = false;

            while ((tutorialManager.JumpCollection == false) && (Time.time - timeStarted < timeMax) && skipTutorial == false)
                yield return null;

            screen01_message.SetActive(false);
            rcNotificationDisplay.PopNotification(new rcBaseNotification("TUT_JUMP", string.Empty, 4.0f), false);

            // The skip request is used up here so it does not carry over to a later tutorial.
            skipTutorial = false;

            currentStage++;

            // If the player collected a jump, then show the you did it message
            if (tutorialManager.JumpCollection == true)
            {
                rcObjectMgr.playerSettings.JumpTutorialCompleted = true;
                // Tell the player what to do and how long to do it
                yield return StartCoroutine(ShowWellDoneScreen(null));
            }

            yield return new WaitForSeconds(1f);

        }




        // This has to be reset on every exit path, or the other tutorials stay blocked.
        tutorialInProgress = false;

    }
}
