// Stand-in for the Prime31 Game Center plugin's score record (only passed through to Debug.Log).
public class GameCenterScore
{
}
