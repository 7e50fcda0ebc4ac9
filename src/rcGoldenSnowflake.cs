/*
 * A spinning pickup that awards snowflakes when the snowman touches it. Initialise shows it,
 * registers it with every observer in the shared static list and starts its pickup sound.
 * Collected awards the current value only once, records stats, hides it, shows the burst effect,
 * deregisters it from the observers and stops the sound. Passed instead fades the sound to silence
 * over two seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcGoldenSnowflake : rcPickup
{
    private rcActionList snowflakeAudioHandle;

    /// <summary>
    /// Shared by all snowflakes. Observers add and remove themselves, and each snowflake's
    /// Initialise and Collected walk the list.
    /// </summary>
    private static List<rcObstacleObserver> s_obstacleObservers = new List<rcObstacleObserver>();
    public static void RegisterObstacleObserver(rcObstacleObserver observer) { s_obstacleObservers.Add(observer); }
    public static void UnregisterObstacleObserver(rcObstacleObserver observer) { s_obstacleObservers.Remove(observer); }

    /// <summary>
    /// Only reports a non-empty list; the list itself is left unchanged.
    /// </summary>
    public static void ClearStatics()
    {
        if (s_obstacleObservers.Count > 0)
        {
            rcLogger.LogError("rcGoldenSnowflake: s_obstacleObservers is not empty - count is " + s_obstacleObservers.Count, rcLogger.LogFilters.all);
        }
    }

    private bool collected = false;
    public bool HasBeenCollected
    {
        get
        {
            return collected;
        }
    }

    private float rotationSpeedDegsPerSec = 120f;

    public GameObject burstEffect;

    private void Update()
    {
        transform.Rotate(0.0f, rotationSpeedDegsPerSec * Time.deltaTime, 0.0f, Space.Self);
    }

    public override void Initialise()
    {
        base.Initialise();

        collected = false;
        EnableRenderer(true);

        if (burstEffect != null)
        {
            burstEffect.SetActive(false);
        }

        // Only observers registered at this moment learn of this snowflake; observers that
        // register later are not told about it.
        foreach (rcObstacleObserver observer in s_obstacleObservers)
        {
            observer.InitRegistration(this);
        }

        snowflakeAudioHandle = rcObjectMgr.eventMgr.Fire("ID_Event_SFX_GiantSnowflake_Pickup", rcAction.AudioType.SFX, gameObject, true);
        rcObjectMgr.eventMgr.SetVolume(snowflakeAudioHandle, 1f);
    }

    public override void Passed()
    {
        base.Passed();
        StartFadeOut();
    }

    public void StartFadeOut() 
    {
        StartCoroutine(FadeOutSound(2f));
    }

    public IEnumerator FadeOutSound(float duration)
    {
        float timeStart = Time.time;

        float startVol = 1f;
        float endVol = 0f;

        float factor = 0f;
        // factor starts at 0 and is recomputed after each frame, so one second into a two-second
        // fade the volume is 0.5. Once factor passes 1 the volume is forced to 0 and the sound
        // stopped.
        while (factor <= 1.0f)
        {
            float vol = Mathf.Lerp(startVol, endVol, factor);
            rcObjectMgr.eventMgr.SetVolume(snowflakeAudioHandle, vol);

            yield return null;
            factor = (Time.time - timeStart) / duration;
        }
        rcObjectMgr.eventMgr.SetVolume(snowflakeAudioHandle, endVol);
        rcObjectMgr.eventMgr.Stop(snowflakeAudioHandle);
    }

    public void EnableRenderer(bool enabled)
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = enabled;
        }

        // Hiding the snowflake also stops its sound.
        if (!enabled)
        {
            rcObjectMgr.eventMgr.Stop(snowflakeAudioHandle);
        }
    }

    public void Collected(bool playParticles = true, bool fromSnowman = true)
    {
        // Makes collection one-shot until Initialise clears the flag, so repeated triggers award
        // only once.
        if (collected)
            return;

        collected = true;

        RunningGameMainController controller =
            RunningGameMainController.GetInstance();

        rcKISSMetrics.SendEventWithParams("Bonus Achieved", "Bonus Achieved", "Golden Snowflake");

        // new snowflake calculation
        controller.SnowflakeAward(controller.currentGoldenSnowflakeValue, true, true, false);

        // save to playerpref on Totalcollecteds
        if (fromSnowman)
            rcObjectMgr.playerSettings.GoldenSnowflakeSnowflakesLastPlaysession += controller.currentGoldenSnowflakeValue;

        rcObjectMgr.eventMgr.Fire("ID_Event_SFX_GiantSnowflake_Collect", rcAction.AudioType.SFX, false);

        rcObjectMgr.playerSettings.TotalGoldenSnowflakeCollected++;

        EnableRenderer(false);

        if (burstEffect != null && playParticles)
        {
            burstEffect.SetActive(true);
        }

        // despawn all registered observers
        foreach (rcObstacleObserver observer in s_obstacleObservers)
        {
            observer.DeactiveRegistration(this);
        }

        rcObjectMgr.eventMgr.Stop(snowflakeAudioHandle);
    }

    void OnTriggerEnter(Collider other)
    {
        // Layer 11 is the index named Snowman in rcCameraController.CameraLayers. Only the base
        // class's Initialise runs here, so collected is not reset and the sound is not restarted
        // before Collected.
        if (other.gameObject.layer == 11)
        {
            base.Initialise();
            Collected();
        }
    }
}
