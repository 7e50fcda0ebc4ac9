/*
 * Chooses, loads and instantiates the next level section from a pool of asset bundles. Start seeds
 * a shared last-used time for each bundle that has a spawn cooldown, then begins sorting the pool
 * by name into direction lists over several frames. Each CreateNewSection call either uses
 * firstAssetBundle for the first section or rolls a direction and draws random bundles until
 * IsAssetBundleAtGood accepts one. It then loads that bundle, leaves the instantiated section
 * inactive under this object in nextSection, and starts UpdateLowestTime to flag the eligible
 * bundle with the smallest timeToPass. Cooldowns and in-use bundles live in the
 * RunningGameMainController singleton.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelSectionManager : MonoBehaviour 
{
	public enum SectionType
	{
		NONE,
		LOW,
		HIGH
	}
	
	public enum SectionLocation
	{
		NONE,
		ARCTIC,
		URBAN,
		SUBURBAN,
		RURAL
	}
	
	public SectionLocation sectionLocation = SectionLocation.RURAL;
	public SectionType sectionType = SectionType.LOW;
	public string firstAssetBundle;
	/// <summary>
	/// Full pool, and also the fallback whenever a direction list is empty, sorting is unfinished
	/// or five picks have already been rejected.
	/// </summary>
	public List<AssetBundleWithTime> assetBundles;
	
	/// <summary>
	/// Direction lists filled by SortAssetBundles; a bundle whose name matches none of the tags
	/// goes into no list and can only be drawn from the full pool.
	/// </summary>
	private List<AssetBundleWithTime> straightAssetBundles = new List<AssetBundleWithTime>();
	private List<AssetBundleWithTime> upAssetBundles = new List<AssetBundleWithTime>();
	private List<AssetBundleWithTime> downAssetBundles = new List<AssetBundleWithTime>();
	private List<AssetBundleWithTime> leftAssetBundles = new List<AssetBundleWithTime>();
	private List<AssetBundleWithTime> rightAssetBundles = new List<AssetBundleWithTime>();
	private List<AssetBundleWithTime> roundAssetBundles = new List<AssetBundleWithTime>();
	
	public bool shouldSortAssetBundles = false;
	/// <summary>
	/// Stays false until SortAssetBundles finishes, and until then CreateNewSection ignores the
	/// direction lists.
	/// </summary>
	private bool assetBundlesSorted = false;
	
	[Serializable]
	public class AssetBundleWithTime
	{
		public string assetBundleName;
		public float timeBetweenSpawns;
		public string onlyUseIn;
		public bool notForTransitions;
		
		[HideInInspector]
		public float timeToPass;
		[HideInInspector]
		public bool lowestTimeInSet;
	}
	
	public rcSectionInfo nextSection;
	
	/// <summary>
	/// Counts sections made since Start or Init; zero means the next call may use the first bundle.
	/// </summary>
	protected int numSectionsCreated;

	// Use this for initialization
	void Start () 
	{
		numSectionsCreated = 0;
		
		for (int i = 0; i < assetBundles.Count; i++)
		{
			if (assetBundles[i].timeBetweenSpawns > 0.0f)
			{
				// Seeds timed bundles with -1000 so they pass the cooldown test at once: with
				// timeBetweenSpawns 30 at Time.time 5, 5 > -1000 + 30. Untimed bundles get no
				// entry, which matches IsAssetBundleAtGood reading the time only when
				// timeBetweenSpawns > 0, and an existing key keeps its stored time.
				if (!RunningGameMainController.GetInstance().TimeLastUsedAssetBundle.ContainsKey(assetBundles[i].assetBundleName))
				{
					RunningGameMainController.GetInstance().TimeLastUsedAssetBundle.Add(assetBundles[i]
					.assetBundleName, -1000.0f);
				}
			}
		}
		
		StartCoroutine(SortAssetBundles());
	}
	
	private IEnumerator SortAssetBundles()
	{
		assetBundlesSorted = false;
		
		foreach (AssetBundleWithTime assetBundle in assetBundles)
		{
			yield return null;
			// Tags are tested in order and the first match wins, so a name holding both _s_ and
			// _u_ goes to straight; each test waits a frame to spread the work.
			if (assetBundle.assetBundleName.Contains("_s_"))
			{
				straightAssetBundles.Add(assetBundle);
			}
			else
			{
				yield return null;
				if (assetBundle.assetBundleName.Contains("_u_"))
				{
					upAssetBundles.Add(assetBundle);
				}
				else
				{
					yield return null;
					if (assetBundle.assetBundleName.Contains("_d_"))
					{
						downAssetBundles.Add(assetBundle);
					}
					else
					{
						yield return null;
						if (assetBundle.assetBundleName.Contains("_l_"))
						{
							leftAssetBundles.Add(assetBundle);
						}
						else
						{
							yield return null;
							if (assetBundle.assetBundleName.Contains("_r_"))
							{
								rightAssetBundles.Add(assetBundle);
							}
							else
							{
								yield return null;
								if (assetBundle.assetBundleName.Contains("ound"))
								{
									roundAssetBundles.Add(assetBundle);
								}
							}
						}
					}
				}
			}
		}
		
		assetBundlesSorted = true;
	}
	
	private IEnumerator LoadSubScene(string sceneName)
	{
		rcLogger.Log ("Loading subscene: " + sceneName, rcLogger.LogFilters.all);
		
		// Loads the scene additively and yields until the load completes.
		AsyncOperation async = Application.LoadLevelAdditiveAsync(sceneName);
        yield return async;
	}

	void Update () 
	{
		
	}
	
	public void Init()
	{
		// Resetting the count lets the next CreateNewSection use firstAssetBundle again.
		numSectionsCreated = 0;
	}
	
	private IEnumerator LoadAssetBundle(string assetBundleName)
	{
		string assetBundlePath = Application.streamingAssetsPath + "/AssetBundles/ANDROID/" + assetBundleName + ".unity3d";
		
		AssetBundle assetBundle = null;
		
		// URL-style paths are read through WWW, while plain file paths are opened directly.
		if (assetBundlePath.Contains("://"))
		{
			WWW www = new WWW(assetBundlePath);
			yield return www;
			assetBundle = www.assetBundle;
			www.Dispose();
		}
		else
		{
			assetBundle = AssetBundle.CreateFromFile(assetBundlePath);
		}
		
		RunningGameMainController.GetInstance().AssetBundles.Add(assetBundleName, assetBundle);
		// Marks the bundle as in use, so IsAssetBundleAtGood rejects it for later picks.
		RunningGameMainController.GetInstance().AssetBundlesInUse.Add(assetBundleName);
		yield return null;
		// The prefab inside each bundle must carry the bundle's own name.
		AssetBundleRequest request = assetBundle.LoadAsync(assetBundleName, typeof(GameObject));
		yield return request;

		GameObject nextSectionObj = (GameObject)Instantiate(request.asset);
		
		nextSectionObj.name = assetBundleName;
		nextSectionObj.transform.parent = transform;
		nextSection = nextSectionObj.GetComponentInChildren<rcSectionInfo>();
		// Left inactive; the caller reads nextSection after this coroutine ends.
		nextSectionObj.SetActive(false);
	}
	
	private AssetBundleWithTime GetRandomAssetBundleFromList(List<AssetBundleWithTime> listToUse)
	{
		// Integer Range excludes its maximum, so every index can come up; the list must not be
		// empty.
		int nextSectionIndex = UnityEngine.Random.Range(0, listToUse.Count);
		return listToUse[nextSectionIndex];
	}
	
	public virtual IEnumerator CreateNewSection(rcLevelControllerBase currentLevelController, rcLevelControllerBase nextLevelController, SectionLocation previousSectionLocation, string levelName)
	{
		nextSection = null;
		bool foundOK = false;
		string assetBundleName = string.Empty;
		
		bool useFirstAssetBundle = false;
		if (numSectionsCreated == 0 && !(string.IsNullOrEmpty(firstAssetBundle)))//if it's the first one and there IS a first asset bundle then use it
		{
			// A suburban section that follows an urban one skips the first bundle, and the random
			// pick below overwrites assetBundleName.
			if (sectionLocation == SectionLocation.SUBURBAN && previousSectionLocation == SectionLocation.URBAN)
			{
				useFirstAssetBundle = false;
			}
			else
			{
				useFirstAssetBundle = true;
			}
			assetBundleName = firstAssetBundle;
			yield return null;
		}
		
		if (!(useFirstAssetBundle))
		{
			int attempts = 0;
			do
			{
				List<AssetBundleWithTime> listToUse = assetBundles;
				// After five rejected picks, or before sorting ends, picks come from the full
				// pool.
				if (assetBundlesSorted && attempts < 5)
				{
					// Range(0, 101) yields 0 to 100, so round sections get the 16 values 85 to
					// 100; a roll of 70 selects the left list.
					int randomNumber = UnityEngine.Random.Range(0, 101);
					if (randomNumber < 25)//25% chance for a straight
					{
						listToUse = straightAssetBundles;
					}
					else if (randomNumber < 45)//20% chance for an up
					{
						listToUse = upAssetBundles;
					}
					else if (randomNumber < 65)//20% chance for a down
					{
						listToUse = downAssetBundles;
					}
					else if (randomNumber < 75)//10% chance for a left
					{
						listToUse = leftAssetBundles;
					}
					else if (randomNumber < 85)//10% chance for a right
					{
						listToUse = rightAssetBundles;
					}
					else
					{
						listToUse = roundAssetBundles;
					}
				}
				
				// An empty direction list falls back to the full pool.
				AssetBundleWithTime assetBundle = GetRandomAssetBundleFromList(listToUse.Count > 0 ? listToUse : assetBundles);
				
				foundOK = IsAssetBundleAtGood (assetBundle, currentLevelController, nextLevelController, true, levelName);
				if (foundOK)
				{
					assetBundleName = assetBundle.assetBundleName;
					if (assetBundle.timeBetweenSpawns > 0.0f)
					{
						// Stamps the use time so this bundle stays ineligible until
						// timeBetweenSpawns seconds have passed: used at 100 with spacing 30, it
						// is free again after 130.
						RunningGameMainController.GetInstance().TimeLastUsedAssetBundle[assetBundleName] = Time.time;
					}
				}
				
				attempts++;
			
				// One pick per frame.
				yield return null;
			
			} while (foundOK == false);
		}
		
		numSectionsCreated++;

		yield return StartCoroutine(LoadAssetBundle(assetBundleName));
		yield return null;
		// Not awaited: the lowest-time flag updates over the following frames while the caller
		// carries on.
		StartCoroutine(UpdateLowestTime(currentLevelController, nextLevelController));
	}
	
	private IEnumerator UpdateLowestTime(rcLevelControllerBase currentLevelController, rcLevelControllerBase nextLevelController)
	{
		// The start value is far above any plausible timeToPass, so the first eligible bundle
		// wins, and the strict < keeps the earliest index on ties.
		float lowestTime = Time.time + 9999.0f;
		int lowestTimeSegment = -1;
		for (int i = 0; i < assetBundles.Count; i++)
		{
			AssetBundleWithTime at = assetBundles[i];
			assetBundles[i].lowestTimeInSet = false;
			
			// Eligibility here ignores cooldowns and passes no level name, so any bundle with
			// onlyUseIn set is skipped, since an empty name contains no non-empty text.
			if (at.timeToPass < lowestTime && IsAssetBundleAtGood (at, currentLevelController, nextLevelController, false))
			{
				lowestTime = at.timeToPass;
				lowestTimeSegment = i;
			}
			yield return null;
		}
		yield return null;
		// If no bundle qualified, every flag stays cleared.
		if (lowestTimeSegment > -1)
		{
			assetBundles[lowestTimeSegment].lowestTimeInSet = true;
		}
	}
	
	/// <summary>
	/// True when the name is non-empty, the current controller and any next controller allow it,
	/// and it is not in use. Its cooldown must have passed when useTimeVariables is set and the
	/// bundle is timed, levelName must contain onlyUseIn if that is set, and notForTransitions
	/// bundles pass only when the main controller permits them.
	/// </summary>
	private bool IsAssetBundleAtGood(AssetBundleWithTime assetBundle, rcLevelControllerBase currentLevelController, rcLevelControllerBase nextLevelController, bool useTimeVariables = true, string levelName = "")
	{
		string assetBundleName = assetBundle.assetBundleName;
		return (!string.IsNullOrEmpty (assetBundleName) && 
			currentLevelController.CanUseSection(assetBundleName) &&
			(nextLevelController == null || nextLevelController.CanUseSection(assetBundleName)) && 
			!RunningGameMainController.GetInstance().AssetBundlesInUse.Contains(assetBundleName) &&
			(!useTimeVariables || assetBundle.timeBetweenSpawns <= 0.0f || (Time.time > RunningGameMainController.GetInstance().TimeLastUsedAssetBundle[assetBundleName] + assetBundle.timeBetweenSpawns)) &&
			(string.IsNullOrEmpty(assetBundle.onlyUseIn) || levelName.Contains(assetBundle.onlyUseIn)) &&
			(assetBundle.notForTransitions == false || RunningGameMainController.GetInstance().CanSpawnTilesNotForTransition()));
	}
}
