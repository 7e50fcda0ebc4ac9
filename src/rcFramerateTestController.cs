/*
 * Streams baked scenes additively and lays level sections end to end every five seconds, then
 * steers a spline follower from section to section while logging memory figures. Start records the
 * start time, queues two scene names and loads a shader bundle. Each five-second tick of Update
 * either streams the next scene through StreamLevelCoroutine or, once sceneLoaded is set, starts
 * PlaceSection for the next index. The shared lists sectionsPlaced and sectionPlacedNames fill
 * only when PlaceSection finishes, and once three sections have been counted Update hands their
 * gameplay splines to the follower in order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class rcFramerateTestController : MonoBehaviour 
{
	/// <summary>
	/// Follower that receives each placed section's gameplay spline, first via SetNewSpline and
	/// later through nextSpline.
	/// </summary>
	public rcSplineFollower snowman;

	/// <summary>
	/// Scene names cycled in order; StreamLevelCoroutine loads name + "_Baked" and then looks up
	/// "SectionManager_" + name.
	/// </summary>
	private List<string> scenesToLoad = new List<string>();
	/// <summary>
	/// Index of the last section placed in the current scene, reset to -1 when a scene finishes
	/// loading; reaching 1000 moves on to the next scene.
	/// </summary>
	private int lastSectionPlaced = -1;
	/// <summary>
	/// Starts at -1 so that the first increment in Update selects scene 0.
	/// </summary>
	private int sceneIndex = -1;
	private int lastSceneIndex = -1;
	/// <summary>
	/// Bundles keyed by section name; the asset-bundle branch of PlaceSection adds them and
	/// UnloadAssets unloads and removes them.
	/// </summary>
	private Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// Placed section roots in placement order; PlaceSection positions each new section from the
	/// last entry, and Update reads splines from it by index.
	/// </summary>
	private List<GameObject> sectionsPlaced = new List<GameObject>();
	/// <summary>
	/// Names of placed sections; the asset-bundle branch skips any name already listed here.
	/// </summary>
	private List<string> sectionPlacedNames = new List<string>();
	/// <summary>
	/// Reset whenever Update acts, so Update does its work in five-second steps rather than once.
	/// </summary>
	private float timeStarted;
	/// <summary>
	/// Stays false until StreamLevelCoroutine has found the section manager, which keeps Update
	/// from placing sections early.
	/// </summary>
	private bool sceneLoaded;
	private LevelSectionManager sectionManager;
	/// <summary>
	/// Incremented as soon as placement starts, while sectionsPlaced grows only when PlaceSection
	/// finishes, so the two can differ for several frames.
	/// </summary>
	private int numSectionsPlaced;
	/// <summary>
	/// Index into sectionsPlaced of the section whose spline the follower is currently on.
	/// </summary>
	private int sectionSnowmanIsIn;

	void Start()
	{
		timeStarted = Time.time;
		scenesToLoad.Add("Urban_Low_Preloaded");
		scenesToLoad.Add("Rural_Low_Preloaded");
		StartCoroutine(LoadShaderAssetBundle());
	}

	/// <summary>
	/// Loads the shader bundle synchronously from streaming assets, waits one frame, then
	/// instantiates its main asset as a child of this object.
	/// </summary>
	IEnumerator LoadShaderAssetBundle()
	{
		string assetBundlePath = Application.streamingAssetsPath + "/AssetBundles/ANDROID" + "/Shaders.unity3d";
		AssetBundle assetBundle = AssetBundle.CreateFromFile(assetBundlePath);
		yield return null;
		GameObject shaderObj = (GameObject)Instantiate(assetBundle.mainAsset);
		shaderObj.transform.parent = this.transform;	
		yield return null;
	}

	void Update()
	{
		// Every tenth frame logs GC memory, Mono used size and Mono heap size, separated by ". ".
		if (Time.frameCount % 10 == 0)
		{
			Debug.Log(System.GC.GetTotalMemory(false) + ". " + Profiler.GetMonoUsedSize() + ". " + Profiler.GetMonoHeapSize());
		}
		float currentTime = Time.time - timeStarted;
		// Once three sections exist, a null nextSpline means the follower has taken up the queued
		// spline, so the follower index advances and the spline after it is queued; from 0 it goes
		// to 1 and queues sectionsPlaced[2].
		if (numSectionsPlaced >= 3)
		{
			if (snowman.nextSpline == null)
			{
				// Section has been fully transitioned
				sectionSnowmanIsIn++;
				snowman.nextSpline = sectionsPlaced[sectionSnowmanIsIn + 1].GetComponentInChildren<rcSectionInfo>().gameplaySpline;
			}
		}
		if (currentTime > 5)
		{
			timeStarted = Time.time;
			if (sceneLoaded)
			{
				if (lastSectionPlaced < 1000)
				{
					// Counted before the coroutine runs; on the third count the first two sections
					// were placed on earlier five-second ticks, so indices 0 and 1 already exist.
					numSectionsPlaced++;
					rcLogger.Log("Placing section", rcLogger.LogFilters.all);
					StartCoroutine(PlaceSection(lastSectionPlaced + 1));
					lastSectionPlaced++;
					if (numSectionsPlaced == 3)
					{
						snowman.SetNewSpline(sectionsPlaced[0].GetComponentInChildren<rcSectionInfo>().gameplaySpline, 0);
						snowman.nextSpline = sectionsPlaced[1].GetComponentInChildren<rcSectionInfo>().gameplaySpline;
						sectionSnowmanIsIn = 0;
					}
					// After 1000 placements, advances the scene index, wrapping past the end to 0,
					// streams that scene and clears sceneLoaded so placement stops until it is
					// ready.
					if (lastSectionPlaced >= 1000)
					{
						lastSceneIndex = sceneIndex;
						sceneIndex++;
						if (sceneIndex >= scenesToLoad.Count)
						{
							sceneIndex = 0;
						}
						StartCoroutine(StreamLevelCoroutine(scenesToLoad[sceneIndex]));
						sceneLoaded = false;
					}
				}


			}
			else
			{
				// First-load path: -1 becomes 0.
				sceneIndex++;
				StartCoroutine(StreamLevelCoroutine(scenesToLoad[sceneIndex]));
			}
		}
	}

	/// <summary>
	/// After a second, destroys the section five behind the count (with 7 placed it destroys index
	/// 2), then unloads its bundle with loaded objects and drops the name so it can be chosen
	/// again.
	/// </summary>
	IEnumerator UnloadAssets()
	{
		yield return new WaitForSeconds(1);
		int indexDestroying = numSectionsPlaced - 5;
		string objName = sectionsPlaced[indexDestroying].name;
		Destroy(sectionsPlaced[indexDestroying]);
		yield return new WaitForSeconds(1);
		rcLogger.Log("Destroying " + objName, rcLogger.LogFilters.all);
		if (assetBundles.ContainsKey(objName))
		{
			AssetBundle bundle = assetBundles[objName];
			yield return null;
			bundle.Unload(true);
			yield return null;
			assetBundles.Remove(objName);
			yield return null;
			sectionPlacedNames.Remove(objName);
		}
	}

	IEnumerator PlaceSection(int index)
	{
		// The first true flag in the else-if chain picks the section source; as set, the
		// preloaded-sections branch runs.
		bool doPrefabs = false;
		bool doSectionsNames = false;
		bool doSectionsScenes = false;	
		bool doPreloadedSections = true;
		bool doAssetBundles = true;

		GameObject sectionToPlace = null;
		if (doPrefabs)
		{
		}
		else if (doSectionsNames)
		{
		}
		else if (doSectionsScenes)
		{
		}
		else if (doPreloadedSections)
		{
			// Waits for the section manager to build a section, then uses the parent of its
			// nextSection transform as the section root.
			yield return StartCoroutine(sectionManager.CreateNewSection(null, null, LevelSectionManager.SectionLocation.URBAN, "foo"));
			sectionToPlace = sectionManager.nextSection.transform.parent.gameObject;
			Debug.Log("sectionToPlace=" + sectionToPlace.name);
		}
		else if (doAssetBundles)
		{
			string sectionName;
			// Draws random bundle names until one is not in sectionPlacedNames, which also keeps
			// the dictionary Add below from getting a duplicate key.
			do
			{
				int i = Random.Range(0, sectionManager.assetBundles.Count);
				sectionName = sectionManager.assetBundles[i].assetBundleName;
			}
			while (sectionPlacedNames.Contains(sectionName));

			string assetBundlePath = Application.streamingAssetsPath + "/AssetBundles/ANDROID" + "/" + sectionName + ".unity3d";
			AssetBundle assetBundle = AssetBundle.CreateFromFile(assetBundlePath);
			rcLogger.Log("Creating " + sectionName, rcLogger.LogFilters.all);
			assetBundles.Add(sectionName, assetBundle);
			AssetBundleRequest request = assetBundle.LoadAsync(sectionName, typeof(GameObject));
			yield return request;
			sectionToPlace = (GameObject)Instantiate(request.asset);
			rcLogger.Log("sectionToPlace=" + sectionToPlace, rcLogger.LogFilters.all);
			sectionToPlace.transform.parent = sectionManager.transform;	
			sectionToPlace.name = sectionName;
		}
		// Each section starts at the previous one's position plus its pathOffset in x and y and
		// its sectionLengthZ in z: last at (0,0,100) with offset (2,-5) and length 200 gives
		// (2,-5,300).
		if (sectionsPlaced.Count > 0)
		{
			GameObject lastSection = sectionsPlaced[sectionsPlaced.Count - 1];
			rcSectionInfo info = lastSection.GetComponentInChildren<rcSectionInfo>();
			sectionToPlace.transform.position = new Vector3(lastSection.transform.position.x + info.pathOffset.x, lastSection.transform.position.y + info.pathOffset.y, lastSection.transform.position.z + info.sectionLengthZ);
		}
		else
		{
			sectionToPlace.transform.position = new Vector3(0, 0, 0);
		}
		// Activation and list updates are spread over frames; Update can only see the section
		// after it has been added to sectionsPlaced.
		yield return null;
		sectionToPlace.SetActive(true);
		yield return null;
		yield return null;
		yield return null;
		sectionsPlaced.Add(sectionToPlace);
		sectionPlacedNames.Add(sectionToPlace.name);
		yield return null;
	}

	/// <summary>
	/// Streams a scene additively under its plain name, with no "_Baked" suffix.
	/// </summary>
	IEnumerator LoadSubScene(string sceneName)
	{
		rcLogger.Log("Streaming scene " + sceneName, rcLogger.LogFilters.all);
	
		UnityEngine.AsyncOperation levelStreamingAsync = Application.LoadLevelAdditiveAsync(sceneName);	
		yield return levelStreamingAsync;
	}

	IEnumerator StreamLevelCoroutine(string sceneName)
	{
		yield return null;


		
		rcLogger.Log("Streaming scene " + sceneName, rcLogger.LogFilters.all);
		yield return null;
		// Loads the baked variant of the scene additively and waits until the operation completes.
		UnityEngine.AsyncOperation levelStreamingAsync = Application.LoadLevelAdditiveAsync(sceneName + "_Baked");	
		yield return levelStreamingAsync;
		rcLogger.Log("Scene loaded", rcLogger.LogFilters.all);

		// Needs an object named "SectionManager_" + sceneName in the loaded scene; the index reset
		// makes the new scene's sections count from 0.
		sectionManager = GameObject.Find("SectionManager_" + sceneName).GetComponent<LevelSectionManager>();
		lastSectionPlaced = -1;

		yield return null;

		// Set last, so Update places sections only after the manager has been found.
		sceneLoaded = true;
	}

	/// <summary>
	/// Destroys the "Layer_Geometry_" + sceneName root, one frame after logging.
	/// </summary>
	IEnumerator UnloadLevel(string sceneName)
	{
		yield return null;
		rcLogger.Log("Unloading scene " + sceneName, rcLogger.LogFilters.all);
		GameObject layerGeometry = GameObject.Find("Layer_Geometry_" + sceneName);
		yield return null;
		Destroy(layerGeometry);
		yield return null;
	}
}
