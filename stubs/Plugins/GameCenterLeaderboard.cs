// Stand-in for the Prime31 Game Center plugin's leaderboard record (only passed through to Debug.Log).
public class GameCenterLeaderboard
{
}
