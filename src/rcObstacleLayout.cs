/*
 * Prepares a layout's ground obstacles, item patterns and bike, snowdog and golden-snowflake
 * obstacles when a track section is built, and hands their spawned objects back to the object
 * creator afterwards. Init runs in two stages, and each stage is guarded by a static flag so only
 * one layout in the scene runs that stage at a time. First, Init gives each object the section's
 * spline and rescales pattern distances. It then starts InitialiseObstacles, which spawns the
 * objects a frame at a time. Update then watches the item patterns and counts a snowflake group
 * once every trail has been collected, while OnDisable and ClearStatics release the static flags
 * if a stage is cut short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class rcObstacleLayout : MonoBehaviour
{
    public rcSpline safeSpline = null;
    public rcSpline motorbikeSpline = null;
    /// <summary>
    /// Shared by every layout: true while any instance is inside the first stage of Init, so other
    /// instances wait in their own Init loop until it clears.
    /// </summary>
    private static bool s_doingInit = false;
    /// <summary>
    /// Per-instance record of which static flag this layout holds; OnDisable reads these to decide
    /// whether to release the shared flags.
    /// </summary>
    private bool localDoingInit = false;
    private bool localDoingInitObstacles = false;
    /// <summary>
    /// Becomes true once all item pattern trails are collected; Init resets it, so a reused layout
    /// can be counted again.
    /// </summary>
    private bool isLayoutCollected = false;
    public rcSectionInfo.SectionScene LayoutScene
    {
        get { return layoutScene; }
    }

    public rcSectionInfo.SectionTypes layoutType = rcSectionInfo.SectionTypes.straight;
    private rcSectionInfo.SectionScene layoutScene;
    public List<rcGroundObstacle> cachedGroundObstacles;
    public List<rcItemPattern> cachedItemPatterns;
    public List<rcBikeObstacle> cachedBikeObstacles;
    public List<rcSnowdogObstacle> cachedSnowdogObstacles;
    public List<rcGoldenSnowflakeObstacle> cachedGoldenSnowflakeObstacles;
    /// <summary>
    /// IsCompatableWithDifficulty compares the game level against this value; subclasses may map
    /// the game level first.
    /// </summary>
    public int difficulityLevel = 1;
    /// <summary>
    /// Last scale factor applied to each pattern's distances; a pattern not yet in the dictionary
    /// counts as scale 1.
    /// </summary>
    private Dictionary<rcItemPattern, float> appliedPatternScales = new Dictionary<rcItemPattern, float>();

    /// <summary>
    /// Releases both static locks, for example when the scene is reset while some layout was
    /// mid-init.
    /// </summary>
    public static void ClearStatics()
    {
        s_doingInit = false;
        s_isInitObstacles = false;
    }

    private void Start()
    {

    }

    /// <summary>
    /// A coroutine stops when its object is disabled, so a layout switched off mid-init would never
    /// clear the static flags and every other layout would wait forever; this releases them.
    /// </summary>
    void OnDisable()
    {
        if (localDoingInit || localDoingInitObstacles)
        {
            Debug.LogError("Error: Disabling object that has not finished init. localDoingInit=" + localDoingInit + ". localDoingInitObstacles=" + localDoingInitObstacles);
            s_doingInit = false;
            s_isInitObstacles = false;
        }
    }

    /// <summary>
    /// Holds the item type of the last pattern visited in Init, so with mixed patterns only that
    /// last one decides whether Update counts a snowflake group.
    /// </summary>
    string obstacleType;
    private void Update()
    {
        // The flag starts true and any uncollected trail clears it; once it stays true the check
        // stops, so the counter rises at most once per Init.
        if (!isLayoutCollected && cachedItemPatterns.Count > 0)
        {
            isLayoutCollected = true;
            foreach (rcItemPattern itemPattern in cachedItemPatterns)
            {
                if (!itemPattern.IsTrailCollected())
                {
                    isLayoutCollected = false;
                }
            }
            if (isLayoutCollected && obstacleType == "snowflake")
            {
                rcObjectMgr.playerSettings.TotalSnowflakesGroupsEverCollected++;
            }
        }
    }

    /// <summary>
    /// Waits its turn on the shared lock, then yields one frame up front and one after each object,
    /// spreading the work over frames. A null sectionInfo leaves every object with a null spline
    /// and a starting point of 0. The lock is released as soon as InitialiseObstacles is started,
    /// so another layout's Init may begin while this one is still spawning; spawning itself is
    /// serialized separately by s_isInitObstacles.
    /// </summary>
    public IEnumerator Init(rcSectionInfo.SectionScene scene, float scaleObstacles, rcObjectCreater objectCreater, rcSectionInfo sectionInfo, RunningGameMainController.CollectablePrefabs collectablePrefabs, float trackWidth)
    {
        while (s_doingInit)
        {
            yield return null;
        }
        s_doingInit = true;
        localDoingInit = true;
        isLayoutCollected = false;

        rcSpline spline = null;
        float splineStartingPoint = 0;
        
        yield return null;
        
        if (sectionInfo != null)
        {
            spline = sectionInfo.gameplaySpline;
            splineStartingPoint = sectionInfo.SplineStartingPoint;
        }
        foreach (rcGroundObstacle obstacle in cachedGroundObstacles)
        {
            obstacle.trackSpline = spline;
            // Set once for each ground obstacle, so it ends up true whenever the layout has at
            // least one.
            rcObjectMgr.snowmanTutorialManager.ObstaclePresent = true;
            yield return null;
        }

        foreach (rcItemPattern pattern in cachedItemPatterns)
        {
            string type = pattern.GetItemType();
            obstacleType = type;
            pattern.spline = spline;
            pattern.splineStartingPercentage = splineStartingPoint;
            // Distances are rescaled from the scale last applied to each pattern, so calling Init
            // again on the same layout does not compound them.
            float appliedScale;
            if (!appliedPatternScales.TryGetValue(pattern, out appliedScale))
            {
                appliedScale = 1f;
            }
            pattern.startingDistance *= scaleObstacles / appliedScale;
            pattern.endingDistance *= scaleObstacles / appliedScale;
            appliedPatternScales[pattern] = scaleObstacles;
            yield return null;
        }
        // Must be assigned before InitialiseObstacles starts, because that coroutine passes
        // layoutScene to the ground, snowdog and golden snowflake obstacles.
        layoutScene = scene;
        StartCoroutine(InitialiseObstacles(objectCreater, sectionInfo, collectablePrefabs, trackWidth));
        localDoingInit = false;
        s_doingInit = false;
    }

    /// <summary>
    /// Uses scale 1. The nested Init runs as its own coroutine, so a caller yielding on this one
    /// resumes after one frame, not when setup has finished.
    /// </summary>
    public IEnumerator Init(rcSectionInfo.SectionScene scene, rcObjectCreater objectCreater, rcSectionInfo sectionInfo, RunningGameMainController.CollectablePrefabs collectablePrefabs, float trackWidth)
    {
        StartCoroutine(Init(scene, 1, objectCreater, sectionInfo, collectablePrefabs, trackWidth));
        yield return null;
    }

    /// <summary>
    /// Yields a frame between objects; each item pattern is waited on in full, because its
    /// ReturnObjects is itself a coroutine.
    /// </summary>
    public IEnumerator ReturnObstacles(rcObjectCreater objectCreater)
    {
        yield return null;

        foreach (rcGroundObstacle obstacle in cachedGroundObstacles)
        {
            obstacle.ReturnObject(objectCreater);
            yield return null;
        }
        foreach (rcItemPattern pattern in cachedItemPatterns)
        {
            yield return StartCoroutine(pattern.ReturnObjects(objectCreater));
            yield return null;
        }
        foreach (rcBikeObstacle obstacle in cachedBikeObstacles)
        {
            obstacle.ReturnObject(objectCreater);
            yield return null;
        }
        foreach (rcSnowdogObstacle obstacle in cachedSnowdogObstacles)
        {
            obstacle.ReturnObject(objectCreater);
            yield return null;
        }
        foreach (rcGoldenSnowflakeObstacle obstacle in cachedGoldenSnowflakeObstacles)
        {
            obstacle.ReturnObject(objectCreater);
            yield return null;
        }
    }

    static bool s_isInitObstacles = false;
    /// <summary>
    /// Ground obstacles spawn only when the tutorial is not blocking obstacle spawning, and each
    /// one is registered with the shadow controller after its own coroutine finishes. Bike, snowdog
    /// and golden snowflake obstacles spawn only once the running tutorial is completed or when a
    /// celebration tile is requested. That request is cleared at the end, so it applies to this one
    /// layout only.
    /// </summary>
    private IEnumerator InitialiseObstacles(rcObjectCreater objectCreater, rcSectionInfo sectionInfo, RunningGameMainController.CollectablePrefabs collectablePrefabs, float trackWidth)
    {
        while (s_isInitObstacles)
        {
            yield return null;
        }
        s_isInitObstacles = true;
        localDoingInitObstacles = true;
        if (!rcObjectMgr.playerSettings.TutorialBlockingObstacleSpawning)
        {
            foreach (rcGroundObstacle obstacle in cachedGroundObstacles)
            {
                yield return StartCoroutine(obstacle.Initialise(layoutScene, objectCreater));
                rcShadowController.S_AddObstacle(obstacle.gameObject);
            }
        }
        foreach (rcItemPattern pattern in cachedItemPatterns)
        {
            yield return StartCoroutine(pattern.Initialise(objectCreater, collectablePrefabs, trackWidth));

            yield return null;
        }

        if (rcObjectMgr.playerSettings.RunningTutorialCompleted || RunningGameMainController.GetInstance().spawnCelebrationTile)
        {
            foreach (rcBikeObstacle obstacle in cachedBikeObstacles)
            {
                obstacle.Initialise(sectionInfo, objectCreater, collectablePrefabs);
                yield return null;
            }
            foreach (rcSnowdogObstacle obstacle in cachedSnowdogObstacles)
            {
                obstacle.Initialise(layoutScene, objectCreater, collectablePrefabs);
                yield return null;
            }
            foreach (rcGoldenSnowflakeObstacle obstacle in cachedGoldenSnowflakeObstacles)
            {
                obstacle.Initialise(layoutScene, objectCreater, collectablePrefabs);
                yield return null;
            }
        }
        yield return null;
        RunningGameMainController.GetInstance().spawnCelebrationTile = false;
        localDoingInitObstacles = false;
        s_isInitObstacles = false;
    }

    /// <summary>
    /// Exact match: a layout with difficulityLevel 2 suits game level 2 and no other.
    /// </summary>
    public virtual bool IsCompatableWithDifficulty(int gameDifficultyLevel)
    {
        return (gameDifficultyLevel == difficulityLevel);
    }
}
