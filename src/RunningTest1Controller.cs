/*
 * Streams an endless road from a fixed pool of road-section and obstacle instances, created at a
 * far parking position and moved ahead of the player along z. Each Update places at most one
 * section once the player nears the next slot, gives the player's spline follower the current and
 * next section splines, and drops the rear section once it is passed. sectionsInUse and
 * obsticlesInUse are parallel front-to-back queues, and sectionPlayerIsIn indexes sectionsInUse.
 */
using System.Collections.Generic;
using UnityEngine;

public class RunningTest1Controller : MonoBehaviour
{
    public rcSplineFollower player;
    public float ScenaryLength;
    public float FirstScenaryZ;
    public float lookAheadDistance;
    public List<GameObject> gameObjectRoadSectionPrefabs;

    /// <summary>
    /// Start z of the latest placed section; nextScenaryPos is the next slot, and
    /// nextScenaryNearEdge, half a section before it, is the placement trigger.
    /// </summary>
    private float lastScenaryPos;
    private float nextScenaryPos;
    private float nextScenaryNearEdge;

    List<GameObject> gameObjectRoadSections = new List<GameObject>();

    Vector3 storePosition = new Vector3(-100, -100, -100);

    List<int> sectionsInUse = new List<int>();

    private int sectionPlayerIsIn = -1;
    private bool hasSetIntialSplines = false;

    public List<GameObject> obsticlePrefabs;
    List<GameObject> obsticleInstances = new List<GameObject>();
    List<int> obsticlesInUse = new List<int>();

    // Use this for initialization
    void Start()
    {

        foreach (GameObject roadSecProf in gameObjectRoadSectionPrefabs)
        {
            GameObject roadSectionObj = (GameObject)Instantiate(roadSecProf, storePosition, Quaternion.identity);
            roadSectionObj.transform.parent = this.transform; 
            gameObjectRoadSections.Add(roadSectionObj);
        }

        // Example: FirstScenaryZ 0 and ScenaryLength 100 give last -100, next 0 and edge -50, so
        // the first section lands at z 0 once player z exceeds -50 minus lookAheadDistance.
        lastScenaryPos = FirstScenaryZ - ScenaryLength;
        nextScenaryPos = lastScenaryPos + ScenaryLength;
        nextScenaryNearEdge = nextScenaryPos - (ScenaryLength * 0.5f);

        foreach (GameObject obsticleProf in obsticlePrefabs)
        {
            GameObject obsticleObj = (GameObject)Instantiate(obsticleProf, storePosition, Quaternion.identity);
            obsticleObj.transform.parent = this.transform;
            obsticleInstances.Add(obsticleObj);
        }

        sectionPlayerIsIn = -1;
        hasSetIntialSplines = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (player.transform.position.z > (nextScenaryNearEdge - lookAheadDistance))
        {
            int nextScenaryIndex = ChooseScenary();
            gameObjectRoadSections[nextScenaryIndex].transform.position = new Vector3(0, 0, nextScenaryPos);
            sectionsInUse.Add(nextScenaryIndex);

            rcLogger.Log("Adding road section. Length=" + sectionsInUse.Count, rcLogger.LogFilters.all);

            lastScenaryPos = nextScenaryPos;
            nextScenaryPos = lastScenaryPos + ScenaryLength;
            nextScenaryNearEdge = nextScenaryPos - (ScenaryLength * 0.5f);

            int nextObsticleIndex = ChooseObsticle();
            if (nextObsticleIndex != -1)
            {
                // nextScenaryPos has already advanced, so the obstacle sits at the start of the
                // following slot.
                obsticleInstances[nextObsticleIndex].transform.position = new Vector3(0, 0, nextScenaryPos);
            }
            // -1 is queued too, which keeps this list one-to-one with sectionsInUse for the paired
            // RemoveAt(0).
            obsticlesInUse.Add(nextObsticleIndex);
        }


        //// Insert young splines first
        if (player.spline == null)
        {
            GameObject roadSec = gameObjectRoadSections[sectionsInUse[0]];
            player.SetNewSpline(roadSec.GetComponentInChildren<rcSectionInfo>().gameplaySpline, 0);
            sectionPlayerIsIn = 0;
        }
        else
            if (player.nextSpline == null)
            {
                // The first empty nextSpline comes right after section 0 was assigned, so only the
                // flag is set and section 1 is queued; after that, an empty nextSpline means the
                // follower moved on, so the index advances.
                if (hasSetIntialSplines)
                    sectionPlayerIsIn++;
                else
                    hasSetIntialSplines = true;

                int nextSpline = sectionPlayerIsIn + 1;
                GameObject roadSec = gameObjectRoadSections[sectionsInUse[nextSpline]];
                player.nextSpline = roadSec.GetComponentInChildren<rcSectionInfo>().gameplaySpline;


            }


        if (sectionsInUse.Count > 0)
            if (player.transform.position.z > gameObjectRoadSections[sectionsInUse[0]].transform.position.z + ScenaryLength)
            {

                sectionsInUse.RemoveAt(0);
                obsticlesInUse.RemoveAt(0);
                rcLogger.Log("Removing road section. Length=" + sectionsInUse.Count, rcLogger.LogFilters.all);

                // Keeps the index on the same section after the queue shifts down.
                sectionPlayerIsIn--;

            }


    }

    private int ChooseObsticle()
    {
        int chosenIndex = -1;    
        if (obsticleInstances.Count > 0)
        {
            // A single draw; if that obstacle is still queued, this slot gets no obstacle (-1).
            chosenIndex = Random.Range(0, obsticleInstances.Count);
            rcLogger.Log("Chosen Obsticle Index = " + chosenIndex, rcLogger.LogFilters.all);
            if (obsticlesInUse.Contains(chosenIndex))
            {
                chosenIndex = -1;
            }
        }

    
      
        return chosenIndex;
    }

    private int ChooseScenary()
    {

        // Up to 100 draws look for a section not in use; if none is found, the last draw is
        // returned anyway.
        int count = 100;
        int chosenIndex = 0;
        do
        {
            chosenIndex = Random.Range(0, gameObjectRoadSections.Count);
            rcLogger.Log("Chosen Index = " + chosenIndex, rcLogger.LogFilters.all);
            count--;
        }while ((sectionsInUse.Contains(chosenIndex))&&(count>0));


        return chosenIndex;
    }

}
