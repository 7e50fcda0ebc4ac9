using UnityEngine;

/// <summary>
/// Empty Start hides the base Start, so the spawn-time table and bucket sort never run here.
/// </summary>
public class LevelSectionManagerRace : LevelSectionManager 
{
	// Use this for initialization
	void Start () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
