/*
 * Represents one leaderboard keyed by ID and keeps its best score through
 * AchievementManager.Instance.Serializer under that same ID, using 0 as the fallback.
 */
using System;

public sealed class Leaderboard {

	public Leaderboard(string id) {
		this.ID = id;
	}

	public string ID {
		get;
		private set;
	}

	public void Reset() {
		// Writes 0 straight to storage, because going through the Score setter would keep the
		// larger stored value.
		AchievementManager.Instance.Serializer.SaveLong(this.ID, 0L);
	}

	public long Score {
		get { return AchievementManager.Instance.Serializer.LoadLong(this.ID, 0L); }
		// Reads the stored score first, so reporting 40 after a stored 50 keeps 50, while
		// reporting 70 stores 70.
		set { AchievementManager.Instance.Serializer.SaveLong(this.ID, Math.Max(value, this.Score)); }
	}

	public void ReportScore(long score) {
		this.Score = score;
	}

	public void Show() {
		AchievementManager.Instance.ShowLeaderboard(this.ID);
	}
}
