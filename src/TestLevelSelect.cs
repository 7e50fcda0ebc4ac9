using UnityEngine;

/// <summary>
/// Test menu that loads level 01 when its button is released.
/// </summary>
public class TestLevelSelect : MonoBehaviour
{

    public rcHudButton buttonLevel01;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        if (buttonLevel01 != null && buttonLevel01.JustReleased)
        {
            // The scene name has to be set before UnloadLevel is called.
            rcObjectMgr.gameDaemon.LevelToLoad = "TestLevel_01_Baked";
            rcObjectMgr.gameDaemon.UnloadLevel(true, true);
        }
    }
}
