using UnityEngine;
using System.Collections.Generic;

//this script is for resetting the position of objects if things are not behaving as they should.

public class ObjectReseter : MonoBehaviour 
{
	/// <summary>
	/// Nothing reads this list here.
	/// </summary>
	public List<GameObject> objectsToReset;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
