/*
 * Idle-family states for a Building's state machine, each nested in the partial Building class and
 * derived from BaseBuildingState or another idle state. Each constructor sets the state's ID and
 * puts it in the Idle family. EnterState reads the owner's functionality and building info.
 * UpdateState usually advances a Timer while the owner is accessible and calls
 * BuildingStateMachine.SwitchState to move to a Wait_ state once the timer passes a duration.
 * SetCharacterActionOnBuilding turns character actions into transitions, packing the pending
 * action, target building type and elapsed time into transition data that the next state reads in
 * its EnterState. Serialized states append '@'-separated fields after the base fields and read
 * their own fields back from index 2 onward.
 */
using UnityEngine;
using System.Text;		//for StringBuilder
using System;

public partial class Building : MonoBehaviour
{
	/// <summary>
	/// Idle state for an eater building whose progress measures the resources eaten so far against
	/// the costs of its final special upgrade.
	/// </summary>
	public class EaterIdleState : BaseBuildingState
	{
		public EaterIdleState(Building Owner):base(Owner)
		{
			mBuildingStateID = BuildingStateID.Idle_Eater;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}

		/// <summary>
		/// Both references are filled in EnterState and cleared in ExitState; GetProgress is only
		/// meaningful between those two calls.
		/// </summary>
		BuildingInfo mFinalEaterBuildingInfo = null;
		EaterFunctionnality mEaterFunctionnality = null;


		/// <summary>
		/// Uses the final upgrade's gold plus stone cost as the target and the eaten stone plus
		/// gold as the amount reached. For example, costs of 300 gold and 200 stone give 500;
		/// eating 125 gives 0.25. The ratio is clamped to 0..1. It returns -1 when no
		/// EaterFunctionnality was found or when the ratio is exactly 0.
		/// </summary>
		public override float GetProgress()
		{
			if(mEaterFunctionnality != null)
			{
				int mTotalResoureNeededForMax = mFinalEaterBuildingInfo.GoldCost + mFinalEaterBuildingInfo.StoneCost;
				// A zero target would divide by zero, so it is forced to 1 and logged. Any eaten
				// amount then clamps to full progress.
				if(mTotalResoureNeededForMax == 0)
				{
					mTotalResoureNeededForMax = 1;
					Debug.LogError("Total resource == 0... Adjust last building info in Buildings.txt");
				}
				
				int mTotalResoureEated = mEaterFunctionnality.GetEatedStone() + mEaterFunctionnality.GetEatenGold();
				float mRes = Mathf.Clamp01((float)(mTotalResoureEated/ (float)mTotalResoureNeededForMax));
				// Zero progress falls through to the same -1 result as a building without the
				// functionality.
				if(mRes > 0.0f)
				{
					return mRes;
				}
			}
			return -1.0f;
		}
		
		/// <summary>
		/// Only EaterMode is handled. It moves to Upgrade_Eater without transition data, and every
		/// other action is ignored.
		/// </summary>
		public override void SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
		{
			switch (Action) 
			{
				case Character.ActionType.CharacterAction.EaterMode:
					BuildingStateMachine.SwitchState(BuildingStateID.Upgrade_Eater, mOwner, null);
					break;
				default:
				break;
			}
		}
		
		public override void EnterState()
		{
			base.EnterState();
			// The returned success flag is ignored. GetProgress guards on mEaterFunctionnality
			// being null instead.
			BaseFunctionnality.GetThisFunctionnality<EaterFunctionnality>(mOwner.BuildingFunctionnality,out mEaterFunctionnality);
			mFinalEaterBuildingInfo = mOwner.mBuildingInfo.FinalSpecialBuildingUpgrade;
		}

		/// <summary>
		/// The references are dropped before the base exit runs, so nothing in this state keeps
		/// them after leaving.
		/// </summary>
		public override void ExitState ()
		{
			mFinalEaterBuildingInfo = null;
			mEaterFunctionnality = null;
			base.ExitState ();
		}
	}

	/// <summary>
	/// First phase of egg aging. A start-up timer runs until the egg functionality's start-up
	/// duration is reached, then the state hands its freeze flags on to Wait_Egg_Growth.
	/// </summary>
	public class EggIdleStartUpState : BaseBuildingState
	{
		/// <summary>
		/// mTimerFreezed stops UpdateState from restarting the timer. mTimerunfreezedUntilMature
		/// overrides that block. Neither flag is written by Serialize.
		/// </summary>
		bool mTimerFreezed = false;
		bool mTimerunfreezedUntilMature = false;
		float mStartUpDuration = -1.0f;
		float mOverallAgingDuration = -1.0f;
		Timer mStartUpTimer = new Timer();
		EggFunctionnality mEggFunctionnnality = null;
		
		
		public EggIdleStartUpState(Building Owner):base(Owner)
		{
			mBuildingStateID = BuildingStateID.Idle_Egg_StartUp;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}


		/// <summary>
		/// Only the start-up timer is added after the base fields. The durations are read again
		/// from the functionality in EnterState.
		/// </summary>
		public override string Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			Builder.Append(base.Serialize());
			Builder.Append('@');
			Builder.Append(mStartUpTimer.Serialize());
			return Builder.ToString();
		}
		
		/// <summary>
		/// The timer sits at index 2 of the '@' split, matching the single field Serialize appends
		/// after the base fields.
		/// </summary>
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] states = s.Split('@');
			mStartUpTimer.Deserialize(states[2]);
		}
		
		
		/// <summary>
		/// Divides by the overall aging duration, not the start-up duration, so the bar shows
		/// progress across the whole aging process. For example, 20 seconds into an aging time of
		/// 100 seconds gives 0.2. It returns -1 until EnterState has read a positive duration.
		/// </summary>
		public override float GetRentProgress()
		{
			if(mOverallAgingDuration > 0.0f)
			{
				return Mathf.Clamp01(mStartUpTimer.getTime() / mOverallAgingDuration);
			}
			return -1.0f;
		}
		
		public override float GetProgress()
		{
			if(mOverallAgingDuration > 0.0f)
			{
				return Mathf.Clamp01(mStartUpTimer.getTime() / mOverallAgingDuration);
			}
			return -1.0f;
		}
		
		/// <summary>
		/// Stopping the timer alone would not be enough, because UpdateState restarts any stopped
		/// timer unless mTimerFreezed is set.
		/// </summary>
		public override void FreezeProgress()
		{
			mTimerFreezed = true;
			mStartUpTimer.stopTime();
		}

		/// <summary>
		/// Lets UpdateState restart the timer even though the egg was frozen. The flag also travels
		/// into Wait_Egg_Growth through EggTransitionData.
		/// </summary>
		public void UnfreezeProgressUntilMature()
		{
			mTimerunfreezedUntilMature = true;
			mTimerFreezed = false;
		}

		public void UnfreezeEgg()
		{
			mTimerunfreezedUntilMature = false;
			mTimerFreezed = false;
		}
		
		/// <summary>
		/// Harvesting goes through Wait_Priest. The elapsed start-up time rides along in the
		/// transition data, so a state that reads it can resume the timer instead of starting from
		/// zero.
		/// </summary>
		public override void SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
		{
			switch (Action) 
			{
				case Character.ActionType.CharacterAction.Harvest_Egg:
					StandardTransitionData mTransitionData = new StandardTransitionData();
					mTransitionData.myTransitionTimerActive = true;
					mTransitionData.myTransitionTimerValue = mStartUpTimer.getTime();
					mTransitionData.myPendingAction = Action;
					BuildingStateMachine.SwitchState(Building.BuildingStateID.Wait_Priest, mOwner, mTransitionData);
					break;
				default:
				break;
			}
		}

		public override void EnterState()
		{
			base.EnterState();
			// On success, the egg functionality's durations are copied, and the functionality is
			// told that this is its last valid egg state and which sprite to show.
			if(EggFunctionnality.GetThisFunctionnality<EggFunctionnality>(mOwner.BuildingFunctionnality,out mEggFunctionnnality))
			{
				mStartUpDuration = mEggFunctionnnality.GetStartUpDuration();
				mOverallAgingDuration = mEggFunctionnnality.GetEggAgingDuration();
				mEggFunctionnnality.LastValidEggState = BuildingStateID;
				mEggFunctionnnality.SetEggCurrentSprite(mBuildingStateID);
			}
			// Restores elapsed time carried over from the previous state, such as the value sent
			// out by the Harvest_Egg transition.
			if(mTransitionData is StandardTransitionData)
			{
				StandardTransitionData Transitionata = mTransitionData as StandardTransitionData;
				if(Transitionata.myTransitionTimerActive)
				{
					mStartUpTimer.forceTime(Transitionata.myTransitionTimerValue);
				}
			}
		}

		public override void ExitState ()
		{
			base.ExitState ();
		}
		
		/// <summary>
		/// Nothing advances while the owner is inaccessible.
		/// </summary>
		public override void UpdateState()
		{
			if(!mOwner.IsAccessible())
			{
				return;
			}
			if(!mStartUpTimer.IsTimerRunning())
			{
				// A stopped timer is restarted unless the egg is frozen, or restarted anyway if it
				// was unfrozen until maturity.
				if(!mTimerFreezed || mTimerunfreezedUntilMature)
				{
					mStartUpTimer.startTime();
				}
			}
			mStartUpTimer.Update();
			// Once the start-up duration is reached, the freeze flags are copied forward so the
			// growth state keeps the same freeze behaviour.
			if(mStartUpTimer.getTime() >= mStartUpDuration)
			{
				EggTransitionData mTransitionData = new EggTransitionData();
				mTransitionData.myTimerFreezed = mTimerFreezed;
				mTransitionData.myTimerUnfreezedUntilMature = mTimerunfreezedUntilMature;
				BuildingStateMachine.SwitchState(Building.BuildingStateID.Wait_Egg_Growth, mOwner, mTransitionData);
			}
		}
	}
	
	/// <summary>
	/// Idle state for a civilization embellishment that works for a fixed number of seconds and
	/// then asks for care by switching to Wait_EmbellishCivillizationNeedsCare.
	/// </summary>
	public class EmbellishCivillizationIdleState : BaseBuildingState
	{
		Timer mFunctionnalTimer = new Timer();
		float mFunctionnalDuration = -1.0f;
		
		EmbellishBaseFunctionnality mEmbellishFunctionnality;
		
		public EmbellishCivillizationIdleState(Building Owner):base(Owner)
		{
			mBuildingStateID = BuildingStateID.Idle_EmbellishCivillization;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}


		public override string Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			Builder.Append(base.Serialize());
			return Builder.ToString();
		}
		
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
		}
		
		/// <summary>
		/// Demolishing waits for a worker, with Embelish_Site as the building the owner will
		/// become. Other actions are ignored.
		/// </summary>
		public override void SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
		{
			switch (Action) 
			{
				case Character.ActionType.CharacterAction.Demolish:
				StandardTransitionData mTransitionData = new StandardTransitionData();
				mTransitionData.myPendingAction = Action;
				mTransitionData.myPendingBuildingInfos = BuildingTypeID.Embelish_Site;
				BuildingStateMachine.SwitchState(Building.BuildingStateID.Wait_Worker, mOwner, mTransitionData);
				break;
				default:
				break;
			}
		}
		
		
		public override void EnterState()
		{
			base.EnterState();
			// The cast requires the owner's building info to be a CivilizationEmbellishInfo; any
			// other type throws InvalidCastException here.
			mFunctionnalDuration = ((CivilizationEmbellishInfo)mOwner.mBuildingInfo).FullyFunctionnalDurationInSecond;
			mOwner.InstanciateCurrentSprite(mOwner.mBuildingInfo);
			mOwner.SetSpriteCenterPosition(ref (mOwner.mCurrentSprite));
			// Only the listed embellishment types start a looping "_default" animation. Embelish04
			// and any unlisted type keep the sprite without starting one here.
			switch(mOwner.mBuildingInfo.buildingTypeID)
			{
				case BuildingTypeID.Embelish01:
				case BuildingTypeID.Embelish02:
				case BuildingTypeID.Embelish05:
				case BuildingTypeID.Embelish06:
					mOwner.mCurrentSprite.PlayAnim("_default", true);
				break;
				case BuildingTypeID.Embelish04:
				break;
			}
			if(BaseFunctionnality.GetThisFunctionnality<EmbellishBaseFunctionnality>(mOwner.BuildingFunctionnality, out mEmbellishFunctionnality))
			{
				mEmbellishFunctionnality.InitSpritesCorrespondingWithState(mBuildingStateID);
			}

			// Joy is recalculated once this embellishment counts as functional again.
			ResourceManager.Instance().UpdateJoyAmount();
		}
		
		/// <summary>
		/// Clears any animation-complete callback so the sprite does not call back into this state
		/// after it has exited.
		/// </summary>
		public override void ExitState ()
		{
			base.ExitState ();
			if(mOwner.mCurrentSprite != null)
			{
				mOwner.mCurrentSprite.SetAnimCompleteDelegate(null);
			}
		}
		
		public override void UpdateState()
		{
			if(!mOwner.IsAccessible())
			{
				return;
			}
			// The timer is started lazily on the first accessible update, so time while the owner
			// is inaccessible does not count toward the duration.
			if(!mFunctionnalTimer.IsTimerRunning())
			{
				mFunctionnalTimer.startTime();
			}
			mFunctionnalTimer.Update();
			if(mFunctionnalTimer.getTime() >= mFunctionnalDuration)
			{
				BuildingStateMachine.SwitchState(Building.BuildingStateID.Wait_EmbellishCivillizationNeedsCare, mOwner, null);
			}
		}
	}
	
	/// <summary>
	/// Idle state for a tree embellishment. It has no timer and stays here until a worker action is
	/// requested.
	/// </summary>
	public class EmbellishTreeIdleState : BaseBuildingState
	{
		public EmbellishTreeIdleState(Building Owner):base(Owner)
		{
			mBuildingStateID = BuildingStateID.Idle_EmbellishTree;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}

		public override void SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
		{
			switch (Action) 
			{
				case Character.ActionType.CharacterAction.Demolish:
					StandardTransitionData mTransitionData = new StandardTransitionData();
					mTransitionData.myPendingAction = Action;
					mTransitionData.myPendingBuildingInfos = BuildingTypeID.Embelish_Site;
					BuildingStateMachine.SwitchState(Building.BuildingStateID.Wait_Worker, mOwner, mTransitionData);
				break;
				// Unlike Demolish, this action sends no pending building type.
				case Character.ActionType.CharacterAction.DoActionOnEmbellish:
					StandardTransitionData mTransitionData2 = new StandardTransitionData();
					mTransitionData2.myPendingAction = Action;
					BuildingStateMachine.SwitchState(Building.BuildingStateID.Wait_Worker, mOwner, mTransitionData2);
				break;
				default:
				break;
			}
		}
		
		/// <summary>
		/// A tree always reports full rent progress.
		/// </summary>
		public override float GetRentProgress()
		{
			return 1.0f;
		}
		
		public override void EnterState()
		{
			base.EnterState();
			EmbellishBaseFunctionnality mEmbellishFunctionnality = null;
			if(BaseFunctionnality.GetThisFunctionnality<EmbellishBaseFunctionnality>(mOwner.BuildingFunctionnality, out mEmbellishFunctionnality))
			{
				mEmbellishFunctionnality.InitSpritesCorrespondingWithState(mBuildingStateID);
			}
			ResourceManager.Instance().UpdateJoyAmount();
		}
	}
	
	/// <summary>
	/// Nomad-style obstacle with a fire camp. It reuses the obstacle base but overrides action
	/// handling, so only Stop_Fire_Camp is accepted, and it plays a "sword_bottom" animation after
	/// a random wait.
	/// </summary>
	public class FireCampIdleState : ObstacleIdleState
	{
		/// <summary>
		/// A new wait in this range, in timer units, is drawn after each alternate animation.
		/// </summary>
		private const float ALTERNATE_IDLE_MIN_WAITING_DURATION = 15.0f;
		private const float ALTERNATE_IDLE_MAX_WAITING_DURATION = 60.0f;
		private float mAlternateAnimWaitingTime = 0.0f;
		Timer mAltenateAnimTimer = new Timer();
		
		public FireCampIdleState(Building Owner):base(Owner)
		{
			mBuildingStateID = BuildingStateID.Idle_FireCampObstacle;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}
		
		public override void SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
		{
			switch (Action) 
			{
			case Character.ActionType.CharacterAction.Stop_Fire_Camp:
				StandardTransitionData mTransitionData = new StandardTransitionData();
				mTransitionData.myPendingAction = Action;
				BuildingStateMachine.SwitchState(Building.BuildingStateID.Wait_Priest, mOwner, mTransitionData);
				break;
			default:
				Debug.LogWarning("FireCampObstacleIdleState doesn't support this action : " + Action.ToString());
				break;
			}
		}
		
		public override void BuildingActionWhenSelected()
		{       
			AudioManager.PlayOneShotSFX("021_nomad_select");
		}
		
		public override void EnterState()
		{
			// Runs EnterStateBaseFunction rather than EnterState, then starts a random idle
			// animation.
			base.EnterStateBaseFunction();
			mOwner.mCurrentSprite.PlayAnimRandom("idle_bottom");
			
			mAltenateAnimTimer.startTime();
			ResetWaitingDuration();
		}
		
		/// <summary>
		/// No accessibility check here, so the idle animations keep cycling regardless of the
		/// owner's state.
		/// </summary>
		public override void UpdateState()
		{
			mAltenateAnimTimer.Update();
			if(mAltenateAnimTimer.getTime() >= mAlternateAnimWaitingTime)
			{
				// Drawing a new wait also resets the timer. Without the reset, the condition would
				// stay true and the animation would restart every frame.
				ResetWaitingDuration();
				mOwner.mCurrentSprite.PlayAnim("sword_bottom", false);
				mOwner.mCurrentSprite.SetAnimCompleteDelegate(NomadAnimComplete);
			}
		}
		
		private void ResetWaitingDuration()
		{
			// Unity's float Random.Range includes both ends, so waits fall between 15 and 60
			// inclusive.
			mAlternateAnimWaitingTime = UnityEngine.Random.Range(ALTERNATE_IDLE_MIN_WAITING_DURATION, ALTERNATE_IDLE_MAX_WAITING_DURATION);
			mAltenateAnimTimer.resetTime();
		}
		
		/// <summary>
		/// Goes back to a random idle animation and clears the callback, so it fires once per
		/// "sword_bottom" play.
		/// </summary>
		public void NomadAnimComplete()
		{
			mOwner.mCurrentSprite.PlayAnimRandom("idle_bottom");
			mOwner.mCurrentSprite.SetAnimCompleteDelegate(null);
		}
	}
	
	/// <summary>
	/// House idle state that collects rent. A rent timer, sped up by the player's joy, runs until
	/// TimeBetweenCollectionInSeconds is passed, then switches to Wait_Rent.
	/// </summary>
	public class HouseIdleState : DefaultIdleState
	{
		/// <summary>
		/// Tracks whether the rent timer was last allowed to run. UpdateState uses the
		/// false-to-true change to redisplay progress bars and restart the timer.
		/// </summary>
		bool mIsAccessible = false;
		Timer mRentTimer = new Timer();
		
		public HouseIdleState(Building Owner):base(Owner)
		{
			mBuildingStateID = BuildingStateID.Idle_House;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}
		
		
		/// <summary>
		/// Adds the rent timer after the base fields. RestoreValues reads it back from index 2.
		/// </summary>
		public override string Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			Builder.Append(base.Serialize());
			Builder.Append('@');
			Builder.Append(mRentTimer.Serialize());
			return Builder.ToString();
		}
		
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] states = s.Split('@');
			mRentTimer.Deserialize(states[2]);
		}
		
		/// <summary>
		/// Elapsed rent time over the collection interval. For example, 90 of 120 seconds gives
		/// 0.75, clamped to 0..1.
		/// </summary>
		public override float GetProgress()
		{
			return Mathf.Clamp01(mRentTimer.getTime() / mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds);
		}
		
		public override float GetRentProgress()
		{
			return Mathf.Clamp01(mRentTimer.getTime() / mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds);
		}
		
		/// <summary>
		/// Value is written straight into the timer, so it is read in the same units as getTime and
		/// not as a 0..1 fraction. The timer is left stopped.
		/// </summary>
		public override void SetRentProgress(float Value)
		{
			mRentTimer.forceTime(Value);
			mRentTimer.stopTime();
		}
		
		
		/// <summary>
		/// The DefaultIdleState handling runs first, then the house-specific actions below.
		/// </summary>
		public override void SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
		{
			base.SetCharacterActionOnBuilding(Action);
			switch (Action) 
			{
			case Character.ActionType.CharacterAction.Upgrade:
				StandardTransitionData mTransitionData = new StandardTransitionData();
				mTransitionData.myPendingAction = Action;
				mTransitionData.myTransitionTimerActive = true;
				mTransitionData.myTransitionTimerValue = mRentTimer.getTime();
				// The next building type is the enum value right after the current one, so the
				// enum must list each house level directly before its upgrade.
				mTransitionData.myPendingBuildingInfos = mOwner.mBuildingInfo.buildingTypeID + 1;
				BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, mTransitionData);
				break;
			case Character.ActionType.CharacterAction.Demolish:
				StandardTransitionData mTransitionData2 = new StandardTransitionData();
				mTransitionData2.myPendingAction = Action;
				mTransitionData2.myTransitionTimerActive = true;
				// Both upgrade and demolish carry the elapsed rent time, so a state that reads it
				// keeps the rent progress.
				mTransitionData2.myTransitionTimerValue = mRentTimer.getTime();
				mTransitionData2.myPendingBuildingInfos = BuildingTypeID.BuildSite;
				BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, mTransitionData2);
				break;
			default:
			        break;
			}
		}
		
		public override void EnterState()
		{
			base.EnterState();
			// Restores rent time carried over from the previous state before deciding whether to
			// start the timer.
			if(mTransitionData is StandardTransitionData)
			{
				StandardTransitionData Transitionata = mTransitionData as StandardTransitionData;
				if(Transitionata.myTransitionTimerActive)
				{
					mRentTimer.forceTime(Transitionata.myTransitionTimerValue);
				}
			}
			if(mOwner.IsAccessible())
			{
				mIsAccessible = true;
				// The timer is only started when the owner is accessible and neither scenario rent
				// lock applies.
				if(!mOwner.mScenario_RentLocked && !mOwner.mScenario_RentLockedAt85 && !mRentTimer.IsTimerRunning())
				{
					mRentTimer.startTime();
				}
			}
		}
		
		public override void UpdateState()
		{
			// A scenario lock or a visible consumables screen pauses rent. Clearing mIsAccessible
			// makes the branch below treat the next unlocked frame as a fresh return.
			if(mOwner.mScenario_RentLockedAt85 || mOwner.mScenario_RentLocked || ConsumablesManager.IsVisible)
			{
				mRentTimer.stopTime();
				mIsAccessible = false;
			}
			if(mOwner.IsAccessible() && !mOwner.mScenario_RentLocked && !mOwner.mScenario_RentLockedAt85 && !ConsumablesManager.IsVisible)
			{
				// On that return, the progress bars are shown again and the stopped timer is
				// restarted.
				if(!mIsAccessible)
				{
					mIsAccessible = true;
					mOwner.SetProgressBars(true, false);
					if(!mRentTimer.IsTimerRunning())
					{
						mRentTimer.startTime();
					}
				}
				// Joy divided by mRentModifierMaxJoy is clamped to 0..1, multiplied by
				// mRentModifier, and 1 is added. For example, a joy of 50 out of 100 with a
				// modifier of 0.5 gives a scale factor of 1.25.
				float mJoyFactor = Mathf.Clamp((float)ResourceManager.Instance().GetJoy() / mOwner.mRentModifierMaxJoy, 0.0f, 1.0f) * mOwner.mRentModifier + 1.0f;
				mRentTimer.ChangeScaleFactor(mJoyFactor);
				mRentTimer.Update();
				// The comparison is strict, so rent is ready only after the interval has been
				// passed. The scenario is notified right after the switch.
				if(mRentTimer.getTime() > mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds)
				{
					BuildingStateMachine.SwitchState(Building.BuildingStateID.Wait_Rent, mOwner, null);
					ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.RentReady());
				}
			}
		}
	}
	/// <summary>
	/// Idle state of the main building. It starts burglary, spruce-up and training states, and sets
	/// the display name key depending on whether the building is a caravan.
	/// </summary>
	public class MainBuildingIdleState : BaseBuildingState
	{
		public MainBuildingIdleState(Building Owner):base(Owner)
		{
			mBuildingStateID = Building.BuildingStateID.Idle_MainBuilding;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}
		
		
		public override string Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			Builder.Append(base.Serialize());
			return Builder.ToString();
		}
		
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
		}
		
		/// <summary>
		/// Only Burglary is handled. Any other building action leaves the state unchanged.
		/// </summary>
		public override void StartAction(BuildingAction BuildingAction)
		{
			if(BuildingAction == BuildingAction.Burglary)
			{
				BuildingStateMachine.SwitchState(BuildingStateID.Burglary, mOwner, null);
			}
		}

		public override void EnterState()
		{
			base.EnterState();
			// The owner's functionality is expected to be a MainBuildingFunctionnality.
			MainBuildingFunctionnality mMainBuildingFunctionnality = mOwner.BuildingFunctionnality as MainBuildingFunctionnality;
			// The display name key is written onto the building info object returned by
			// GetBuildingInfo on every entry.
			if(mMainBuildingFunctionnality.IsCaravan)
			{
				mOwner.GetBuildingInfo().displayName = "MAIN_BUILDING_2";
			}
			else
			{
				mOwner.GetBuildingInfo().displayName = "MAIN_BUILDING";
			}
		}
		
		public void StartSpruceUp(SpruceType SpruceType)
		{
			// SpruceType_None, and CharacterType_NotDefined below, act as no-request values and leave
			// the state unchanged.
			if(SpruceType != SpruceType.SpruceType_None)
			{
				MainBuildingTransitionData mTransitionData = new MainBuildingTransitionData();
				mTransitionData.mySprucingType = SpruceType;
				BuildingStateMachine.SwitchState(BuildingStateID.SpruceUp, mOwner, mTransitionData);
			}
		}
		
		/// <summary>
		/// The chosen character type reaches the Training state through MainBuildingTransitionData.
		/// </summary>
		public void StartTraining(CharacterType CharacterType)
		{
			if(CharacterType != CharacterType.CharacterType_NotDefined)
			{
				MainBuildingTransitionData mTransitionData = new MainBuildingTransitionData();
				mTransitionData.myTrainingCharacter = CharacterType;
				BuildingStateMachine.SwitchState(BuildingStateID.Training, mOwner, mTransitionData);
			}
		}
	}
	
	/// <summary>
	/// Market idle state. A trade timer runs to the market's TimeBeforeDeal, then the market's
	/// functionality is told a trade is available and the state switches to
	/// Wait_MarketTradeAvailable.
	/// </summary>
	public class MarketIdleState : BaseBuildingState
	{
		/// <summary>
		/// Saved with the timer, so a market loaded while inaccessible still gets the 90% head
		/// start in UpdateState once it becomes reachable.
		/// </summary>
		private bool mIsAccessible = false;
		
		private float mWaitingForTradeDuration = 0;
		
		private TradingMarketFunctionnality mMarketFunctionnality;
		
		Timer mTradeTimer = new Timer();
		
		public MarketIdleState(Building Owner):base(Owner)
		{
			mBuildingStateID = Building.BuildingStateID.Idle_Market;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}
		
		/// <summary>
		/// The fields are base fields, then the timer at index 2, then the accessibility flag at
		/// index 3. RestoreValues depends on this order.
		/// </summary>
		public override string Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			Builder.Append(base.Serialize());
			Builder.Append('@');
			Builder.Append(mTradeTimer.Serialize());
			Builder.Append('@');
			Builder.Append(mIsAccessible.ToString());
			return Builder.ToString();
		}
		
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] states = s.Split('@');
			mTradeTimer.Deserialize(states[2]);
			mIsAccessible = (bool)TypeConverter.ConvertType(states[3], typeof(bool));
		}
		
		/// <summary>
		/// A zero duration, for example before EnterState has read it, reports 0 instead of
		/// dividing by zero.
		/// </summary>
		public override float GetTradeAvailableProgress()
		{
			if(mWaitingForTradeDuration != 0)
				return Mathf.Clamp01(mTradeTimer.getTime() / mWaitingForTradeDuration);
			else
				return 0.0f;
		}
		
		/// <summary>
		/// Demolish carries the trade timer's elapsed time and targets a BuildSite. Other actions
		/// are ignored.
		/// </summary>
		public override void SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
		{
			switch (Action) 
			{
				case Character.ActionType.CharacterAction.Demolish:
					StandardTransitionData mTransitionData = new StandardTransitionData();
					mTransitionData.myPendingAction = Action;
					mTransitionData.myTransitionTimerActive = true;
					mTransitionData.myTransitionTimerValue = mTradeTimer.getTime();
					mTransitionData.myPendingBuildingInfos = BuildingTypeID.BuildSite;
					BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, mTransitionData);
				break;
				default:
			        break;
			}
		}

		public override void EnterState()
		{
			base.EnterState();
			BaseFunctionnality.GetThisFunctionnality<TradingMarketFunctionnality>(mOwner.BuildingFunctionnality, out mMarketFunctionnality);
			// The cast requires the owner's building info to be a MarketBuildingInfo, or it throws
			// InvalidCastException.
			mWaitingForTradeDuration = ((MarketBuildingInfo)mOwner.mBuildingInfo).TimeBeforeDeal;
			if(mTransitionData is StandardTransitionData)
			{
				StandardTransitionData Transitionata = mTransitionData as StandardTransitionData;
				if(Transitionata.myTransitionTimerActive)
				{
					mTradeTimer.forceTime(Transitionata.myTransitionTimerValue);
				}
			}
			// Set last, so UpdateState can detect a later change from inaccessible to accessible.
			mIsAccessible = mOwner.IsAccessible();
		}

		public override void ExitState()
		{
			base.ExitState();
			mMarketFunctionnality = null;
		}
		
		public override void UpdateState()
		{
			if(!mOwner.IsAccessible())
			{
				return;
			}
			if(!mTradeTimer.IsTimerRunning())
			{
				mTradeTimer.startTime();
			}
			
			// On the first accessible update after being inaccessible, the timer jumps to 90% of
			// the wait. For example, a TimeBeforeDeal of 200 is forced to 180, leaving 20 to run.
			if(!mIsAccessible)
			{
				mIsAccessible = true;
				mTradeTimer.forceTime(mWaitingForTradeDuration * 0.9f); // 0,9f to not provoke direct trading on loading
			}
			

			mTradeTimer.Update();
			// The functionality calls come before SwitchState, because ExitState sets
			// mMarketFunctionnality to null.
			if(mTradeTimer.getTime() >= mWaitingForTradeDuration)
			{
				mMarketFunctionnality.TradeAvailable();
				mMarketFunctionnality.UpdateTradeValue();
				BuildingStateMachine.SwitchState(BuildingStateID.Wait_MarketTradeAvailable, mOwner, null);
			}
		}
	}
	
	/// <summary>
	/// Nomad obstacle that only accepts Pay_Nomad, which is routed to Wait_Priest. Its idle
	/// animation cycles like the fire camp's: after a random 15 to 60 wait it plays "sword_bottom"
	/// once, then returns to a random idle.
	/// </summary>
	public class NomadObstacleIdleState : ObstacleIdleState
	{
		private const float ALTERNATE_IDLE_MIN_WAITING_DURATION = 15.0f;
		private const float ALTERNATE_IDLE_MAX_WAITING_DURATION = 60.0f;
		private float mAlternateAnimWaitingTime = 0.0f;
		Timer mAltenateAnimTimer = new Timer();
		
		public NomadObstacleIdleState(Building Owner):base(Owner)
		{
			mBuildingStateID = BuildingStateID.Idle_NomadObstacle;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}
		
		public override void SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
		{
			switch (Action) 
			{
			case Character.ActionType.CharacterAction.Pay_Nomad:
				StandardTransitionData mTransitionData = new StandardTransitionData();
				mTransitionData.myPendingAction = Action;
				BuildingStateMachine.SwitchState(BuildingStateID.Wait_Priest, mOwner, mTransitionData);
				break;
			default:
				Debug.LogWarning("NomadObstacleIdleState doesn't support this action : " + Action.ToString());
				break;
			}
		}
		
		public override void BuildingActionWhenSelected()
		{       
			AudioManager.PlayOneShotSFX("021_nomad_select");
		}
		
		public override void EnterState()
		{
			// Uses EnterStateBaseFunction instead of EnterState, like FireCampIdleState.
			EnterStateBaseFunction();
			mOwner.mCurrentSprite.PlayAnimRandom("idle_bottom");
			
			mAltenateAnimTimer.startTime();
			ResetWaitingDuration();
		}
		
		/// <summary>
		/// Runs regardless of accessibility. Resetting the wait before playing keeps the animation
		/// from retriggering every frame.
		/// </summary>
		public override void UpdateState()
		{
			mAltenateAnimTimer.Update();
			if(mAltenateAnimTimer.getTime() >= mAlternateAnimWaitingTime)
			{
				ResetWaitingDuration();
				mOwner.mCurrentSprite.PlayAnim("sword_bottom", false);
				mOwner.mCurrentSprite.SetAnimCompleteDelegate(NomadAnimComplete);
			}
		}
		
		private void ResetWaitingDuration()
		{
			mAlternateAnimWaitingTime = UnityEngine.Random.Range(ALTERNATE_IDLE_MIN_WAITING_DURATION, ALTERNATE_IDLE_MAX_WAITING_DURATION);
			mAltenateAnimTimer.resetTime();
		}
		
		/// <summary>
		/// Clears its own callback after restoring the idle animation, so it runs once per
		/// alternate play.
		/// </summary>
		public void NomadAnimComplete()
		{
			mOwner.mCurrentSprite.PlayAnimRandom("idle_bottom");
			mOwner.mCurrentSprite.SetAnimCompleteDelegate(null);
		}
	}
	
	/// <summary>
	/// Terminal state for a collected treasure object. On entry it swaps the owner to the
	/// Object_Building_Collected info and rebuilds the sprite from it.
	/// </summary>
	public class ObjectBuildingCollectedState : BaseBuildingState
	{
		public ObjectBuildingCollectedState(Building Owner):base(Owner)
		{
			mBuildingStateID = BuildingStateID.ObjectBuilding_CollectedState;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}
		
		
		public override string Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			Builder.Append(base.Serialize());
			return Builder.ToString();
		}
		
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
		}
		
		public override void EnterState()
		{
			base.EnterState();
			BuildingInfo mCollectedTreasureInfo = null;
			mCollectedTreasureInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.Object_Building_Collected);
			mOwner.ChangeBuildingInfos(mCollectedTreasureInfo);
			mOwner.InstanciateCurrentSprite(mCollectedTreasureInfo);
		}
		
		/// <summary>
		/// Only returns early; this state does no per-frame work.
		/// </summary>
		public override void UpdateState()
		{
			if(!mOwner.IsAccessible() || !ResourceManager.Instance().IsLevelStarted())
			{
				return;
			}
		}

		public override void ExitState()
		{
			base.ExitState();
		}
	}
	
	/// <summary>
	/// Treasure object idle state. On entry it either moves straight to the harvest-available wait
	/// or, outside the level editor, turns the owner into a collected treasure.
	/// </summary>
	public class ObjectBuildingIdleState : BaseBuildingState
	{
		ObjectBuildingFunctionnality mObjectBuildingFunctionnality = null;
		
		/// <summary>
		/// Set only when the functionality lookup in EnterState succeeds; otherwise it keeps its
		/// earlier value.
		/// </summary>
		private bool mHarvestAvailable = false;
		
		Timer mHarvestTimer = new Timer();
		
		public ObjectBuildingIdleState(Building Owner):base(Owner)
		{
			mBuildingStateID = BuildingStateID.Idle_ObjectBuilding;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}
		
		/// <summary>
		/// Adds the harvest timer after the base fields, read back from index 2.
		/// </summary>
		public override string Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			Builder.Append(base.Serialize());
			Builder.Append('@');
			Builder.Append(mHarvestTimer.Serialize());
			return Builder.ToString();
		}
		
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] states = s.Split('@');
			mHarvestTimer.Deserialize(states[2]);
		}
		
		public override void EnterState()
		{
			base.EnterState();
			if(BaseFunctionnality.GetThisFunctionnality<ObjectBuildingFunctionnality>(mOwner.BuildingFunctionnality, out mObjectBuildingFunctionnality))
			{
				mHarvestAvailable = mObjectBuildingFunctionnality.IsCurrentlyHarvestable();
				// A harvestable treasure leaves this state at once. The collected-info swap below
				// is skipped because mHarvestAvailable is true.
				if(mHarvestAvailable)
				{
					BuildingStateMachine.SwitchState(BuildingStateID.Wait_ObjectBuildingHarvestAvailable, mOwner, null);
				}
			}
			
			// We check if we are not in LevelEditor because we dont want to switch infos from "Object_Collected" to default because datas are saved with edition of the level and if we changed it the game will consider its as a basic treasure 
			if(!mHarvestAvailable && !ConfigSwitcher.IsLevelEditor)
			{
				// Replaces the building info and sprite with the collected variant and plays the
				// depleted sound.
				BuildingInfo mCollectedTreasureInfo = null;
				mCollectedTreasureInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.Object_Building_Collected);
				mOwner.ChangeBuildingInfos(mCollectedTreasureInfo);
				mOwner.InstanciateCurrentSprite(mOwner.mBuildingInfo);

				AudioManager.PlayOneShotSFX("039_treasure_depleted");
			}
		}
		
		public override void UpdateState()
		{
			if(!mOwner.IsAccessible() || !ResourceManager.Instance().IsLevelStarted())
			{
				return;
			}
		}

		public override void ExitState()
		{
			base.ExitState ();
			mObjectBuildingFunctionnality = null;
		}
		/// <summary>
		/// Clears the animation callback before switching, so the finished animation does not call
		/// back into a state that has already been left.
		/// </summary>
		public void TreasureOpened()
		{
			mOwner.mCurrentSprite.SetAnimCompleteDelegate(null);
			BuildingStateMachine.SwitchState(BuildingStateID.Wait_ObjectBuildingHarvestAvailable, mOwner, null);
		}
		
	}
	
	/// <summary>
	/// Base obstacle idle state, also the parent of FireCampIdleState and NomadObstacleIdleState.
	/// Actions are routed to a worker or priest wait, with the obstacle's own building type as the
	/// pending type.
	/// </summary>
	public class ObstacleIdleState : BaseBuildingState
	{
		public ObstacleIdleState(Building Owner):base(Owner)
		{
			mBuildingStateID = BuildingStateID.Idle_Obstacle;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}
		
		public override string Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			Builder.Append(base.Serialize());
			return Builder.ToString();
		}
		
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
		}
		
		public override void SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
		{
			switch (Action) 
			{
			// Rock demolition and bridge repair both need a worker.
			case Character.ActionType.CharacterAction.Demolish_Rock:
			case Character.ActionType.CharacterAction.Repair_Bridge:
				StandardTransitionData mTransitionData = new StandardTransitionData();
				mTransitionData.myPendingAction = Action;
				mTransitionData.myPendingBuildingInfos = mOwner.GetBuildingInfo().buildingTypeID;
				BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, mTransitionData);
				break;
			// Dealer trades go through a priest instead.
			case Character.ActionType.CharacterAction.Trade_Dealer_Gold:
			case Character.ActionType.CharacterAction.Trade_Dealer_Stone:
				StandardTransitionData mTransitionData2 = new StandardTransitionData();
				mTransitionData2.myPendingAction = Action;
				mTransitionData2.myPendingBuildingInfos = mOwner.GetBuildingInfo().buildingTypeID;
				BuildingStateMachine.SwitchState(BuildingStateID.Wait_Priest, mOwner, mTransitionData2);
				break;
			default:
				// Unsupported actions are only logged; the state stays the same.
				Debug.LogWarning("ObstacleIdleState doesn't support this action : " + Action.ToString());
				break;
			}
		}
	}
	
	/// <summary>
	/// State for an obstacle that has been removed. It releases the sprite, stops input and
	/// destroys the underlying obstacle or dealer.
	/// </summary>
	public class ObstacleRemovedIdleState : BaseBuildingState
	{
		public ObstacleRemovedIdleState(Building Owner):base(Owner)
		{
			mBuildingStateID = BuildingStateID.Idle_ObstacleRemoved;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}
		
		public override void EnterState()
		{
			base.EnterState();
			// The sprite is freed and its reference cleared, so later code checking mCurrentSprite
			// for null sees none.
			if(mOwner.mCurrentSprite != null)
			{
				mOwner.mCurrentSprite.FreeSprite();
				mOwner.mCurrentSprite = null;
			}
			mOwner.mHandleInput = false;
			ObstacleFunctionnality mObstacleFunctionnality = null;
			// An ObstacleFunctionnality is tried first. A DealerFunctionnality is only looked for
			// when that lookup fails, and both are destroyed with the same false, false arguments.
			if(BaseFunctionnality.GetThisFunctionnality<ObstacleFunctionnality>(mOwner.BuildingFunctionnality, out mObstacleFunctionnality))
			{
				mObstacleFunctionnality.DestroyObstacle(false, false);
			}
			else
			{
				DealerFunctionnality mDealerFunctionnality = null;
				if(BaseFunctionnality.GetThisFunctionnality<DealerFunctionnality>(mOwner.BuildingFunctionnality, out mDealerFunctionnality))
				{
					mDealerFunctionnality.DestroyObstacle(false, false);
				}
			}
		}
	}
}
