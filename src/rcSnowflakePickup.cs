/*
 * Snowflake pickup on the track spline that spins and can be drawn toward a magnet target. It is
 * collected once, on the player's touch, which reports to the running game controller and the
 * per-game counters. While the tutorial blocks track snowflakes, Initialise hides it, and Update
 * later starts a scale-up reveal that is delayed when the player is close. A static observer list
 * shared by all snowflakes is told when each one is set up and when it is collected or disabled,
 * and Initialise resets all collection state so the object can be reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class rcSnowflakePickup : rcSplineObstacle
{
    public enum CollisionType
    {
        NORMAL,
        SNOWDOG,
        MOTORBIKE
    }
    public GameObject burstEffect;
    public rcItemTrail trail;
    public float rotationSpeed = 1.0f;
    private float rippleSize = 1.5705f;
    public GameObject magnetTarget;
    private float elapsedTime = 0;
    private float collectionLerp = 0;
    public ParticleSystem attactEffect;
    public GameObject realSnowflake;
    public bool mustJumpToGet = false;
    private bool collected = false;
    private bool hidden = false;
    
    //list of sections or components to disable and enable
    private static List<rcObstacleObserver> s_obstacleObservers = new List<rcObstacleObserver>();

    public bool HasBeenCollected
    {
        get { return collected; }
    }
    public static void RegisterObstacleObserver(rcObstacleObserver observer)
    {
        s_obstacleObservers.Add(observer);
    }
    public static void UnregisterObstacleObserver(rcObstacleObserver observer)
    {
        s_obstacleObservers.Remove(observer);
    }
    /// <summary>
    /// Only reports observers that are still registered; the list itself is not emptied.
    /// </summary>
    public static void ClearStatics()
    {
        if (s_obstacleObservers.Count > 0)
        {
            rcLogger.LogError("rcSnowflakePickup: s_obstacleObservers is not empty - count is " + s_obstacleObservers.Count, rcLogger.LogFilters.all);
        }
    }

	
    // Use this for initialization
    void Start()
    {
        // The starting phase depends on spline distance, so neighbouring snowflakes spin out of
        // step.
        elapsedTime = rippleSize * distance;
    }

    // Update is called once per frame
    void Update()
    {
        // Same spin as the presents: 180 degrees per unit of elapsedTime, with a wobble of up to 9
        // degrees.
        elapsedTime += Time.deltaTime * rotationSpeed;
        float yAng = (elapsedTime + Mathf.Sin(elapsedTime * 6.28f + 1.57f) * 0.05f) * 180;
        transform.localRotation = Quaternion.Euler(0, yAng, 0);

        if (magnetTarget != null && !collected)
        {
            // Closes 30% of the remaining gap each frame, so a gap of 10 units becomes 7 and then
            // 4.9. Once collectionLerp passes 1, which takes about 0.83 seconds at 1.2 per second,
            // the snowflake snaps onto the target.
            transform.position = transform.position + (magnetTarget.transform.position - transform.position) * 0.3f;
            collectionLerp += Time.deltaTime * 1.2f;
            if (collectionLerp > 1.0f)
            {
                transform.position = magnetTarget.transform.position;
            }
        }

        if (hidden && !rcObjectMgr.playerSettings.TutorialBlockingTrackSnowflakesSpawning)
        {
            // Within 10 units of the player (a squared distance of 100), the reveal pause is the
            // squared distance in seconds, so a player 3 units away means a 9-second wait; farther
            // away, the reveal starts at once.
            Vector3 diff = rcPlayerDragger.staticPosition - transform.position;
            float temp = diff.sqrMagnitude;
            if (temp > 100)
            {
                temp = 0;
            }
            // hidden is cleared before the coroutine starts, so Update launches only one reveal.
            hidden = false;
            EnableRenderersAndColliders(true, temp);
        }
    }

    public void OnDisable() 
    {
        foreach (rcObstacleObserver observer in s_obstacleObservers)
        {
            observer.DeactiveRegistration(this);
        }
    }

    /// <summary>
    /// Reactivates realSnowflake and the collider that collection may have changed, resets the
    /// phase, and registers with each observer before deciding visibility.
    /// </summary>
    public override void Initialise()
    {
        base.Initialise();
        collected = false;
        realSnowflake.SetActive(true);

        elapsedTime = rippleSize * distance;
        if (!collider.enabled)
        {
            collider.enabled = true;
        }
        foreach (rcObstacleObserver observer in s_obstacleObservers)
        {
            observer.InitRegistration(this);
        }
        // While the tutorial blocks snowflakes, the pickup is hidden. hidden only becomes true
        // when that hide coroutine ends, and from then on Update waits for the block to lift.
        if (rcObjectMgr.playerSettings.TutorialBlockingTrackSnowflakesSpawning)
        {
            EnableRenderersAndColliders(false);
        }
        else
        {
            hidden = false;
            transform.localScale = Vector3.one;
            if (!realSnowflake.renderer.enabled)
            {
                realSnowflake.renderer.enabled = true;
            }
        }
        if (burstEffect != null)
        {
            burstEffect.gameObject.SetActive(false);
        }
        if (attactEffect != null)
        {
            attactEffect.enableEmission = true;
        }
    }

    /// <summary>
    /// pause defaults to 0, so a hide takes effect at the end of the current frame.
    /// </summary>
    private void EnableRenderersAndColliders(bool enabled, float pause = 0)
    {
        StartCoroutine(EnableRenderersAndCollidersWithPause(enabled, pause));
    }

    /// <summary>
    /// Scales from zero to one over about a third of a second; hidden is updated at the end,
    /// and Update clears it before starting the reveal.
    /// </summary>
    private IEnumerator EnableRenderersAndCollidersWithPause(bool enabled, float pause)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(pause);

        transform.localScale = Vector3.zero;
        realSnowflake.renderer.enabled = enabled;
        collider.enabled = enabled;
        float timer = 0;
        
        while (timer < 1)
        {
            timer += Time.deltaTime * 3;
            transform.localScale = Vector3.one * timer;
            yield return null;
        }

        transform.localScale = Vector3.one;
        hidden = !enabled;
    }

    /// <summary>
    /// Everything inside the guard runs only on the first call; later calls just repeat the
    /// observer deregistration. With playParticles false, the attract effect keeps emitting and the
    /// burst is skipped. The per-game count rises only when collectedBySnowman is true, as on the
    /// player's touch, and isTap is forwarded to the running game controller.
    /// </summary>
    public void CollectedSnowflake(bool collectedBySnowman, bool playParticles = true, bool isTap = false)
    {
        if (!collected)
        {
            realSnowflake.SetActive(false);
            collected = true;
            if (attactEffect != null && playParticles)
            {
                attactEffect.enableEmission = false;
            }
            if (burstEffect != null && rcObjectMgr.showSnowflakeParticles && playParticles)
            {
                burstEffect.gameObject.SetActive(true);
            }
            if (mustJumpToGet)
            {
                rcObjectMgr.snowmanTutorialManager.JumpCollection = true;
            }

            RunningGameMainController.GetInstance().SnowflakeCollected(false, isTap);
            if (collectedBySnowman)
            {
				rcObjectMgr.playerSettings.SnowflakedCollectedThisGame++;
            }
        }
        foreach (rcObstacleObserver observer in s_obstacleObservers)
        {
            observer.DeactiveRegistration(this);
        }
    }

    void OnDrawGizmos()
    {
        // Draws at the modeSpline point for this pickup's distance, offset in its local plane by
        // gridDisplacement.
        if (modeSpline != null)
        {
            rcSplineBaked.DataPoint splinePos = modeSpline.GetDataPointAtTime(distance, rcSplineBaked.AddressMode.Clamp);
            Matrix4x4 matrix = Matrix4x4.TRS(splinePos.Pos, transform.rotation, transform.lossyScale);
            Gizmos.matrix = matrix;
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(new Vector3(gridDisplacement.x, gridDisplacement.y, 0), 0.75f);
        }
    }

    void OnTriggerEnter( Collider other )
    {
        if( other.gameObject.layer == 11) //player
        {
            if (!HasBeenCollected)
            {
                CollectedSnowflake(true);
            }
        }
    }
}
