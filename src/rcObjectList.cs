using UnityEngine;
using System.Collections;

public class rcObjectList : MonoBehaviour {
	
	public GameObject[] objectList;

	// Use this for initialization
	void Start () {

		StartCoroutine(CacheInstances());
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Caches one instance per entry, one entry per frame. Needs rcObjectCreater's Awake to have
	/// run.
	/// </summary>
	IEnumerator CacheInstances()
	{
		rcObjectCreater objectCreater = rcObjectCreater.GetInstance();
	
		foreach (GameObject go in objectList)
		{
			// disable the renderers
			foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
			{
				r.enabled = false;
			}
			
			yield return StartCoroutine(objectCreater.CacheInstance(go, 1));
		}
		
		yield return null;
		
	}
	
}
