/*
 * Once no other tutorial is running, shows one message screen and the notification named by
 * stringKey for four seconds, or until a skip is requested.
 */
using UnityEngine;
using System.Collections;

public class rcTimedTutorial : rcTutorial
{
	public GameObject screen01_message;
	public string stringKey;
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

	protected override IEnumerator DoTutorial()
    {
        // Wait till any other tutorial has finished
        while (tutorialManager.IsDoingAnyTutorial())
            yield return null;

        tutorialInProgress = true;
        yield return null;
		
		int currentStage = 0;
						
		// The condition holds on every run because currentStage starts at zero. The skip flag is
		// cleared after the message, so a skip only shortens the message and does not end the run
		// early.
		if(currentStage == 0 || skipTutorial)
		{
            screen01_message.SetActive(true);
            rcNotificationDisplay.PushNotification(new rcBaseNotification(stringKey, string.Empty, 4.0f), rcNotificationDisplay.NotificationBehaviour.None);
			
			 float timeStarted = Time.time;
            while (Time.time - timeStarted < 4 && !skipTutorial)
				yield return null;

            screen01_message.SetActive(false);
            rcNotificationDisplay.PopNotification(new rcBaseNotification(stringKey, string.Empty, 4.0f), false);

            skipTutorial = false;
			currentStage ++;
			
			yield return new WaitForSeconds(1f);
		}

        tutorialInProgress = false;

    }
}
