/*
 * Defines the shared login state and callback events for a game services backend, with abstract
 * methods for login, scores, leaderboards and achievements. Subclasses call the protected On...
 * methods when their platform reports a result. These update the flags and the player's saved
 * login state, then raise the matching event; IsReady defaults to true.
 */
using UnityEngine;
using System.Collections.Generic;

// Implement this interface to have access to an interface for the different stats and achievements platforms that the game will support.
public abstract class rcGameServicesBase
{
    public delegate void LoginSuccessfulCallback();
    public event LoginSuccessfulCallback onLoginSuccessfulEvent;

    public delegate void LoginFailedCallback(string error);
    public event LoginFailedCallback onLoginFailedEvent;

    public delegate void LoadAchievementsCallback(List<string> completedAchievementIdentifiers);
    public event LoadAchievementsCallback onLoadAchievementsEvent;

    /// <summary>
    /// Both flags are cleared by every handler below except the achievement one; subclasses set
    /// loggingIn while authentication runs.
    /// </summary>
    protected bool loggedIn;
    protected bool loggingIn;

    public bool IsLoggedIn { get { return loggedIn; } }
    public bool IsLoggingIn { get { return loggingIn; } }

    public abstract void Init();   
    public abstract bool Login();
    public abstract bool ReportScore(float newScore, string leaderboardIdIOS, string leaderboardIDAndroid, string leaderboardIDAmazonGameCircle);
    public abstract bool ReportScore(long newScore, string leaderboardIdIOS, string leaderboardIDAndroid, string leaderboardIDAmazonGameCircle);
    public abstract bool ShowLeaderboard(string leaderboardIdIOS, string leaderboardIDAndroid, string leaderboardIDAmazonGameCircle);
    public abstract bool ReportAchievement(rcAchievementManager.AchievementDetails.AchievementGameServicesID gameServicesId, float percent);
    public abstract bool ShowAchievements();

    public virtual bool IsReady() { return true; }

    /// <summary>
    /// The flags are set and the IAP manager asked to reinitialise before the event fires, so
    /// subscribers already see IsLoggedIn as true.
    /// </summary>
    protected void OnLoginSuccessful()
    {
        rcLogger.Log("rcGameServicesBase::OnLoginSuccessful", rcLogger.LogFilters.all );
        loggedIn = true;
        loggingIn = false;
        rcObjectMgr.playerSettings.LoggedIntoGameservices = true;
        rcObjectMgr.iapManager.ReInitinaliseIfNecessary();
        
        if (onLoginSuccessfulEvent != null)
        {
            onLoginSuccessfulEvent();
        }
    }

    /// <summary>
    /// Clears both flags and the saved login state, then passes the error text to
    /// onLoginFailedEvent subscribers.
    /// </summary>
    protected void OnLoginFailed(string error)
    {
        rcLogger.LogWarning("rcGameServicesBase::OnLoginFailed error=" + error, rcLogger.LogFilters.all);
        loggedIn = false;
        loggingIn = false;
        rcObjectMgr.playerSettings.LoggedIntoGameservices = false;
        
        if (onLoginFailedEvent != null)
        {
            onLoginFailedEvent(error);
        }
    }

    /// <summary>
    /// A sign-out clears the same state as a failure but raises no event.
    /// </summary>
    protected void OnPlayerLoggedOut()
    {
        rcLogger.LogWarning("rcGameServicesBase::player logged out", rcLogger.LogFilters.all);
        loggedIn = false;
        loggingIn = false;
        rcObjectMgr.playerSettings.LoggedIntoGameservices = false;
    }

    /// <summary>
    /// Only forwards the list to subscribers; no state changes here.
    /// </summary>
    protected void OnLoadAchievementsSucessful(List<string> completedAchievementIdentifiers)
    {
        if (onLoadAchievementsEvent != null)
        {
            onLoadAchievementsEvent(completedAchievementIdentifiers);
        }
    }
}
