/*
 * Runs two building states: a port that waits for an activation timer and then waits for a boat,
 * and an eater upgrade in which dispatched eater characters use up stone and gold, one tick at a
 * time, until the current stage's cost is paid. When a stage is paid, the building's info moves to
 * the next type ID. Each frame UpdateState runs the eater timer only while an eater is in action,
 * applies one tick of resources whenever the timer reaches TickTime, and then checks whether the
 * stage is complete. The state shares its owner Building, the owner's EaterFunctionnality running
 * totals, and two timers that Serialize and RestoreValues store after the base state's fields.
 * EnterState looks up the eater functionality and the final upgrade info; UpdateState and
 * GetProgress do nothing useful until that has run, and ExitState clears both.
 */
using UnityEngine;
using System;
using System.Text;

public partial class Building : MonoBehaviour {

	//------------Building Transition States-------------------

	public partial class PortActivatingState : BaseBuildingState
	{
		/// <summary>
		/// Advances the activation timer every frame; the state change happens on the first frame
		/// its time is strictly greater than mActivatingDuration.
		/// </summary>
		public override void UpdateState()
		{
			mActivationTimer.Update();
			if (mActivationTimer.getTime() > mActivatingDuration)
			{
				AudioManager.PlayOneShotSFX("072_port_activation_completed");
				Building.StandardTransitionData transitionData = new Building.StandardTransitionData();
				transitionData.myTransitionTimerActive = true;
				// Assumes the owner's info is a PortBuildingInfo. The wait timer is shortened by
				// the ship's travel time, so with 60 seconds between offers and 10 for the ship,
				// the next state starts with 50.
				float boatArrivaTime = (mOwner.mBuildingInfo as PortBuildingInfo).TimeBetweenOffersInSeconds - TradingPortFunctionnality.TIME_FOR_SHIP_TO_ARRIVE;
				transitionData.myTransitionTimerValue = boatArrivaTime;
				BuildingStateMachine.SwitchState(BuildingStateID.WaitBoat_Port, mOwner, transitionData);
				ObjectiveEventManager.Instance().OnEventPortActivated();
			}
		}
	}

	/// <summary>
	/// Upgrade state for eater buildings: eaters dispatched to the building consume resources over
	/// time, and the building steps through successive building types until it needs no more
	/// eaters.
	/// </summary>
	public class UpgradeEaterState : BaseBuildingState
	{
		/// <summary>
		/// Sets the state and family IDs that the state machine uses to find this state.
		/// </summary>
		public UpgradeEaterState(Building Owner) : base(Owner)
		{
			mBuildingStateID = BuildingStateID.Upgrade_Eater;
			mBuildingStateFamilyID = Building.BuildingStateFamilyID.Upgrade;
		}
		
		/// <summary>
		/// Layout is the base fields, then '@', the tick timer, '@', and the transition timer;
		/// RestoreValues reads them back in the same order.
		/// </summary>
		public override string Serialize()
		{
			StringBuilder res = new StringBuilder(256);
			res.Append(base.Serialize());
			res.Append('@');
			res.Append(mEaterTimer.Serialize());
			res.Append('@');
			res.Append(mEaterTransitionTimer.Serialize());
			return res.ToString();
		}
		
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] array = s.Split('@');
			// Indices 2 and 3 assume the base part splits into exactly two '@'-separated fields,
			// matching BASE_SERIALIZATION_FIELD_COUNT.
			mEaterTimer.Deserialize(array[2]);
			mEaterTransitionTimer.Deserialize(array[3]);
		}
		
		/// <summary>
		/// Weight of one stone relative to one gold in the progress ratio, so stone dominates the
		/// bar.
		/// </summary>
		private const float GoldStoneProgressRatio = 5.0f;
		// feedback of stone and food eaten when building upgrades.
		
		private BuildingInfo mFinalEaterBuildingInfo;

		private EaterFunctionnality mEaterFunctionnality;
		
		private Timer mEaterTimer = new Timer();
		private Timer mEaterTransitionTimer = new Timer();
		
		/// <summary>
		/// Combines the paid totals with the fraction of the running tick. Example: final stone
		/// cost 10, gold cost 50, paid 4 stone and 20 gold, timer at zero gives (4*5+20)/(10*5+50)
		/// = 0.4. Returns 0 before EnterState has found the eater functionality.
		/// </summary>
		public override float GetProgress ()
		{
			if (mEaterFunctionnality != null)
			{
				float elapsedRatio = mEaterTimer.getTime() / mEaterFunctionnality.TickTime;
				float extraStoneResourceProgress = mEaterFunctionnality.GetEatedStone() * elapsedRatio;
				
				// if inversed, we need to take care that we cannot give back more than player can get.
				if (mEaterFunctionnality.IsInversed)
					extraStoneResourceProgress = -extraStoneResourceProgress;
				
				float extraGoldResourceProgress  = mEaterFunctionnality.GetEatenGold() * elapsedRatio;
				if (mEaterFunctionnality.IsInversed)
					extraGoldResourceProgress = -extraGoldResourceProgress;
				
				// check if we get the resource we need to update the current resource, to prevent progressbar to show a resources number higher that building resource cost.
				if (mOwner.mBuildingInfo.StoneCost <= mEaterFunctionnality.TotalEatedStone + extraStoneResourceProgress)
				{
					// Caps the partial tick at what the current stage still needs, so the bar
					// never counts more than the cost.
					extraStoneResourceProgress = mOwner.mBuildingInfo.StoneCost - mEaterFunctionnality.TotalEatedStone;
				}
				
				if (mOwner.mBuildingInfo.GoldCost <= mEaterFunctionnality.TotalEatenGold + extraGoldResourceProgress)
				{
					extraGoldResourceProgress = mOwner.mBuildingInfo.GoldCost - mEaterFunctionnality.TotalEatenGold;
				}
				
				// The numerator uses running totals, while the denominator uses the costs of the
				// final upgrade in the chain.
				float progress = ((mEaterFunctionnality.TotalEatedStone + extraStoneResourceProgress) * GoldStoneProgressRatio + 
					mEaterFunctionnality.TotalEatenGold + extraGoldResourceProgress) / 
						(mFinalEaterBuildingInfo.StoneCost * GoldStoneProgressRatio + mFinalEaterBuildingInfo.GoldCost);
				
				return progress;
			}
			
			return 0.0f;
		}
		
		/// <summary>
		/// Eat adds one eater and Cancel removes one; any other action is ignored in this state.
		/// </summary>
		public override void StartAction(BuildingAction BuildingAction)
		{
			switch (BuildingAction)
			{
				case BuildingAction.Eat:
					mEaterFunctionnality.AddEater();
					break;
				case BuildingAction.Cancel:
					mEaterFunctionnality.RemoveEater();
					break;
			}
		}
		
		public override void EnterState()
		{
			base.EnterState();
			
			// Later calls check the result for null, so a building without this functionality
			// shows no progress and never ticks.
			BaseFunctionnality.GetThisFunctionnality<EaterFunctionnality>(mOwner.BuildingFunctionnality, out mEaterFunctionnality);
						
			// Only the last stage's costs drive the progress denominator in GetProgress.
			mFinalEaterBuildingInfo = mOwner.mBuildingInfo.FinalSpecialBuildingUpgrade;
			
			InGameMetrics.Instance().EventOnSpecialBuildingStarted();
		}
		
		public override void ExitState()
		{
			base.ExitState();
			
			mFinalEaterBuildingInfo = null;
			mEaterFunctionnality = null;
			
		}

		/// <summary>
		/// One frame of the upgrade: it pauses or resumes the tick timer, applies a tick of stone
		/// and gold when one is due, then checks whether the stage's costs are covered.
		/// </summary>
		public override void UpdateState()
		{
			// Rebuilds the progress bar when it is hidden.
			if (mOwner.mProgressBar.IsVisible() == false)
			{
				//this can happen after reloading the game, since data doesn't keep everything for the UpgradeEaterState
				SetProgressBarAndChip();
			}

			if (mEaterFunctionnality != null)
			{
				// we starct the timer only when we have a caracter
				mEaterTimer.Update();
				
				// The timer only runs while an eater is working, so time spent without eaters does
				// not count toward a tick.
				if (mEaterFunctionnality.IsEaterInAction ())
				{
					// for serialization purpose
					if (mEaterTimer.IsTimerRunning() == false)
						mEaterTimer.startTime();

					mEaterFunctionnality.SpecialBuildingFeedback.ShowFeedback(false);
				}
				else
				{
					// special building needs more dispatched eater to work
                    mEaterFunctionnality.SpecialBuildingFeedback.Update();
                    
					// Stopping the timer freezes the partial tick, and GetProgress keeps showing
					// it.
					if (mEaterTimer.IsTimerRunning() == true)
						mEaterTimer.stopTime();
					
					//AUDIO [Building_Upgrade_LOOP] : STOP
					AudioManager.FadeOutAndDestroySFX(mEaterFunctionnality.LoopingBuildSFX, 0.5f);
					mEaterFunctionnality.LoopingBuildSFX = null;
					
					CheckAndDisplayResourceFeedback(mOwner);
				}
				
				// A tick is due; stone is applied first, then gold, and then the timer restarts
				// from zero.
				if (mEaterTimer.getTime() >= mEaterFunctionnality.TickTime)
				{
					int tempStone = mEaterFunctionnality.GetEatedStone();
					
					GameObject g = new GameObject();
					
					// check if we get the resource we need, not more (because of float by int conversion)
					if (Mathf.Abs(tempStone) + mEaterFunctionnality.TotalEatedStone > mOwner.mBuildingInfo.StoneCost)
					{
						// Clamps the tick to the remaining cost; e.g. cost 30, paid 28, tick 5
						// gives 2, or -2 for an inversed eater so the sign still shows its
						// direction.
						tempStone = mOwner.mBuildingInfo.StoneCost - mEaterFunctionnality.TotalEatedStone;
						
						// we want absolute value for total eated stone
						if (mEaterFunctionnality.IsInversed)
							tempStone = -tempStone;
					}
					
					if (tempStone != 0)
					{
						// Totals always grow by the absolute amount, whichever way resources flow.
						mEaterFunctionnality.TotalEatedStone += (int)Mathf.Abs(tempStone);
						
						// A negative amount is returned to the player as a collectable; a positive
						// amount is charged from the stock.
						if (tempStone < 0)
						{
						 	g.AddComponent<CollectableItem>().SetCollectable((int)(-tempStone), mOwner.GetCenterPositionWithOffset2(), new Vector2(-20.0f, 50.0f), ResourceType.Stone);
						}
						else
						{
							AchievementManager.Instance.Get<CountAchievement>("StoneSpent").AddToCount((int)tempStone);
							ResourceManager.Instance().ChangeStoneRessource(-tempStone);
							ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "icon_count_rock", "-" + tempStone);
						}
					}
					
					// Gold amounts are charged to the food resource and shown with the steak icon.
					int tempGold = mEaterFunctionnality.GetEatenGold();
					
					// check if we get the resource we need, not more (because of float by int conversion)
					if (Mathf.Abs(tempGold) + mEaterFunctionnality.TotalEatenGold > mOwner.mBuildingInfo.GoldCost)
					{
						tempGold = mOwner.mBuildingInfo.GoldCost - mEaterFunctionnality.TotalEatenGold;
						
						// we want absolute value for total eated gold
						if (mEaterFunctionnality.IsInversed)
							tempGold = -tempGold;
					}
					
					if (tempGold != 0)
					{
						mEaterFunctionnality.TotalEatenGold += (int)Mathf.Abs(tempGold);
						
						if (tempGold < 0)
						{
							g.AddComponent<CollectableItem>().SetCollectable((int)(-tempGold), mOwner.GetCenterPositionWithOffset2(), new Vector2(-20.0f, 50.0f), ResourceType.Food);
						}
						else
						{
							AchievementManager.Instance.Get<CountAchievement>("GoldSpent").AddToCount((int)tempGold);
							ResourceManager.Instance().ChangeFoodRessource(-tempGold);
							ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "icon_count_steak", "-" + tempGold);
						}
					}
					
					// Reset and restart together so the next tick starts counting from zero.
					mEaterTimer.resetTime();
					mEaterTimer.startTime();
				}
				
				// remove complete resources for next upgrade
				float elapsedRatio = mEaterTimer.getTime() / mEaterFunctionnality.TickTime;
				// Includes the running tick's share so that completion can happen before the last
				// tick is applied.
				float extraStoneResourceProgress = mEaterFunctionnality.GetEatedStone() * elapsedRatio;
				float extraGoldResourceProgress  = mEaterFunctionnality.GetEatenGold() * elapsedRatio;
				
				// A zero cost contributes no partial progress for that resource.
				if (mOwner.mBuildingInfo.StoneCost == 0)
					extraStoneResourceProgress = 0;
				if (mOwner.mBuildingInfo.GoldCost == 0)
					extraGoldResourceProgress = 0;
				
				// The stage counts as complete only when both resources, including the partial
				// tick, reach their cost.
				if (mOwner.mBuildingInfo.StoneCost <= mEaterFunctionnality.TotalEatedStone + Mathf.Abs(extraStoneResourceProgress) && 
					mOwner.mBuildingInfo.GoldCost <= mEaterFunctionnality.TotalEatenGold + Mathf.Abs(extraGoldResourceProgress))
				{
					// Remainders are taken from the current stage's costs before mBuildingInfo is
					// replaced below.
					int tempRemainsStone = mOwner.mBuildingInfo.StoneCost - mEaterFunctionnality.TotalEatedStone;
					int tempRemainsGold = mOwner.mBuildingInfo.GoldCost - mEaterFunctionnality.TotalEatenGold;
					
					// The next stage is the building type whose ID is one higher.
					BuildingTypeID buildingTypeIDUpgrade = mOwner.mBuildingInfo.buildingTypeID + 1;
					mOwner.mBuildingInfo = BuildingsInfoLoader.GetBuildingInfo(buildingTypeIDUpgrade);
					mEaterFunctionnality.IsInEaterTransition = true;
					// The transition effect is chosen from the new info's flags; the gold
					// extractor check comes first, and the rock slide check comes before plain
					// stone extractors.
					if (mOwner.GetBuildingInfo().isGoldExtractor)
					{
						mOwner.StartTransition("gold_rush_state2", mOwner.mTransitionTimeEffect );
					}
					else if ( mOwner.GetBuildingInfo().isStoneExtractor && mOwner.GetBuildingInfo().isRockSlide )
					{
						mOwner.StartTransition( "rock_slide_state2", mOwner.mTransitionTimeEffect );
					}
					else if (mOwner.GetBuildingInfo().isStoneExtractor)
					{
						mOwner.StartTransition("mine01_state2", mOwner.mTransitionTimeEffect );
					}
					else
					{
						mOwner.StartTransition(mOwner.mBuildingInfo.buildingType, mOwner.mTransitionTimeEffect);
					}
					
					// in particular case of free eaters, TotalEach* is not correct, so we set construction complete here
					if (mOwner.mBuildingInfo.WorkersCost == 0)
					{
						// A stage that needs no workers is final, so the totals are set to its
						// costs and the remainders left from the previous stage are settled.
						mEaterFunctionnality.TotalEatedStone		= mOwner.mBuildingInfo.StoneCost;
						mEaterFunctionnality.TotalEatenGold			= mOwner.mBuildingInfo.GoldCost;
						
						GameObject g = new GameObject();
						
						// Inversed eaters hand the remainder back as a collectable; otherwise it
						// is charged from the stock.
						if (tempRemainsStone != 0)
						{	
							if (mEaterFunctionnality.IsInversed)
							{
								g.AddComponent<CollectableItem>().SetCollectable((int)tempRemainsStone, mOwner.GetCenterPositionWithOffset2(), new Vector2(-20.0f, 50.0f), ResourceType.Stone);
							}
							else 
							{
								ResourceManager.Instance().ChangeStoneRessource(-tempRemainsStone);
								ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "icon_count_rock", "-" + tempRemainsStone);
							}
						}
						if (tempRemainsGold != 0)
						{
							if (mEaterFunctionnality.IsInversed)
							{
								g.AddComponent<CollectableItem>().SetCollectable((int)tempRemainsGold, mOwner.GetCenterPositionWithOffset2(), new Vector2(-20.0f, 50.0f), ResourceType.Food);
							}
							else
							{
								ResourceManager.Instance().ChangeFoodRessource(-tempRemainsGold);
								ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "icon_count_steak", "-" + tempRemainsGold);
							}
						}
						
						
						// Frees any existing effects sprite before the completion animation
						// replaces it.
						if (mOwner.mEffectsSprite != null)
						{
							mOwner.mEffectsSprite.FreeSprite();
						}
						
						mOwner.mEffectsSprite = SpriteSet.InstanciateAnimatedSprite("construction_complete");
						mOwner.SetSpriteCenterPosition(ref mOwner.mEffectsSprite);
						mOwner.mEffectsSprite.SetZ(mOwner.mCurrentSprite.GetZ() - 1);
						mOwner.mEffectsSprite.PlayAnim("particles", false);
						mOwner.mEffectsSprite.SetSizeXY(mOwner.mCurrentSprite.width, mOwner.mCurrentSprite.height);
						mOwner.mEffectsSprite.hidden = false;
						mOwner.mEffectsSprite.SetAnimCompleteDelegate(mOwner.EffectsFinished);
						// Every eater character tied to this building is removed, because the
						// final stage needs none.
						CharacterManager.Instance().RemoveAllEaterCharacter(mOwner.mUniqueID);
						
						//AUDIO: SPECIAL BUILDING - STOP SOUND
						AudioManager.FadeOutAndDestroySFX(mEaterFunctionnality.LoopingBuildSFX, 0.5f);
						mEaterFunctionnality.LoopingBuildSFX = null;
						
						// Only one completion sound is chosen: a finished special building, an
						// emptied stone extractor, or an emptied gold extractor.
						if (mOwner.mBuildingInfo.IsSpecialFinished == true)
						{
							AudioManager.PlayOneShotSFX("034_special_building_completed");
							mOwner.UpdateMenuInfo();
						}
						else if (mOwner.mBuildingInfo.IsStoneExtractorEmpty == true)
						{
							AudioManager.PlayOneShotSFX("096_stone_extractor_empty");
							mOwner.UpdateMenuInfo();
							AchievementManager.Instance.Get<CountAchievement>("EmptyMine").AddToCount(1);
						}
						else if (mOwner.mBuildingInfo.IsGoldExtractorEmpty == true)
						{
							AudioManager.PlayOneShotSFX("097_gold_extractor_empty");
							mOwner.UpdateMenuInfo();
							AchievementManager.Instance.Get<CountAchievement>("EmptyMine").AddToCount(1);
						}
						
						// Leaves the upgrade family for Idle.
						BuildingStateMachine.SwitchState(BuildingStateFamilyID.Idle, mOwner);
					}
					else if (mOwner.mBuildingInfo.WorkersCost < mEaterFunctionnality.EaterDispatchedCount)
					{
						// Drops eaters the new stage does not need; e.g. 5 dispatched with
						// WorkersCost 3 removes IDs at indices 3 and 4 and two characters.
						int countEaterDedicatedToRemove = mEaterFunctionnality.EaterDispatchedCount - mOwner.mBuildingInfo.WorkersCost;
						mEaterFunctionnality.EaterCharactersID.RemoveRange(mOwner.mBuildingInfo.WorkersCost,  countEaterDedicatedToRemove);
						CharacterManager.Instance().RemoveEaterCharacters(countEaterDedicatedToRemove, mOwner.mUniqueID);
					}
				}
			}
		}
		
		/// <summary>
		/// Called while no eater is working. It shows the feedback, then picks at most one reason
		/// to display.
		/// </summary>
		private void CheckAndDisplayResourceFeedback(Building mOwner)
		{	
			if (mEaterFunctionnality != null)
			{
				mEaterFunctionnality.SpecialBuildingFeedback.ShowFeedback(true);
				
				// Clamped like the tick in UpdateState, but without the absolute value.
				int tempStone = mEaterFunctionnality.GetEatedStone();
						
				// check if we get the resource we need, not more (because of float by int conversion)
				if (tempStone + mEaterFunctionnality.TotalEatedStone > mOwner.mBuildingInfo.StoneCost)
				{
					tempStone = mOwner.mBuildingInfo.StoneCost - mEaterFunctionnality.TotalEatedStone;
				}
				
				int tempGold = mEaterFunctionnality.GetEatenGold();
				
				// check if we get the resource we need, not more (because of float by int conversion)
				if (tempGold + mEaterFunctionnality.TotalEatenGold > mOwner.mBuildingInfo.GoldCost)
				{
					tempGold = mOwner.mBuildingInfo.GoldCost - mEaterFunctionnality.TotalEatenGold;
				}
				
				// Priority order: second clothing set, first set, not enough stone, not enough
				// gold.
				if ( mOwner.mBuildingInfo.NeedSecondSet && ( CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_SecondSet ))
				{
					mEaterFunctionnality.SpecialBuildingFeedback.PlayFeedback(mOwner.mProgressBar.transform.position, ResourceType.SpruceSecondSet);
				}
				else if ( mOwner.mBuildingInfo.NeedFirstSet && ( CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_None ) )
				{
					mEaterFunctionnality.SpecialBuildingFeedback.PlayFeedback(mOwner.mProgressBar.transform.position, ResourceType.SpruceFirstSet);
				}
				else if (ResourceManager.Instance().GetStone() < tempStone)
				{
					mEaterFunctionnality.SpecialBuildingFeedback.PlayFeedback(mOwner.mProgressBar.transform.position, ResourceType.Stone);
				}
				else if (ResourceManager.Instance().GetGold() < tempGold)
				{
					mEaterFunctionnality.SpecialBuildingFeedback.PlayFeedback(mOwner.mProgressBar.transform.position, ResourceType.Food);
				}
			}
			
			
		}
	}

	public partial class BaseBuildingState
	{
		/// <summary>
		/// Every state is bound to one owning building for its lifetime.
		/// </summary>
		public BaseBuildingState(Building Owner)
		{
			mOwner = Owner;
		}
		
		public BuildingStateID		BuildingStateID
		{
			get { return mBuildingStateID; }
			private set { mBuildingStateID = value; }
		}
		protected	BuildingStateID		mBuildingStateID;

		public BuildingStateFamilyID		BuildingStateFamilyID
		{
			get { return mBuildingStateFamilyID; }
			private set { mBuildingStateFamilyID = value; }
		}
		/// <summary>
		/// Stays Orphan unless a subclass constructor assigns a family.
		/// </summary>
		protected	BuildingStateFamilyID		mBuildingStateFamilyID = BuildingStateFamilyID.Orphan;

		public bool							IrrelevantTransitionState
		{
			get { return mIrrelevantTransitionState; }
		}
		protected bool						mIrrelevantTransitionState;

		public TransitionData				TransitionData
		{
			get { return mTransitionData; }
		}
		/// <summary>
		/// Starts with a default instance, so it is non-null until SetTransitionData replaces it.
		/// </summary>
		protected TransitionData			mTransitionData = new TransitionData();
		
		/// <summary>
		/// Number of '@'-separated fields the base serialization takes up; subclasses read their
		/// own fields after this many.
		/// </summary>
		protected const int						BASE_SERIALIZATION_FIELD_COUNT						= 2;
		
		public void SetTransitionData(TransitionData TransitionData)
		{
			mTransitionData = TransitionData;
		}

		protected float						myActionDuration;
		
		protected Building					mOwner;
	}
}
