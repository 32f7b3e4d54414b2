/*
 * Defines several nested building states of a per-building state machine, plus the transition data
 * those states pass to each other. Each state sets its state and family IDs in its constructor,
 * reacts to character actions in SetCharacterActionOnBuilding by switching states through
 * BuildingStateMachine.SwitchState, and advances timers in UpdateState. States that keep a timer
 * write it after base.Serialize() behind an '@' separator and read it back from that same '@'
 * field in RestoreValues. The egg states chain growth, mature and rotten stages, carrying freeze
 * flags or a saved timer value in transition data, and the rotten stage ends by turning the
 * building into a build site. Transition data is saved as '^'-separated fields and is rebuilt by
 * its type before being handed to its owning state.
 */
using UnityEngine;
using System;
using System.Text;

public partial class Building : MonoBehaviour
{
	/// <summary>
	/// Idle state for a quarry: plays a pterodactyl idle animation on entry and hands worker trades
	/// and demolition off to the Wait_Worker state.
	/// </summary>
	public class QuarryIdleState : BaseBuildingState
	{
		public QuarryIdleState(Building Owner) : base(Owner)
		{
			mBuildingStateID = BuildingStateID.Idle_Quarry;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}

		/// <summary>
		/// Adds nothing after base.Serialize(), so the saved text has the base state's layout.
		/// </summary>
		public override string Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);

			Builder.Append(base.Serialize());

			return Builder.ToString();
		}

		protected override 	void	RestoreValues(string s)
		{
			base.RestoreValues(s);
		}

		public override void	EnterState()
		{
			base.EnterState ();

			QuarryFunctionnality PterodactylSpawner;
			// The animation only starts when the owner has a QuarryFunctionnality; otherwise entry
			// does nothing extra.
			if(BaseFunctionnality.GetThisFunctionnality<QuarryFunctionnality>(mOwner.BuildingFunctionnality, out PterodactylSpawner))
				PterodactylSpawner.StartPterodactylIdleAnim();
		}
		
		public override	void	SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
		{
			// Actions not listed here are ignored in this state.
			switch(Action)
			{
			// All three trade levels take the same path; the specific action is kept in
			// myPendingAction so the worker state receives which one was asked for.
			case Character.ActionType.CharacterAction.WorkerTrade_Level1:
			case Character.ActionType.CharacterAction.WorkerTrade_Level2:
			case Character.ActionType.CharacterAction.WorkerTrade_Level3:
			{
				StandardTransitionData	TransitionData = new StandardTransitionData();
				TransitionData.myPendingAction = Action;
				BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, TransitionData);
			}
				break;
			case Character.ActionType.CharacterAction.Demolish:
				{
					StandardTransitionData	TransitionData = new StandardTransitionData();
					TransitionData.myPendingAction = Action;
					// Unlike a trade, demolition also puts a building type, BuildSite, into the
					// transition data along with the action.
					TransitionData.myPendingBuildingInfos = BuildingTypeID.BuildSite;
					BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, TransitionData);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Idle state for a port that is not yet activated; its only response is to send Activate_Port
	/// to the Wait_Priest state.
	/// </summary>
	public class PortNotActivatedIdleState : BaseBuildingState
	{
		public PortNotActivatedIdleState(Building Owner) : base(Owner)
		{
			mBuildingStateID = BuildingStateID.Idle_PortNotActivated;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}

		public override	void	SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
		{
			switch(Action)
			{
			case Character.ActionType.CharacterAction.Activate_Port:
			{
				StandardTransitionData	TransitionData = new StandardTransitionData();
				TransitionData.myPendingAction = Action;
				BuildingStateMachine.SwitchState(BuildingStateID.Wait_Priest, mOwner, TransitionData);
			}
				break;
			}
		}
	}

	/// <summary>
	/// Idle state for a thief hideout that counts up to a waiting time taken from
	/// ThiefSpawnerFunctionnality and then asks it to spawn a thief.
	/// </summary>
	public class ThiefHideoutIdleState : BaseBuildingState
	{
		/// <summary>
		/// Set on entry and cleared on exit; UpdateState does nothing while it is null.
		/// </summary>
		private	ThiefSpawnerFunctionnality			mThiefSpawner = null;
		/// <summary>
		/// Seconds to wait before the next spawn attempt; zero keeps the timer from advancing.
		/// </summary>
		private float								mWaitingTime;
		private	Timer								mThiefSpawnerTimer		= new Timer();

		public ThiefHideoutIdleState(Building Owner) : base(Owner)
		{
			mBuildingStateID			= BuildingStateID.Idle_ThiefHideout;
			mBuildingStateFamilyID		= BuildingStateFamilyID.Idle;
		}

		#region Serialisation

		 public override string Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			
			Builder.Append(base.Serialize());
			// The timer text becomes the field after the base fields; RestoreValues reads it back
			// as the third '@'-split field.
			Builder.Append('@');
			Builder.Append(mThiefSpawnerTimer.Serialize());
			
			return Builder.ToString();
		}

		protected override 	void	RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] substrings = s.Split('@');

			// Index 2 is the first field written after base.Serialize(), so this stays in step
			// with the order in Serialize.
			mThiefSpawnerTimer.Deserialize(substrings[2]);
		}

		#endregion

		public override void SetProgressValue(float Progress)
		{
			// Progress is a fraction of the current waiting time, e.g. 0.5 with a 40-second wait
			// forces the timer to 20 seconds.
			mThiefSpawnerTimer.forceTime(Progress* mWaitingTime);
		}

		public override void	EnterState()
		{
			base.EnterState();

			// Entering this state turns off input handling and the icon on the owning building.
			mOwner.mHandleInput = false;
			mOwner.mShowIcon = false;

			if(BaseFunctionnality.GetThisFunctionnality<ThiefSpawnerFunctionnality>(mOwner.BuildingFunctionnality, out mThiefSpawner))
			{
				// The first waiting time comes from ThiefRandomTimeInSeconds; later ones come from
				// UpdateThiefWaitingTime after each attempt.
				mWaitingTime = mThiefSpawner.ThiefRandomTimeInSeconds;
			}

		}

		public override void	ExitState()
		{
			base.ExitState();
			mThiefSpawner = null;
		}

		public override void	UpdateState()
		{
			if(mThiefSpawner != null)
			{
				// Nothing happens before the level starts, while the building is inaccessible, or
				// while a character holds the spawner lock (any ID other than -1); the timer is
				// not even started in those cases.
				if(!ResourceManager.Instance().IsLevelStarted() || !mOwner.IsAccessible() || mThiefSpawner.SpawnerLockedByCharacterID != -1)
				{
					return;
				}

				// The timer is started here rather than in EnterState, so it only begins once the
				// guards above pass; it is also restarted here after a successful spawn stopped
				// it.
				if(!mThiefSpawnerTimer.IsTimerRunning())
				{
					mThiefSpawnerTimer.startTime();
				}
				
				// The timer has been started but is not advanced while a scenario is displayed or
				// when no waiting time is set.
				if (mWaitingTime == 0 || ScenarioManager.ScenarioDisplayed)
					return;

				mThiefSpawnerTimer.Update();

				// Example: with mWaitingTime 30, the frame where the timer first passes 30 seconds
				// resets it, draws a new waiting time and tries a spawn.
				if (mThiefSpawnerTimer.getTime() > mWaitingTime)
				{
					mThiefSpawnerTimer.resetTime();
					
					mWaitingTime = mThiefSpawner.UpdateThiefWaitingTime();
					
					//try to spawn thief
					bool ThiefSpawn = mThiefSpawner.TryToSpawnThief();
					
					// A failed attempt leaves the reset timer running so the next wait starts at
					// once; a successful one stops it until the next update that passes the guards
					// restarts it.
					if(ThiefSpawn)
						mThiefSpawnerTimer.stopTime();
				}
			}
		}
	}

	/// <summary>
	/// Idle state for a treasure building: on entry it either moves straight to
	/// Wait_TreasureHarvestAvailable or, if nothing can be harvested, swaps to a depleted treasure
	/// look.
	/// </summary>
	public class TreasureIdleState : BaseBuildingState
	{
		private TreasureFunctionnality	mTreasureFunctionnality = null;
		/// <summary>
		/// Result of IsCurrentlyHarvestable on entry; stays false when the owner has no
		/// TreasureFunctionnality.
		/// </summary>
		private bool					mHarvestAvailable		= false;

		private	Timer					mHarvestTimer			= new Timer();

		public TreasureIdleState(Building Owner) : base(Owner)
		{
			mBuildingStateID = BuildingStateID.Idle_Treasure;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}
		#region Serialisation
		public override string Serialize()
		{
			StringBuilder					Builder = new StringBuilder(256);
			
			Builder.Append(base.Serialize());
			Builder.Append('@');
			Builder.Append(mHarvestTimer.Serialize());
			
			return Builder.ToString();
		}

		protected override 	void				RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[]				substrings = s.Split('@');

			// Reads the harvest timer from the third '@' field, matching what Serialize appends
			// after the base state.
			mHarvestTimer.Deserialize(substrings[2]);
		}
		#endregion

		public override void	EnterState()
		{
			base.EnterState();

            if(BaseFunctionnality.GetThisFunctionnality<TreasureFunctionnality>(mOwner.BuildingFunctionnality, out mTreasureFunctionnality))
            {
                mHarvestAvailable = mTreasureFunctionnality.IsCurrentlyHarvestable();

                // SwitchState is called from inside EnterState; mHarvestAvailable is true in that
                // case, so the depleted-sprite block below is skipped.
                if(mHarvestAvailable)
					BuildingStateMachine.SwitchState(BuildingStateID.Wait_TreasureHarvestAvailable, mOwner, null);
            }

            // In the level editor the original treasure look is kept, so only in play are the
            // building info and sprite replaced and the depleted sound played.
            if (!mHarvestAvailable && !ConfigSwitcher.IsLevelEditor)
            {
                //switch to treasure not available sprite
                BuildingInfo newBuildingInfo = null;

                // Hidden and plain treasures, uncovered or not, map to their uncovered versions.
                // Every other kind is treated as the water treasure.
                if (mOwner.GetBuildingInfo().buildingTypeID == BuildingTypeID.Treasure_Hidden || mOwner.GetBuildingInfo().buildingTypeID == BuildingTypeID.Treasure_Hidden_Uncovered)
                    newBuildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.Treasure_Hidden_Uncovered);
                else if (mOwner.GetBuildingInfo().buildingTypeID == BuildingTypeID.Treasure || mOwner.GetBuildingInfo().buildingTypeID == BuildingTypeID.Treasure_Uncovered)
                    newBuildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.Treasure_Uncovered);
                else
                    newBuildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.Treasure_Water_Open);

                // Example: a Treasure_Hidden building becomes Treasure_Hidden_Uncovered and a
                // Treasure one becomes Treasure_Uncovered; the uncovered types map to themselves,
                // so entering again lands on the same info.
                mOwner.ChangeBuildingInfos(newBuildingInfo);

                mOwner.InstanciateCurrentSprite(mOwner.mBuildingInfo);

                AudioManager.PlayOneShotSFX("039_treasure_depleted");
            }
        }

		public override void	UpdateState()
		{
			if(!mOwner.IsAccessible() || !ResourceManager.Instance().IsLevelStarted())
			{
				return;
			}
			
		}
		
		public override void	ExitState()
		{
			base.ExitState();

			mTreasureFunctionnality = null;
		}

		/// <summary>
		/// Clears the current sprite's animation-complete delegate so a later animation end on that
		/// sprite does not call back into this state, then moves to Wait_TreasureHarvestAvailable.
		/// </summary>
		public void TreasureOpened()
		{
			mOwner.mCurrentSprite.SetAnimCompleteDelegate(null);
			BuildingStateMachine.SwitchState(BuildingStateID.Wait_TreasureHarvestAvailable, mOwner, null);
		}
	}

	/// <summary>
	/// State for an opened treasure: on entry it applies the same type mapping as TreasureIdleState
	/// and rebuilds the sprite, with no sound and no level-editor check.
	/// </summary>
	public class TreasureOpenedState : BaseBuildingState
	{
		public TreasureOpenedState(Building Owner) : base(Owner)
		{
			mBuildingStateID = BuildingStateID.TreasureOpenedState;
			mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
		}
		#region Serialisation
		public override string Serialize()
		{
			StringBuilder					Builder = new StringBuilder(256);
			
			Builder.Append(base.Serialize());
			
			return Builder.ToString();
		}
		
		protected override 	void				RestoreValues(string s)
		{
			base.RestoreValues(s);			
		}
		#endregion
		public override void	EnterState()
		{
			base.EnterState();

			//switch to treasure not available sprite
			BuildingInfo newBuildingInfo = null;

			if (mOwner.GetBuildingInfo().buildingTypeID == BuildingTypeID.Treasure_Hidden || mOwner.GetBuildingInfo().buildingTypeID == BuildingTypeID.Treasure_Hidden_Uncovered)
				newBuildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.Treasure_Hidden_Uncovered);
			else if (mOwner.GetBuildingInfo().buildingTypeID == BuildingTypeID.Treasure || mOwner.GetBuildingInfo().buildingTypeID == BuildingTypeID.Treasure_Uncovered)
				newBuildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.Treasure_Uncovered);
			else
				newBuildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.Treasure_Water_Open);

			mOwner.ChangeBuildingInfos(newBuildingInfo);

			// Here the sprite is built from the newly picked info passed directly, rather than
			// from the owner's stored mBuildingInfo.
			mOwner.InstanciateCurrentSprite(newBuildingInfo);
		}

		public override void	UpdateState()
		{
			if(!mOwner.IsAccessible() || !ResourceManager.Instance().IsLevelStarted())
			{
				return;
			}
			
		}
		
		public override void	ExitState()
		{
			base.ExitState();
		}
	}

	/// <summary>
	/// Waiting state for a bear trap; entry plays the closed idle animation, and Dig_Beartrap hands
	/// the action to Wait_Worker.
	/// </summary>
	public class BeartrapWaitHarvestAvailableState : BaseBuildingState
	{
		public BeartrapWaitHarvestAvailableState(Building Owner) : base(Owner)
		{
			mBuildingStateID = BuildingStateID.Wait_BeartrapHarvestAvailable;
		}
		
		public override void	EnterState()
		{
			base.EnterState();

			// The owner must already have mCurrentSprite when this state is entered, since the
			// animation is played on it without a null check.
			mOwner.mCurrentSprite.PlayAnimRandom("idleclosed_bottom");
		}
		
		public override void	ExitState()
		{
			base.ExitState();
		}
		
		public override	void	SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
		{
			switch(Action)
			{
			case Character.ActionType.CharacterAction.Dig_Beartrap:
			{
				StandardTransitionData	TransitionData = new StandardTransitionData();
				TransitionData.myPendingAction = Action;
				BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, TransitionData);
			}
				break;
			}
		}
	}

	/// <summary>
	/// First egg stage: a growth timer raises the egg's growth level step by step and, once it
	/// reaches the growth duration, passes to Wait_Egg_Mature with the freeze flags.
	/// </summary>
	public class EggWaitGrowthState : BaseBuildingState
	{
		private	Timer						mGrowthTimer				= new Timer();

		/// <summary>
		/// When true the growth timer is not started, unless mTimerunfreezedUntilMature is also
		/// set.
		/// </summary>
		private	bool						mTimerFreezed				= false;
		private bool						mTimerunfreezedUntilMature	= false;

		/// <summary>
		/// Timer value at which growth ends and the egg moves to the mature stage.
		/// </summary>
		private float						mGrowthDuration;
		/// <summary>
		/// Total aging time used as the denominator for progress; progress is -1 while it is not
		/// positive.
		/// </summary>
		private float						mOverallAgingDuration;
		/// <summary>
		/// Aging counted before this state's timer, added to the timer in the progress ratio.
		/// </summary>
		private float						mStartUpDuration;
		/// <summary>
		/// Timer length of one growth level; level n+1 is reached once the timer passes
		/// mStepDuration*(n+1).
		/// </summary>
		private float						mStepDuration;

		/// <summary>
		/// Starts at 1 and is replaced on entry by the egg's stored EggGrowthLevel.
		/// </summary>
		private int							mCurrentEggLevel			= 1;

		private EggFunctionnality			mEggFunctionnnality;

		public EggWaitGrowthState(Building Owner) : base(Owner)
		{
			mBuildingStateID			= BuildingStateID.Wait_Egg_Growth;
		}
		#region Serialization
		public override string Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			
			Builder.Append(base.Serialize());
			Builder.Append('@');
			Builder.Append(mGrowthTimer.Serialize());
			
			return Builder.ToString();
		}

		protected override 	void	RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] substrings = s.Split('@');

			// Third '@' field, the one Serialize appends after the base fields.
			mGrowthTimer.Deserialize(substrings[2]);
		}
		#endregion

		public override float GetRentProgress()
		{
			if(mOverallAgingDuration > 0)
				return Mathf.Clamp01((mStartUpDuration + mGrowthTimer.getTime()) / mOverallAgingDuration);
			return -1;
		}

		/// <summary>
		/// Same ratio as GetRentProgress.
		/// </summary>
		public override float GetProgress()
		{
			if(mOverallAgingDuration > 0)
				return Mathf.Clamp01((mStartUpDuration + mGrowthTimer.getTime()) / mOverallAgingDuration);
			return -1;
		}

		/// <summary>
		/// Clears the freeze and sets the until-mature flag, which the mature stage uses to stop
		/// its timer at 4 seconds once it receives the flag through EggTransitionData.
		/// </summary>
		public void		UnfreezeProgressUntilMature()
		{
			mTimerunfreezedUntilMature	= true;
			mTimerFreezed				= false;
		}

		/// <summary>
		/// Clears both flags, so the growth timer starts freely and the mature stage gets no
		/// 4-second stop.
		/// </summary>
		public void		UnfreezeEgg()
		{
			mTimerunfreezedUntilMature	= false;
			mTimerFreezed				= false;
		}

		public override	void	SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
		{
			switch(Action)
			{
				case Character.ActionType.CharacterAction.Harvest_Egg:
				{
					StandardTransitionData	TransitionData = new StandardTransitionData();
					TransitionData.myPendingAction = Action;
					TransitionData.myTransitionTimerActive = true;
					// The growth time is stored with myTransitionTimerActive set; EnterState
					// forces the timer to such a value whenever it receives StandardTransitionData
					// carrying that flag.
					TransitionData.myTransitionTimerValue = mGrowthTimer.getTime();
					BuildingStateMachine.SwitchState(BuildingStateID.Wait_Priest, mOwner, TransitionData);
				}
				break;
			}
		}

		public override void	EnterState()
		{
			// The step sound plays on every entry, before the base entry logic.
			AudioManager.PlayOneShotSFX("043_egg_change_step");
			base.EnterState();

			// Without an EggFunctionnality the durations keep their previous values, zero on first
			// entry, and progress then reads -1.
			if(BaseFunctionnality.GetThisFunctionnality<EggFunctionnality>(mOwner.BuildingFunctionnality, out mEggFunctionnnality))
			{
				mCurrentEggLevel		= mEggFunctionnnality.EggGrowthLevel;
				mEggFunctionnnality.SetEggCurrentSprite(mBuildingStateID);
				mStartUpDuration		= mEggFunctionnnality.GetStartUpDuration();
				mGrowthDuration			= mEggFunctionnnality.GetGrowthDuration();				
				mOverallAgingDuration	= mEggFunctionnnality.GetEggAgingDuration();		
				mEggFunctionnnality.LastValidEggState = this.BuildingStateID;
				mStepDuration = mEggFunctionnnality.GetGrowthStepDuration();
			}

			// EggTransitionData derives from StandardTransitionData, so it must be tested first;
			// egg data sets the freeze flags and never restores the timer, while plain standard
			// data only restores the timer.
			if(mTransitionData is EggTransitionData)
			{
				EggTransitionData EggTransitionData = mTransitionData as EggTransitionData;

				mTimerFreezed				= EggTransitionData.myTimerFreezed;
				mTimerunfreezedUntilMature	= EggTransitionData.myTimerUnfreezedUntilMature;
			}
			else if(mTransitionData is StandardTransitionData)
			{
				StandardTransitionData StandardTransitionData = mTransitionData as StandardTransitionData;

				if(StandardTransitionData.myTransitionTimerActive)
					mGrowthTimer.forceTime(StandardTransitionData.myTransitionTimerValue);
			}
		}
		
		public override void	ExitState()
		{
			base.ExitState();
		}
		
		public override void	UpdateState()
		{
			if(!mOwner.IsAccessible())
			{
				return;
			}

			// A stopped timer is only started when not frozen, or when the until-mature flag
			// overrides the freeze.
			if(!mGrowthTimer.IsTimerRunning())
			{
				if(!mTimerFreezed || mTimerunfreezedUntilMature)
					mGrowthTimer.startTime();
			}

			// Checked before Update, against the time reached last frame. Example: step 10 and
			// level 1 raise the level to 2 once the timer passes 20; at most one level is gained
			// per update.
			if (mGrowthTimer.getTime() > mStepDuration * (mCurrentEggLevel +1))
            {
				GrowthOfOneLevel();
            } 

			mGrowthTimer.Update();
			// Example: a growth duration of 60 switches to Wait_Egg_Mature on the first update
			// where the timer reaches 60, copying both freeze flags so the mature stage keeps the
			// same freeze rule.
			if(mGrowthTimer.getTime() >= mGrowthDuration)
			{
				EggTransitionData TransitionData = new EggTransitionData();
				TransitionData.myTimerFreezed = mTimerFreezed;
				TransitionData.myTimerUnfreezedUntilMature = mTimerunfreezedUntilMature;
				BuildingStateMachine.SwitchState(BuildingStateID.Wait_Egg_Mature, mOwner, TransitionData);
			}
		}

		/// <summary>
		/// Plays the step sound and pushes the new level to the EggFunctionnality; it relies on
		/// mEggFunctionnnality having been found on entry.
		/// </summary>
		private void GrowthOfOneLevel()
		{
			AudioManager.PlayOneShotSFX("043_egg_change_step");
			mCurrentEggLevel++;
			mEggFunctionnnality.SetEggGrowthLevel(mCurrentEggLevel);
		}
	}

	/// <summary>
	/// Second egg stage: counts a mature timer up to the mature duration and then moves to
	/// Wait_Egg_Rotten; Harvest_Egg can still leave for Wait_Priest with the current timer.
	/// </summary>
	public class EggWaitMatureState : BaseBuildingState
	{
		private	Timer						mMatureTimer				= new Timer();

		private	bool						mTimerFreezed				= false;
		private bool						mTimerunfreezedUntilMature	= false;

		/// <summary>
		/// Zero or less makes both progress methods return -1.
		/// </summary>
		private float						mMatureDuration;

		private EggFunctionnality			mEggFunctionnnality;

		public EggWaitMatureState(Building Owner) : base(Owner)
		{
			mBuildingStateID			= BuildingStateID.Wait_Egg_Mature;
		}
		#region Serialisation
		public override string Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			
			Builder.Append(base.Serialize());
			Builder.Append('@');
			Builder.Append(mMatureTimer.Serialize());
			
			return Builder.ToString();
		}
		
		protected override 	void	RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] substrings = s.Split('@');
			
			// Third '@' field, matching the order written in Serialize.
			mMatureTimer.Deserialize(substrings[2]);
		}
		#endregion
		
		public override float GetRentProgress()
		{
			if(mMatureDuration > 0)
				return Mathf.Clamp01((mMatureTimer.getTime()) / mMatureDuration);
			return -1;
		}
		
		public override float GetProgress()
		{
			if(mMatureDuration > 0)
				return Mathf.Clamp01((mMatureTimer.getTime()) / mMatureDuration);
			return -1;
		}

		/// <summary>
		/// The two color getters give the progress bar and the rent bar different colors, EggMature
		/// and EggLittleMature.
		/// </summary>
		public override ProgressBar.BarColor GetProgressBarColor()
		{
			return ProgressBar.BarColor.EggMature;
		}
		
		public override ProgressBar.BarColor GetRentColor()
		{
			return ProgressBar.BarColor.EggLittleMature;
		}
		
		public void		UnfreezeProgressUntilMature()
		{
			mTimerunfreezedUntilMature	= true;
			mTimerFreezed				= false;
		}
		
		public void		UnfreezeEgg()
		{
			mTimerunfreezedUntilMature	= false;
			mTimerFreezed				= false;
		}
		
		public override	void	SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
		{
			switch(Action)
			{
			case Character.ActionType.CharacterAction.Harvest_Egg:
				{
					StandardTransitionData	TransitionData = new StandardTransitionData();
					TransitionData.myPendingAction = Action;
					TransitionData.myTransitionTimerActive = true;
					// Carries the mature timer value so EnterState can force it back when it
					// receives StandardTransitionData with the active flag.
					TransitionData.myTransitionTimerValue = mMatureTimer.getTime();
					BuildingStateMachine.SwitchState(BuildingStateID.Wait_Priest, mOwner, TransitionData);
				}
				break;
			}
		}
		
		public override void	EnterState()
		{
			AudioManager.PlayOneShotSFX("044_egg_mature");
			base.EnterState();

			if(BaseFunctionnality.GetThisFunctionnality<EggFunctionnality>(mOwner.BuildingFunctionnality, out mEggFunctionnnality))
			{
				mMatureDuration			= mEggFunctionnnality.GetEggMatureDuration();		
				mEggFunctionnnality.LastValidEggState = this.BuildingStateID;
				mEggFunctionnnality.SetEggCurrentSprite(mBuildingStateID);
			}

			// EggTransitionData is tested first because it is also a StandardTransitionData; the
			// growth stage sends this type, so the mature timer is only forced from plain standard
			// data.
			if(mTransitionData is EggTransitionData)
			{
				EggTransitionData EggTransitionData = mTransitionData as EggTransitionData;
				
				mTimerFreezed				= EggTransitionData.myTimerFreezed;
				mTimerunfreezedUntilMature	= EggTransitionData.myTimerUnfreezedUntilMature;
			}
			else if(mTransitionData is StandardTransitionData)
			{
				StandardTransitionData StandardTransitionData = mTransitionData as StandardTransitionData;

				if(StandardTransitionData.myTransitionTimerActive)
					mMatureTimer.forceTime(StandardTransitionData.myTransitionTimerValue);
			}
		}
		
		public override void	ExitState()
		{
			base.ExitState();
		}
		
		public override void	UpdateState()
		{	
				// Unlike the growth stage, this update runs even while the building is
				// inaccessible, and only mTimerFreezed keeps a stopped timer from starting.
				if(!mMatureTimer.IsTimerRunning())
				{
				if(!mTimerFreezed)
						mMatureTimer.startTime();
				}

				// With the until-mature flag set, the timer is stopped on each update once it has
				// reached 4 seconds.
				if(mTimerunfreezedUntilMature && mMatureTimer.getTime() >= 4f)
				{
					mMatureTimer.stopTime();
				}

				mMatureTimer.Update();
				
				// Reaching the mature duration sends the egg to Wait_Egg_Rotten with no transition
				// data, so the freeze flags are not carried further.
				if(mMatureTimer.getTime() >= mMatureDuration)
				{
					BuildingStateMachine.SwitchState(BuildingStateID.Wait_Egg_Rotten, mOwner, null);
				}
		}
	}

	/// <summary>
	/// Last egg stage: over mRottenDuration it shows the rotten egg with a one-off FX, then only
	/// the nest, then fades the nest into a build site, and finally turns the building into an idle
	/// build site.
	/// </summary>
	public class EggWaitRottenState : BaseBuildingState
	{
		/// <summary>
		/// Internal phases of the rotten stage, each set up through InitNewInternalState when the
		/// timer enters its third of the duration.
		/// </summary>
		private enum		InternalRottenState
		{
			None,

			RottenEgg,
			NestOnly,
			EggToBuildingSite
		};

		/// <summary>
		/// None until the first update, so the RottenEgg phase is initialised once on that update.
		/// </summary>
		private InternalRottenState mCurrentInternalState	= InternalRottenState.None;

		private	Timer				mRottentTimer			= new Timer();
		private	float				mRottenDuration;

		private EggFunctionnality	mEggFunctionnnality;

		/// <summary>
		/// Makes the disappear FX play at most once per state instance.
		/// </summary>
		private bool				mFxLaunched				= false;

		private	Sprite				mFXSprite;

		public EggWaitRottenState(Building Owner) : base(Owner)
		{
			mBuildingStateID			= BuildingStateID.Wait_Egg_Rotten;
		}

		#region Serialisation
		public override string Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			
			Builder.Append(base.Serialize());
			Builder.Append('@');
			Builder.Append(mRottentTimer.Serialize());
			
			return Builder.ToString();
		}
		
		protected override 	void	RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] substrings = s.Split('@');
			
			// Third '@' field, as written by Serialize.
			mRottentTimer.Deserialize(substrings[2]);
		}
		#endregion

		public override void	EnterState()
		{
			AudioManager.PlayOneShotSFX("046_egg_rot");
			base.EnterState();

			if(BaseFunctionnality.GetThisFunctionnality<EggFunctionnality>(mOwner.BuildingFunctionnality, out mEggFunctionnnality))
			{
				mRottenDuration			= mEggFunctionnnality.GetEggRottenDuration();
				mEggFunctionnnality.LastValidEggState = this.BuildingStateID;
				mEggFunctionnnality.SetEggCurrentSprite(mBuildingStateID);
			}
		}
		
		public override void	ExitState()
		{
			base.ExitState();
		}
		
		public override void	UpdateState()
		{			
			// Runs even while the building is inaccessible; the timer starts on the first update
			// after entry.
			if(!mRottentTimer.IsTimerRunning())
			{
				mRottentTimer.startTime();
			}

			mRottentTimer.Update();

			// Example: with a 30-second rotten duration the phases split at about 10 and 20
			// seconds, and the FX fires once the timer passes 3 seconds.
			if(mRottentTimer.getTime() < mRottenDuration * 0.333f)
			{
				if (mCurrentInternalState != InternalRottenState.RottenEgg)
				{
					InitNewInternalState(InternalRottenState.RottenEgg);
				}
				if(!mFxLaunched && (mRottentTimer.getTime() > mRottenDuration * 0.1f))
				{
					mFxLaunched		= true;

					mFXSprite		= SpriteSet.InstanciateAnimatedSprite("kitten_disapear");
					mFXSprite.SetCenterPosition(mOwner.mCurrentSprite.GetCenterPosition());
					mFXSprite.PlayAnim("_default", false);
					// Z is taken from the building sprite's center y and reference offset, with a
					// further 2 subtracted, so the FX depth follows the building's.
					mFXSprite.SetZ(- mOwner.mCurrentSprite.GetCenterPosition().y + mOwner.mCurrentSprite.ReferencePointOffset.y - 2f);
					// CleanFX frees the FX sprite when its animation completes; CleanSprites also
					// calls CleanFX.
					mFXSprite.SetAnimCompleteDelegate(CleanFX);
				}
			}
			else if(mRottentTimer.getTime() < mRottenDuration * 0.666f)
			{
				if (mCurrentInternalState != InternalRottenState.NestOnly)
				{
					InitNewInternalState(InternalRottenState.NestOnly);
				}
			}
			else if(mRottentTimer.getTime() < mRottenDuration)
			{
				if (mCurrentInternalState != InternalRottenState.EggToBuildingSite)
				{
					InitNewInternalState(InternalRottenState.EggToBuildingSite);
				}

				// Alpha uses half the duration as its origin, so it is already about 0.33 when
				// this phase begins. Example: duration 30 gives (20-15)/15 = 0.33 at 20 seconds
				// and (27-15)/15 = 0.8 at 27 seconds.
				float Alpha = Mathf.Clamp01((mRottentTimer.getTime() - mRottenDuration / 2) / (mRottenDuration - mRottenDuration / 2));

				// The build-site sprite fades in while the nest sprite fades out by the
				// complementary amount.
				mOwner.mConstructingSprite.SetColor(new Color(0,0,0, Alpha));
				mOwner.mCurrentSprite.SetColor(new Color(0,0,0, 1 - Alpha));
			}
			else
			{
				// Once the full duration has passed, the building info becomes BuildSite, the
				// sprite is rebuilt opaque on draw layer 0, leftover sprites are freed and the
				// machine moves to Idle_BuildSite.
				CleanSprites();
				BuildingInfo buildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.BuildSite);
				mOwner.ChangeBuildingInfos(buildingInfo);
				mOwner.InstanciateCurrentSprite(buildingInfo);
				mOwner.mCurrentSprite.SetColor(new Color(0,0,0,1));
				mOwner.mCurrentSprite.SetDrawLayer(0);
				CleanSprites();
				BuildingStateMachine.SwitchState(BuildingStateID.Idle_BuildSite, mOwner, null);
			}
		}

		/// <summary>
		/// Sets up the owner's sprites for a phase and records it; UpdateState only calls it when
		/// the phase changes.
		/// </summary>
		private void InitNewInternalState(InternalRottenState NewState)
		{
			switch (NewState)
			{
			case InternalRottenState.RottenEgg:
				break;
			case InternalRottenState.NestOnly:
				// Any current sprite is freed before a nest sprite replaces it and is centered on
				// the building.
				if(mOwner.mCurrentSprite != null)
				{
					mOwner.mCurrentSprite.FreeSprite();
				}
				mOwner.mCurrentSprite = SpriteSet.InstanciateSprite("nest", true);
				mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
				break;
			case InternalRottenState.EggToBuildingSite:
				// The build-site sprite is created as the constructing sprite first so UpdateState
				// can fade it in over the nest.
				mOwner.InstantiateConstructingSprite(false, BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.BuildSite));
				if(mOwner.mCurrentSprite != null)
				{
					mOwner.mCurrentSprite.FreeSprite();
				}
				mOwner.mCurrentSprite = SpriteSet.InstanciateSprite("nest", true);
				mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
				break;
			}

			mCurrentInternalState = NewState;
		}
		
		/// <summary>
		/// Public so it can serve as the FX animation-complete delegate; nulling the field makes a
		/// second call do nothing.
		/// </summary>
		public void	CleanFX()
		{
			if(mFXSprite != null)
			{
				mFXSprite.FreeSprite();
				mFXSprite = null;
			}
		}
		
		/// <summary>
		/// Frees the FX and the owner's constructing sprite, leaving mCurrentSprite in place.
		/// </summary>
		public override void	CleanSprites()
		{
			CleanFX();

			if(mOwner.mConstructingSprite != null)
			{
				mOwner.mConstructingSprite.FreeSprite();
				mOwner.mConstructingSprite = null;
			}
		}
	}

	/// <summary>
	/// A bare state showing the serialization layout for a state with one extra value and one
	/// timer: base fields, then the value at '@' index 2 and the timer at index 3.
	/// </summary>
	public class TEMPLATE_STATE : BaseBuildingState
	{
		private	float						TEMPLATE_VARIABLE;
		private	Timer						TEMPLATE_TIMER				= new Timer();

		public TEMPLATE_STATE(Building Owner) : base(Owner)
		{
		}
		#region Serialisation
		public override string Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);

			Builder.Append(base.Serialize());
			Builder.Append('@');
			Builder.Append(TEMPLATE_VARIABLE.ToString());
			Builder.Append('@');
			Builder.Append(TEMPLATE_TIMER.Serialize());

			return Builder.ToString();
		}

		protected override 	void	RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] substrings = s.Split('@');

			// Each extra value takes the next '@' index in the order Serialize wrote it.
			TEMPLATE_VARIABLE			= (float)TypeConverter.ConvertType(substrings[2], typeof(float));
			TEMPLATE_TIMER.Deserialize(substrings[3]);
		}
		#endregion
		public override void	EnterState()
		{
			base.EnterState();
		}
		
		public override void	ExitState()
		{
			base.ExitState();
		}
		
		public override void	UpdateState()
		{
			if(!mOwner.IsAccessible())
			{
				return;
			}
			
			if(!TEMPLATE_TIMER.IsTimerRunning())
			{
				TEMPLATE_TIMER.startTime();
			}

			TEMPLATE_TIMER.Update();
		}
	}

	public partial class EmbellishCivillizationWaitBrokenState : BaseBuildingState
	{
		private EmbellishBaseFunctionnality				mEmbellishFunctionnality;

		public EmbellishCivillizationWaitBrokenState(Building Owner) : base(Owner)
		{
			mBuildingStateID			= BuildingStateID.Wait_EmbellishCivillizationBroken;
		}
	}
	
	/// <summary>
	/// Base of the data handed from one building state to the next; it stores its concrete type so
	/// Deserialize can rebuild the right subclass.
	/// </summary>
	public class TransitionData
	{
		/// <summary>
		/// Number of '^' fields this base writes, type and source state; EggTransitionData uses it
		/// to find its own fields.
		/// </summary>
		protected	const int		BASE_SERIALIZATION_FIELD_COUNT = 2;
		
		public		TransitionDataType	myType;
		public		BuildingStateID		myTransitionFrom;

		public TransitionData()
		{
			myType			= TransitionDataType.Base;
		}

		//TransitionData type
		public static TransitionData	CreateTransitionDataByType(TransitionDataType DataType, BaseBuildingState TransitionDataOwner)
		{
			switch(DataType)
			{
			case TransitionDataType.Standard:
				return new StandardTransitionData();
			case TransitionDataType.MainBuilding:
				return new MainBuildingTransitionData();
			case TransitionDataType.Egg:
				return new EggTransitionData();
			default:
				return new TransitionData();
			}
		}

		//Serialisation
		public virtual string	Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);

			// Layout is type^source state; subclasses append their fields after another '^'.
			Builder.Append(myType.ToString());		Builder.Append('^');
			Builder.Append(myTransitionFrom.ToString());

			return Builder.ToString();
		}

		public static void	Deserialize(string s, BaseBuildingState DataOwner)
		{
			string[] substrings = s.Split('^');			
			// Field 0 names the concrete type; that instance then parses the whole string, each
			// class reading its own '^' indices.
			TransitionData TransitionData	= CreateTransitionDataByType( (TransitionDataType)(int)TypeConverter.ConvertType(substrings[0], typeof(TransitionDataType)), DataOwner);
			TransitionData.RestoreValues(s);
			
			DataOwner.SetTransitionData(TransitionData);
		}

		protected virtual void	RestoreValues(string s)
		{
			string[] substrings = s.Split('^');

			// Field 1 is the state the transition came from; field 0 was already used to pick the
			// type.
			myTransitionFrom				= (BuildingStateID)(int)TypeConverter.ConvertType(substrings[1], typeof(BuildingStateID));
		}
	}

	/// <summary>
	/// Transition data carrying a pending character action, a target building type and an optional
	/// timer value to restore.
	/// </summary>
	public class StandardTransitionData : TransitionData
	{
		public		Character.ActionType.CharacterAction	myPendingAction;

		public		bool									myTransitionTimerActive;
		/// <summary>
		/// -1 until set; the egg states only read it when myTransitionTimerActive is true.
		/// </summary>
		public		float									myTransitionTimerValue = -1;

		public		BuildingTypeID							myPendingBuildingInfos;

		public StandardTransitionData()
		{
			myType			= TransitionDataType.Standard;
		}

		//Serialisation
		public override string	Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			
			// Fields 2 to 5 follow the two base fields: action, building type, timer flag and
			// timer value.
			Builder.Append(base.Serialize());		Builder.Append('^');
			Builder.Append(myPendingAction.ToString());	Builder.Append('^');
			Builder.Append(myPendingBuildingInfos.ToString());	Builder.Append('^');
			Builder.Append(myTransitionTimerActive.ToString());		Builder.Append('^');
			Builder.Append(myTransitionTimerValue.ToString());
			
			return Builder.ToString();
		}

		protected override 	void	RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] substrings = s.Split('^');
			
			// Indices 2 to 5 match the order written in Serialize.
			myPendingAction = (Character.ActionType.CharacterAction)(int)TypeConverter.ConvertType(substrings[2], typeof(Character.ActionType.CharacterAction));
			myPendingBuildingInfos = (BuildingTypeID)(int)TypeConverter.ConvertType(substrings[3], typeof(BuildingTypeID));
			myTransitionTimerActive = (bool)TypeConverter.ConvertType(substrings[4], typeof(bool));
			myTransitionTimerValue = (float)TypeConverter.ConvertType(substrings[5], typeof(float));
		}
	}
	/// <summary>
	/// Standard data plus the egg freeze flags, used to carry them from the growth stage to the
	/// mature stage.
	/// </summary>
	public class EggTransitionData : StandardTransitionData
	{
		public		bool									myTimerFreezed				= false;
		public		bool									myTimerUnfreezedUntilMature	= false;

		public EggTransitionData()
		{
			myType			= TransitionDataType.Egg;
		}

		//Serialisation
		public override string	Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			
			Builder.Append(base.Serialize());		Builder.Append('^');
			Builder.Append(myTimerFreezed.ToString());	Builder.Append('^');
			Builder.Append(myTimerUnfreezedUntilMature.ToString());

			return Builder.ToString();
		}

		protected override 	void	RestoreValues(string s)
		{
			// Position is 2 + 2 = 4, and adding the base count again gives indices 6 and 7, the
			// two fields after the six written by the base classes:
			// type^from^action^building^active^value^freezed^unfreezed.
			int Position							= BASE_SERIALIZATION_FIELD_COUNT + StandardTransitionData.BASE_SERIALIZATION_FIELD_COUNT;

			base.RestoreValues(s);
			string[] substrings = s.Split('^');

			myTimerFreezed							= (bool)TypeConverter.ConvertType(substrings[BASE_SERIALIZATION_FIELD_COUNT + Position + 0], typeof(bool));
			myTimerUnfreezedUntilMature				= (bool)TypeConverter.ConvertType(substrings[BASE_SERIALIZATION_FIELD_COUNT + Position + 1], typeof(bool));
		}
	}
	/// <summary>
	/// Transition data for a main building, carrying a sprucing type and the character type being
	/// trained, both defaulting to their None and NotDefined values.
	/// </summary>
	public class MainBuildingTransitionData : TransitionData
	{
		public			SpruceType		mySprucingType = SpruceType.SpruceType_None;
		public			CharacterType	myTrainingCharacter	= CharacterType.CharacterType_NotDefined;

		public MainBuildingTransitionData()
		{
			myType			= TransitionDataType.MainBuilding;
		}
		
		//Serialisation
		public override string	Serialize()
		{
			StringBuilder Builder = new StringBuilder(256);
			
			// Fields 2 and 3 follow the base type and source fields and are read back at the same
			// indices.
			Builder.Append(base.Serialize());		Builder.Append('^');
			Builder.Append(mySprucingType.ToString());	Builder.Append('^');
			Builder.Append(myTrainingCharacter.ToString());
			
			return Builder.ToString();
		}
		
		protected override 	void	RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] substrings = s.Split('^');
			
			mySprucingType = (SpruceType)(int)TypeConverter.ConvertType(substrings[2], typeof(SpruceType));
			myTrainingCharacter = (CharacterType)(int)TypeConverter.ConvertType(substrings[3], typeof(CharacterType));
		}
	}
}
