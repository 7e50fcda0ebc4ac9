/*
 * When the player has already played a game this session, caches and shows an interstitial and
 * waits for it to close. Afterwards it points the front end at the home screen and has the game
 * daemon unload into the main level.
 */
using UnityEngine;
using System.Collections;

public class rcChartboostSceneManager : MonoBehaviour 
{
	public rcChartBoostManager rcManager;
	
	void Start () 
	{
		rcManager = GetComponent<rcChartBoostManager>();
		StartCoroutine(ChartBoostCoroutine());
	}
	
	IEnumerator ChartBoostCoroutine()
	{
		if(rcObjectMgr.playerSettings.HasPlayedFirstGameOfSession)
		{
			rcManager.CacheInterstitial();
			// Short delay between caching and showing.
			yield return new WaitForSeconds(0.2f); 
			rcManager.ShowInterstitial();
			while(rcManager.DisplayingInterstitial) {
				yield return null;
			}
		}
		
		yield return null;
		rcObjectMgr.playerSettings.FrontEndLoadInto = rcFrontEndBase.SCREEN.HOME;
		rcObjectMgr.gameDaemon.LevelToLoad = "EndlessRunnerMain_Baked";
		rcObjectMgr.gameDaemon.UnloadLevel(true, true, true);
	}
}
