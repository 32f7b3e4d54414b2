using UnityEngine;

/// <summary>
/// Remembers the highest playable level when a level is left, and the highest playable cinematic
/// when the map is entered, so the world map and the credits can tell what was unlocked since.
/// </summary>
public class WorldMapPageHandler
{
	private static WorldMapPageHandler mInstance = null;

	private int mHighestLevelPlayable;
	private int mHighestCinematicPlayable;

	public static WorldMapPageHandler Instance()
	{
		if (mInstance == null)
		{
			// Nothing counts as just unlocked before a first record.
			mInstance = new WorldMapPageHandler();
			mInstance.UpdateUnlockValue();
			mInstance.UpdateCinematicUnlockValue();
		}
		return mInstance;
	}

	public void UpdateUnlockValue()
	{
		mHighestLevelPlayable = ProgressManager.HighestLevelPlayable;
	}

	public void UpdateCinematicUnlockValue()
	{
		mHighestCinematicPlayable = ProgressManager.CurrentProgress.HighestCinematicPlayable;
	}

	public bool IsNewLevelJustUnlocked()
	{
		return ProgressManager.HighestLevelPlayable > mHighestLevelPlayable;
	}

	public bool IsLastCinematicJustUnlocked()
	{
		int highest = ProgressManager.CurrentProgress.HighestCinematicPlayable;
		return highest > mHighestCinematicPlayable && highest >= ProgressManager.CurrentProgress.episode.MaxCinematics;
	}
}
