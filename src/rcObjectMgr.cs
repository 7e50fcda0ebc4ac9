/*
 * Gives static, lazily resolved access to scene-wide components. Each one is first looked up in
 * the loaded scene and otherwise created, either as a new object or from a prefab under
 * Resources/SystemPrefabs, and is then kept across scene loads. The static constructor runs before
 * the first static access and sets the quality level, resolution, shader keywords, frame rate and
 * a version check. Spawned objects are parented under one shared container that is not made
 * persistent.
 */
using UnityEngine;

using System;

public class rcObjectMgr
{
	static TouchTracker touchTrackerInstance;
	static rcFade fadeInstance;
	static rcEventMgr eventMgrInstance;
	static GameObject dynamicObjectsContainer;
	static string expectedUnityVersion = "4.2.2f1";

	public static bool useDynamicShadows = true;
	public static bool useSnowfallParticles = true;
	public static bool preloadRunningSections = false;
	public static bool showSnowflakeParticles = true;
	public static bool showTappableSnowflakes = true;

	// constructor for static variables
	static rcObjectMgr()
	{
		// Reading the property forces the game daemon to be found or instantiated from its system
		// prefab before any of the settings below are applied.
		rcMainDaemon daemon = rcObjectMgr.gameDaemon;

		int qualityLevel_Beautiful = -1;
		int qualityLevel_Good = -1;
		int qualityLevel_Fantastic = -1;
		int qualityLevel_GoodKindle = -1;
		string[] qualityNames = QualitySettings.names;
		// Matching is exact and case-sensitive, and an index stays -1 when its name is not
		// defined; if a name appears twice, the later index wins.
		for ( int n = 0; n < qualityNames.GetLength(0); ++n )
		{
			string nameString = qualityNames[n];

			if ( nameString == "Fantastic" )
			{
				qualityLevel_Fantastic = n;
			}
			else if ( nameString == "Beautiful" )
			{
				qualityLevel_Beautiful = n;
			}
			else if ( nameString == "Good" )
			{
				qualityLevel_Good = n;
			}
			else if ( nameString == "Good-Kindle" )
			{
				qualityLevel_GoodKindle = n;
			}
		}

		// Every other device uses the Beautiful level; if that name is missing, the value stays -1
		// and the current quality level is left untouched.
		int quality_level = qualityLevel_Beautiful;

        // AMAZON HACK 1: lower res screen size
        Debug.Log( "SystemInfo.deviceModel = " + SystemInfo.deviceModel );
        // The device model must match one of these strings exactly; any other model skips the
        // reduced settings.
        if (SystemInfo.deviceModel == "Amazon KFOT" ||		// Kindle
            SystemInfo.deviceModel == "Amazon KFTT" ||      // Kindle Fire 7"
            SystemInfo.deviceModel == "Amazon KFJWA" ||     // Kindle Fire HD 8.9" 4G
            SystemInfo.deviceModel == "Amazon KFJWI" ||     // Kindle Fire HD 8.9" WiFi
            SystemInfo.deviceModel == "samsung GT-P3110"    // Samsung Galaxy Tab 2 7" WiFi
        )
		{
            {
                // Integer arithmetic scales both sides to three quarters and truncates, so
                // 1280x800 becomes 960x600 and a 1366-wide screen becomes 1024; the HUD scale is
                // switched to match.
                Screen.SetResolution(Screen.width * 3 / 4, Screen.height * 3 / 4, true);
                rcHudScale.useHUDSize = rcHudScale.HUDSize.ThreeQuater;
                
            }
            
            Shader.DisableKeyword("RC_IPAD1_OFF");
            Shader.EnableKeyword("RC_IPAD1_ON");

			// If the device-specific level name is not defined, -1 is stored here and no quality
			// level is applied at all, not even Beautiful.
			quality_level = qualityLevel_GoodKindle;
			useDynamicShadows = false;
			preloadRunningSections = true;
		}


		if ( quality_level != -1 )
		{
			QualitySettings.SetQualityLevel(quality_level, true);
		}

		// Field initialisers run before this body, so at this point the flag is false only when
		// the device branch above cleared it.
		if ( !useDynamicShadows )
		{
			Shader.DisableKeyword("RC_DYNAMIC_SHADOWS_ON");
			Shader.EnableKeyword("RC_DYNAMIC_SHADOWS_OFF");
		}

		Application.targetFrameRate = 30;
		Application.backgroundLoadingPriority = ThreadPriority.Low;

		rcLogger.Log( "Unity Version: " + Application.unityVersion, rcLogger.LogFilters.all );
		// A mismatch with the expected version string pauses the editor and requests a quit;
		// outside the editor Quit ends the application, while inside it only the pause takes
		// effect.
		if ( Application.unityVersion != expectedUnityVersion )
		{
			rcLogger.LogError( "This version of Unity (" + Application.unityVersion + ") does not match expected version (" + expectedUnityVersion + ").", rcLogger.LogFilters.all );
			Debug.Break();
			Application.Quit();
		}

		rcLogger.Log( "Quality Setting: name = " + QualitySettings.names[QualitySettings.GetQualityLevel()], rcLogger.LogFilters.all );
		rcLogger.Log("Screen Resolution: width = " + Screen.currentResolution.width + " height = " + Screen.currentResolution.height, rcLogger.LogFilters.all);
	}

	public static TouchTracker touchTracker
	{
		get
		{
			// Unity's overloaded null check also treats a destroyed component as null, so a lost
			// instance is looked up or recreated on the next access; fade and eventMgr follow the
			// same pattern.
			if ( touchTrackerInstance == null )
			{
				touchTrackerInstance = (TouchTracker)FindObjectOfType<TouchTracker>();
				if ( touchTrackerInstance == null )
				{
                    GameObject inputManagerGameObject = new GameObject("InputMgr");
					touchTrackerInstance = inputManagerGameObject.AddComponent<TouchTracker>();
					// A fresh GameObject has no parent, so it passes the root-level check and
					// survives scene loads.
					SetPersistentGameObject(inputManagerGameObject);
				}
			}

			return touchTrackerInstance;
		}
	}
	
	public static rcFade fade
	{
		get
		{
			if ( fadeInstance == null )
			{
				fadeInstance = (rcFade)FindObjectOfType<rcFade>();
				if ( fadeInstance == null )
				{
					GameObject fadeGameObject = new GameObject( "Fade" );
					fadeInstance = fadeGameObject.AddComponent<rcFade>();
					SetPersistentGameObject(fadeGameObject);
				}
			}

			return fadeInstance;
		}
	}

	public static rcEventMgr eventMgr
	{
		get
		{
			if ( eventMgrInstance == null )
			{
				eventMgrInstance = (rcEventMgr)FindObjectOfType<rcEventMgr>();
				if ( eventMgrInstance == null )
				{
					GameObject eventMgrGameObject = new GameObject( "EventMgr" );
					eventMgrInstance = eventMgrGameObject.AddComponent<rcEventMgr>();
					SetPersistentGameObject(eventMgrGameObject);
				}
			}

			return eventMgrInstance;
		}
	}

	// set tag for objects that persist across level load
	// only works on top-level objects (parentless hierarchy)
	public static void SetPersistentGameObject(GameObject obj)
	{
		// DontDestroyOnLoad cannot keep a child alive on its own, so a parented object is only
		// logged and is neither tagged nor preserved.
		if (obj.transform.parent != null)
		{
			rcLogger.LogError("Persistent game objects can only exist at the root level!", rcLogger.LogFilters.all);
			return;
		}

		// The Persistent tag must be defined in the project's tag list, otherwise assigning it
		// throws.
		obj.tag = "Persistent";
		GameObject.DontDestroyOnLoad(obj);
	}

	public static void SetPersistentTag()
	{
		// Only root objects are passed on, since their children travel with them when the root is
		// preserved.
		Transform[] objects = (Transform[])UnityEngine.Object.FindObjectsOfType(typeof(Transform));
		foreach ( Transform tform in objects )
		{
			if ( tform.parent == null )
			{
				SetPersistentGameObject(tform.gameObject);
			}
		}
	}

	// set tag for dynamically created objects
	// parents them to the DynamicContainer
	public static void SetDynamicGameObject(GameObject obj)
	{
        // The container is cached but not made persistent, so after a scene load the cached
        // reference compares as null and is found again by name or recreated.
        if (dynamicObjectsContainer == null )
        {
            dynamicObjectsContainer = GameObject.Find( "Dynamic Objects Container" );
            if (dynamicObjectsContainer == null)
			{
				dynamicObjectsContainer = new GameObject( "Dynamic Objects Container" );
			}
		}
		// Reparenting keeps the world position, and everything under this container is destroyed
		// with the scene.
		obj.transform.parent = dynamicObjectsContainer.transform;
	}

	// safe instantiation
	public static GameObject SafeInstantiate(GameObject prefab)
	{
		GameObject instance = UnityEngine.Object.Instantiate(prefab) as GameObject;
		SetDynamicGameObject(instance);

		return instance;
	}

	public static GameObject SafeInstantiate(GameObject prefab, Vector3 pos, Quaternion rot)
	{
		GameObject instance = UnityEngine.Object.Instantiate(prefab, pos, rot) as GameObject;
		SetDynamicGameObject(instance);

		return instance;
	}

	public static Component SafeInstantiate(Component prefab)
	{
		// Cloning a component clones its whole GameObject and returns the matching component on
		// the copy, whose gameObject is then reparented.
		Component instance = UnityEngine.Object.Instantiate(prefab) as Component;
		SetDynamicGameObject(instance.gameObject);

		return instance;
	}

	public static Component SafeInstantiate(Component prefab, Vector3 pos, Quaternion rot)
	{
		Component instance = UnityEngine.Object.Instantiate(prefab, pos, rot) as Component;
		SetDynamicGameObject(instance.gameObject);

		return instance;
	}

	// instantiates a prefab from system prefabs folder
	private static GameObject InstantiateSystemPrefab( string name )
	{
		// load from prefabs resource folder
		GameObject prefab = Resources.Load("SystemPrefabs/" + name) as GameObject;

		// instantiate
		GameObject instance = UnityEngine.Object.Instantiate(prefab) as GameObject;
		// Instantiate appends a clone suffix to the name, and restoring the prefab name keeps the
		// object findable by its plain name. A path that loads no prefab makes Instantiate throw
		// before this line.
		instance.name = prefab.name;

		// flag as persistent gameobject so the instance
		// of this prefab does not get destroyed between levels
		SetPersistentGameObject(instance);	
		
		return instance;
	}

	// safe find - avoids warning about deprecated calls
	public static T FindObjectOfType<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType( typeof( T ) ) as T;
	}

	public static UnityEngine.Object FindObjectOfType( Type type )
	{
		return UnityEngine.Object.FindObjectOfType( type );
	}

	// safe find - avoids warning about deprecated calls
	public static T[] FindObjectsOfType<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType( typeof( T ) ) as T[];
	}

	// find component on supplied gameObject or it's parent
	public static T FindParentOfType<T>( GameObject start ) where T : Component
	{
		GameObject currObj = start;

		// null check
		if ( currObj == null )
		{
			return null;
		}

		bool found = false;

		// The loop ends only through its returns: the first matching component, or null once an
		// object with no parent has been checked. Example: with T only on the grandparent, two
		// steps up reach it and its component is returned.
		while ( !found )
		{
			// check this object
			T component = currObj.GetComponent<T>();
			
			// found it
			if ( component != null )
			{
				return component;
			}

			// not found and no parents
			if ( currObj.transform.parent == null )
			{
				return null;
			}

			// get parent and try again
			currObj = currObj.transform.parent.gameObject;
		}

		return null;
	}

	//
	// SYSTEM
	//
	static rcGameDaemon gameDaemonInstance;

	public static rcGameDaemon gameDaemon
	{
		get
		{
			// A daemon already in the scene is reused; otherwise the system prefab is instantiated
			// as a persistent root. If that prefab lacks the component, null is returned and the
			// next access instantiates another copy. The managers below repeat this pattern.
			if ( gameDaemonInstance == null )
			{
				gameDaemonInstance = (rcGameDaemon)FindObjectOfType<rcGameDaemon>();
				if ( gameDaemonInstance == null )
				{
					GameObject objToAdd = InstantiateSystemPrefab( "GameDaemon" );
					gameDaemonInstance = (rcGameDaemon)objToAdd.GetComponent<rcGameDaemon>();
				}
			}

			return gameDaemonInstance;
		}
	}

	static rcIAPManager iapManagerInstance;

	public static rcIAPManager iapManager
	{
		get
		{
			if ( iapManagerInstance == null )
			{
				iapManagerInstance = (rcIAPManager)FindObjectOfType<rcIAPManager>();
				if ( iapManagerInstance == null )
				{
					GameObject objToAdd = InstantiateSystemPrefab( "IAPManager" );
					iapManagerInstance = (rcIAPManager)objToAdd.GetComponent<rcIAPManager>();
				}
			}

			return iapManagerInstance;
		}
	}

	static rcGameServicesManager gameServicesManagerInstance;

	public static rcGameServicesManager gameServicesManager
	{
		get
		{
			if ( gameServicesManagerInstance == null )
			{
				gameServicesManagerInstance = (rcGameServicesManager)FindObjectOfType<rcGameServicesManager>();
				if ( gameServicesManagerInstance == null )
				{
					GameObject objToAdd = InstantiateSystemPrefab( "GameServicesManager" );
					gameServicesManagerInstance = (rcGameServicesManager)objToAdd.GetComponent<rcGameServicesManager>();
				}
			}

			return gameServicesManagerInstance;
		}
	}

	static rcAchievementManager achievementManagerInstance;

	public static rcAchievementManager achievementManager
	{
		get
		{
			if (achievementManagerInstance == null)
			{
				achievementManagerInstance = (rcAchievementManager)FindObjectOfType<rcAchievementManager>();
				if (achievementManagerInstance == null)
				{
					GameObject objToAdd = InstantiateSystemPrefab("AchievementManager");
					achievementManagerInstance = (rcAchievementManager)objToAdd.GetComponent<rcAchievementManager>();
				}
			}

			return achievementManagerInstance;
		}
	}

	static rcFacebookManager facebookManagerInstance;

	public static rcFacebookManager facebookManager
	{
		get
		{
			if ( facebookManagerInstance == null )
			{
				facebookManagerInstance = (rcFacebookManager)FindObjectOfType<rcFacebookManager>();
				if ( facebookManagerInstance == null )
				{
					// The prefab name here differs from the component type name.
					GameObject objToAdd = InstantiateSystemPrefab( "SnowmanFacebookManager" );
					facebookManagerInstance = (rcFacebookManager)objToAdd.GetComponent<rcFacebookManager>();
				}
			}

			return facebookManagerInstance;
		}
	}

	static rcSnowmanTutorialManager snowmanTutorialManagerInstance;

	public static rcSnowmanTutorialManager snowmanTutorialManager
	{
		get
		{
			if ( snowmanTutorialManagerInstance == null )
			{
				// The scene search looks for rcSnowmanTutorialManagerImpl; only when none is found
				// is an rcSnowmanTutorialManager component added to a new persistent object.
				snowmanTutorialManagerInstance = (rcSnowmanTutorialManager)FindObjectOfType<rcSnowmanTutorialManagerImpl>();
				if ( snowmanTutorialManagerInstance == null )
				{
					GameObject instanceGameObject = new GameObject( "SnowmanTutorialManager" );
					snowmanTutorialManagerInstance = instanceGameObject.AddComponent<rcSnowmanTutorialManager>();
					SetPersistentGameObject(instanceGameObject);
				}
			}

			return snowmanTutorialManagerInstance;
		}
	}

	//
	// SAVED DATA
	//
	static PlayerSettings playerSettingsInstance = null;

	public static PlayerSettings playerSettings
	{
		get
		{
			// can be set by loader daemon
			if ( playerSettingsInstance == null )
			{
				InstantiateSystemPrefab( "GameData" );
			}

			return playerSettingsInstance;
		}
		set
		{
			// Only the first non-null assignment is kept; later values are ignored, and assigning
			// null while the field is empty changes nothing.
			if ( playerSettingsInstance == null )
			{
				playerSettingsInstance = value;
			}
		}
	}
}
