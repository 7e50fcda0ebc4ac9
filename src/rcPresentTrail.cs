/*
 * Item trail that spawns presents. Each spawned object gets an rcPresent component, and the
 * creation callback registers every present with the presents level controller.
 * DissolveRemainingCubes shrinks all remaining presents to nothing and turns off their colliders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class rcPresentTrail : rcItemTrail {
    public enum GameStatus{
        ongoing,
        won,
        lost
    }

    public GameStatus status = GameStatus.ongoing;
    /// <summary>
    /// Shared by every present trail and looked up the first time a present is created.
    /// </summary>
    static rcLevelControllerPresents presentController;
    
    private void Start()
    {
        status = GameStatus.ongoing;
    }
	
	private void Update () {
		
	}

    public override string GetItemType()
    {
        return "present";
    }

    protected override GameObject AttachScript(GameObject g)
    {
        g.AddComponent<rcPresent>();
        return g;
    }

    /// <summary>
    /// Passed to RespawnItems in Initialise as the callback that runs for each created object.
    /// </summary>
    public void OnObstacleCreate( rcObstacle obstacle )
    {
        rcPresent present = obstacle as rcPresent;

        if (presentController == null)
        {
            presentController = rcLevelControllerPresents.GetInstance();
        }
        presentController.RegisterPresent(present);
    }

    public override IEnumerator Initialise(rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs, float trackWidth)
    {
        gameobjectTitle = "Present";
        yield return StartCoroutine(RespawnItems(objectCreater, collectablePrefabs.presentPrefabs, trackWidth, OnObstacleCreate ));
        initialised = true;
        yield return null;
    }

    protected override Color GetGizmoColour()
    {
        return Color.magenta;
    }

    /// <summary>
    /// Starts at 1 and only decreases. DissolveRemainingCubes acts only while the value is exactly
    /// 1, and nothing shown resets it, so a trail dissolves once.
    /// </summary>
    float deathCountdown = 1;
    public void DissolveRemainingCubes()
    {
        if (deathCountdown == 1)
        {
            StartCoroutine(DissolveCubes());
        }
    }
    /// <summary>
    /// The countdown falls by 0.66 per second, so presents shrink from full size to zero in about
    /// 1.5 seconds; DisableColliders is called on every remaining present each frame along the way.
    /// </summary>
    IEnumerator DissolveCubes()
    {
        rcLogger.LogWarning("DissolveCubes", rcLogger.LogFilters.all);
        while (deathCountdown > 0)
        {
            deathCountdown = Mathf.Max(deathCountdown - Time.deltaTime * 0.66f, 0);
            foreach (GameObject childGameObject in items)
            {

                if (childGameObject != null)
                {
                    childGameObject.GetComponent<rcPresent>().DisableColliders();
                    childGameObject.transform.localScale = Vector3.one * deathCountdown;
                }
            }

            yield return null;
        }
    }
}
