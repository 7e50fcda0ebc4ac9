/*
 * Item trail that spawns either speed-boost or slow-down pickups along its path, choosing the
 * prefab list from powerType. Initialise waits for RespawnItems to finish before it names the
 * trail and marks it initialised. DissolveRemainingCubes passes 1.5 to StartDissolve on each
 * pickup that remains.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class rcPowerupTrail : rcItemTrail
{
    public enum PowerUpType
    {
        speed,
        slow
    }
    public PowerUpType powerType = PowerUpType.speed;
    public float eachPowerlife = 1.0f;

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// rcObstacleLayout records this string as the pattern type, and only "snowflake" makes it
    /// count collected groups.
    /// </summary>
    public override string GetItemType()
    {
        return "powerup";
    }

    /// <summary>
    /// Adds no component, so spawned objects keep only what their prefab already carries; the
    /// present trail, by contrast, adds rcPresent.
    /// </summary>
    protected override GameObject AttachScript(GameObject g)
    {
        return g;
    }

    public override IEnumerator Initialise(rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs, float trackWidth)
    {
        switch (powerType)
        {
            case PowerUpType.speed:
				// When sections are preloaded, the speed trail uses the raceSpeedupIPhone4Prefabs
				// list instead; the slow trail has no such alternative.
				if (rcObjectMgr.preloadRunningSections) {
					yield return StartCoroutine(RespawnItems(objectCreater, collectablePrefabs.raceSpeedupIPhone4Prefabs, trackWidth, null));
				} else {
                yield return StartCoroutine(RespawnItems(objectCreater, collectablePrefabs.raceSpeedupPrefabs, trackWidth, null));
				}
                gameobjectTitle = "SpeedBoost";
                initialised = true;
                break;
            case PowerUpType.slow:
                yield return StartCoroutine(RespawnItems(objectCreater, collectablePrefabs.raceSlowdownPrefabs, trackWidth, null));
                gameobjectTitle = "SlowDown";
                initialised = true;
                break;
        }
    }

    protected override Color GetGizmoColour()
    {
        if (powerType == PowerUpType.slow)
        {
            return Color.magenta;
        }
        return Color.cyan;
    }

    public void DissolveRemainingCubes()
    {
        // Null entries are skipped, and each remaining item is checked for both pickup components,
        // so trails of either power type are handled.
        foreach (GameObject childGameObject in items)
        {
            if (childGameObject != null)
            {
                rcPowerupSpeed speedPowerup = childGameObject.GetComponent<rcPowerupSpeed>();
                if (speedPowerup != null)
                {
                    speedPowerup.StartDissolve(1.5f);
                }
                rcPowerupSlow slowPowerup = childGameObject.GetComponent<rcPowerupSlow>();
                if (slowPowerup != null)
                {
                    slowPowerup.StartDissolve(1.5f);
                }
            }
        }

    }
}
