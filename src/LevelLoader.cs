/*
 * Instantiates a list of prefabs from Resources one by one as children of this object, waiting
 * TicksBetweenLoads frames between each. Update starts the sequence once, when game time first
 * passes three seconds. StartLoadingLevel restarts it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelLoader : MonoBehaviour {
	
	public string LevelName;

	public string[] PrefabsToLoad;
	
	public int TicksBetweenLoads;
	
	private bool levelLoaded = false;
	
	private List<GameObject> CreatedObjects = new List<GameObject>();
	
	private int currentIndex = -1;
	
	private int currentTick = -1;
		
	// Update is called once per frame
	void Update () {
		if(currentIndex != -1){
			currentTick++;
			if(currentTick >= TicksBetweenLoads){
				string path = string.Format("{0}_Env/{1}",LevelName,PrefabsToLoad[currentIndex]);
				
				GameObject go = (GameObject)Instantiate(Resources.Load(path));
				go.transform.parent = this.transform;
				CreatedObjects.Add(go);
				currentIndex++;
				currentTick = 0;
				// Index -1 marks the loader as idle. After the last prefab, Update stops loading
				// until StartLoadingLevel sets the index back to 0.
				if(currentIndex >= PrefabsToLoad.Length){
					currentIndex = -1;
					currentTick = -1;
				}
			}
		}
		
		if(!levelLoaded && Time.time > 3.0f){
			levelLoaded = true;
			StartLoadingLevel();
		}
	}
	
	public void StartLoadingLevel(){
		currentIndex = 0;
		currentTick = 0;
		CreatedObjects.Clear();
	}

}
