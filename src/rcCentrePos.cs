using UnityEngine;

/// <summary>
/// Empty component; it can be used as a marker on an object.
/// </summary>
public class rcCentrePos : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
