/*
 * Moves this object under two new empty objects placed at its position, with the original parent
 * above them, and keeps the screen awake while gyroAvailable is true.
 */
using UnityEngine;

public class rcGyroCamera : MonoBehaviour {

    Quaternion quatMult;
    bool gyroAvailable = false;

    void Awake ()
    {
        // The old parent is saved first because the next lines replace it.
        Transform prt = transform.parent;
        GameObject camParent = new GameObject("camParent");
        camParent.transform.position = transform.position;
        transform.parent = camParent.transform;
        GameObject camGrandParent= new GameObject("camGrandParent");
        camGrandParent.transform.position = transform.position;
        camParent.transform.parent = camGrandParent.transform;
        camGrandParent.transform.parent = prt;

        if(gyroAvailable) {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
        else {

        }
    }

    // Use this for initialization
    private void Start () {
    }
 
 
    // Update is called once per frame
    private void Update () {

        if(gyroAvailable) {

        }
 
    }
}
