/*
 * A bike pickup that starts a looping idle sound in Initialise. The first time layer 11 touches
 * it, it reports the hit to the player dragger and stops the sound. Passed instead fades the sound
 * out over two seconds.
 */
using UnityEngine;
using System.Collections;

public class rcMotorbikeTrigger : rcPickup
{
    public Renderer bikeModel;
    public GameObject beacon;
    /// <summary>
    /// This handle is returned by the fired audio event, and every volume and stop call uses it.
    /// </summary>
    private rcActionList motorbikeAudioHandle;

    public rcMotorbikeTrigger()
    {
    }
    public override void Passed()
    {
        base.Passed();
        rcNotificationDisplay.PopNotification(new rcBaseNotification("TUT_COLLECT_BIKE", string.Empty, 4.0f),false);
        StartFadeOut();
    }

    public void StartFadeOut()
    {
        StartCoroutine(FadeOutSound(2f));
    }

    public IEnumerator FadeOutSound(float duration)
    {
        float timeStart = Time.time;
        float startVol = 1.0f;
        float endVol = 0.0f;
        float factor = 0.0f;

        while (factor <= 1.0f)
        {
            float vol = Mathf.Lerp(startVol, endVol, factor);
            rcObjectMgr.eventMgr.SetVolume(motorbikeAudioHandle, vol);

            yield return null;

            // The factor is measured after the yield, so the first frame plays at full volume.
            // With duration 2, one second in gives factor 0.5 and volume 0.5.
            factor = (Time.time - timeStart) / duration;
        }

        // Once the factor passes 1, this forces silence and stops the loop.
        rcObjectMgr.eventMgr.SetVolume(motorbikeAudioHandle, endVol);
        rcObjectMgr.eventMgr.Stop(motorbikeAudioHandle);
    }

    public void StopBikeSound()
    {
            rcObjectMgr.eventMgr.Stop(motorbikeAudioHandle);
    }

    public override void Initialise()
    {
        base.Initialise();
        bikeModel.enabled = true;
        beacon.SetActive(true);

        // Start audio
        motorbikeAudioHandle = rcObjectMgr.eventMgr.Fire("ID_Event_SFX_Motorbike_Idle_Loop", rcAction.AudioType.SFX, this.gameObject, true);
        rcObjectMgr.eventMgr.SetVolume(motorbikeAudioHandle, 1.0f);
    }

    public void Collected()
    {
        bikeModel.enabled = false;
    }

    void OnTriggerEnter( Collider other )
    {
        // isCollected blocks repeat hits.
        if( other.gameObject.layer == 11 && !isCollected )
        {
            isCollected = true;
            rcKISSMetrics.SendEventWithParams("Bonus Achieved", "Bonus Achieved", "Motorbike");

            rcPlayerDragger.GetInstance().HitBike(this);
            beacon.SetActive(false);

            // Stop audio
            StopBikeSound();
        }
    }
}
