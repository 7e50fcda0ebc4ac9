/*
 * Switches between the screens of a front end. It keeps a table of screens already in the scene, a
 * history of screens left, and screens loaded on demand from asset bundles. ChangeScreen exits the
 * current screen, then hides and records it or tears down its bundle, and shows the new one;
 * GoBack returns to the most recently recorded screen. At start every registered screen is
 * activated, and after ten updates all but the current one are deactivated again. Subclasses fill
 * the tables, which must happen before this class's start runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// rcFrontEndBase - Base class for all FrontEnds, manages screens, handler for its screens and AssetBundleScreen Loading
/// </summary>
public class rcFrontEndBase : rcMonoBehaviourBase
{
    public enum SCREEN
    {
        HOME = 0,
        MAIN_MENU,
        OPTIONS,
        SHOP,
        RESULTS,
        CHALLENGES,
        ACHIEVEMENTS,
        PRE_PLAY,
        USE_TICKET,
        FRIENDS,
        RECIEVED_MYSTERY_GIFT,
        MAP,
        STATS,
        CREDITS
    }

    protected RunningGameMainController mainController;
    protected rcFrontEndScreen currentScreen;
    protected SCREEN currentScreenType;
    /// <summary>
    /// History stack for GoBack. Only screens from the screens table are pushed, never bundle
    /// screens.
    /// </summary>
    protected List<rcFrontEndScreen> previousScreens = new List<rcFrontEndScreen>();
    protected Dictionary<SCREEN, rcFrontEndScreen> screens = new Dictionary<SCREEN, rcFrontEndScreen>();
    /// <summary>
    /// Screens not in the screens table but named here are loaded, when requested, from a bundle of
    /// this name.
    /// </summary>
    protected Dictionary<SCREEN, string> screenAssetBundleNames = new Dictionary<SCREEN, string>();
    /// <summary>
    /// Loaded bundles keyed by screen type, kept so that a screen's bundle can be unloaded when the
    /// screen is left.
    /// </summary>
    private Dictionary<SCREEN, AssetBundle> screenAssetBundles = new Dictionary<SCREEN, AssetBundle>();

    private bool firstTick = true;
    /// <summary>
    /// Number of updates before the screens other than the current one are switched off.
    /// </summary>
    private int numFirstTicks = 10;

    public RunningGameMainController MainController
    {
        get
        {
            return mainController;
        }
    }

    public virtual void Prepare()
    {
    }

    protected override void AwakeVirtual()
    {
        base.AwakeVirtual();

        mainController = rcObjectMgr.FindObjectOfType<RunningGameMainController>();
    }

    protected override void StartVirtual()
    {
        base.StartVirtual();

        foreach (rcFrontEndScreen screen in screens.Values)
        {
            if (screen != null)
            {
                rcLogger.Log("Setting " + screen.name + " active");
                screen.gameObject.SetActive(true);
            }
        }
    }

    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();

        // This is a bit mad, but we have to set screen to active, then unactive, sonce for some odd reason, 
        // iTouch.DeltaMove does return 0 every first tick, and 
        //desynchs movements when releasing mouse on scrolling lists.
        if (firstTick == true)
        {
            numFirstTicks--;
            if (numFirstTicks == 0)
            {
                firstTick = false;
                foreach (rcFrontEndScreen screen in screens.Values)
                {
                    if ((screen != null) && (currentScreen != screen))
                    {
                        screen.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public void ChangeScreen(SCREEN newScreen, bool firstScreen = false)
    {
        rcLogger.Log("Changing to screen " + newScreen);

        if (currentScreen != null)
        {
            currentScreen.OnExit();
            // A current screen whose type is not in the table came from a bundle. It is destroyed
            // and its bundle unloaded instead of being kept in the history.
            if (screens.ContainsKey(currentScreenType) == true)
            {
                currentScreen.gameObject.SetActive(false);
                previousScreens.Add(currentScreen);
            }
            else
            {
                StartCoroutine(DestroyAssetBundleScreen(currentScreenType, currentScreen.gameObject));
            }
        }

        // For a type in neither table nothing is shown: currentScreen keeps pointing at the screen
        // just left, while currentScreenType still changes below.
        if (screens.ContainsKey(newScreen) == true)
        {
            currentScreen = screens[newScreen];
            Debug.LogWarning("about to activate: " + currentScreen);
            currentScreen.gameObject.SetActive(true);
            currentScreen.OnActivate(firstScreen);
        }
        // load screen
        else if (screenAssetBundleNames.ContainsKey(newScreen) == true)
        {
            // The bundle screen becomes currentScreen only when the coroutine finishes, some
            // frames later.
            StartCoroutine(LoadAssetBundleScreen(newScreen, screenAssetBundleNames[newScreen], firstScreen));
        }

        currentScreenType = newScreen;
    }

    private IEnumerator DestroyAssetBundleScreen(SCREEN screenType, GameObject objToDestroy)
    {
        AssetBundle bundle = screenAssetBundles[screenType];

        // Destruction, unloading and removal each happen on a later frame. Unload(true) also
        // unloads objects already loaded from the bundle.
        yield return null;

        Destroy(objToDestroy);

        yield return null;

        bundle.Unload(true);

        yield return null;

        screenAssetBundles.Remove(screenType);

        yield return null;
    }

    private IEnumerator LoadAssetBundleScreen(SCREEN newScreen, string assetBundleName, bool firstScreen)
    {
        string assetBundlePath = Application.streamingAssetsPath + "/AssetBundles/ANDROID/" + assetBundleName + ".unity3d";
        rcLogger.Log("LoadAssetBundleScreen: assetBundlePath=" + assetBundlePath);

        AssetBundle assetBundle = null;

        // A path containing "://" is a URL, which is fetched with a WWW request; a plain file path
        // is read directly.
        if (assetBundlePath.Contains("://") == true)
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

        // The bundle's main asset is expected to be a prefab whose root carries an
        // rcFrontEndScreen.
        GameObject screenObj = (GameObject)Instantiate(assetBundle.mainAsset);
        screenObj.transform.parent = transform;

        // The instance is parented, then left for a frame before it is activated and told it is
        // active.
        yield return null;

        screenObj.SetActive(true);

        rcFrontEndScreen screen = screenObj.GetComponent<rcFrontEndScreen>();
        screen.OnActivate(firstScreen);

        currentScreen = screen;

        screenAssetBundles[newScreen] = assetBundle;
    }

    public virtual void GoBack()
    {
        // With an empty history GoBack does nothing. The screen being left is not added to the
        // history.
        if (previousScreens.Count > 0)
        {
            if (currentScreen != null)
            {
                currentScreen.OnExit();
                currentScreen.gameObject.SetActive(false);
            }

            // The last entry is the most recent screen; it is removed from the history only after
            // it has been shown again.
            currentScreen = previousScreens[(previousScreens.Count - 1)];
            // The screen type is found by searching the table for the screen; if nothing matches,
            // currentScreenType keeps its old value.
            foreach (KeyValuePair<SCREEN, rcFrontEndScreen> entry in screens)
            {
                if (entry.Value == currentScreen)
                {
                    currentScreenType = entry.Key;
                    break;
                }
            }
            currentScreen.gameObject.SetActive(true);
            currentScreen.OnActivate(false);

            previousScreens.RemoveAt(previousScreens.Count - 1);
        }
    }
}
