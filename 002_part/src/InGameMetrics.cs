using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InGameMetrics : MonoBehaviour
{
	#region Metrics variable
	
	// Debug :
	private bool MetricsUnderDebug;
	
	// Level :
	private int mCurrentLevel;
	
	private bool mLevelFinished;
	
	// Resources :
	private int mTotalGoldSpend;
	
	/// <summary>
	/// Running sum of the gold passed to EventOnGetMoneyFromThief.
	/// </summary>
	private int mGoldFormThieves;
	
	private int mTotalStoneSpend;
	
	private int mMaxJoy;
	
	/// <summary>
	/// Every joy value reported this level; it grows without limit and is averaged by
	/// CalculateJoyAverage.
	/// </summary>
	private List<int> mJoyList = new List<int>();
	
	private int CollectableClicked;
	
	private int CollectableAutoUsed;
	
	/// <summary>
	/// Holds delays only for collectables the player clicked; auto-used ones add to the counter but
	/// not to this list.
	/// </summary>
	private List<float> mCollectableUseDelayList = new List<float>();
	
	/// <summary>
	/// Elapsed level time when the first spruce-up set was reported; it stays 0 if that set never
	/// completes.
	/// </summary>
	private float mFirstSpruceUpTime;
	
	private float mSecondSpruceUpTime;
	
	private int mWorkerHired;
	
	private int mPriestrHired;
	
	public int mQueueNeeded;
	
	// Buildings :
	private int mMarketBuilded;
	
	private int mMarketDealType1;
	
	private int mMarketDealType2;
	
	private int mMarketDealType3;
	
	private int mQuarryDealType1;
	
	private int mQuarryDealType2;
	
	private int mQuarryDealType3;
	
	private int mDealerPaidByStone;
	
	private int mDealerPaidByGold;
	
	private int mBankBuilded;
	
	private int mBankWithdraw;
	
	private int mBankGoldWithdrawed;
	
	/// <summary>
	/// Filled by EventOnBankWithdrawal with each withdrawn amount, so CalculateAverageGoldInBank
	/// returns the mean withdrawal.
	/// </summary>
	private List<int> mGoldInBankList = new List<int>();
	
	private int mMaxGoldInBank;
	
	private int mHiddenTreaureFound;
	
	private int mTreaureOpened;
	
	private int mMummySpawned;
	
	/// <summary>
	/// Time.time of the latest stun, where 0 means none has happened yet; the gap between stuns is
	/// measured from it.
	/// </summary>
	private float mMummyLastAttackTime;
	
	private List<float> mDelayBetweenAttackList = new List<float>();
	
	private int mMummyPriestEncontered;
	
	/// <summary>
	/// Stays 0 until the first mummy-priest encounter, so only that first time is kept.
	/// </summary>
	private float mMummyFirstPriestEnconteredTime;
	
	private int mTreeBuilded;
	
	private int mTreeHarvested;
	
	private int mGoldFromTree;
	
	// Thief Metrics :
	private int mNormalThievesSpawned;
	
	private int mCamelThievesSpawned;
	
	private int mCrocThievesSpawned;
	
	private int mThiefSucceed;
	
	private int mThiefCaughtBefore;
	
	private int mThiefCaughtAfter;
	
	private int mThiefStole;
	
	/// <summary>
	/// A value of 0 means not yet started; EventOnSpecialBuildingStarted fills it only once.
	/// </summary>
	private float mSpecialBuildingTimeStarted;
	
	// Bonus Metrics :
	private int mBonusUsed = -1;
	
	private string mBonusUsedName = string.Empty;
	
	/// <summary>
	/// True when the bonus screen opened with choice 3 disabled.
	/// </summary>
	private bool mBonusNoMoney;
	
	private float mBonusScreenShownTime;
	
	private float mBonusScreenDuration;
	
	// Misc Metrics
	private int mStuntWorker;
	
	/// <summary>
	/// A value of 0 means no tutorial page has been timed yet, and the next EventOnNextTutorial
	/// call only starts the clock.
	/// </summary>
	private float mTutorialPageTime;
	
	private List<float> mTutoTimeList = new List<float>();

	/// <summary>
	/// Read by EventOnLevelTimerStarted to measure the time from the tutorial's end to the level
	/// start.
	/// </summary>
	private float mTutoEndedTime;
	
	private float mReflexionDuration;
	
	/// <summary>
	/// Set on each tooltip show; the next close subtracts it.
	/// </summary>
	private float mToolTipsApparitionTime;
	
	private float mToolTipsApparitionDuration;
	
	private List<float> mToolTipsTimeList = new List<float>();
	
	private int mToolTipsApparition;
	
	private int mPauseMenuShown;
	
	private int mResumePause;
	
	private int mCanceledAction;
	#endregion
	
	#region Singlleton
	/// <summary>
	/// Looks the object up by name, so only an active object named InGameMetricsManager is found;
	/// otherwise a new one is created.
	/// </summary>
	public static InGameMetrics Instance()
	{
		GameObject obj = GameObject.Find("InGameMetricsManager");
		if(obj == null)
		{
			obj = new GameObject("InGameMetricsManager");
			// Start is called by hand so the max joy and level are set before the caller's first
			// event; Unity still calls Start itself before the first Update, which reads both
			// values again.
			obj.AddComponent<InGameMetrics>().Start();
		}
		return obj.GetComponent<InGameMetrics>();	
	}
	#endregion
	
	private void Start()
	{
		// The max joy starts at the current joy, so later EventOnJoyChange calls only raise it.
		mMaxJoy = ResourceManager.Instance().GetJoy();
		mCurrentLevel = LoadLevelHelper.ParamObject.mLevelToLoad;
	}
	
	private void Update()
	{
		if(( Input.GetKeyDown(KeyCode.I) && MetricsUnderDebug))
		{
			DebugLogger();
		}
	}
	
	private void OnDestroy()
	{

	}
	
	// Display all the metrics value
	private void DebugLogger()
	{
		Debug.Log("******************Resources section*******************");
		Debug.Log("mTotalSpendGold  :: " + mTotalGoldSpend);
		Debug.Log("EndGold  :: " + ResourceManager.Instance().GetGold());
		Debug.Log("mGoldFormThieves  :: " + mGoldFormThieves);
		Debug.Log("mTotalStoneSpend  :: " + mTotalStoneSpend);
		Debug.Log("EndStone  :: " + ResourceManager.Instance().GetStone());
		Debug.Log("mMaxJoy  :: " + mMaxJoy);
		Debug.Log("JoyAverage  :: " + CalculateJoyAverage());
		Debug.Log("CollectableClicked  :: " + CollectableClicked);
		Debug.Log("CollectableAutoUsed  :: " + CollectableAutoUsed);
		Debug.Log("CollectableDelayAverage  :: " + CalculateCollectableDelayAverage());
		Debug.Log("mMamFirstSpruceUpTimexJoy  :: " + mFirstSpruceUpTime);
		Debug.Log("mSecondSpruceUpTime  :: " + mSecondSpruceUpTime);
		Debug.Log("mWorkerHired  :: " + mWorkerHired);
		Debug.Log("mPriestrHired  :: " + mPriestrHired);
		Debug.Log("mQueueNeeded  :: " + mQueueNeeded);
		Debug.Log(string.Empty);
		Debug.Log("******************Buildings section*******************");
		Debug.Log("mMarketConstructed  :: " + mMarketBuilded);
		Debug.Log("mMarketDealType1  :: " + mMarketDealType1);
		Debug.Log("mMarketDealType2  :: " + mMarketDealType2);
		Debug.Log("mMarketDealType3  :: " + mMarketDealType3);
		Debug.Log("mQuarryDealType1  :: " + mQuarryDealType1);
		Debug.Log("mQuarryDealType2  :: " + mQuarryDealType2);
		Debug.Log("mQuarryDealType3  :: " + mQuarryDealType3);
		Debug.Log("mDealerPaidByStone  :: " + mDealerPaidByStone);
		Debug.Log("mDealerPaidByGold  :: " + mDealerPaidByGold);
		Debug.Log("mBankConstructed  :: " + mBankBuilded);
		Debug.Log("mBankWithdraw  :: " + mBankWithdraw);
		Debug.Log("mBankGoldWithdrawed  :: " + mBankGoldWithdrawed);
		Debug.Log("mMaxGoldInBank  :: " + mMaxGoldInBank);
		Debug.Log("AverageGoldInBank  :: " + CalculateAverageGoldInBank());
		Debug.Log("mMummySpawned  :: " + mMummySpawned);
		Debug.Log("mMummyPriestEncontered  :: " + mMummyPriestEncontered);
		Debug.Log("mMummyFirstPriestEnconteredTime  :: " + mMummyFirstPriestEnconteredTime );
		Debug.Log("CalculateAttackDelayAverage  :: " + CalculateAttackDelayAverage());
		Debug.Log("mTreeBuilded  :: " + mTreeBuilded);
		Debug.Log("mTreeHarvested  :: " + mTreeHarvested);
		Debug.Log("mGoldFromTree  :: " + mGoldFromTree);
		Debug.Log("HiddenTreaureFound  :: " + mHiddenTreaureFound);
		Debug.Log("HiddenTreaureFound  :: " + mHiddenTreaureFound);
		Debug.Log("mNormalThievesSpawned  :: " + mNormalThievesSpawned);
		Debug.Log("mCamelThievesSpawned  :: " + mCamelThievesSpawned);
		Debug.Log("mCrocThievesSpawned  :: " + mCrocThievesSpawned);
		Debug.Log("mThiefSucceed  :: " + mThiefSucceed);
		Debug.Log("mThiefCaughtBefore  :: " + mThiefCaughtBefore);
		Debug.Log("mThiefCaughtAfter  :: " + mThiefCaughtAfter);
		// The stolen figure printed here is caught-after plus succeeded thieves, not the
		// mThiefStole field.
		Debug.Log("mThiefStole  :: " + (mThiefCaughtAfter + mThiefSucceed ));
		Debug.Log(string.Empty);
		Debug.Log("******************Bonus section*******************");
		Debug.Log("mBonusUsed  :: " + mBonusUsed);
		Debug.Log("mBonusScreenDuration  :: " + mBonusScreenDuration);
		Debug.Log("******************Miscs section*******************");
		Debug.Log("stuntWorker  :: " + mStuntWorker);
		Debug.Log("CalculatePageAverage  :: " + CalculatePageAverage());
		Debug.Log("mReflexionDuration  :: " + mReflexionDuration);
		Debug.Log("mToolTipsApparitionDuration  :: " + mToolTipsApparitionDuration);
		Debug.Log("mToolTipsApparition  :: " + mToolTipsApparition);
		Debug.Log("mPauseMenuShown  :: " + mPauseMenuShown);
		Debug.Log("mResumePause  :: " + mResumePause);
		Debug.Log("mCanceledAction  :: " + mCanceledAction);
	}
	
	private IEnumerator TriggerMetrics()
	{
		yield return new WaitForEndOfFrame();
	}
	
	public void SendMetrics()
	{
		// The coroutine only waits for the end of the frame; the console dump happens at once, and
		// only in debug mode.
		StartCoroutine(TriggerMetrics());
		if(MetricsUnderDebug)
		{
			DebugLogger();
		}
	}
	
	// Return the average joy of the game
	private int CalculateJoyAverage()
	{
		if(mJoyList.Count == 0)
		{
			return 0;
		}
		else
		{
			int joyValue = 0;
			for (int i = 0; i < mJoyList.Count; i++)
			{
				joyValue += mJoyList[i];
			}
			// Integer division truncates, so joy samples 3, 4 and 4 sum to 11 and give 11 / 3 = 3.
			return joyValue / mJoyList.Count;
		}
	}
	
	// Return the average time player spent reading tutotrial page
	private int CalculatePageAverage()
	{
		if(mTutoTimeList.Count == 0)
		{
			return 0;
		}
		else
		{
			float timeValue = 0;
			for (int i = 0; i < mTutoTimeList.Count; i++)
			{
				timeValue += mTutoTimeList[i];
			}
			// The sum is cast to int before the division, so samples 1.6 and 2.9 give (int)4.5 =
			// 4, then 4 / 2 = 2.
			return (int)timeValue / mTutoTimeList.Count;
		}
	}
	
	// Return the average time player spent seeing tooltips.
	private int CalculateToolTipAverage()
	{
		if(mToolTipsTimeList.Count == 0)
		{
			return 0;
		}
		else
		{
			float timeValue = 0;
			for (int i = 0; i < mToolTipsTimeList.Count; i++)
			{
				timeValue += mToolTipsTimeList[i];
			}
			// Same truncation as the page average; this helper is not called by DebugLogger.
			return (int)timeValue / mToolTipsTimeList.Count;
		}
	}
	
	// Return the average time of the player collecting a collectable money.
	private int CalculateCollectableDelayAverage()
	{
		if(mCollectableUseDelayList.Count == 0)
		{
			return 0;
		}
		else
		{
			float delayValue = 0;
			for (int i = 0; i < mCollectableUseDelayList.Count; i++)
			{
				delayValue += mCollectableUseDelayList[i];
			}
			// Only clicked collectables contribute, so auto-used ones do not lower the average.
			return (int)delayValue / mCollectableUseDelayList.Count;
		}
	}
	
	// Return the average time between two mummy attack on a specific wait time
	private int CalculateAttackDelayAverage()
	{
		if(mDelayBetweenAttackList.Count == 0)
		{
			return 0;
		}
		else
		{
			float delayValue = 0;
			for (int i = 0; i < mDelayBetweenAttackList.Count; i++)
			{
				delayValue += mDelayBetweenAttackList[i];
			}
			// Samples come from EventOnCharacterStun, so this is the mean gap between stuns in
			// seconds, truncated.
			return (int)delayValue / mDelayBetweenAttackList.Count;
		}
	}
	
	// Return the average money stored in a bank
	private int CalculateAverageGoldInBank()
	{
		if(mGoldInBankList.Count == 0)
		{
			return 0;
		}
		else
		{
			float goldValue = 0;
			for (int i = 0; i < mGoldInBankList.Count; i++)
			{
				goldValue += mGoldInBankList[i];
			}
			// Averages the withdrawal amounts; the float sum is cast to int before dividing.
			return (int)goldValue / mGoldInBankList.Count;
		}
	}
	
	#region Listener
	
	public void EventOnGoldDecrease(int variation)
	{
		// Adds the value as given, so the total grows only if callers pass positive amounts.
		mTotalGoldSpend += variation;
	}
	
	public void EventOnStoneDecrease(int variation)
	{
		mTotalStoneSpend += variation;
	}
	
	public void EventOnJoyChange(int joy)
	{
		// Raises the maximum only on a strictly higher value; every value, including repeats, is
		// added to the list.
		if(mMaxJoy < joy)
		{
			mMaxJoy = joy;
		}
		mJoyList.Add(joy);
	}
	
	public void EventOnCollectable(bool autoUsed, float delay)
	{
		if(autoUsed)
		{
			CollectableAutoUsed++;
		}
		else
		{
			CollectableClicked++;
			mCollectableUseDelayList.Add(delay);
		}
	}
	
	public void EventOnSpruceUp(SpruceType spruceUp)
	{
		// Each call for a set overwrites its time, so the latest report of that set is kept; other
		// spruce types are ignored.
		if(spruceUp == SpruceType.SpruceType_FirstSet)
		{
			mFirstSpruceUpTime = ResourceManager.Instance().GetElapsedTime();
		}
		else if(spruceUp == SpruceType.SpruceType_SecondSet)
		{
			mSecondSpruceUpTime = ResourceManager.Instance().GetElapsedTime();
		}
	}
	
	public void EventOnTrainingCharacter(CharacterType type)
	{
		if(type == CharacterType.CharacterType_Worker)
		{
			mWorkerHired++;
		}
		else if(type == CharacterType.CharacterType_Priest)
		{
			mPriestrHired++;
		}
	}
	
	public void EventOnPriestEnQueued()
	{
		mQueueNeeded++;
	}
	
	public void EventOnConstructionCompleted(BuildingInfo info)
	{
		// The checks are separate ifs, but a building has one type ID, so at most one counter
		// rises.
		if(info.buildingTypeID == BuildingTypeID.Market)
		{
			mMarketBuilded++;
		}
		
		if(info.buildingTypeID == BuildingTypeID.Bank)
		{
			mBankBuilded++;
		}
		
		// All six Embelish types count as trees.
		if(info.buildingTypeID == BuildingTypeID.Embelish01 || info.buildingTypeID == BuildingTypeID.Embelish02 || info.buildingTypeID == BuildingTypeID.Embelish03 || info.buildingTypeID == BuildingTypeID.Embelish04 || info.buildingTypeID == BuildingTypeID.Embelish05 || info.buildingTypeID == BuildingTypeID.Embelish06) // Monument or Tree
		{
			mTreeBuilded++;
		}
	}
	
	public void EventOnBankWithdrawal(int variation)
	{
		// Each withdrawal adds one to the count, adds its amount to the total and adds a sample
		// for the average.
		mBankWithdraw++;
		mBankGoldWithdrawed += variation;
		mGoldInBankList.Add(variation);
	}
	
	public void EventOnAddGoldInBank(int goldInBank)
	{
		// Keeps only the largest bank total reported; totals at or below it are dropped.
		if(goldInBank > mMaxGoldInBank)
		{
			mMaxGoldInBank = goldInBank;
		}
	}
	
	public void EventOnMarketDeal(Character.ActionType action)
	{
		// Actions are matched by type, and any action that is not one of the three trade levels is
		// ignored.
		if(action is PriestCharacter.CharacterAction_PriestTrade_Level1)
		{
			mMarketDealType1++;
		}
		else if(action is PriestCharacter.CharacterAction_PriestTrade_Level2)
		{
			mMarketDealType2++;
		}
		else if(action is PriestCharacter.CharacterAction_PriestTrade_Level3)
		{
			mMarketDealType3++;
		}
	}
	
	public void EventOnQuarryDeal(Character.ActionType action)
	{
		if(action is WorkerCharacter.CharacterAction_WorkerTrade_Level1)
		{
			mQuarryDealType1++;
		}
		else if(action is WorkerCharacter.CharacterAction_WorkerTrade_Level2)
		{
			mQuarryDealType2++;
		}
		else if(action is WorkerCharacter.CharacterAction_WorkerTrade_Level3)
		{
			mQuarryDealType3++;
		}
	}
	
	public void EventOnTreaureOpen(BuildingInfo info)
	{
		if(info.isHiddenTreasure)
		{
			mHiddenTreaureFound++;
		}
		else
		{
			mTreaureOpened++;
		}
	}
	
	public void EventOnHarvestTree(int goldCollected)
	{
		mTreeHarvested++;
		mGoldFromTree += goldCollected;
	}
	
	public void EventOnDealerPaid(Character.ActionType action)
	{
		if(action is PriestCharacter.CharacterAction_Trade_Dealer_Gold)
		{
			mDealerPaidByGold++;
		}
		else if(action is PriestCharacter.CharacterAction_Trade_Dealer_Stone)
		{
			mDealerPaidByStone++;
		}
	}
	
	public void EventOnThiefSpawned(ThiefBuildingInfo.ThiefSkin type)
	{
		// Skins other than Normal, Camel and Croco are not counted.
		switch(type)
		{
			 case ThiefBuildingInfo.ThiefSkin.Normal:
				mNormalThievesSpawned++;
				break;
			 case ThiefBuildingInfo.ThiefSkin.Camel:
				mCamelThievesSpawned++;
				break;
			 case ThiefBuildingInfo.ThiefSkin.Croco:
				mCrocThievesSpawned++;
				break;
		}
	}
	
	public void EventOnGetMoneyFromThief(int gold)
	{
		mGoldFormThieves += gold;
	}
	
	// Result from thief
	public void EventOnThief(string state)
	{
		// States are case-sensitive strings; any other text is ignored.
		switch(state)
		{
			 case "Succeed":
				mThiefSucceed++;
				break;
			 case "CaughtAfter":
				mThiefCaughtAfter++;
				break;
			 case "CaughtBefore":
				mThiefCaughtBefore++;
				break;
		}
	}
	
	// For Hidden treasure or special building
	public void EventOnSpecialBuildingStarted()
	{
		// Only the first call sets the start time; later calls leave it as it is.
		if(mSpecialBuildingTimeStarted == 0)
		{
			mSpecialBuildingTimeStarted = ResourceManager.Instance().GetElapsedTime();
		}
	}
	
	public void EventOnMummySpawned()
	{
		mMummySpawned++;
	}
	
	public void EventOnMummyNearPriest()
	{
		mMummyPriestEncontered++;
		// Every encounter adds to the count, but only the first one stamps the time.
		if(mMummyFirstPriestEnconteredTime == 0f)
		{
			mMummyFirstPriestEnconteredTime = ResourceManager.Instance().GetElapsedTime();
		}
	}
	
	public void EventOnUsedBonus(int index)
	{
		mBonusUsed = index;
		// Stores the runtime type name of the bonus the consumables manager holds as used, next to
		// its index.
		mBonusUsedName = ConsumablesManager.Instance().UsedBonus.GetType().ToString();
	}
	
	public void EventOnBonusScreenAppeared(int disabledChoice)
	{
		mBonusScreenShownTime = Time.time;
		// Records the time this screen opened, which EventOnBonusScreenClosed subtracts.
		mBonusNoMoney = disabledChoice == 3;
	}
	
	public void EventOnBonusScreenClosed()
	{
		// The duration is valid only after a matching EventOnBonusScreenAppeared; otherwise the
		// shown time is 0 and the result is the whole Time.time.
		mBonusScreenDuration = Time.time - mBonusScreenShownTime;
	}
	
	public void EventOnCharacterStun()
	{
		mStuntWorker++;
		// The first stun only stores its time. With stuns at 10 s, 25 s and 31 s, the gaps 15 and
		// 6 are recorded.
		if(mMummyLastAttackTime != 0)
		{
			mDelayBetweenAttackList.Add(Time.time - mMummyLastAttackTime);
		}
		mMummyLastAttackTime = Time.time;
	}
	
	public void EventOnNextTutorial()
	{
		// Each page time is measured up to the next call. With calls at 2 s, 5 s and 9 s, the
		// samples are 3 and 4.
		if(mTutorialPageTime == 0) 
		{
			mTutorialPageTime = Time.time;
		}
		else
		{
			mTutoTimeList.Add(Time.time - mTutorialPageTime);
			mTutorialPageTime = Time.time;
		}
	}
	
	public void EventOnTutorialEnd()
	{
		mTutoEndedTime = Time.time;
	}
	
	public void EventOnLevelTimerStarted()
	{
		// If EventOnTutorialEnd never ran, mTutoEndedTime is 0 and this equals Time.time.
		mReflexionDuration = Time.time - mTutoEndedTime;
	}
	
	public void EventOnToolTipsShown()
	{
		mToolTipsApparition++;
		// Counts each show and stamps its time for the matching close.
		mToolTipsApparitionTime = Time.time;
	}
	
	public void EventOnToolTipsClosed()
	{
		// The close also adds to mToolTipsApparition, then samples the time the tooltip stayed
		// open.
		mToolTipsApparition++;
		mToolTipsTimeList.Add(Time.time - mToolTipsApparitionTime);
	}
	
	public void EventOnGamePause()
	{
		mPauseMenuShown++;
	}
	
	public void EventOnRestart()
	{
	}
	
	public void EventOnResumeFromPause()
	{
		mResumePause++;
	}
	
	public void EventOnActionCanceled()
	{
		mCanceledAction++;
	}
	
	/// <summary>
	/// Only the finished flag is set; the performance, money and time arguments are not stored.
	/// </summary>
	public void EventOnLevelEnded(TypePerformance performence, int moneyGained, int levelTime)
	{
		mLevelFinished = true;
	}
	#endregion
}
