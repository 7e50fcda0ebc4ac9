/*
 * Indexes obstacle prefabs by scene, lane, height and exact size so ground obstacles can be picked
 * at runtime. Start builds an empty slot for every enum combination. A coroutine then files the
 * inspector lists into those slots and pre-pools seven instances of each prefab, one prefab per
 * frame. GetBestObstacle picks randomly among prefabs whose size matches exactly, and falls back
 * to a scaled cube from Resources. Callers read the pick from bestObstacle.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcObstacleDictionary : MonoBehaviour
{
    public enum ObstacleLRPos
    {
        left,
        centre,
        right
    }

    public enum ObstacleHeight
    {
        bottom,
        four_meters
    }

    [Serializable]
    public class ObstacleDictionaryInfo
    {
        public rcSectionInfo.SectionScene scene;
        public ObstacleLRPos lrPos;
        public ObstacleHeight height;
        public List<GameObject> objects;
    }

    public List<ObstacleDictionaryInfo> obstacleInfo;

    public Dictionary<rcSectionInfo.SectionScene, List<GameObject>> objectInfo = new Dictionary<rcSectionInfo.SectionScene, List<GameObject>>();

    /// <summary>
    /// The nesting is scene → lane → height → size → prefabs. The size key uses Vector3 equality,
    /// so (1,2,1) and (1,2,1.001) land in separate lists.
    /// </summary>
    private SortedDictionary<rcSectionInfo.SectionScene, SortedDictionary<ObstacleLRPos, SortedDictionary<ObstacleHeight, Dictionary<Vector3, List<GameObject>>>>> fastObstacleInfo =
                       new SortedDictionary<rcSectionInfo.SectionScene, SortedDictionary<ObstacleLRPos, SortedDictionary<ObstacleHeight, Dictionary<Vector3, List<GameObject>>>>>();


    /// <summary>
    /// Holds the last GetBestObstacle result; each call overwrites it.
    /// </summary>
    public GameObject bestObstacle = null;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Fill dictionary with values
        rcSectionInfo.SectionScene[] sectionScenes = (rcSectionInfo.SectionScene[])Enum.GetValues(typeof(rcSectionInfo.SectionScene));
        ObstacleLRPos[] obstacleLRPoses = (ObstacleLRPos[])Enum.GetValues(typeof(ObstacleLRPos));
        ObstacleHeight[] obstacleHeights = (ObstacleHeight[])Enum.GetValues(typeof(ObstacleHeight));

        // Create layers of dictionary
        foreach (rcSectionInfo.SectionScene sectionScene in sectionScenes)
        {
            // Every level is created in advance so later lookups can index directly without
            // missing-key checks, as long as Start has run.
            fastObstacleInfo.Add(sectionScene, new SortedDictionary<ObstacleLRPos, SortedDictionary<ObstacleHeight, Dictionary<Vector3, List<GameObject>>>>());

            foreach (ObstacleLRPos lrPos in obstacleLRPoses)
            {
                fastObstacleInfo[sectionScene].Add(lrPos, new SortedDictionary<ObstacleHeight, Dictionary<Vector3, List<GameObject>>>());

                foreach (ObstacleHeight height in obstacleHeights)
                {
                    fastObstacleInfo[sectionScene][lrPos].Add(height, new Dictionary<Vector3, List<GameObject>>());
                }
            }
        }

        StartCoroutine(CacheObjects());
    }

    IEnumerator CacheObjects()
    {
        rcObjectCreater objectCreater = rcObjectCreater.GetInstance();

        // Fill with info from inspector
        foreach (ObstacleDictionaryInfo info in obstacleInfo)
        {
            // Each prefab is keyed by the x, y and z sizes on its rcObstacleInfo, so that
            // component must be present.
            Dictionary<Vector3, List<GameObject>> sizeDict = fastObstacleInfo[info.scene][info.lrPos][info.height];

            foreach (GameObject go in info.objects)
            {
                rcObstacleInfo thisObjectInfo = go.GetComponent<rcObstacleInfo>();
                Vector3 size = new Vector3(thisObjectInfo.xSize, thisObjectInfo.ySize, thisObjectInfo.zSize);

                if (!sizeDict.ContainsKey(size))
                {
                    sizeDict.Add(size, new List<GameObject>());
                }

                List<GameObject> objects = sizeDict[size];
                objects.Add(go);

                // Entries appear one prefab at a time across frames, so queries made before
                // caching ends may find nothing and fall back to the cube.
                yield return StartCoroutine(objectCreater.CacheInstance(go, 7));
                yield return null;
            }            
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public IEnumerator GetBestObstacle(ObstacleLRPos obstacleLRPos, ObstacleHeight obstacleHeight, rcSectionInfo.SectionScene obstacleScene, Vector3 goalSize)
    {
        bestObstacle = null;
        bool exists = true;

        // Only an exact size match counts; no nearest-size search is made.
        exists = fastObstacleInfo[obstacleScene][obstacleLRPos][obstacleHeight].ContainsKey(goalSize);
        if (exists)
        {
            List<GameObject> possibles = fastObstacleInfo[obstacleScene][obstacleLRPos][obstacleHeight][goalSize];
            if (possibles.Count > 0)
            {
                // Random.Range with ints excludes the upper bound, so any list index can be
                // chosen.
                bestObstacle = possibles[UnityEngine.Random.Range(0, possibles.Count)];
            }
        }

        // no available objects found
        if (bestObstacle == null)
        {
            Debug.LogWarning("Using default prefab: Looing for obstacle: obstacleLRPos=" + obstacleLRPos + ". obstacleHeight=" + obstacleHeight + ". obstacleScene=" + obstacleScene + ". goalSize=" + goalSize);
            GameObject cube = Resources.Load("Obstacles/GroundObsticals/1x1Cube") as GameObject;
            yield return null;
            // goalSize is set on the loaded cube prefab itself rather than on an instance.
            cube.transform.localScale = goalSize;
            bestObstacle = cube;
        }

        yield return null;
    }
}
