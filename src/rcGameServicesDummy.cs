/*
 * Implements the game services interface with no platform behind it. Login succeeds at once
 * through the base success handler. Every other call first checks the login flag, logging a
 * warning and returning false when not logged in. The score overloads then log the score and a
 * success line, and nothing is sent anywhere.
 */
using UnityEngine;

public class rcGameServicesDummy : rcGameServicesBase
{
    public override void Init()
    {
    }
	
	/// <summary>
	/// The success path runs synchronously, so onLoginSuccessfulEvent subscribers run before Login
	/// returns, and the result is always true.
	/// </summary>
	public override bool Login()
	{
        bool result = true;
        
        onPlayerAuthenticateSuccess();
        
        return result;
	}
	
	/// <summary>
	/// Once logged in, returns true and logs "SUCCESS" without sending the score.
	/// </summary>
	public override bool ReportScore(float newScore, string leaderboardIdIOS, string leaderboardIDAndroid, string leaderboardIDAmazonGameCircle)
	{
        if(!loggedIn)
        {
            rcLogger.LogWarning("ReportScore. Not logged in", rcLogger.LogFilters.all);
            return false;
        }
        
        rcLogger.Log("ReportScore. newScore=" + newScore + ".  leaderboardIdIOS=" + leaderboardIdIOS, rcLogger.LogFilters.all );
        onReportScoreSucessful("SUCCESS");
		return true;
	}

    public override bool ReportScore(long newScore, string leaderboardIdIOS, string leaderboardIDAndroid, string leaderboardIDAmazonGameCircle)
    {
        if (!loggedIn)
        {
            rcLogger.LogWarning("ReportScore. Not logged in", rcLogger.LogFilters.all);
            return false;
        }

        rcLogger.Log("ReportScore. newScore=" + newScore + ".  leaderboardIdIOS=" + leaderboardIdIOS, rcLogger.LogFilters.all);
        onReportScoreSucessful("SUCCESS");
        return true;
    }

	public override bool ShowLeaderboard(string leaderboardIdIOS, string leaderboardIDAndroid, string leaderboardIDAmazonGameCircle)
	{
        if (!loggedIn)
        {
            rcLogger.LogWarning("ShowLeaderboard. Not logged in", rcLogger.LogFilters.all);
            return false;
        }
        
		return true;
	}

    /// <summary>
    /// Percent is ignored; a logged-in call just returns true.
    /// </summary>
    public override bool ReportAchievement(rcAchievementManager.AchievementDetails.AchievementGameServicesID gameServicesId, float percent)
    {        
        if (!loggedIn)
        {
            rcLogger.LogWarning("ReportAchievement. Not logged in", rcLogger.LogFilters.all);
            return false;
        }

        return true;
    }

	public override bool ShowAchievements()
	{
        if (!loggedIn)
        {
            rcLogger.LogWarning("ShowAchievements. Not logged in", rcLogger.LogFilters.all);
            return false;
        }
	
		return true;
	}
	
	/// <summary>
	/// Wraps the base success handler, which sets the login flags and raises
	/// onLoginSuccessfulEvent.
	/// </summary>
	private void onPlayerAuthenticateSuccess()
	{
        OnLoginSuccessful();         
	}

	private void onPlayerAuthenticateFailed(string error)
	{
        OnLoginFailed(error);       
	}
	
	private void onPlayerLoggedOut()
	{   
        OnPlayerLoggedOut();       
	}
	
	private void onReportScoreSucessful(string result)
	{
        rcLogger.Log("onReportScoreSucessful:result=" + result, rcLogger.LogFilters.all );
	}
	
	private void onReportScoreFailed(string error)
	{
        rcLogger.LogWarning("onReportScoreSucessful:error=" + error, rcLogger.LogFilters.all);
	}
}
