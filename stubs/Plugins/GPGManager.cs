// Stand-in for Prime31's Google Play game services plugin manager (GPGManager): sign-in, score and achievement events, raised on a later frame.
using System;
using System.Collections.Generic;

public class GPGManager : Prime31.AbstractManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action userSignedOutEvent;
	public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
	public static event Action<string, string> submitScoreFailedEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> unlockAchievementFailedEvent;

	internal static void Reset() { authenticationSucceededEvent = null; authenticationFailedEvent = null; userSignedOutEvent = null; submitScoreSucceededEvent = null; submitScoreFailedEvent = null; unlockAchievementSucceededEvent = null; unlockAchievementFailedEvent = null; }
	internal static void onAuthenticationSucceeded(string user) { PluginCallbacks.Later(() => authenticationSucceededEvent?.Invoke(user)); }
	internal static void onAuthenticationFailed(string error) { PluginCallbacks.Later(() => authenticationFailedEvent?.Invoke(error)); }
	internal static void onUserSignedOut() { PluginCallbacks.Later(() => userSignedOutEvent?.Invoke()); }
	internal static void onSubmitScoreSucceeded(string leaderboardId, Dictionary<string, object> result) { PluginCallbacks.Later(() => submitScoreSucceededEvent?.Invoke(leaderboardId, result)); }
	internal static void onSubmitScoreFailed(string leaderboardId, string error) { PluginCallbacks.Later(() => submitScoreFailedEvent?.Invoke(leaderboardId, error)); }
	internal static void onUnlockAchievementSucceeded(string achievementId, bool newlyUnlocked) { PluginCallbacks.Later(() => unlockAchievementSucceededEvent?.Invoke(achievementId, newlyUnlocked)); }
	internal static void onUnlockAchievementFailed(string achievementId, string error) { PluginCallbacks.Later(() => unlockAchievementFailedEvent?.Invoke(achievementId, error)); }
}
