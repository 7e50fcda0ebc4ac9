using UnityEngine;

public class rcConstantRotation : MonoBehaviour 
{
	public float speed = 100f;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// speed is in degrees per second about local Z, so 100 makes one full turn in 3.6 seconds.
		Quaternion rot = Quaternion.Euler( new Vector3(0f, 0f, speed * Time.deltaTime) );

		transform.rotation *= rot;
	}
}
