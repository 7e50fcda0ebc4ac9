/*
 * Base for each tutorial. StartTutorial launches the subclass's DoTutorial coroutine when none is
 * marked in progress, and EndTutorial sets skipTutorial, which subclasses poll and clear
 * themselves.
 */
using UnityEngine;
using System.Collections;

public class rcTutorial : rcMonoBehaviourBase
{
    public rcSnowmanTutorialManager tutorialManager;

    protected bool skipTutorial;
    protected bool tutorialInProgress;
	
	// Use this for initialization
	protected override void StartVirtual()
	{
		base.StartVirtual();

   }

   public void EndTutorial()
   {
        if (IsDoingTutorial())
            skipTutorial = true;
   }

	// Update is called once per frame
	protected override void UpdateVirtual()
	{
		base.UpdateVirtual();
	}
	
	// Helpers	

    protected IEnumerator ShowWellDoneScreen(string keyString = null)
    {
        yield return new WaitForSeconds(0.1f);

        // Random.Range with ints excludes the upper bound, so the key ends in 1 to 5. A supplied
        // keyString replaces it with the string rcStringMgr returns for that key.
        string key = "TUT_RUNNING_WELL_DONE_" + Random.Range(1, 6);

        if (!string.IsNullOrEmpty(keyString))
            key = rcStringMgr.GetString(keyString);

        rcNotificationDisplay.PushNotification(new rcBaseNotification(key, string.Empty, 2), rcNotificationDisplay.NotificationBehaviour.None);
        rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Success_Small_2", rcAction.AudioType.SFX, true);

        yield return new WaitForSeconds(1f);
    }

	// Exposed export

    public bool IsDoingTutorial()
    {
        return tutorialInProgress;
    }

    public void StartTutorial()
    {
        if (!tutorialInProgress)
            StartCoroutine(DoTutorial());
    }

    protected virtual IEnumerator DoTutorial()
    {
        yield return null;
    }
}
