using UnityEngine;

/// <summary>
/// Implicit values from 0 in declaration order; Today is 0.
/// </summary>
public enum GameCenterLeaderboardTimeScope {
	Today,	// leaderboard score for today
	Week,	// leaderboard score for this week
	AllTime	// leaderboard score for all time	
}
