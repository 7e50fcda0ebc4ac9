/*
 * Spins objToSpin at 90 degrees per second and, on the frame where ticks reaches 100, starts an
 * additive async scene load that logs before and after it completes.
 */
using UnityEngine;
using System.Collections;

public class TestStreaming1Controller : MonoBehaviour
{
    public GameObject objToSpin;

    int ticks;

    AsyncOperation async;

    // Use this for initialization
    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        objToSpin.transform.Rotate(Vector3.up * Time.deltaTime * 90);

        // ticks keeps counting past 100, so this equality test starts the load just once.
        if (ticks == 100)
        {
            StartCoroutine("load");
        }

        ticks++;
    }

    IEnumerator load()

    {
        rcLogger.LogWarning("ASYNC LOAD STARTED - DO NOT EXIT PLAY MODE UNTIL SCENE LOADS... UNITY WILL CRASH", rcLogger.LogFilters.all);
        async = Application.LoadLevelAdditiveAsync("TestStreaming2_Baked");
        yield return async;
        rcLogger.LogWarning("ASYNC LOAD FINISHED - ", rcLogger.LogFilters.all);
    }


}
