using UnityEngine;

/// <summary>
/// Game-specific daemon: starts plugins and the profile, shows the loading screen, and corrects
/// orientation on some devices.
/// </summary>
public class rcGameDaemon : rcMainDaemon
{

    SavedGameData gameData = new SavedGameData();
    
    public GameObject loadingScreen;
    public GameObject loadingIcon;

    public rcGameDaemon()
    {
    }

#region OVERRIDES
    protected override void AwakeVirtual()
    {
        // Base setup runs first, so the object manager is ready before fade and touch tracking are
        // turned on.
        base.AwakeVirtual();
        rcObjectMgr.fade.enabled = true;
        rcObjectMgr.touchTracker.enabled = true;

        // Setup the string mgr
        rcStringMgr.LazyInit();
    }

    protected override void StartVirtual()
    {
        base.StartVirtual();

        // Need to initialize the AbstractManager that generates static constructors properly for iOS. Pass them
        // an arbitrary class on the correct namespace to have it then run through all classes in that namespace and initialize them.
        Prime31.AbstractManager.initialize( typeof( EtceteraAndroidManager ) );
        // Each plugin namespace is initialized on its own, because one call covers only its own
        // namespace.
        Prime31.AbstractManager.initialize( typeof( GPGManager ) );
        Prime31.AbstractManager.initialize( typeof( GoogleIABManager ) );
        Prime31.AbstractManager.initialize(typeof(FacebookManager));
        Prime31.AbstractManager.initialize(typeof(TwitterManager));
        Prime31.AbstractManager.initialize(typeof(SharingManager));
        // Keeps the plugin manager object alive across scene loads.
        rcObjectMgr.SetPersistentGameObject( Prime31.AbstractManager.getPrime31ManagerGameObject() );

        // The profile is started only if its manager exists in this scene.
        if (ProfileManager.Instance())
        {
            ProfileManager.Instance().Init(gameData);
        }
    }
    
    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();
        
        // Runs every frame, so the loading screen always matches displayLoadingScreen.
        loadingScreen.SetActive(displayLoadingScreen);

        // On these Kindle Fire models the reported landscape orientation is swapped for the screen orientation.
        if (SystemInfo.deviceModel == "Amazon KFAPWA" ||
            SystemInfo.deviceModel == "Amazon KFAPWI" ||
            SystemInfo.deviceModel == "Amazon KFTHWA" ||
            SystemInfo.deviceModel == "Amazon KFTHWI" ||
            SystemInfo.deviceModel == "Amazon KFSOWI")
        {
            // Face-up, portrait and other readings leave the orientation unchanged.
            if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
                Screen.orientation = ScreenOrientation.LandscapeRight;
            else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
                Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
    }

    void OnGUI()
    {
        int width = DebugMenuIcon.width * 2;
        int height = DebugMenuIcon.height * 2;

        // Left and top are beyond the screen size, so the button is drawn off screen.
        int left = Screen.width + width;
        int top = Screen.height + height;
        Rect buttonRect = new Rect( left, top, width, height );

        if( GUI.Button( buttonRect, DebugMenuIcon ) )
        {
        }
    }

#endregion
}
