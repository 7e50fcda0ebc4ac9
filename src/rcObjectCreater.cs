/*
 * Keeps pools of inactive copies of prefabs, keyed by the prefab's instance ID, so objects can be
 * reused instead of created during play. Awake publishes the single instance, and Start pre-fills
 * pools from the inspector arrays through CacheInstance. GetObjectFromPrefab hands out a pooled
 * copy, or a new one when the pool is empty. ReturnObject puts a copy back into the pool it came
 * from, found through objToObjList, then parents and deactivates it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcObjectCreater : MonoBehaviour {
	
	
	[System.Serializable]
	public class ObjectInfo
	{
		public GameObject prefab;
		public int numToInitialise;
		
	};

	public GameObject[] singleInstanceInitialObjects;
	public ObjectInfo[] initialObjects;
	
	/// <summary>
	/// Set in Awake and cleared by ClearInstance, so GetInstance returns null before Awake runs or
	/// after clearing.
	/// </summary>
	private static rcObjectCreater s_Instance;
	
	/// <summary>
	/// Holds only inactive copies ready for reuse; copies in use are absent until returned.
	/// </summary>
	private SortedDictionary<int, List<GameObject>> prefabToObjList = new SortedDictionary<int, List<GameObject>>();
	/// <summary>
	/// Counts every copy made for a prefab, both pre-cached and made on demand, and never goes
	/// down.
	/// </summary>
	private SortedDictionary<int, int> numCreated = new SortedDictionary<int, int>();
	/// <summary>
	/// Lets ReturnObject find the right pool from the copy alone, without the prefab.
	/// </summary>
	private SortedDictionary<int, List<GameObject>> objToObjList = new SortedDictionary<int, List<GameObject>>();
	
	public static rcObjectCreater GetInstance()
	{
		return s_Instance;
	}
	
	public static void ClearInstance()
	{
		s_Instance = null;
	}


	
	void Awake () {
		
		s_Instance = this;
	}

	// Use this for initialization
	void Start () {
		foreach (ObjectInfo info in initialObjects)
		{
			StartCoroutine(CacheInstance(info.prefab, info.numToInitialise));
		}
		
		foreach (GameObject go in singleInstanceInitialObjects)
		{
			StartCoroutine(CacheInstance(go, 1));
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Everything runs before the single yield, so the work finishes in the same frame
	/// StartCoroutine is called.
	/// </summary>
	public IEnumerator CacheInstance(GameObject prefab, int num=1)
	{
		
		if (prefab != null)
		{
			// disable the renderers
			foreach (Renderer r in prefab.GetComponentsInChildren<Renderer>())
			{
				r.enabled = false;
			}
			
			List<GameObject> listOfUnusedObjects = null;
			
			if (prefabToObjList.ContainsKey(prefab.GetInstanceID()))
			{
				listOfUnusedObjects = prefabToObjList[prefab.GetInstanceID()];
			}
			else
			{
				listOfUnusedObjects = new List<GameObject>();
				prefabToObjList.Add(prefab.GetInstanceID(), listOfUnusedObjects);	
				numCreated.Add (prefab.GetInstanceID(), 0);
			}
			
			int oldNum = numCreated[prefab.GetInstanceID()];
			// Tops up to a total, not an addition: with num 5 and 3 already made, 2 are created;
			// if 5 or more exist, the loop does nothing.
			int numToCreate = num - oldNum;
			
			for (int i = 0; i < numToCreate; ++i) {
				
				oldNum = numCreated[prefab.GetInstanceID()];
				numCreated[prefab.GetInstanceID()] = oldNum+1;
				
				GameObject newObj = (GameObject) Instantiate(prefab, Vector3.zero, Quaternion.identity);
				
				listOfUnusedObjects.Add(newObj);
				
				newObj.transform.parent = this.transform;
				newObj.transform.localPosition = Vector3.zero;
				
				// enable the renderers on the new instance
				foreach (Renderer r in newObj.GetComponentsInChildren<Renderer>())
				{
					r.enabled = true;
				}
				
				newObj.SetActive(false);
			}
			
			// re-enable the renderers on the prefab
			foreach (Renderer r in prefab.GetComponentsInChildren<Renderer>())
			{
				r.enabled = true;
			}
		}
		
		
		yield return null;
	}
	
	public GameObject GetObjectFromPrefab(GameObject prefab)
	{

		bool doInitialiseTheObject = false;
		
		GameObject newObject;

		List<GameObject> listOfUnusedObjects = null;
		
		if (prefabToObjList.ContainsKey(prefab.GetInstanceID())) {
			listOfUnusedObjects = prefabToObjList[prefab.GetInstanceID()];
		} else {
			listOfUnusedObjects = new List<GameObject>();
			prefabToObjList.Add(prefab.GetInstanceID(), listOfUnusedObjects);	
			numCreated.Add(prefab.GetInstanceID(), 0);
		}
		
		if (listOfUnusedObjects.Count > 0) {
			
			
			// Takes the most recently returned copy, which avoids shifting the list.
			newObject = listOfUnusedObjects[listOfUnusedObjects.Count - 1];
			listOfUnusedObjects.RemoveAt(listOfUnusedObjects.Count - 1);
			newObject.SetActive(true);

		} else {
			int oldNum = numCreated[prefab.GetInstanceID()];
			numCreated[prefab.GetInstanceID()] = oldNum+1;
			
			// An on-demand copy is not parented under the creator and stays active.
			newObject = (GameObject) Instantiate(prefab, Vector3.zero, Quaternion.identity);
			doInitialiseTheObject = true;
		}
		
		if (!objToObjList.ContainsKey(newObject.GetInstanceID())) {
			objToObjList[newObject.GetInstanceID()] = listOfUnusedObjects;
		}
		
		// A pooled copy should still be under the creator because ReturnObject reparents it.
		if (!doInitialiseTheObject && newObject.transform.parent != this.transform) { // if we've cloned an active object mid game
			rcLogger.LogError("Not in object creator", rcLogger.LogFilters.all);
		}
			
		return newObject;
	}
	
	public bool HasUnusedObjectForPrefab(GameObject prefab)
	{
		
		List<GameObject> listOfUnusedObjects = new List<GameObject>();
		
		if (prefabToObjList.ContainsKey(prefab.GetInstanceID())) {
			listOfUnusedObjects = prefabToObjList[prefab.GetInstanceID()];
		} 
		
		if (listOfUnusedObjects.Count > 0) {
			
			return true;
			
		}
		
		return false;
	}
	
	public void ReturnObject(GameObject objToReturn)
	{	
		try{
			// An unknown copy throws a missing-key error, which is logged; the copy is still
			// reparented and deactivated below.
			objToObjList[objToReturn.GetInstanceID()].Add (objToReturn);
		}
		catch (System.Exception ex){
			rcLogger.LogError("Tried to return an object not created by us: "+objToReturn.name+": "+ex, rcLogger.LogFilters.all);
		}
		
		if (objToReturn.transform.parent != this.transform) {
			objToReturn.transform.parent = this.transform;	
		}
		
		objToReturn.SetActive(false);
	}
	
	
	
}
