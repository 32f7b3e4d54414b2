/*
 * A building waits here for a worker to arrive and carry out a pending action. EnterState reads
 * the StandardTransitionData left by the previous state, loads the pending building info, and maps
 * the pending CharacterAction to mWaitingAction. It then prepares sprites or the continuous timer
 * for construction, upgrade or demolition. When the worker starts, StartAction chooses the next
 * state from the BuildingAction and the pending action, passing on the same transition data after
 * copying the timer into it. Meanwhile UpdateState runs the timer, scaled by joy for houses, so
 * rent and market progress keep advancing during the wait.
 */
using System.Text;
using UnityEngine;

using ActionType = Character.ActionType;
using CharacterAction = Character.ActionType.CharacterAction;

public partial class Building : MonoBehaviour
{
    public class WaitWorkerState : BaseBuildingState
    {
		/// <summary>
		/// Info for the building the pending action leads to; it is loaded on entry, cleared on
		/// exit, and must be set for UpdateState to run the timer.
		/// </summary>
		private BuildingInfo mPendingBuildingInfos;
		/// <summary>
		/// Kind of work the worker is expected to do, derived from the pending action in
		/// EnterState; GetPendingBuildingInfo depends on it.
		/// </summary>
		private BuildingAction mWaitingAction;
		/// <summary>
		/// Set only when the owner's functionality is embellish-based; otherwise it is null and
		/// UpdateState skips it.
		/// </summary>
		private EmbellishBaseFunctionnality mEmbellishFunc;

		/// <summary>
		/// Keeps counting rent or deal time while the building waits, so StartAction can write the
		/// elapsed value back into the transition data.
		/// </summary>
		private Timer mContinuousTimer = new Timer();

		public WaitWorkerState (Building Owner):base(Owner)
		{
			mBuildingStateID = BuildingStateID.Wait_Worker;
			mIrrelevantTransitionState = true;
		}

        public override string Serialize()
        {
			StringBuilder SerializedString = new StringBuilder(256); 
			SerializedString.Append(base.Serialize());
			
			return SerializedString.ToString();
		}
		
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
			
		}

		public override BuildingInfo GetPendingBuildingInfo ()
		{
			// Only a pending construction exposes its target info; upgrades and demolitions return
			// null even when mPendingBuildingInfos is set.
			if(mWaitingAction == BuildingAction.Build)
				return mPendingBuildingInfos;
			
			return null;
		}

		public override float GetProgress ()
		{
			return 0f;
		}
		
		public override float GetRentProgress()
		{
			if(mOwner.mBuildingInfo.IsHouse)
				return Mathf.Clamp01(mContinuousTimer.getTime() / mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds);
			
			return -1f;
		}

		public override float GetTradeAvailableProgress ()
		{
			if(mOwner.mBuildingInfo.buildingTypeID == BuildingTypeID.Market)
				return Mathf.Clamp01(mContinuousTimer.getTime() / ((MarketBuildingInfo)mOwner.mBuildingInfo).TimeBeforeDeal);
			
			return -1f;
		}

		public override void StartAction (BuildingAction BuildingAction)
		{
			// if we jump immediately to new action, 
			if(mTransitionData is StandardTransitionData)
			{
				StandardTransitionData TransitionData = mTransitionData as StandardTransitionData;

				if(BuildingAction == BuildingAction.Demolish) {
					mOwner.ResetBuildingAnimation();
				}

				// Copies the elapsed time into the data so the next state resumes the timer from
				// here instead of from the value it arrived with.
				if(TransitionData.myTransitionTimerActive)
				{
					TransitionData.myTransitionTimerValue = mContinuousTimer.getTime();
				}
			}
			
			switch(BuildingAction)
			{
			case BuildingAction.Dig:
				BuildingStateMachine.SwitchState(BuildingStateID.DigStone, mOwner, mTransitionData);
				break;
			case BuildingAction.Build:
				// Only the listed build actions enter the Construction family; any other pending
				// action, or missing StandardTransitionData, just logs a warning and the building
				// stays in this state.
				if(mTransitionData is StandardTransitionData)
				{
					StandardTransitionData TransitionData = mTransitionData as StandardTransitionData;
					switch(TransitionData.myPendingAction)
					{
					  case CharacterAction.Build_Home_1:
					  case CharacterAction.Build_Home_2:
					  case CharacterAction.Build_Home_3:
					  case CharacterAction.Build_MainBuilding:
					  case CharacterAction.Build_Quarry:
					  case CharacterAction.Build_Market:
					  case CharacterAction.Build_Pyramid:
					  case CharacterAction.Build_Bank:
					  case CharacterAction.Build_Embellish01:
					  case CharacterAction.Build_Embellish02:
					  case CharacterAction.Build_Embellish03:
					  case CharacterAction.Build_Embellish04:
					  case CharacterAction.Build_Embellish05:
					  case CharacterAction.Build_Embellish06:
					  case CharacterAction.Build_Food_Egg:
					  case CharacterAction.Build_Stone_Egg:
					  case CharacterAction.Build_Fast_Egg:
					  case CharacterAction.Build_Slow_Egg:
					  case CharacterAction.Build_Home_4:
							BuildingStateMachine.SwitchState(BuildingStateFamilyID.Construction, mOwner, mTransitionData);
							break;
						default:
							Debug.LogWarning("this CharacterAction ["+TransitionData.myPendingAction.ToString()+"] is unrecognized in StartAction of DefaultWaitWorkerState... It is intended?");
							break;
					}
				}
				else
				{
					Debug.LogWarning("Transition data is need for Build Action in DefaultWaitWorkerState!");
				}
				break;
			case BuildingAction.Cancel:
				if(mTransitionData is StandardTransitionData)
				{
					StandardTransitionData TransitionData = mTransitionData as StandardTransitionData;
					// For builds and worker trades, the pending-site sprite put up on entry is
					// replaced by the sprite of the building's current type before returning.
					switch(TransitionData.myPendingAction)
					{
						case CharacterAction.Build_Home_1:
					    case CharacterAction.Build_Home_2:
					    case CharacterAction.Build_Home_3:
					    case CharacterAction.Build_MainBuilding:
					    case CharacterAction.Build_Quarry:
					    case CharacterAction.Build_Market:
					    case CharacterAction.Build_Pyramid:
					    case CharacterAction.Build_Bank:
					    case CharacterAction.Build_Embellish01:
					    case CharacterAction.Build_Embellish02:
					    case CharacterAction.Build_Embellish03:
					    case CharacterAction.Build_Embellish04:
					    case CharacterAction.Build_Embellish05:
					    case CharacterAction.Build_Embellish06:
						case CharacterAction.Build_Food_Egg:
						case CharacterAction.Build_Stone_Egg:
						case CharacterAction.Build_Fast_Egg:
						case CharacterAction.Build_Slow_Egg:
						case CharacterAction.WorkerTrade_Level1:
						case CharacterAction.WorkerTrade_Level2:
						case CharacterAction.WorkerTrade_Level3:
						case CharacterAction.Build_Home_4:
							mOwner.mCurrentSprite.FreeSprite();
							mOwner.mCurrentSprite = SpriteSet.InstanciateSprite(mOwner.mBuildingInfo.buildingType);
							mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
							break;
						default:
							break;
					}
				}
				
				// Cancel always returns to the state recorded in myTransitionFrom, passing the
				// same data.
				BuildingStateMachine.SwitchState(mTransitionData.myTransitionFrom, mOwner, mTransitionData);
				break;
			case BuildingAction.DoActionOnEmbellish:

				// The embellish action state is chosen by the feature flag; if the flag has
				// neither value, no switch happens.
				if(ConfigSwitcher.FeatureFlags.EmbellishFlag == ConfigSwitcher.EmbellishFeatureFlag.Civilization)
					BuildingStateMachine.SwitchState(BuildingStateID.DoAction_CivillizationEmbellish, mOwner, mTransitionData);
				else if(ConfigSwitcher.FeatureFlags.EmbellishFlag == ConfigSwitcher.EmbellishFeatureFlag.Tree)
					BuildingStateMachine.SwitchState(BuildingStateID.DoAction_TreeEmbellish, mOwner, mTransitionData);
				break;
			case BuildingAction.Upgrade:
				if(mTransitionData is StandardTransitionData)
				{
					StandardTransitionData TransitionData = mTransitionData as StandardTransitionData;

				if(TransitionData.myTransitionTimerActive)
					TransitionData.myTransitionTimerValue = mContinuousTimer.getTime();

					// Repair_Bridge leads to the Destroy family, the dig and collect actions go to
					// their own upgrade states, and anything else goes to the Upgrade family.
					switch(TransitionData.myPendingAction)
					{
						case CharacterAction.Repair_Bridge:
							BuildingStateMachine.SwitchState(BuildingStateFamilyID.Destroy, mOwner, TransitionData);
							break;
						case CharacterAction.Dig_Beartrap:
							BuildingStateMachine.SwitchState(BuildingStateID.Upgrade_DigBeartrap, mOwner, TransitionData);
							break;
						case CharacterAction.Dig_Treasure:
							BuildingStateMachine.SwitchState(BuildingStateID.Upgrade_DigTreasure, mOwner, TransitionData);
							break;
						case CharacterAction.Collect_Object_building:
							BuildingStateMachine.SwitchState(BuildingStateID.Upgrade_CollectObject_building, mOwner, TransitionData);
							break;
						default:
							BuildingStateMachine.SwitchState(BuildingStateFamilyID.Upgrade, mOwner, TransitionData);
							break;
					}
				}
				break;
			case BuildingAction.Demolish:
				BuildingStateMachine.SwitchState(BuildingStateFamilyID.Destroy, mOwner, mTransitionData);
				break;
			}
		}
		
		public override void EnterState ()
		{
			base.EnterState();
			// mEmbellishFunc is reassigned on every entry and is null when the functionality is
			// not embellish-based.
			BaseFunctionnality.GetThisFunctionnality(mOwner.BuildingFunctionnality, out mEmbellishFunc);
			if(mTransitionData is StandardTransitionData)
			{
				StandardTransitionData TransitionData = mTransitionData as StandardTransitionData;
				// With None, mPendingBuildingInfos stays null after the last ExitState unless
				// EnterUpgrade loads it below, and UpdateState does not run the timer while it is
				// null.
				if(TransitionData.myPendingBuildingInfos != BuildingTypeID.None)
				{
					mPendingBuildingInfos = BuildingsInfoLoader.GetBuildingInfo(TransitionData.myPendingBuildingInfos);
				}
				switch(TransitionData.myPendingAction)
				{
				case CharacterAction.Build_Home_1:
				case CharacterAction.Build_Home_2:
				case CharacterAction.Build_Home_3:
				case CharacterAction.Build_MainBuilding:
				case CharacterAction.Build_Quarry:
				case CharacterAction.Build_Market:
				case CharacterAction.Build_Pyramid:
				case CharacterAction.Build_Bank:
				case CharacterAction.Build_Embellish01:
				case CharacterAction.Build_Embellish02:
				case CharacterAction.Build_Embellish03:
				case CharacterAction.Build_Embellish04:
				case CharacterAction.Build_Embellish05:
				case CharacterAction.Build_Embellish06:
				case CharacterAction.Build_Food_Egg:
				case CharacterAction.Build_Stone_Egg:
				case CharacterAction.Build_Fast_Egg:
				case CharacterAction.Build_Slow_Egg:
				case CharacterAction.Build_Home_4:
					mWaitingAction = BuildingAction.Build;
					EnterConstruction();
					break;
				case CharacterAction.DoActionOnEmbellish:
					mWaitingAction = BuildingAction.DoActionOnEmbellish;
					// Sprites are set up from myTransitionFrom only for the civilization kind of
					// embellish functionality.
					EmbellishCivilizationFunctionnality embellishFunc;
					if(BaseFunctionnality.GetThisFunctionnality(mOwner.BuildingFunctionnality, out embellishFunc))
					{
						embellishFunc.InitSpritesCorrespondingWithState(mTransitionData.myTransitionFrom);
					}
					break;

				case CharacterAction.Upgrade:
					mWaitingAction = BuildingAction.Upgrade;
					EnterUpgrade();
					break;
				// Dig and collect actions wait as Upgrade but change no sprite and start no timer.
				case CharacterAction.Dig_Beartrap:
					mWaitingAction = BuildingAction.Upgrade;
					break;
				case CharacterAction.Dig_Treasure:
				case CharacterAction.Collect_Object_building:
					mWaitingAction = BuildingAction.Upgrade;
					break;
				case CharacterAction.Demolish:
				case CharacterAction.Demolish_Rock:
				case CharacterAction.Repair_Bridge:
				case CharacterAction.Remove_Crocodile:
					mWaitingAction = BuildingAction.Demolish;
					EnterDemolish();
					break;
				// Worker trades wait as Dig, matching the Dig branch of StartAction that leads to
				// DigStone.
				case CharacterAction.WorkerTrade_Level1:
				case CharacterAction.WorkerTrade_Level2:
				case CharacterAction.WorkerTrade_Level3:
					mWaitingAction = BuildingAction.Dig;
					break;
				default:
					Debug.LogWarning("this CharacterAction ["+TransitionData.myPendingAction.ToString()+"] is unrecognized in EnterState of DefaultWaitWorkerState... It is intended?");
					break;
				}
			}
		}

		public override void ExitState ()
		{
			base.ExitState();
			// Cleared so that a later entry without a pending type does not reuse this info.
			mPendingBuildingInfos = null;
		}

		private void EnterDemolish()
		{
			if(mTransitionData is StandardTransitionData)
			{
				StandardTransitionData TransitionData = mTransitionData as StandardTransitionData;
				if(TransitionData.myTransitionTimerActive)
				{
					// Resumes the continuous timer from the value the previous state stored, such
					// as the full collection time set by WaitRentState.
					mContinuousTimer.startTime();
					mContinuousTimer.forceTime(TransitionData.myTransitionTimerValue);
				}
			}
		}

		private void EnterConstruction()
		{
			if(mPendingBuildingInfos != null)
			{
				// The new site sprite keeps the old sprite's Z and is placed on draw layer 0.
				float CurrentZ = mOwner.mCurrentSprite.GetGameObject().transform.position.z;
				mOwner.mCurrentSprite.FreeSprite();
				
				// Embellish sites and eggs get their own pending sprites; every other building
				// uses the generic construction sprite.
				if(mPendingBuildingInfos.IsEmbellish)
				{
	              mOwner.mCurrentSprite = SpriteSet.InstanciateSprite("embelish_site_pending", false);
				}
				else if(mPendingBuildingInfos.IsEgg) {
					mOwner.mCurrentSprite = SpriteSet.InstanciateSprite("nest");
				}
				else
				{
				  mOwner.mCurrentSprite = SpriteSet.InstanciateSprite("construction_pending", false);
				}
				
				mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
				mOwner.mCurrentSprite.SetDrawLayer(0);
				mOwner.mCurrentSprite.SetZ(CurrentZ);
			}
		}

		private void EnterUpgrade ()
		{
			if(mTransitionData is StandardTransitionData)
			{
				StandardTransitionData TransitionData = mTransitionData as StandardTransitionData;
				mPendingBuildingInfos = BuildingsInfoLoader.GetBuildingInfo(TransitionData.myPendingBuildingInfos);

				// set timer if there is one active in data
				if(TransitionData.myTransitionTimerActive)
				{
					// The upgrade timer resumes the same way as in EnterDemolish.
					mContinuousTimer.startTime();
					mContinuousTimer.forceTime(TransitionData.myTransitionTimerValue);
				}
			}
		}
		
		public override void UpdateState ()
		{
			if(mEmbellishFunc != null)
				mEmbellishFunc.UpdateSpritesCorrespondingWithState();
			if(mPendingBuildingInfos != null && mContinuousTimer.IsTimerRunning())
			{
				if(mOwner.mBuildingInfo.IsHouse)
				{
					// Joy speeds up the house timer: with joy 50, mRentModifierMaxJoy 100 and
					// mRentModifier 0.5, the factor is 0.5 × 0.5 + 1 = 1.25; joy at or above the
					// max gives 1 + mRentModifier, and zero joy gives 1.
					float factor = Mathf.Clamp((float)ResourceManager.Instance().GetJoy()/(float)mOwner.mRentModifierMaxJoy, 0f, 1f)*mOwner.mRentModifier + 1.0f;
					mContinuousTimer.ChangeScaleFactor(factor);
				}
				
				mContinuousTimer.Update();
				
				// The house timer is pinned at the collection time and stopped, so GetRentProgress
				// holds at 1 and IsTimerRunning blocks further updates.
				if(mOwner.mBuildingInfo.IsHouse && mContinuousTimer.getTime() > mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds)
				{
					mContinuousTimer.forceTime(mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds);
					mContinuousTimer.stopTime();
				}
			}
		}
    }
}
