/*
 * Holds a dog state, initially Off, and moves its object to a spawn position.
 */
using UnityEngine;

public class rcSnowdogPickup : MonoBehaviour 
{		
	public enum State
	{
		Waiting,
		Accelerating,
		Collecting,
		Decelerating,
		Off
	};

	public State dogState = State.Off;
	
	public void SpawnDog(Vector3 pos)
	{
		transform.position = pos;
	}
}
