/*
 * Declares what a platform achievement backend must provide: setup with an AchievementSerializer,
 * achievement and leaderboard tables keyed by string id, progress and score reports by id, display
 * calls, and events for completion and reset outcomes.
 */
using System.Collections.Generic;
using System;

public interface AchievementManagerInstance
{
	event Action<string> AchievementCompleted;
	event Action ResetAchievementsFinished;
	event Action<string> ResetAchievementsFailed;

	void Init( AchievementSerializer serializer );
	void SetAchievements( Dictionary<string,Achievement> achievements );
	void SetLeaderboards( Dictionary<string,Leaderboard> leaderboards );  
	void ReportProgress( string id , float progress );
	void ReportScore( string id , long score );
	void ShowAchievements();
	void ShowDefaultLeaderboard();
	void ShowLeaderboard( string id );
	void ResetAchievements ();
	bool IsSupportedOnPlatform();
	bool IsPlayerAuthenticated();
	void AuthenticatePlayerIfPossible();
	AchievementSerializer Serializer
	{
		get;
	}
	/// <summary>
	/// Looks up an entry by id, typed to a chosen Achievement subtype.
	/// </summary>
	T Get<T>( string id ) where T : Achievement;
}
