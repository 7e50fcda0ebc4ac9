#region Using Directives

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#endregion


/// <summary>
/// Maintains the list of HUD displays that are activated depending on
/// what gamestates are required, this allows us to treat them as their
/// own individual objects with clear paths of 'control' going down.
/// </summary>
public class rcHUDController : MonoBehaviour
{
	#region Object Fields

	public rcDistanceDisplay 		distanceDisplay;
	public rcRespawnDisplay			respawnDisplay;
	public rcSnowflakeDisplay		snowflakeDisplay;
	public rcNewLocationDisplay		newLocationDisplay;
	public rcPauseDisplay			pauseDisplay;
	public rcPresentsDisplay		presentsDisplay;
	public rcPresentsDisplay		checkpointsDisplay;			// should eventually be renamed to 'CheckpointsDisplay'
	
	public GameObject frontEndPrefab;
		
	public bool autoDisableSnowflakes = true;
	
	public rcFrontEnd frontEnd;

	#endregion

	#region Class Fields

	/// <summary>
	/// Set in Awake; it stays null until then and after ClearInstance is called.
	/// </summary>
	static rcHUDController s_Instance = null;

	#endregion

	#region Public Methods

	public static rcHUDController GetInstance()
	{
		return s_Instance;
	}

	public static void ClearInstance()
	{
		s_Instance = null;
	}

	#endregion

	#region Protected Methods


	void Awake()
	{
		s_Instance = this;
	}

	// Use this for initialization
	void Start()
	{
		rcLogger.Log("Screen Size = " + Screen.width + "x" + Screen.height, rcLogger.LogFilters.all);

		// hide by default
		if (autoDisableSnowflakes)
			snowflakeDisplay.Hide(0f);
		else
			snowflakeDisplay.Show(-1f, 0f);

		// this might be in [1] or [2] depending if swap to a standalone frontend 
		// build or play straight within the game
		GameObject frontendContainer = GameObject.Find("Layer_Built_HUD/FrontEnd");
		
		// Falls back to the source HUD path when the built HUD layer isn't present.
		if (!frontendContainer)
			frontendContainer = GameObject.Find("Layer_Source_HUD/FrontEnd");
		
		// A frontEnd set in the inspector is kept and not replaced by the one found in the scene.
		if (frontendContainer != null && !frontEnd)
			frontEnd = frontendContainer.GetComponent<rcFrontEnd>();		 
	}

	public void InstanciateFrontEnd()
	{
		GameObject frontEndObject = Object.Instantiate(frontEndPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		// Parenting it here means it is cleaned up along with this HUD.
		frontEndObject.transform.parent = transform; // to make it regular if destroyed after played game
		
		frontEnd = frontEndObject.GetComponent<rcFrontEnd>();
		frontEnd.Prepare();
	}
		
		
	public void DestroyFrontEnd()
	{
		if (frontEnd != null)
		{
			Object.Destroy(frontEnd.gameObject);
			frontEnd = null;
			
			// Waits one frame so the Destroy has finished before unused assets are unloaded.
			StartCoroutine(UnloadAssets());
		}

	}
	
	private IEnumerator UnloadAssets()
	{
		yield return null;
		
		rcLogger.Log("Unloading unused assets...", rcLogger.LogFilters.all);
		AsyncOperation async = Resources.UnloadUnusedAssets();
		while (!async.isDone) yield return null;
		
		yield return null;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		
	}

	#endregion
}
