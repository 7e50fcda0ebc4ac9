// Stand-in for Prime31's Google Play game services plugin (PlayGameServices): nobody is signed in unless a test signs a user in.
using System.Collections.Generic;
using UnityEngine;

public static class PlayGameServices
{
	const string NotSignedIn = "not signed in";
	static string signedInUser;
	static readonly List<string> unlockedAchievements = new List<string>();

	/// <summary>Test hook: signs this user in on the device (no achievements unlocked yet); null signs the user out.</summary>
	public static void signInTestUser(string name)
	{
		bool wasSignedIn = signedInUser != null;
		signedInUser = name;
		unlockedAchievements.Clear();
		if (name == null && wasSignedIn)
			GPGManager.onUserSignedOut();
	}

	internal static void Reset()
	{
		signedInUser = null;
		unlockedAchievements.Clear();
	}

	public static bool isSignedIn()
	{
		return signedInUser != null;
	}

	public static void authenticate()
	{
		if (signedInUser != null)
			GPGManager.onAuthenticationSucceeded(signedInUser);
		else
			GPGManager.onAuthenticationFailed("no user signed in");
	}

	public static void submitScore(string leaderboardId, long score)
	{
		if (signedInUser != null)
			GPGManager.onSubmitScoreSucceeded(leaderboardId, new Dictionary<string, object> { { "leaderboardId", leaderboardId }, { "score", score } });
		else
			GPGManager.onSubmitScoreFailed(leaderboardId, NotSignedIn);
	}

	public static void showLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope)
	{
		// Only logs here; the plugin opens the Play Games leaderboard screen.
		Debug.Log("PlayGameServices.showLeaderboard: " + leaderboardId + " " + timeScope);
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		if (signedInUser == null)
		{
			GPGManager.onUnlockAchievementFailed(achievementId, NotSignedIn);
			return;
		}
		bool newlyUnlocked = !unlockedAchievements.Contains(achievementId);
		if (newlyUnlocked)
			unlockedAchievements.Add(achievementId);
		GPGManager.onUnlockAchievementSucceeded(achievementId, newlyUnlocked);
	}

	public static void showAchievements()
	{
		Debug.Log("PlayGameServices.showAchievements");
	}

	public static List<GPGAchievementMetadata> getAllAchievementMetadata()
	{
		// Lists only the achievements unlocked since sign-in, each at full progress, where the
		// plugin returns metadata for every achievement of the game.
		List<GPGAchievementMetadata> list = new List<GPGAchievementMetadata>();
		if (signedInUser != null)
			foreach (string id in unlockedAchievements)
				list.Add(new GPGAchievementMetadata { achievementId = id, progress = 100f, state = 0 });
		return list;
	}
}
