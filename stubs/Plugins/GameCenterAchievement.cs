// Stand-in for the Prime31 Game Center plugin's achievement record.
public class GameCenterAchievement
{
	public string identifier;
	public float percentComplete;
	public bool completed;
}
