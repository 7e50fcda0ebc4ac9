/*
 * Builds a ticked notification from a challenge's title, description and icon with a duration of
 * 4, and fires its sound effect as SFX through the event manager when its logic runs.
 */
using UnityEngine;

public class rcChallengeNotification : rcBaseNotification
{
    string sfx;

    public rcChallengeNotification( rcBaseChallenge challenge, string sfxStr)
    {
        title = challenge.Title;
        desc = challenge.Description;
        icon = challenge.iconType;
        duration = 4.0f;
        upTime = 0.0f;
        displayManager = null;
        DisplayTick = true;
        sfx = sfxStr;
    }

    public override void PerformLogic()
    {
        base.PerformLogic();
        
        // A null or empty sound string plays nothing.
        if (sfx != null && sfx.Length > 0)
        {
            rcObjectMgr.eventMgr.Fire(sfx, rcAction.AudioType.SFX, true);
        }
    }
}
