// Stand-in for the Prime31 Game Center plugin's native calls: a sign-in stand-in that never authenticates.
// Every request that needs a signed-in player answers with its failure event on a later frame.
using UnityEngine;

public static class GameCenterBinding
{
	public static bool isGameCenterAvailable()
	{
		return true;
	}

	public static bool isPlayerAuthenticated()
	{
		return false;
	}

	public static void authenticateLocalPlayer()
	{
		Debug.Log("GameCenterBinding.authenticateLocalPlayer");
		GameCenterManager.PostAuthenticationFailed();
	}

	public static void reportAchievement(string identifier, float percentComplete)
	{
		Debug.Log("GameCenterBinding.reportAchievement: " + identifier + " " + percentComplete);
		GameCenterManager.PostReportAchievementFailed();
	}

	public static void reportScore(long score, string leaderboardId)
	{
		Debug.Log("GameCenterBinding.reportScore: " + score + " on " + leaderboardId);
		GameCenterManager.PostReportScoreFailed();
	}

	public static void resetAchievements()
	{
		Debug.Log("GameCenterBinding.resetAchievements");
		GameCenterManager.PostResetAchievementsFailed();
	}

	public static void getAchievements()
	{
		Debug.Log("GameCenterBinding.getAchievements");
		GameCenterManager.PostLoadAchievementsFailed();
	}

	public static void retrieveAchievementMetadata()
	{
		Debug.Log("GameCenterBinding.retrieveAchievementMetadata");
		GameCenterManager.PostMetadataFailed();
	}

	public static void loadLeaderboardTitles()
	{
		Debug.Log("GameCenterBinding.loadLeaderboardTitles");
		GameCenterManager.PostCategoryTitlesFailed();
	}

	/// <summary>
	/// Only logs here and raises no event, while the plugin would present Game Center's
	/// achievements view.
	/// </summary>
	public static void showAchievements()
	{
		Debug.Log("GameCenterBinding.showAchievements");
	}

	/// <summary>
	/// Only logs here, and no leaderboard view is shown, unlike the plugin.
	/// </summary>
	public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope timeScope)
	{
		Debug.Log("GameCenterBinding.showLeaderboardWithTimeScope: " + timeScope);
	}

	public static void showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope timeScope, string leaderboardId)
	{
		Debug.Log("GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard: " + timeScope + " " + leaderboardId);
	}
}
