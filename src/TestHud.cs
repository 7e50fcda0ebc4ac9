/*
 * Polls two HUD buttons each frame: releasing the first sets the level to load and asks the game
 * daemon to unload the current level, while pressing the second only logs.
 */
using UnityEngine;

public class TestHud : MonoBehaviour
{
    public rcHudButton button1;
    public rcHudButton button2;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (button1 != null && button1.JustReleased)
        {
            rcLogger.Log("Button1 Released", rcLogger.LogFilters.all);
            rcObjectMgr.gameDaemon.LevelToLoad = "TestLevelSelect_Baked";
            rcObjectMgr.gameDaemon.UnloadLevel(true, true);
        }

        if (button2 != null && button2.JustPressed)
        {
            rcLogger.Log("Button2 Pressed", rcLogger.LogFilters.all);
        }

    }

}
