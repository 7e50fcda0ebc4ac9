// Stand-in for Prime31's Google Play game services plugin (GPGAchievementMetadata): one achievement's state (0 = unlocked).
public class GPGAchievementMetadata
{
	public string achievementId;
	public float progress;
	public int state;
}
