// Stand-in for the Prime31 Game Center plugin's achievement metadata record.
public class GameCenterAchievementMetadata
{
	public string identifier;
}
