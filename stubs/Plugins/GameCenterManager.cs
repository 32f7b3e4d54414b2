// Stand-in for the Prime31 Game Center plugin's event hub (a component, as the game creates it on an object).
// The sign-in stand-in never authenticates, so only failure events are raised.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameCenterManager : MonoBehaviour
{
	/// <summary>
	/// This stub never raises loadPlayerDataFailed, playerDataLoaded, playerLoggedOut, either
	/// profilePhoto event, the retrieveScores events or any success event, unlike the plugin.
	/// </summary>
	public static event Action<string> loadPlayerDataFailed;
	public static event Action<List<GameCenterPlayer>> playerDataLoaded;
	public static event Action playerAuthenticated;
	public static event Action<string> playerFailedToAuthenticate;
	public static event Action playerLoggedOut;
	public static event Action<string> profilePhotoLoaded;
	public static event Action<string> profilePhotoFailed;
	public static event Action<string> loadCategoryTitlesFailed;
	public static event Action<List<GameCenterLeaderboard>> categoriesLoaded;
	public static event Action<string> reportScoreFailed;
	public static event Action<string> reportScoreFinished;
	public static event Action<string> retrieveScoresFailed;
	public static event Action<List<GameCenterScore>> scoresLoaded;
	public static event Action<string> retrieveScoresForPlayerIdFailed;
	public static event Action<List<GameCenterScore>> scoresForPlayerIdLoaded;
	public static event Action<string> reportAchievementFailed;
	public static event Action<string> reportAchievementFinished;
	public static event Action<string> loadAchievementsFailed;
	public static event Action<List<GameCenterAchievement>> achievementsLoaded;
	public static event Action<string> resetAchievementsFailed;
	public static event Action resetAchievementsFinished;
	public static event Action<string> retrieveAchievementMetadataFailed;
	public static event Action<List<GameCenterAchievementMetadata>> achievementMetadataLoaded;

	/// <summary>
	/// Here every failure except sign-in carries this one fixed text, where the plugin passes the
	/// native error's description.
	/// </summary>
	internal const string NotAuthenticated = "The local player is not authenticated";

	internal static void PostAuthenticationFailed()
	{
		NativeCallbackQueue.Post(() => { if (playerFailedToAuthenticate != null) playerFailedToAuthenticate("Sign-in is not available in this build"); });
	}

	internal static void PostReportAchievementFailed() { NativeCallbackQueue.Post(() => { if (reportAchievementFailed != null) reportAchievementFailed(NotAuthenticated); }); }
	internal static void PostReportScoreFailed() { NativeCallbackQueue.Post(() => { if (reportScoreFailed != null) reportScoreFailed(NotAuthenticated); }); }
	internal static void PostResetAchievementsFailed() { NativeCallbackQueue.Post(() => { if (resetAchievementsFailed != null) resetAchievementsFailed(NotAuthenticated); }); }
	internal static void PostLoadAchievementsFailed() { NativeCallbackQueue.Post(() => { if (loadAchievementsFailed != null) loadAchievementsFailed(NotAuthenticated); }); }
	internal static void PostMetadataFailed() { NativeCallbackQueue.Post(() => { if (retrieveAchievementMetadataFailed != null) retrieveAchievementMetadataFailed(NotAuthenticated); }); }
	internal static void PostCategoryTitlesFailed() { NativeCallbackQueue.Post(() => { if (loadCategoryTitlesFailed != null) loadCategoryTitlesFailed(NotAuthenticated); }); }
}
