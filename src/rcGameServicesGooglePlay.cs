/*
 * Connects the game services interface to the Google Play Games plugin. Init subscribes to the
 * plugin's events once and copies its signed-in state. Login either starts authentication, whose
 * outcome comes back through the authentication events, or runs the success path at once when
 * already signed in. Both success paths then read the achievement metadata and hand the completed
 * IDs to subscribers. Scores, leaderboards and achievements use only the Android IDs, and each
 * call just logs a warning and returns false while not logged in.
 */
using UnityEngine;
using System.Collections.Generic;

public class rcGameServicesGooglePlay : rcGameServicesBase
{
    /// <summary>
    /// Guards Init so repeated calls do not subscribe the handlers again, which would run each
    /// callback more than once per plugin event.
    /// </summary>
    private bool setupCallbacks;

    public override void Init()
    {
        if (!setupCallbacks)
        {
            GPGManager.authenticationSucceededEvent += onPlayerAuthenticateSuccess;
            GPGManager.authenticationFailedEvent += onPlayerAuthenticateFailed;
            GPGManager.userSignedOutEvent += onPlayerLoggedOut;
            GPGManager.submitScoreSucceededEvent += onReportScoreSucessful;
            GPGManager.submitScoreFailedEvent += onReportScoreFailed;  
            GPGManager.unlockAchievementSucceededEvent += onUnlockAchievementSucessful;
            GPGManager.unlockAchievementFailedEvent += onUnlockAchievementFailed;
            setupCallbacks = true;
        }

        // Copies the plugin's signed-in state without raising any event, so subscribers hear about
        // a login only through Login or the authentication callback.
        loggedIn = PlayGameServices.isSignedIn();
    }

    public override bool Login()
    {
        // Always true, so the branch always runs and Login reports true whether or not sign-in
        // later succeeds.
        bool result = true;
        
        if (result)
        {
            loggedIn = PlayGameServices.isSignedIn();
            if (!loggedIn)
            {
                // loggingIn stays true until the plugin raises success or failure, whose handlers
                // clear it.
                loggingIn = true;
                rcLogger.Log("Trying to log into google play services", rcLogger.LogFilters.all);
                PlayGameServices.authenticate();
            }
            else
            {
                rcLogger.Log("Already logged into google play services", rcLogger.LogFilters.all);
                // Runs the same success steps as the authentication callback.
                OnLoginSuccessful();
                GetAchievementInfo();
            }
        }
        return result;
    }

    public override bool ReportScore(float newScore, string leaderboardIdIOS, string leaderboardIDAndroid, string leaderboardIDAmazonGameCircle)
    {
        if (!loggedIn)
        {
            rcLogger.LogWarning("ReportScore. Not logged in", rcLogger.LogFilters.all);
            return false;
        }

        rcLogger.Log("ReportScore. newScore=" + newScore + ".  leaderboardIDAndroid=" + leaderboardIDAndroid, rcLogger.LogFilters.all);
        // Float scores are multiplied by 10 and truncated to a whole number, so 123.45 is sent as
        // 1234.
        PlayGameServices.submitScore(leaderboardIDAndroid, (long)(newScore * 10.0f));
        return true;
    }

    public override bool ReportScore(long newScore, string leaderboardIdIOS, string leaderboardIDAndroid, string leaderboardIDAmazonGameCircle)
    {   
        if (!loggedIn)
        {
            rcLogger.LogWarning("ReportScore. Not logged in", rcLogger.LogFilters.all);
            return false;
        }

        rcLogger.Log("ReportScore. newScore=" + newScore + ".  leaderboardIDAndroid=" + leaderboardIDAndroid, rcLogger.LogFilters.all);
        // Long scores are sent unchanged, unlike the float overload.
        PlayGameServices.submitScore(leaderboardIDAndroid, newScore);
        return true;
    }

    public override bool ShowLeaderboard(string leaderboardIdIOS, string leaderboardIDAndroid, string leaderboardIDAmazonGameCircle)
    {
        if (!loggedIn)
        {
            rcLogger.LogWarning("ShowLeaderboard. Not logged in", rcLogger.LogFilters.all);
            return false;
        }

        rcLogger.Log("ShowLeaderboard.  leaderboardIDAndroid=" + leaderboardIDAndroid, rcLogger.LogFilters.all);
        PlayGameServices.showLeaderboard(leaderboardIDAndroid, GPGLeaderboardTimeScope.AllTime);
        return true;
    }

    public override bool ReportAchievement(rcAchievementManager.AchievementDetails.AchievementGameServicesID gameServicesId, float percent)
    {
        if (!loggedIn)
        {
            rcLogger.LogWarning("ReportAchievement. Not logged in", rcLogger.LogFilters.all);
            return false;
        }

        rcLogger.Log("ReportAchievement.  achievementId=" + gameServicesId.idGooglePlay + ". Percent=" + percent, rcLogger.LogFilters.all);
        // The achievement is unlocked outright; percent appears only in the log.
        PlayGameServices.unlockAchievement(gameServicesId.idGooglePlay, true);
        return true;
    }

    public override bool ShowAchievements()
    {
        if (!loggedIn)
        {
            rcLogger.LogWarning("ShowAchievements. Not logged in", rcLogger.LogFilters.all);
            return false;
        }
        rcLogger.Log("ShowAchievements", rcLogger.LogFilters.all);
        PlayGameServices.showAchievements();

        return true;
    }

    /// <summary>
    /// Reads the plugin's metadata for every achievement, logs each one and collects the IDs whose
    /// state equals 0. The list, which is empty if none match, goes to OnLoadAchievementsSucessful.
    /// </summary>
    private void GetAchievementInfo()
    {
        List<string> completedAchievementIdentifiers = new List<string>();

        List<GPGAchievementMetadata> achievements = PlayGameServices.getAllAchievementMetadata();

        foreach (GPGAchievementMetadata achievement in achievements)
        {
            rcLogger.Log("Achievement " + achievement.achievementId + " progress=" + achievement.progress + " state=" + achievement.state, rcLogger.LogFilters.all);

            if (achievement.state == 0.0)
            {
                completedAchievementIdentifiers.Add(achievement.achievementId);
            }
        }
        
        OnLoadAchievementsSucessful( completedAchievementIdentifiers);
    }

    /// <summary>
    /// Login handling runs before the achievement fetch, so onLoginSuccessfulEvent subscribers run
    /// before onLoadAchievementsEvent ones.
    /// </summary>
    private void onPlayerAuthenticateSuccess(string info)
    {
        rcLogger.Log("rcGameServicesGooglePlay:onPlayerAuthenticateSuccess  info=" + info, rcLogger.LogFilters.all);
        OnLoginSuccessful();
        GetAchievementInfo();
    }

    private void onPlayerAuthenticateFailed(string error)
    {
        rcLogger.Log("rcGameServicesGooglePlay:onPlayerAuthenticateFailed  error=" + error, rcLogger.LogFilters.all);
        OnLoginFailed(error);
    }

    private void onPlayerLoggedOut()
    {
        OnPlayerLoggedOut();
    }

    /// <summary>
    /// The score and achievement callbacks below only log the plugin's result.
    /// </summary>
    private void onReportScoreSucessful(string leaderboardId, Dictionary<string, object> dict)
    {
        rcLogger.Log("onReportScoreSucessful. leaderboardId=" + leaderboardId + ". dict=" + dict, rcLogger.LogFilters.all );
    }

    private void onReportScoreFailed(string leaderboardId, string error)
    {
        rcLogger.LogWarning("onReportScoreFailed. leaderboardId=" + leaderboardId + ". error=" + error, rcLogger.LogFilters.all);       
    }

    private void onUnlockAchievementSucessful(string achievementId, bool newlyUnlocked)
    {
        rcLogger.Log("onUnlockAchievementSucessful. achievementId=" + achievementId + ". newlyUnlocked=" + newlyUnlocked, rcLogger.LogFilters.all);
    }

    private void onUnlockAchievementFailed(string achievementId, string error)
    {
        rcLogger.LogWarning("onUnlockAchievementFailed. achievementId=" + achievementId + ". error=" + error, rcLogger.LogFilters.all);
    }
}
