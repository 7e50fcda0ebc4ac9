using UnityEngine;


/// <summary>
/// Logs collisions and trigger entries that involve this object.
/// </summary>
public class SphereTest : MonoBehaviour {
	// Use this for initialization
	void Start ()

    {
	
	}
	
	// Update is called once per frame
	void Update ()


    {
	}


    void OnCollisionEnter( Collision collision)

    {
        rcLogger.Log("OnCollisionEnter: Sphere has collided with " + collision.gameObject.name, rcLogger.LogFilters.all);
    }


    void OnTriggerEnter( Collider other)
    {

        rcLogger.Log("OnTriggerEnter: Sphere has collided with " + other.gameObject.name, rcLogger.LogFilters.all);
    }

}
