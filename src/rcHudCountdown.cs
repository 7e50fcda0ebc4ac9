/*
 * Plays a three-step countdown by showing one of the first three children at a time over a given
 * duration, then hiding all three. RunFor restarts the timing, and Update walks through the
 * thirds: child 2, then child 1, then child 0.
 */
using UnityEngine;

public class rcHudCountdown : MonoBehaviour {

	public float counter = 0.0f;
	private float endTime = 0.0f;

	// Use this for initialization
	void Start () {
        // Starts hidden; the object needs at least three children.
        rcUnityUtils.SetActive(gameObject.transform.GetChild(0).gameObject,false);
        rcUnityUtils.SetActive(gameObject.transform.GetChild(1).gameObject,false);
        rcUnityUtils.SetActive(gameObject.transform.GetChild(2).gameObject,false);


	}
	
	/// <summary>
	/// Example: RunFor(3) shows child 2 for the first second, child 1 for the second and child 0
	/// for the third, then hides all three once counter passes 3.
	/// </summary>
	public void RunFor(float time)
	{
		counter = 0.0f;
		endTime = time;
		rcUnityUtils.SetActiveRecursively(gameObject, true);
	}
	
	// Update is called once per frame
	void Update () {
		// Before any RunFor endTime is 0, so counter passes it on the first frame and the else
		// branch then keeps the children hidden.
		if (counter <= endTime)
		{
			counter += Time.deltaTime;
			if (counter < endTime/3.0f)
			{
                rcUnityUtils.SetActive(gameObject.transform.GetChild(0).gameObject, false);
                rcUnityUtils.SetActive(gameObject.transform.GetChild(1).gameObject, false);
                rcUnityUtils.SetActive(gameObject.transform.GetChild(2).gameObject, true);
			}
			else if (counter < (endTime*2.0f/3.0f))
			{
                rcUnityUtils.SetActive(gameObject.transform.GetChild(0).gameObject, false);
                rcUnityUtils.SetActive(gameObject.transform.GetChild(1).gameObject, true);
                rcUnityUtils.SetActive(gameObject.transform.GetChild(2).gameObject, false);
			}
			else if (counter < endTime)
			{
                rcUnityUtils.SetActive(gameObject.transform.GetChild(0).gameObject, true);
                rcUnityUtils.SetActive(gameObject.transform.GetChild(1).gameObject, false);
                rcUnityUtils.SetActive(gameObject.transform.GetChild(2).gameObject, false);

			}
		}
		else
		{
            rcUnityUtils.SetActive(gameObject.transform.GetChild(0).gameObject, false);
            rcUnityUtils.SetActive(gameObject.transform.GetChild(1).gameObject, false);
            rcUnityUtils.SetActive(gameObject.transform.GetChild(2).gameObject, false);
		}
	}
}
