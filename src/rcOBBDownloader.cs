/*
 * Boot step for the Android expansion file. It polls each frame for the expansion path and derives
 * the main and patch file paths. If the main file is absent, it requests a fetch and checks once a
 * second until the file appears, then loads the main scene.
 */
using UnityEngine;
using System.Collections;

public class rcOBBDownloader : MonoBehaviour 
{
	private string expPath = string.Empty;

	// Use this for initialization
	void Start () 
	{
		rcLogger.Log ("Loading the OBB", rcLogger.LogFilters.all);
		
		
		StartCoroutine(StartOBBDownload());
	}
	
	private IEnumerator StartMainScene()
	{
		// Compiles all shaders up front and waits briefly before loading the main scene.
		Shader.WarmupAllShaders ();
		yield return new WaitForSeconds (0.1f);
		Application.LoadLevel("_Main_Scene");
	}
	
	private IEnumerator StartOBBDownload()
	{
		// Get the expansion path...
		do
		{
			expPath = GooglePlayDownloader.GetExpansionFilePath();
			rcLogger.Log ("expPath=" + expPath, rcLogger.LogFilters.all);
			yield return null;
		}
		while (expPath == null);
		// the path includes the OBB name, construct it manually...
		string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		rcLogger.Log ("mainPath=" + mainPath, rcLogger.LogFilters.all);
		string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
		rcLogger.Log ("patchPath=" + patchPath, rcLogger.LogFilters.all);
		
		while (string.IsNullOrEmpty(mainPath))
		{
			rcLogger.Log ("Application.dataPath=" + Application.dataPath, rcLogger.LogFilters.all);
			
			rcLogger.Log ("Fetching OBB", rcLogger.LogFilters.all);
			GooglePlayDownloader.FetchOBB();
			
			// Polls once a second until the main file path exists.
			while (string.IsNullOrEmpty(mainPath))
			{
				mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
				yield return new WaitForSeconds (1.0f);
			}
		}

		rcLogger.Log ("Application.dataPath=" + Application.dataPath, rcLogger.LogFilters.all);
		Application.LoadLevel("_Main_Scene");
		yield return null;
	}
}
