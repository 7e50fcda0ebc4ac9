/*
 * Owns the game services instance, always a Google Play one, and reacts to its events. After a
 * login it reports the session's best distance if it is above zero and reconciles offline
 * achievements. After achievements load it awards the completed ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class rcGameServicesManager : MonoBehaviour {
	
	private rcGameServicesBase gameServicesManager;

    public rcGameServicesBase GameServicesManager { get { return gameServicesManager; } }
		
	void Awake()
	{
        gameServicesManager = new rcGameServicesGooglePlay();

        gameServicesManager.onLoginSuccessfulEvent += new rcGameServicesBase.LoginSuccessfulCallback(GameServicesLoginSuccessful);
        gameServicesManager.onLoadAchievementsEvent += new rcGameServicesBase.LoadAchievementsCallback(GameServicesLoadAchievements);
	}
	
	public void Go()
	{
	}

    void GameServicesLoginSuccessful()
    {
        rcLogger.Log("rcGameServicesManager::GameServicesLoginSuccessful()", rcLogger.LogFilters.all);        

        // Report current distance score after login.
        // Note: this can be done in the rcScoreMgr, but the rcScoreMgr might not be loaded yet (e.g. cloud save stuff is asynchronous)
        if (rcObjectMgr.playerSettings.BestDistanceThisSession > 0.0f)
        {
			// The float overload is chosen, so the distance goes through that overload's
			// conversion.
			rcObjectMgr.gameServicesManager.GameServicesManager.ReportScore(rcObjectMgr.playerSettings.BestDistanceThisSession, "snowman.distance", "YOUR_GOOGLE_PLAY_LEADERBOARD_ID", "snowman-distance");
        }                

        // Runs after the score report, on every successful login.
        rcObjectMgr.achievementManager.ReconsileOfflineAchievements();        
    }

    void GameServicesLoadAchievements(List<string> completedAchievementIdentifiers)
    {
        // Hands over the IDs the backend reports as completed.
        rcObjectMgr.achievementManager.AwardCompletedAchievements(completedAchievementIdentifiers);
    }
}
