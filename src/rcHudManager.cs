#if !SHOW_OGRE3D_ONLY

using System;
using UnityEngine;
using System.Runtime.CompilerServices;

public class rcHudManager : MonoBehaviour
{
	//#########################################################
	// Variables

	protected rcHudElement[] hudElements = null;
	private int elementsScreenWidth = 0;
	private int elementsScreenHeight = 0;
	
	//#########################################################
	// members
	protected const float unitScreenHeight = 384f;	// 1:1 pixel perfect screen unit
	public bool orthographic = true;				
	public int baseHeight = 768;
	
	// set in initCameras
    private static int kHudLayer;
    private static int kHudOrthoLayer;
    protected static int kHudHiddenLayer;
	
	private static GameObject hudCamera = null;
	private static GameObject hudOrthoCamera = null;
    public GameObject HudOrthoCamera { get { return rcHudManager.hudOrthoCamera; } }

	#region MonoBaviour Methods

	private void Awake()
	{
		AwakeVirtual();
	}
	
	protected virtual void AwakeVirtual()
	{
		if (!inited)
		{
			inited = true;
			
			// make sure the object manager is initialized
			RuntimeHelpers.RunClassConstructor(typeof(rcObjectMgr).TypeHandle);
			
			rcHudButton.Init();
			rcHudMultiStateButton.Init();
			rcHudScrollingSelection.Init();
	
	        InitLayerFlags();
	
	        InitCameras(out hudCamera, out hudOrthoCamera);
        }
	}
	
	private void Start()
	{
		StartVirtual();
	}
	
	protected virtual void StartVirtual()
	{
		if (hudOrthoCamera != null && hudCamera != null)
		{
			Camera cam = orthographic ? hudOrthoCamera.camera : hudCamera.camera;
			InitElements(this, cam);
			elementsScreenWidth = rcHudManager.lastScreenWidth;
			elementsScreenHeight = rcHudManager.lastScreenHeight;
		}
	}
	
	private void Update()
	{
		UpdateVirtual();
	}

	static int lastScreenWidth = 0;
	static int lastScreenHeight = 0;
	
	protected virtual void UpdateVirtual()
	{
        // handle resolution switch
        int screenHeight = Screen.height;
        int screenWidth = Screen.width;
        if (screenWidth != rcHudManager.lastScreenWidth || screenHeight != rcHudManager.lastScreenHeight)
        {
            // destroy old HUD cameras
            if (hudCamera != null)
            {
                DestroyImmediate(hudCamera);
                hudCamera = null;
            }
            if (hudOrthoCamera != null)
            {
                DestroyImmediate(hudOrthoCamera);
                hudOrthoCamera = null;
            }

            // init new HUD cameras
            InitCameras(out hudCamera, out hudOrthoCamera);
        }
        if (elementsScreenWidth != rcHudManager.lastScreenWidth || elementsScreenHeight != rcHudManager.lastScreenHeight)
        {
            Camera cam = orthographic ? hudOrthoCamera.camera : hudCamera.camera;
            InitElements(this,cam);
            elementsScreenWidth = rcHudManager.lastScreenWidth;
            elementsScreenHeight = rcHudManager.lastScreenHeight;
        }
	}

	private void LateUpdate()
	{
		LateUpdateVirtual();
	}
	
	protected virtual void LateUpdateVirtual()
	{
	}

	protected static float orthographicSize = 1f;
	
	#endregion
	
	#region Methods

	private static float cameraDepth = 51f;
	private static float orthoCameraDepth = 50f;

	protected static Vector3 cameraPos = new Vector3(0, 0, -10);

	private static bool inited = false;
	
	
	public void EnablePreview( Camera cam )
	{
		InitElements( this, cam );
	}
	
	public static void ActivateChildren(GameObject hudMgr, bool active, string prefix)
	{	
		foreach(Transform t in hudMgr.transform) 
		{
			if(!t.name.StartsWith(prefix))
            {
				t.gameObject.SetActive(active);
            }
		}
	}
	
	public static GameObject ActivateChild(GameObject hudMgr, bool active, string name)
	{
		GameObject childG = null;
		Transform child = hudMgr.transform.FindChild(name);
		if(child != null) 
		{
			child.gameObject.SetActive(active);
			childG = child.gameObject;
		}
		
		return childG;
	}
	
	public static void InitElements( rcHudManager mgr, Camera cam )
	{
        mgr.hudElements = mgr.GetComponentsInChildren<rcHudElement>(true);

        foreach (rcHudElement element in mgr.hudElements)
        {
            element.Camera = cam;

			// iterate through all children setting the correct rendering layer
			Renderer[] renderers = element.GetComponentsInChildren<Renderer>(true);
			foreach (Renderer r in renderers)
			{
				if (cam == null)
				    r.gameObject.layer = kHudHiddenLayer;
				else
                    r.gameObject.layer = mgr.orthographic ? kHudOrthoLayer : kHudLayer;
			}
        }
    }
	
	public static void InitLayerFlags()
	{
		kHudLayer = LayerMask.NameToLayer("Hud");
        kHudOrthoLayer = LayerMask.NameToLayer("HudOrtho");
		kHudHiddenLayer = LayerMask.NameToLayer("HudHidden");
	}
	
	public static void ClearLayerFlags( Camera camera )
	{
		int layerMask = (1 << kHudOrthoLayer) | (1 << kHudLayer) | (1 << kHudHiddenLayer);
		camera.cullingMask &= ~layerMask;
	}
	
	public static void SetLayerFlags(GameObject gameObj, bool ortho)
	{
	    Renderer[] renderers = gameObj.GetComponentsInChildren<Renderer>(true);
	    foreach (Renderer r in renderers)
        {
            r.gameObject.layer = ortho ? kHudOrthoLayer : kHudLayer;
	    }
	}
	
	public static void InitCameras(out GameObject hudCam, out GameObject hudOrthoCam)
	{
		hudCam = CreateCamera( "HudCamera", false, cameraDepth );
		hudOrthoCam = CreateCamera( "HudOrthoCamera", true, orthoCameraDepth );
		
		// clear the flags on the main camera
        if (Camera.main != null)
            ClearLayerFlags( Camera.main );
	}
	
	
	public static GameObject CreateCamera( string name, bool orthographic, float depth )
	{
        GameObject gameObj = new GameObject( name );
        Camera cam = gameObj.AddComponent<Camera>();
		cam.depth = depth;
		cam.clearFlags = CameraClearFlags.Depth;
		cam.cullingMask = orthographic ? (1 << kHudOrthoLayer) : (1 << kHudLayer);

        cam.transform.position = cameraPos;
		
		rcObjectMgr.SetPersistentGameObject( gameObj );
		

		if (orthographic) 
		{
			float screenHeight = Screen.height;
			float screenWidth = Screen.width;
			
			
			float orthMultiplier = 1;
			if(rcHudScale.useHUDSize == rcHudScale.HUDSize.Double) {
				orthMultiplier = 0.5f;
			}
			else if(rcHudScale.useHUDSize == rcHudScale.HUDSize.ThreeQuater) {
				orthMultiplier = 1.333333f;
			}
			else if(rcHudScale.useHUDSize == rcHudScale.HUDSize.Half) {
				orthMultiplier = 2;
			}

			rcHudManager.orthographicSize = (orthMultiplier/unitScreenHeight) * (screenHeight/2);
			
			cam.orthographicSize = orthographicSize;
			cam.orthographic = true;
			
			rcHudManager.lastScreenWidth = (int)screenWidth;
			rcHudManager.lastScreenHeight = (int)screenHeight;
		}

		if (!Application.isPlaying) 
		{
			gameObj.hideFlags = HideFlags.HideAndDontSave;
		}

		return gameObj;
	}

	public static Camera GetCamera( bool ortho )
	{
		Camera camera = ortho ? hudOrthoCamera.camera : hudCamera.camera;
		return camera;
	}
	
	#endregion
}
#endif
