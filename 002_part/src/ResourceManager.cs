/*
 * Holds one level's economy, shared through Instance(): food (stored in mGold), stone and joy,
 * builder and priest pools, four egg counters, collectables and the level timer with its three
 * time thresholds. SetInitialResources loads a level's starting values and registers the scenario
 * timer lock, RestoreResources reloads a saved state, and ResetAllResourcesToZero clears counts
 * and stops the timer. Change calls clamp each value, while Use and Free calls borrow and return
 * workers without touching the totals. ObjectiveManager stops the timer once every objective is
 * completing, and the progress and performance queries read it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class ResourceManager {
	
	
	private int mGold; // food
	private int mStone;
	private int mJoy;
	/// <summary>
	/// Indexed by EggType cast to int, in the order food, stone, fast unknown, slow unknown, as
	/// SetInitialResources and RestoreResources fill it.
	/// </summary>
	private int[] mEggCount = new int[4];
	/// <summary>
	/// Sum of JoyPerHouse over embellishments, recomputed by UpdateTotalJoy; mJoy is the separate
	/// spendable joy.
	/// </summary>
	private int mJoyTotal; // joy may have been modified by removed embellish that never updated
	private int mAvailableBuilders;
	private int mTrainedBuilders;
	private int mAvailablePriests;
	private int mTotalPriests;
	/// <summary>
	/// mLevelTimeInSecond is the overall limit; Best and Middle are the gold and silver thresholds,
	/// expected in increasing order Best, Middle, limit.
	/// </summary>
	private int mLevelTimeInSecond;
	private int mLevelTimeInSecondBest;
	private int mLevelTimeInSecondMiddle;
	private Timer mLevelTimer = new Timer();
	/// <summary>
	/// Map each building id to its most recent variation; a later change for the same id replaces
	/// the earlier entry.
	/// </summary>
	private Hashtable mRevertableGoldChanges = new Hashtable();
	private Hashtable mRevertableStoneChanges = new Hashtable();
	private int mTimerSoundThreshold = 0;

	/// <summary>
	/// Cleared only by ResetAllResourcesToZero; ClearOnGroundResources destroys the objects but
	/// keeps the entries.
	/// </summary>
	List<CollectableItem> Collectables = new List<CollectableItem>();
	
	public List<CollectableItem> GetCollectables()
	{
		return Collectables;
	}
	
	private static ResourceManager mInstance = null;

	public static ResourceManager Instance() {
		if (mInstance == null) {
			mInstance = new ResourceManager();
		}
        

        return mInstance;
    }

    public ResourceManager() {
		mGold = 0;
		mStone = 0;
		mJoy = 0;
		mTrainedBuilders = 0;
		mAvailableBuilders = 0;
		mTotalPriests = 0;
		mAvailablePriests = 0;
		mLevelTimeInSecond = 0;
		mTimerSoundThreshold = 0;
		for (int eggType = 0; eggType < 4; eggType++)
		{
			mEggCount[eggType] = 0;
		}
	}
	
	/// <summary>
	/// Leaves the Best and Middle thresholds, mJoyTotal and the revertable tables as they were; the
	/// timer ends reset and stopped.
	/// </summary>
	public void ResetAllResourcesToZero() {
		mGold = 0;
		mStone = 0;
		mJoy = 0;
		mTrainedBuilders = 0;
		mAvailableBuilders = 0;
		mTotalPriests = 0;
		mAvailablePriests = 0;
		mLevelTimeInSecond = 0;
		mTimerSoundThreshold = 0;
		for (int eggType = 0; eggType < 4; eggType++)
		{
			mEggCount[eggType] = 0;
		}
		mLevelTimer.resetTime();
		mLevelTimer.stopTime();
		Collectables.Clear();
    }
    
    public void SetInitialResources(int gold, int stone, int joy, int priests, int builders, int levelTimeInSecond, int levelTimeInSecondBest, int levelTimeInSecondMiddle, int timerSoundThreshold, int foodEgg, int rockEgg, int fastUnknownEgg, int slowUnknownEgg)
	{
		mGold = gold;
		mStone = stone;
		mTrainedBuilders = builders;
		mAvailableBuilders = builders;
		mTotalPriests = priests;
		mAvailablePriests = priests;
		mJoy = joy;
		mLevelTimeInSecond = levelTimeInSecond;
		mLevelTimeInSecondBest = levelTimeInSecondBest;
		mLevelTimeInSecondMiddle = levelTimeInSecondMiddle;
		// A threshold of 0 means use the global GLOBAL_TIMER_SOUND_THRESHOLD value.
		if (timerSoundThreshold == 0)
		{
			mTimerSoundThreshold = GlobalConfig.GetOrCreate().GetIntValue("GLOBAL_TIMER_SOUND_THRESHOLD");
		}
		else
		{
			mTimerSoundThreshold = timerSoundThreshold;
		}
		mEggCount[0] = foodEgg;
		mEggCount[1] = rockEgg;
		mEggCount[2] = fastUnknownEgg;
		mEggCount[3] = slowUnknownEgg;
		// Registers the singleton's handler, so timer unlocks from the scenario reach Instance()
		// even if this is another object.
		ScenarioManager.RegisterLock(new ScenarioManager.ScenarioUnlockDelegate(Instance().OnScenarioLock));
		UpdateTotalJoy();
	}


	/// <summary>
	/// Unlike SetInitialResources, this restores available and total counts separately and does not
	/// touch the timer or the scenario lock.
	/// </summary>
	public void RestoreResources(int gold, int stone, int joy, int availpriests, int totalpriests, int availbuilders, int totalbuilders, int foodEgg, int stoneEgg, int fastEgg, int slowEgg)
	{
		mGold = gold;
		mStone = stone;
		mTrainedBuilders = totalbuilders;
		mAvailableBuilders = availbuilders;
		mTotalPriests = totalpriests;
		mAvailablePriests = availpriests;
		mJoy = joy;
		SetEggTypeValue(EggType.FoodEgg, foodEgg);
		SetEggTypeValue(EggType.StoneEgg, stoneEgg);
		SetEggTypeValue(EggType.FastUnknownEgg, fastEgg);
		SetEggTypeValue(EggType.SlowUnknownEgg, slowEgg);
		UpdateTotalJoy();
	}

	/// <summary>
	/// Leaves the timer running from the forced time, whatever its state before.
	/// </summary>
	public void SetCurrentTime(float time)
	{
		mLevelTimer.stopTime();
		mLevelTimer.forceTime(time);
		mLevelTimer.startTime();
	}


	public int ChangeStoneRessource(int variation) 
	{
		mStone += variation;
		mStone = Mathf.Clamp(mStone,0,99999);

		// Fires for zero too and reports the requested amount, not the amount the clamp actually
		// removed.
		if (variation <= 0)
		{
			InGameMetrics.Instance().EventOnStoneDecrease(Mathf.Abs(variation));
		}

		return mStone;
	}

	/// <summary>
	/// Recording the variation lets RevertStoneChange undo it later; the revert subtracts the
	/// recorded variation, not the clamped change, so stone 20 changed by -30 becomes 0 and reverts
	/// to 30.
	/// </summary>
	public int ChangeStoneRessource(int variation, int buildingID)
	{
		if (mRevertableStoneChanges.Contains(buildingID))
		{
			mRevertableStoneChanges.Remove(buildingID);
		}
		mRevertableStoneChanges.Add(buildingID, variation);
		return ChangeStoneRessource(variation);
	}
	
	public int ChangeFoodRessource(int variation) 
	{
		mGold += variation;
		mGold = Mathf.Clamp(mGold,0,99999);
		if (variation <= 0)
		{
			InGameMetrics.Instance().EventOnGoldDecrease(Mathf.Abs(variation));
		}
		return mGold;
	}

	public int ChangeGoldRessource(int variation, int buildingID)
	{
		if (mRevertableGoldChanges.Contains(buildingID))
		{
			mRevertableGoldChanges.Remove(buildingID);
		}
		mRevertableGoldChanges.Add(buildingID, variation);
		return ChangeFoodRessource(variation);
	}

	public int ChangeJoyRessource(int variation) 
	{
		mJoy += variation;
		mJoy = Mathf.Clamp(mJoy,0,99999);
		InGameMetrics.Instance().EventOnJoyChange(mJoy);
		return mJoy;
	}

	public int ChangeTrainedBuilder(int variation) 
	{
		// Characters are added or removed by the raw variation before the counters are clamped to
		// 0..99.
		CharacterManager.Instance().AddCharacters<WorkerCharacter>(variation);
		mTrainedBuilders += variation;
		mAvailableBuilders += variation;
		mTrainedBuilders = Mathf.Clamp(mTrainedBuilders,0,99);
		mAvailableBuilders = Mathf.Clamp(mAvailableBuilders,0,99);
		return mTrainedBuilders;
	}

	public int GetAvailableBuilders()
	{
		return mAvailableBuilders;
	}

	public int GetTotalJoy() {
		return mJoyTotal;
	}

	public void UpdateTotalJoy()
	{
		int joy = 0;
		List<Building> buildings = BuildingManager.Instance().GetBuildingsList(true);
        foreach (var building in buildings)
        {
			if (building.GetBuildingInfo().IsEmbellish == true)
			{
				joy += building.GetBuildingInfo().JoyPerHouse;
			}
        }
		mJoyTotal = joy;
	}

	/// <summary>
	/// All or nothing: with 3 available and 5 required, the count dips to -2, is restored to 3, and
	/// false is returned.
	/// </summary>
	public bool UseBuilder(int numberOfBuildersRequired)
	{
		mAvailableBuilders -= numberOfBuildersRequired;
		if (mAvailableBuilders < 0)
		{
			mAvailableBuilders += numberOfBuildersRequired;
			return false;
		}

		return true;
	}

	public void FreeBuilders(int numberOfBuilders)
	{
		mAvailableBuilders += numberOfBuilders;
		mAvailableBuilders = Mathf.Clamp(mAvailableBuilders,0,99);
		// Freed builders can never exceed the trained total; priests get only the 0..99 clamp in
		// FreePriests.
		mAvailableBuilders = Mathf.Clamp(mAvailableBuilders,0,mTrainedBuilders);
	}
	
	public int ChangeTotalPriest(int variation) 
	{
		CharacterManager.Instance().AddCharacters<PriestCharacter>(variation);
		mTotalPriests += variation;
		mAvailablePriests += variation;
		mTotalPriests = Mathf.Clamp(mTotalPriests,0,99);
		mAvailablePriests = Mathf.Clamp(mAvailablePriests,0,99);
		return mTotalPriests;
	}

	public int GetAvailablePriests()
	{
		return mAvailablePriests;
	}

	public bool UsePriests(int numberOfPriestsRequired)
	{
		mAvailablePriests -= numberOfPriestsRequired;
		if (mAvailablePriests < 0) 
		{
			mAvailablePriests += numberOfPriestsRequired;
			return false;
		}

		return true;
	}

	public void FreePriests(int numberOfPriests)
	{
		mAvailablePriests += numberOfPriests;
		mAvailablePriests = Mathf.Clamp(mAvailablePriests,0,99);
	}

	public int GetGold() {
		return mGold;
	}
	
	public void RevertGoldChange(int buildingID)
	{
		if (mRevertableGoldChanges.Contains(buildingID))
		{
			// Unclamped: the result can leave the 0..99999 range that ChangeFoodRessource keeps.
			mGold -= (int)mRevertableGoldChanges[buildingID];
			mRevertableGoldChanges.Remove(buildingID);
		}
	}

	public int GetStone() {
		return mStone;
	}

	public void RevertStoneChange(int buildingID)
	{
		if (mRevertableStoneChanges.Contains(buildingID))
		{
			mStone -= (int)mRevertableStoneChanges[buildingID];
			mRevertableStoneChanges.Remove(buildingID);
		}
	}

	public int GetJoy() {
		return mJoy;
	}

	public int GetAllEggCount()
	{
		int count = 0;
		foreach (int eggcount in mEggCount)
		{
			count += eggcount;
		}
		return count;
	}

	public int GetEggTypeCount(EggType Type)
	{
		return mEggCount[(int)Type];
	}

	/// <summary>
	/// Counts clamp at 0 on the way down; a type index of 4 or more changes nothing and returns 0.
	/// </summary>
	public int ChangeEggTypeCount(EggType Type, int Variation)
	{
		if ((int)Type < 4)
		{
			mEggCount[(int)Type] = Mathf.Clamp(mEggCount[(int) Type] + Variation, 0, int.MaxValue);
			return mEggCount[(int)Type];
		}
		return 0;
	}

	public void SetEggTypeValue(EggType Type, int Count)
	{
		if ((int)Type < 4)
		{
			mEggCount[(int)Type] = Count;
		}
	}

	public void UpdateJoyAmount()
	{
		// Replaces mJoy outright with the sum over active embellishments, without clamp or metrics
		// event; the TopJoy achievement is updated only when that sum exceeds the current joy.
		List<Building> LOBuilding = BuildingManager.Instance().GetListOfActiveEmbelishments();
		int totalJoy = 0;
		for(int x = 0; x < LOBuilding.Count; x++)
		{
			totalJoy += LOBuilding[x].GetBuildingInfo().JoyPerHouse;
		}
		if(totalJoy - mJoy > 0)
		{
			AchievementManager.Instance.Get<CountAchievement>("TopJoy").SetCount(totalJoy);
		}

		UpdateTotalJoy();
		mJoy = totalJoy;
	}
	
	public int GetBuilders()
	{
		return mTrainedBuilders;
	}
	
	public int GetPriests()
	{
		return mTotalPriests;
	}

	public void StopLevelTimer()
	{
		mLevelTimer.stopTime();
	}

	public void StartLevelTimer(bool force)
	{
		StartLevelTimer(force, true);
	}

	public void StartLevelTimer(bool force, bool playsound)
	{
		// Returns without any effect when the timer already runs or every objective's completion
		// has started.
		if (mLevelTimer.IsTimerRunning())
		{
			return;
		}
		if (ObjectiveManager.AllObjectivesCompleted())
		{
			return;
		}

		// A running scenario blocks the start unless forced; the metrics event below fires even
		// when the start is blocked.
		if ((ScenarioManager.ScenarioActivated == false) || (force == true))
		{
			mLevelTimer.startTime();

			if(playsound)
				AudioManager.PlayOneShotSFX("002_time_start");
			
			// Consume bonus
			if (ConsumablesManager.Instance().SelectedBonus != -1)
			{
				ConsumablesManager.Instance().UseBonus();
			}
		}

		InGameMetrics.Instance().EventOnLevelTimerStarted();
	}

	public float GetProgress()
	{

		if (ObjectiveManager.LevelCompleted == true)
		{
			mLevelTimer.stopTime();
		}

		mLevelTimer.Update();

		float progress = 0f;
		// Elapsed over limit, capped at 1: a 120 s limit at 30 s gives 0.25; at or past the limit,
		// or with a limit of 0, it gives 1.
		if (mLevelTimer.getTime() < mLevelTimeInSecond)
		{
			progress = mLevelTimer.getTime()/mLevelTimeInSecond;
		}
		else
		{
			progress = 1.0f;
		}
		
		return progress;
	}

	public bool IsGoldTime()
	{
		if (ObjectiveManager.LevelCompleted == true)
		{
			mLevelTimer.stopTime();
		}

		// Compares with the overall limit mLevelTimeInSecond, not the gold threshold.
		if (mLevelTimer.getTime() <= mLevelTimeInSecond)
		{
			return true;
		}
		return false;
	}

	public float GetLevelTime()
	{
		return mLevelTimeInSecond;
	}

	public float GetElapsedTime()
	{
		return mLevelTimer.getTime();
	}

	public bool IsLevelStarted()
	{
		return mLevelTimer.IsTimerRunning();
	}

	public bool IsSoundThresholdReached()
	{
		// CheckIfWeShouldPlayTimerSound
		return (((mLevelTimeInSecondBest - mLevelTimer.getTime() <= mTimerSoundThreshold) && (mLevelTimer.getTime() < mLevelTimeInSecondBest))
		     || ((mLevelTimeInSecondMiddle - mLevelTimer.getTime() <= mTimerSoundThreshold) && (mLevelTimer.getTime() < mLevelTimeInSecondMiddle))
		     || ((mLevelTimeInSecond - mLevelTimer.getTime() <= mTimerSoundThreshold) && (mLevelTimer.getTime() < mLevelTimeInSecond)));
	}

	public bool IsTimeRunning()
	{
		return mLevelTimer.IsTimerRunning();
	}

	public void SaveTimerRunning()
	{
		// Stored as the bool's string form and parsed back by RestoreTimerRunning.
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateTimerStarted = IsTimeRunning().ToString();
	}
	
	public void RestoreTimerRunning()
	{
        string str = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateTimerStarted;
		if ((bool)TypeConverter.ConvertType(str, typeof(bool)))
		{
			// Forced so an active scenario cannot block the restart, and silent so loading plays
			// no start sound.
			StartLevelTimer(true, false);
		}
		else
		{
			StopLevelTimer();
		}
	}

	public TypePerformance GetLevelTimePerformance()
	{
		return GetLevelTimePerformance(mLevelTimer.getTime());
	}

	public TypePerformance GetLevelTimePerformance(float time)
	{
		// Floored and inclusive: with 60, 90 and 120, a time of 60.9 floors to 60 and gives Best,
		// 61 gives Middle, 120.5 gives Bad, 121 gives Worst.
		int fTime = Mathf.FloorToInt(time);
		if (fTime <= mLevelTimeInSecondBest)
		{
			return TypePerformance.Best;
		}
		else if (fTime <= mLevelTimeInSecondMiddle)
		{
			return TypePerformance.Middle;
		}
		else if (fTime <= mLevelTimeInSecond)
		{
			return TypePerformance.Bad;
		}
		return TypePerformance.Worst;
	}
	public int LevelGoldTime
	{
		get
		{
			return mLevelTimeInSecondBest;
		}
	}
	public int LevelSilverTime
	{
		get
		{
			return mLevelTimeInSecondMiddle;
		}
	}

	public void ClearOnGroundResources()
	{
		foreach (CollectableItem item in Collectables)
		{
			// Destroyed Unity objects compare equal to null, so items already gone are skipped.
			if (null != item)
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}
	}

	public float GetTimePerformance(TypePerformance performance)
	{
		if (performance == TypePerformance.Best)
		{
			return mLevelTimeInSecondBest;
		}
		if (performance == TypePerformance.Middle)
		{
			return mLevelTimeInSecondMiddle;
		}
		// Any performance other than Best or Middle maps to the overall limit.
		return mLevelTimeInSecond;
	}

	public void OnScenarioLock(ScenarioManager.ScenarioUnlocked unlock)
	{
		if (unlock is ScenarioManager.ScenarioUnlocked.Timer)
		{
			StopLevelTimer();
		}
	}
}
