/*
 * Every fifth frame activates the next light in lights; once all are lit, the next fifth frame
 * deactivates its own GameObject, which stops Update.
 */
using UnityEngine;

public class TurnOnLights : MonoBehaviour {

    public Light[] lights;
    int lightIndex;
    int ticks;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        ticks++;
        if (ticks >= 5)
        {
            ticks = 0;
            if (lightIndex < lights.Length)
            {
                lights[lightIndex].gameObject.SetActive(true);
                lightIndex++;
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
	}
}
