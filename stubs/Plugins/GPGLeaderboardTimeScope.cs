// Stand-in for Prime31's Google Play game services plugin (GPGLeaderboardTimeScope): the leaderboard time span.
public enum GPGLeaderboardTimeScope
{
	AllTime
}
