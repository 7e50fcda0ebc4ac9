/*
 * Fills one track section with a pooled obstacle layout and optional tappable snowflakes through
 * coroutines, and removes them again. The overload that takes a pattern list picks a prefab list,
 * stepping down in difficulty while a level has none, and hands off to the overload that takes a
 * prefab list. That overload chooses a layout, preferring one with an unused pooled instance, and
 * parents the instance beside this section before starting its setup. isInitialised makes repeat
 * calls do nothing unless forced. RemoveObstacles returns the snowflakes, then the layout's
 * obstacles, then the layout object itself to the object creator.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class rcSectionInfo : MonoBehaviour
{
	public enum SectionScene
	{
		urban,
		suburban,
		rural,
		arctic,
	};
	
	public enum SectionTypes
	{
		straight,
		slopeUp,
		slopeDown,
		shiftLeft,
		shiftRight,
		vista,
		roundabout,
		introVista
	};
	
	public SectionTypes sectionType;
	public SectionScene sectionScene;
	public float sectionLengthZ;
	public float sectionLengthX;
	public int sectionNumber;
	
	/// <summary>
	/// Prefab list from the last initialisation, which GetObstacleLayoutIndex draws from.
	/// </summary>
	private List<GameObject> obstacleLayouts;
	
	public rcSpline gameplaySpline;
	/// <summary>
	/// The base class never assigns this, so it stays 0 unless a subclass sets it.
	/// </summary>
	protected float splineStartingPoint;
	
	public float SplineStartingPoint
	{
		get
		{
			return splineStartingPoint;
		}
	}
	
	private bool isInitialised;
	
	private GameObject obstacleLayout;
	public GameObject ObstacleLayout
	{
		get
		{
			return obstacleLayout;
		}
	}
	
	/// <summary>
	/// The placed pooled instance that RemoveObstacles hands back; null when none is placed.
	/// </summary>
	private rcObstacleLayout obstacleLayoutInUse;
	
	private rcTapSnowflakes tapSnowflakes;
	
	public Vector2 pathOffset;

	// Use this for initialization
	void Start()
	{
		isInitialised = false;
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	public virtual IEnumerator RemoveObstacles(rcObjectCreater objectCreater)
	{
		yield return null;
		
		yield return StartCoroutine(RemoveTapSnowflakes(objectCreater));
		
		if (obstacleLayoutInUse != null)
		{
			yield return StartCoroutine(obstacleLayoutInUse.ReturnObstacles(objectCreater));
		
			// The layout root goes back only after its obstacles, and clearing the reference makes
			// a second call skip this block.
			objectCreater.ReturnObject(obstacleLayoutInUse.gameObject);
			obstacleLayoutInUse = null;
		}
	}
	
	public virtual IEnumerator Initialise(bool forceReinitialise, int difficultyLevel, rcObstaclePatternsList obstaclePatternList,
		bool placeObstacles, rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs, float trackWidth)
	{

		List<GameObject> obstaclePatternPrefabs;
		// Tries the requested level and steps down while the list is null or empty, stopping after
		// level 1 is tried. For example, level 3 with nothing at 3 tries 2, then 1. The result may
		// still be null or empty, and then no layout is placed.
		int startDifficulty = difficultyLevel;
		do
		{
			obstaclePatternPrefabs = obstaclePatternList.GetObstaclesList(startDifficulty, (int)sectionType);
			startDifficulty--;
		}
		while (startDifficulty > 0 && (obstaclePatternPrefabs == null || obstaclePatternPrefabs.Count == 0));
		// This overload has no yield, so it is not an iterator. It returns the other overload's
		// enumerator, which the caller must run as a coroutine.
		return Initialise(forceReinitialise, difficultyLevel, obstaclePatternPrefabs, placeObstacles, objectCreater, collectablePrefabs, trackWidth);
	}
	
	public virtual IEnumerator Initialise(bool forceReinitialise, int difficultyLevel, List<GameObject> obstaclePatternPrefabs,
	                                        bool placeObstacles, rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs, float trackWidth)
	{
		yield return null;
		
		if (forceReinitialise || !isInitialised)
		{
			obstacleLayouts = obstaclePatternPrefabs;
			
			// Cleared first so ObstacleLayout reads null when nothing is placed this pass.
			obstacleLayout = null;
			if (obstaclePatternPrefabs != null && placeObstacles && obstacleLayouts != null && obstacleLayouts.Count > 0)
			{
				obstacleLayout = GetObstacleLayoutIndex(difficultyLevel);
				
				if (obstacleLayout != null)
				{
					GameObject newObstacleLayout = objectCreater.GetObjectFromPrefab(obstacleLayout);
					
					yield return null;
					
					// The instance sits under this section's parent at local origin, one step per
					// frame.
					newObstacleLayout.transform.parent = transform.parent;
					yield return null;
					
					newObstacleLayout.transform.localPosition = Vector3.zero;
					yield return null;
					
					obstacleLayoutInUse = newObstacleLayout.GetComponent<rcObstacleLayout>();
					// Init is started but not awaited, so this coroutine can finish before the
					// layout's setup does.
					StartCoroutine(obstacleLayoutInUse.Init(sectionScene, objectCreater, this, collectablePrefabs,
						trackWidth));
					yield return null;
				}
			}
			
			if (rcObjectMgr.showTappableSnowflakes && !rcObjectMgr.playerSettings.TutorialBlockingOffTrackSnowflakesSpawning)
			{
				yield return StartCoroutine(InitTapSnowflakes(difficultyLevel, objectCreater, collectablePrefabs));
			}
			
			// Set only at the end of a full pass, so a later call repeats nothing unless
			// forceReinitialise is true.
			isInitialised = true;
		}
	}
	
	private IEnumerator RemoveTapSnowflakes(rcObjectCreater objectCreater)
	{
		if (tapSnowflakes != null)
		{
			yield return StartCoroutine(tapSnowflakes.RemoveShowflakes(objectCreater));
		}
		
		yield return null;
	}
	
	private IEnumerator InitTapSnowflakes(int difficultyLevel, rcObjectCreater objectCreater, RunningGameMainController.CollectablePrefabs collectablePrefabs)
	{
		// GetComponentInChildren searches the parent object and its children, not only this
		// section.
		tapSnowflakes = transform.parent.gameObject.GetComponentInChildren<rcTapSnowflakes>();
		
		yield return null;
		
		if (tapSnowflakes != null)
		{
			yield return StartCoroutine(tapSnowflakes.InitSnowflakes(difficultyLevel, objectCreater, collectablePrefabs));
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Returns a prefab, not an index. It draws random indices without repeats until a prefab has
	/// an unused pooled instance or every index has been tried; in the second case the last prefab
	/// drawn is returned anyway. With 3 prefabs and none free, all 3 are tried and the third drawn
	/// is returned.
	/// </summary>
	private GameObject GetObstacleLayoutIndex(int difficultyLevel)
	{
		List<int> indexList = new List<int>();
		
		int randomIndex = (int)Random.Range(0, obstacleLayouts.Count);
		indexList.Add (randomIndex);
		
		GameObject testObstacleLayout = obstacleLayouts[randomIndex];
		
		rcObjectCreater objCreater = rcObjectCreater.GetInstance();
		
		while (!objCreater.HasUnusedObjectForPrefab(testObstacleLayout) && indexList.Count < obstacleLayouts.Count)
		{
			randomIndex = (int)Random.Range(0, obstacleLayouts.Count);
			
			// Redraws until an untried index appears; the outer condition guarantees one remains.
			while (indexList.Contains(randomIndex))
			{
				randomIndex = (int)Random.Range(0, obstacleLayouts.Count);
			}
			
			indexList.Add (randomIndex);
			
			testObstacleLayout = obstacleLayouts[randomIndex];
		}
		
		return testObstacleLayout;
	}
}
