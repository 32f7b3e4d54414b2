/*
 * Runs the timed main-building and trading building states: market and port trades, sprucing up
 * and character training. It also holds the state machine that builds these states and swaps them.
 * Each state starts a Timer on entry and reports progress as elapsed time over its duration. It
 * saves itself by appending '@'-separated fields after the base state's string. When the timer
 * passes the duration, UpdateState plays feedback and calls BuildingStateMachine.SwitchState,
 * which exits the current state, records where the transition came from, enters the new state and
 * refreshes the building menu. Trading states keep the trader sprite and looping audio on the
 * building's functionality component while they are active.
 */
using System;

using UnityEngine;
using UnityEngine.Serialization;

using Random = UnityEngine.Random;

public partial class Building : MonoBehaviour
{
    #region States'Trading

	public partial class MarketTradingState : BaseBuildingState
	{
		/// <summary>
		/// Elapsed trade time. It is saved as the third '@' field, so a reloaded trade resumes
		/// instead of starting over.
		/// </summary>
		private Timer mTradingTimer = new Timer();

		public MarketTradingState(Building Owner) : base(Owner)
		{
			mBuildingStateID = BuildingStateID.Trading_Market;
			mBuildingStateFamilyID = BuildingStateFamilyID.Trade;
		}

		/// <summary>
		/// Output is the base state's string, then '@', then the timer. RestoreValues reads the
		/// timer back from index 2, so the base part must split into exactly two fields.
		/// </summary>
		public override string Serialize()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder(256);
			builder.Append(base.Serialize());
			builder.Append('@');
			builder.Append(mTradingTimer.Serialize());

			return builder.ToString();
		}

		/// <summary>
		/// Splits the whole saved string again after the base has read its own fields. Index 2 is
		/// the timer field appended by Serialize. If the timer's own text held an '@', only its
		/// first piece would reach Deserialize.
		/// </summary>
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] split = s.Split( new char[]{'@'});

			mTradingTimer.Deserialize(split[2]);
		}

		/// <summary>
		/// Elapsed time over duration, clamped to 0..1. With a 60 s trade, 30 s gives 0.5 and 75 s
		/// gives 1.0. A zero duration, as when the building info is not a MarketBuildingInfo, gives
		/// 0 rather than dividing by zero.
		/// </summary>
		public override float GetProgress()
		{
			float progress;
			if (mTradeDuration != 0.0f)
				progress = Mathf.Clamp01(mTradingTimer.getTime() / mTradeDuration);
			else
				progress = 0.0f;
			
			return progress;
		}

		#region Mouse Events

		// NOTHING !

		#endregion

		#region States Machine

		public override void EnterState ()
		{
			// The base entry runs before the market functionality is looked up here, unlike the
			// port state, which sets up its trader before calling base.
			base.EnterState ();
			BaseFunctionnality.GetThisFunctionnality<TradingMarketFunctionnality>(mOwner.BuildingFunctionnality, out mMarketFunctionnality);

			// Trade parameter:
			if (mOwner.mBuildingInfo is MarketBuildingInfo)
				mTradeDuration = (mOwner.mBuildingInfo as MarketBuildingInfo).TimeToCollectInSeconds;

			// The trader sprite is created only if it is missing, so re-entering a trade reuses an
			// existing sprite. Later lines read TraderSprite directly, so they depend on
			// InstanciateTradeSprite filling it in.
			if (mMarketFunctionnality.TraderSprite == null)
			{
				mMarketFunctionnality.InstanciateTradeSprite(1.0f);
			}
			
			// The looping talk sound is stored on the functionality so UpdateState can fade it out
			// when the trade completes.
			mMarketFunctionnality.TraderAudio = AudioManager.PlayLoopingSFX( "070_trade_talk");
			mMarketFunctionnality.TraderSprite.PlayAnim( "talk_bottom", true);

			// The timer starts only if it is not already running, so a timer that is already
			// running, for example after RestoreValues, keeps its elapsed time.
			if (!mTradingTimer.IsTimerRunning())
				mTradingTimer.startTime();
		}

		/// <summary>
		/// Hands cleanup of the trader to StopTrade and drops the reference. Any code after a
		/// SwitchState call in this class must not use mMarketFunctionnality.
		/// </summary>
		public override void ExitState ()
		{
			base.ExitState ();

			// Destroyt trade sprite
			if (mMarketFunctionnality != null)
			{
				mMarketFunctionnality.StopTrade();
			}

			mMarketFunctionnality = null;
		}

		public override void UpdateState ()
		{
			// The timer advances only while this state is updated. Progress does not move while
			// the building is in another state.
			mTradingTimer.Update();

            // The talk animation is requested again every frame while the trade runs.
            mMarketFunctionnality.TraderSprite.PlayAnim( "talk_bottom", true);
           
			// Strict comparison: with a duration of 10 s, the trade ends on the first update where
			// elapsed time exceeds 10, not at exactly 10. A zero duration ends it on the first
			// update with any elapsed time.
			if ( mTradingTimer.getTime() > mTradeDuration)
			{
				// The audio is faded before SwitchState because the switch runs ExitState, which
				// sets mMarketFunctionnality to null.
				AudioManager.FadeOutAndDestroySFX( mMarketFunctionnality.TraderAudio, 0.1f);
				AudioManager.PlayOneShotSFX( "071_trade_completed");
				// Switching by family resolves to whichever idle state fits this building.
				BuildingStateMachine.SwitchState( BuildingStateFamilyID.Idle, mOwner, null);

				// Runs after the idle state has been entered, because SwitchState enters the new
				// state before it returns here.
				ObjectiveEventManager.Instance().OnEventMarketDeal();
			}
		}

		#endregion
	}

	public class PortTradingState : BaseBuildingState
	{
		/// <summary>
		/// Seconds read from PortBuildingInfo on entry. It stays 0 for any other building info, so
		/// progress stays 0 and the trade ends on the first timed update.
		/// </summary>
		private float mTradeDuration;
		/// <summary>
		/// Set in EnterState and cleared in ExitState, so it is valid only while this state is
		/// current.
		/// </summary>
		private TradingPortFunctionnality mPortFunctionnality;
		
		/// <summary>
		/// Elapsed trade time, saved as the third '@' field and resumed after a reload.
		/// </summary>
		private Timer mTradeTimer = new Timer();

		public PortTradingState(Building Owner) : base(Owner)
		{
			mBuildingStateID = BuildingStateID.Trading_Port;
			mBuildingStateFamilyID = BuildingStateFamilyID.Trade;
		}

		/// <summary>
		/// Same layout as the market state: the base string, then '@', then the timer, read back
		/// from index 2 by RestoreValues.
		/// </summary>
		public override string Serialize ()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder(256);
			builder.Append(base.Serialize());
			builder.Append('@');
			builder.Append(mTradeTimer.Serialize());
			
			return builder.ToString();
		}
		
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] split = s.Split( new char[]{'@'});
			
			mTradeTimer.Deserialize(split[2]);
		}

		/// <summary>
		/// Elapsed time over duration, clamped to 0..1, or 0 when no duration was found. For
		/// example, 45 s of a 90 s exchange gives 0.5.
		/// </summary>
		public override float GetProgress ()
		{
			float progress;
			if (mTradeDuration != 0.0f)
				progress = Mathf.Clamp01(mTradeTimer.getTime() / mTradeDuration);
			else
				progress = 0.0f;

			return progress;
		}

		#region Mouse Events

		// NOTHING !

		#endregion

		#region States Machine

		public override void EnterState ()
		{
			// The port functionality is fetched and its trader set up before base.EnterState. The
			// null check means a building without this component gets no sprite or looping audio.
			BaseFunctionnality.GetThisFunctionnality<TradingPortFunctionnality>(mOwner.BuildingFunctionnality, out mPortFunctionnality);
			if (mPortFunctionnality != null)
			{
				if (mPortFunctionnality.TraderSprite == null)
				{
					mPortFunctionnality.InstanciateTradeSprite(1.0f);
				}

				mPortFunctionnality.TraderSprite.PlayAnim( "talk_bottom", true);

				mPortFunctionnality.TraderAudio = AudioManager.PlayLoopingSFX( "070_trade_talk");
			}

			// The duration is read after the base entry. The timer is started last, so restored
			// elapsed time is kept if the timer is already running.
			base.EnterState ();

			// Trade parameter:
			if (mOwner.mBuildingInfo is PortBuildingInfo)
				mTradeDuration = (mOwner.mBuildingInfo as PortBuildingInfo).TimeToExchangeInSeconds;
			
			if (!mTradeTimer.IsTimerRunning())
				mTradeTimer.startTime();
		}

		/// <summary>
		/// Stops the trader through the functionality, then drops the reference. This runs during
		/// the SwitchState at the end of UpdateState.
		/// </summary>
		public override void ExitState ()
		{
			base.ExitState ();

			// Destroyt trade sprite
			if (mPortFunctionnality != null)
			{
                mPortFunctionnality.StopTrade(); 
			}

			mPortFunctionnality = null;
		}

		public override void UpdateState ()
		{
			mTradeTimer.Update();

			// Strict comparison as in the market state: the exchange completes on the first update
			// past the duration.
			if (mTradeTimer.getTime() > mTradeDuration)
			{
				// The audio is faded, the trade applied and the sprite fade set up while
				// mPortFunctionnality is still set. The SwitchState below clears it through
				// ExitState.
				AudioManager.FadeOutAndDestroySFX( mPortFunctionnality.TraderAudio, 0.1f);
				AudioManager.PlayOneShotSFX( "071_trade_completed");

                // Make the transaction
                mPortFunctionnality.ApplyTrade();

                // Play anim
                UnityTween FadeOutOnUnload = mPortFunctionnality.TraderSprite.GetGameObject().AddComponent<UnityTween>();
                // Adds a UnityTween to the trader sprite's GameObject holding one non-looping
                // entry. It fades the sprite's alpha to 0 over 0.5 s, linearly, with no delay.
                FadeOutOnUnload.spriteAlphas = new TweenSpriteAlphaObject[1];
                TweenSpriteAlphaObject FadeOut = new TweenSpriteAlphaObject(mPortFunctionnality.TraderSprite);
                FadeOut.delay = 0;
                FadeOut.ease = Ease.Linear;
                FadeOut.totalTime = 0.5f;
                FadeOut.tweenValue = 0;
                FadeOutOnUnload.spriteAlphas[0] = FadeOut;
                FadeOutOnUnload.loopArray = false;

                // Cleared before the switch to the wait-for-boat state, so that state starts with
                // the ship flag off.
                mPortFunctionnality.IsShipStarted = false;

                // New state
				BuildingStateMachine.SwitchState( BuildingStateID.WaitBoat_Port, mOwner, null);

				// Called after the wait-for-boat state has been entered.
				ObjectiveEventManager.Instance().OnEventPortDeal();
			}
		}
		#endregion
	}

	#endregion

	#region States Spruce Up, Training
	/// <summary>
	/// Times the main building's sprucing upgrade. Its cost is taken from the building info on
	/// entry and charged only when the timer completes, in SpruceUpFinished.
	/// </summary>
	public class SpruceUpState : BaseBuildingState
	{
		/// <summary>
		/// The set chosen through the transition data. It is saved as the third '@' field so a
		/// reload knows which upgrade to finish.
		/// </summary>
		private SpruceType mSprucingType;
		/// <summary>
		/// Seconds for the chosen set, read on entry. It stays 0 when the set is not recognised,
		/// which makes the first update finish the upgrade because the check is &gt;=.
		/// </summary>
		private float mSprucingDuration;
		
		private Timer mSprucingTimer = new Timer();
		
		/// <summary>
		/// Read-only from outside; the state changes it only through its own field.
		/// </summary>
		public SpruceType	SprucingUpCharacter
		{
			get {return mSprucingType;}
			private set {mSprucingType = value;}
		}
		
		public SpruceUpState(Building Owner) : base(Owner)
		{
			mBuildingStateID = BuildingStateID.SpruceUp;
		}
		
		/// <summary>
		/// Output is the base string, '@', the spruce type name, '@', the timer. RestoreValues
		/// reads these back from indices 2 and 3.
		/// </summary>
		public override string Serialize ()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder(256);
			builder.Append(base.Serialize());
			builder.Append('@');
			builder.Append(mSprucingType.ToString());
			builder.Append('@');
			builder.Append(mSprucingTimer.Serialize());
			
			return builder.ToString();
		}
		
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] split = s.Split( new char[]{'@'});
			
			// Converts the saved name back into the enum through TypeConverter, going through int
			// before the cast.
			mSprucingType = (SpruceType)((int)(TypeConverter.ConvertType( split[2], typeof(SpruceType))));
			mSprucingTimer.Deserialize(split[3]);
		}
		
		/// <summary>
		/// Elapsed time over duration, clamped to 0..1, or 0 when no duration is known.
		/// </summary>
		public override float GetProgress()
		{
			float progress;
			if (mSprucingDuration != 0.0f)
				progress = Mathf.Clamp01(mSprucingTimer.getTime() / mSprucingDuration);
			else
				progress = 0.0f;
			
			return progress;
		}

		#region Mouse Events
		
		/// <summary>
		/// Only Cancel is handled; every other action is ignored.
		/// </summary>
		public override void StartAction(BuildingAction BuildingAction)
		{
			if (BuildingAction == BuildingAction.Cancel)
			{
				// This class has no ExitState override, so a cancel never reaches SpruceUpFinished
				// and the payload set on entry is not applied here.
				mSprucingType= SpruceType.SpruceType_None;
				BuildingStateMachine.SwitchState( BuildingStateFamilyID.Idle, mOwner, null);
			}
		}

		#endregion

		#region States Machine

		/// <summary>
		/// The set, cost and duration come from MainBuildingTransitionData. When the transition
		/// data is of another type, the values already held are kept.
		/// </summary>
		public override void EnterState ()
		{
			// Determine infos
			if (mTransitionData is MainBuildingTransitionData)
			{
				MainBuildingTransitionData TransitionData = mTransitionData as MainBuildingTransitionData;
				mSprucingType = TransitionData.mySprucingType;
				
				// Set payload (price), training time
				if (mOwner.mBuildingInfo is MainBuildingBuildingInfo)
				{
					// FirstSet and SecondSet each get their own cost and duration. Any other value
					// only logs a warning, so no payload is assigned and the duration stays as it
					// was.
					switch (mSprucingType)
					{
						case SpruceType.SpruceType_SecondSet:
							mOwner.Payload = new ExpensePayload((mOwner.mBuildingInfo as MainBuildingBuildingInfo).SecondSetCost, 0, EggType.None);
							mSprucingDuration = (mOwner.mBuildingInfo as MainBuildingBuildingInfo).TimeToSpruceToSecondSet;
							break;
						case SpruceType.SpruceType_FirstSet:
							mOwner.Payload = new ExpensePayload((mOwner.mBuildingInfo as MainBuildingBuildingInfo).FirstSetCost, 0, EggType.None);
							mSprucingDuration = (mOwner.mBuildingInfo as MainBuildingBuildingInfo).TimeToSpruceToFirstSet;
							break;
						default:
							Debug.LogWarning("SpruceUpState: Undefined sprucing character: " + mSprucingType);
							break;
					}
				}
			}
			
			base.EnterState ();
			
			// The timer is started only if it is not running, so a resumed timer keeps its elapsed
			// time.
			if (!mSprucingTimer.IsTimerRunning())
				mSprucingTimer.startTime();
		}

		public override void UpdateState ()
		{
			mSprucingTimer.Update();
			
			// Inclusive comparison: at duration 20, an elapsed time of exactly 20 completes the
			// upgrade.
			if (mSprucingTimer.getTime() >= mSprucingDuration)
			{
				SpruceUpFinished();
			}
		}
		#endregion
		
		/// <summary>
		/// Applies the upgrade and its cost, shows feedback for the set reached, then returns the
		/// building to idle.
		/// </summary>
		private void SpruceUpFinished()
		{
			MainBuildingFunctionnality MBF = null;
			// The caravan check reads the main building found through BuildingManager, not
			// necessarily mOwner.
			BaseFunctionnality.GetThisFunctionnality<MainBuildingFunctionnality>(BuildingManager.GetMainBuilding().BuildingFunctionnality, out MBF);

			// Change values
			CharacterManager.Instance().SpruceAllCharacters( mSprucingType);

			// Apply payload
			mOwner.Payload.Apply();
			// The payload is cleared right after it is applied, so the cost is charged once.
			mOwner.Payload = null;

			// Set Mammoth ranch Achievement trigger
			AchievementManager.Instance.Get<SetTrigger<SpruceType>>("BothMounts").Set(mSprucingType);
			// Both set branches skip the building's visual transition when the main building is a
			// caravan. The trigger, sound and resource feedback still play.
			if (mSprucingType == SpruceType.SpruceType_SecondSet)
			{
				if (!MBF.IsCaravan ) 
					mOwner.StartTransition("mainbuilding_state3", 0.5f);

                // Send trigger
                ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.BuildingActionDone( mOwner));

				AudioManager.PlayOneShotSFX( "082_mount_2_completed");
				ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "icon_upgrade_trice_ostrish", string.Empty);
			}
			else if (mSprucingType == SpruceType.SpruceType_FirstSet)
			{
				if (!MBF.IsCaravan ) 
					mOwner.StartTransition("mainbuilding_state2", 0.5f);

                // Send trigger
                ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.BuildingActionDone( mOwner));
				
				AudioManager.PlayOneShotSFX( "075_mount_1_completed");
				ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "icon_upgrade_mamoth", string.Empty);
			}

			// Idle is entered before the metrics event, so the metric is recorded after the switch
			// has completed.
			BuildingStateMachine.SwitchState( BuildingStateFamilyID.Idle, mOwner, null);

			InGameMetrics.Instance().EventOnSpruceUp( mSprucingType);
		}
	}

	/// <summary>
	/// Times the hiring of a worker or priest at the main building. The cost and the reward are
	/// both handled in ExitState, which runs whenever this state is switched away from.
	/// </summary>
	public class TrainingState : BaseBuildingState
	{
        /// <summary>
        /// Set from the transition data on entry. NotDefined marks a cancel for ExitState.
        /// </summary>
        private CharacterType mTrainingCharacter;
		private float mTrainingDuration;
		
		private Timer mTrainingTimer = new Timer();
		
		public CharacterType TrainingCharacter
		{
			get {return mTrainingCharacter;}
			private set {mTrainingCharacter = value;}
		}
		
		/// <summary>
		/// Like SpruceUpState, only the state ID is set here; no family ID is assigned.
		/// </summary>
		public TrainingState(Building Owner) : base(Owner)
		{
			mBuildingStateID = BuildingStateID.Training;
		}
		
		/// <summary>
		/// Output is the base string, '@', the character type name, '@', the timer, matching
		/// indices 2 and 3 in RestoreValues.
		/// </summary>
		public override string Serialize ()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder(256);
			builder.Append(base.Serialize());
			builder.Append('@');
			builder.Append(mTrainingCharacter.ToString());
			builder.Append('@');
			builder.Append(mTrainingTimer.Serialize());
			
			return builder.ToString();
		}
		
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
			string[] split = s.Split( new char[]{'@'});
			
			// Rebuilds the enum from its saved name through TypeConverter and an int cast.
			mTrainingCharacter = (CharacterType)((int)(TypeConverter.ConvertType( split[2], typeof(CharacterType))));
			mTrainingTimer.Deserialize(split[3]);
		}
		
		/// <summary>
		/// Elapsed time over duration, clamped to 0..1, or 0 when the character type gave no
		/// duration.
		/// </summary>
		public override float GetProgress()
		{
			float progress;
			if (mTrainingDuration != 0.0f)
				progress = Mathf.Clamp01(mTrainingTimer.getTime() / mTrainingDuration);
			else
				progress = 0.0f;
			
			return progress;
		}

		#region Mouse Events
		
		public override void StartAction(BuildingAction BuildingAction)
		{
			if (BuildingAction == BuildingAction.Cancel)
			{
				// Cancel goes through SwitchState, which calls ExitState; setting the character
				// to NotDefined here keeps ExitState from applying the payload and keeps the
				// worker and priest branches from running.
				mTrainingCharacter = CharacterType.CharacterType_NotDefined;
				BuildingStateMachine.SwitchState( BuildingStateFamilyID.Idle, mOwner, null);
			}
		}

		#endregion

		#region States Machine

		/// <summary>
		/// Reads the character, cost and duration from MainBuildingTransitionData. Other transition
		/// data leaves the current values unchanged.
		/// </summary>
		public override void EnterState ()
		{
			// Determine infos
			if (mTransitionData is MainBuildingTransitionData)
			{
				MainBuildingTransitionData TransitionData = mTransitionData as MainBuildingTransitionData;
				mTrainingCharacter = TransitionData.myTrainingCharacter;
				
				// Set payload (price), training time
				if (mOwner.mBuildingInfo is MainBuildingBuildingInfo)
				{
					switch (mTrainingCharacter)
					{
						case CharacterType.CharacterType_Worker:
							mOwner.Payload = new ExpensePayload((mOwner.mBuildingInfo as MainBuildingBuildingInfo).HireWorkerCost, 0, EggType.None);
							mTrainingDuration = (mOwner.mBuildingInfo as MainBuildingBuildingInfo).HireWorkerTimeInSecond;
							break;
						case CharacterType.CharacterType_Priest:
							mOwner.Payload = new ExpensePayload((mOwner.mBuildingInfo as MainBuildingBuildingInfo).HirePriestCost, 0, EggType.None);
							mTrainingDuration = (mOwner.mBuildingInfo as MainBuildingBuildingInfo).HirePriestTimeInSecond;
							break;
						// An unexpected character only logs a warning, leaving the duration
						// unchanged. At 0 the first update ends training because the check is >=.
						default:
							Debug.LogWarning("SpruceUpState: Undefined trained character: " + mTrainingCharacter);
							break;
					}
				}
			}
			
			base.EnterState ();
			
			// The timer is started only if not running, so restored progress is kept.
			if (!mTrainingTimer.IsTimerRunning())
				mTrainingTimer.startTime();
		}
		
		/// <summary>
		/// Runs on completion and on cancel alike. The payload is applied only when a character is
		/// set, then always cleared.
		/// </summary>
		public override void ExitState ()
		{
			base.ExitState ();
			
			// Apply payload
			if (mTrainingCharacter != CharacterType.CharacterType_NotDefined)
				mOwner.Payload.Apply();
			mOwner.Payload = null;

			// The metrics event fires on every exit, including a cancel, where the character is
			// NotDefined.
			InGameMetrics.Instance().EventOnTrainingCharacter( mTrainingCharacter);
			// The feedback icon follows the current spruce set: none, first or second. Any other
			// value shows no icon but still plays the sound.
			if (mTrainingCharacter == CharacterType.CharacterType_Worker)
			{
				ResourceManager.Instance().ChangeTrainedBuilder( 1);
                ScenarioManager.SendTrigger( new ScenarioManager.ScenarioTrigger.BuildingActionDone(mOwner));

                // Set animation
                if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_None)
                {
                    ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "icon_count_man", "  + 1");
                }
                else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
                {
                    ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "icon_count_brown_mamoth", "  + 1");
                }
                else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet)
                {
                    ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "icon_count_trice", "  + 1");
                }
				AudioManager.PlayOneShotSFX( "007_worker_training_completed");
			}
			else if (mTrainingCharacter == CharacterType.CharacterType_Priest)
			{
				ResourceManager.Instance().ChangeTotalPriest( 1);
                // With the SpruceUpPriest flag off, the priest always shows the plain icon
                // whatever the spruce set.
                if (ConfigSwitcher.FeatureFlags.SpruceUpPriest)
                {
                    // Set animation based on sprucing type
                    if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_None)
                    {
                        ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "icon_count_woman", "  + 1");
                    }
                    else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
                    {
                        ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "icon_count_white_mamoth", "  + 1");
                    }
                    else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet)
                    {
                        ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "icon_count_ostrish", "  + 1");
                    }
                }
                else
                {
                    ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "icon_count_woman", "  + 1");
                }
				AudioManager.PlayOneShotSFX( "008_priest_training_complete");
			}
		}
		
		public override void UpdateState ()
		{
			mTrainingTimer.Update();
			
			// Completion just switches to idle; the reward is given by ExitState during that
			// switch.
			if (mTrainingTimer.getTime() >= mTrainingDuration)
			{
				BuildingStateMachine.SwitchState( BuildingStateFamilyID.Idle, mOwner, null);
			}
		}
		#endregion
	}
	#endregion
	#region BuildingStateMachine

	public partial class BuildingStateMachine
	{
		public BuildingStateMachine() {}

		/// <summary>
		/// Returns a new state object for each call, chosen from the ID. An ID with no case logs an
		/// error and returns null.
		/// </summary>
		public static BaseBuildingState CreateState(BuildingStateID ID, Building Owner)
		{
			switch(ID)
			{
			// Destroy
			case BuildingStateID.Destroy_Dealer: return (new DealerDestroyState(Owner));
			case BuildingStateID.Destroy_FireCamp: return (new FireCampDestroyState(Owner));
                
			// Trade states:
			case BuildingStateID.Trading_Market: return (new MarketTradingState(Owner));
			case BuildingStateID.Trading_Port: return (new PortTradingState(Owner));
                
			// Active port states
			case BuildingStateID.Activate_Port: return (new PortActivatingState(Owner));
                
			// Input state ID:
			case BuildingStateID.Idle_Bank: return (new BankIdleState(Owner));
			case BuildingStateID.Idle_DealerObstacle: return (new DealerObstacleIdleState(Owner));
			case BuildingStateID.Idle_FireCampObstacle: return (new FireCampIdleState(Owner));
			case BuildingStateID.Idle_BuildSite: return (new BuildingSiteIdleState(Owner));
			case BuildingStateID.Idle_Market: return (new MarketIdleState(Owner));
			case BuildingStateID.Idle_PortNotActivated: return (new PortNotActivatedIdleState(Owner));
			case BuildingStateID.Idle_Obstacle: return (new ObstacleIdleState(Owner));
			case BuildingStateID.Idle_CrocodileObstacle: return (new CrocrodileObstacleIdleState(Owner));
			case BuildingStateID.Idle_NomadObstacle: return (new NomadObstacleIdleState(Owner));
			case BuildingStateID.Idle_ObstacleRemoved: return (new ObstacleRemovedIdleState(Owner));
			case BuildingStateID.Idle_BridgeRepaired: return (new BridgeRepairedIdleState(Owner));
			case BuildingStateID.Idle_Default: return (new DefaultIdleState(Owner));
			case BuildingStateID.Idle_House: return (new HouseIdleState(Owner));
			case BuildingStateID.Idle_ThiefHideout: return (new ThiefHideoutIdleState(Owner));
			case BuildingStateID.Idle_EmbellishCivillization: return (new EmbellishCivillizationIdleState(Owner));
			case BuildingStateID.Idle_MainBuilding: return (new MainBuildingIdleState(Owner));
			case BuildingStateID.Idle_Beartrap: return (new BeartrapIdleState(Owner));
			case BuildingStateID.Idle_Treasure: return (new TreasureIdleState(Owner));
			case BuildingStateID.Idle_ObjectBuilding: return (new ObjectBuildingIdleState(Owner));
			case BuildingStateID.Idle_Quarry: return (new QuarryIdleState(Owner));
			case BuildingStateID.Idle_Eater: return (new EaterIdleState(Owner));
			case BuildingStateID.Idle_Egg_StartUp: return (new EggIdleStartUpState(Owner));
			case BuildingStateID.Idle_EmbellishTree: return (new EmbellishTreeIdleState(Owner));
                    
			case BuildingStateID.Wait_Egg_Growth: return (new EggWaitGrowthState(Owner));
			case BuildingStateID.Wait_Egg_Mature: return (new EggWaitMatureState(Owner));
			case BuildingStateID.Wait_Egg_Rotten: return (new EggWaitRottenState(Owner));
			case BuildingStateID.HarvestEgg: return (new EggHarvestState(Owner));

			// Input state construction
			case BuildingStateID.Construction_Default: return (new DefaultConstructionState(Owner));

			// Input state update
			case BuildingStateID.Upgrade_Default: return (new DefaultUpgradeState(Owner));
			case BuildingStateID.Upgrade_DigBeartrap: return (new DigBeartrapUpgradeState(Owner));
			case BuildingStateID.Upgrade_DigTreasure: return (new DigTreasureUpgradeState(Owner));
			case BuildingStateID.Upgrade_CollectObject_building: return (new CollectObjectBuildingUpgradeState(Owner));
			case BuildingStateID.DoAction_CivillizationEmbellish: return (new DoActionOnCivillizationEmbellishState(Owner));
			case BuildingStateID.DoAction_TreeEmbellish: return (new DoActionOnTreeEmbellishState(Owner));
                
			case BuildingStateID.Upgrade_Eater: return (new UpgradeEaterState(Owner));

			// Input state wait
			case BuildingStateID.Wait_Priest: return (new WaitPriestState(Owner));
			case BuildingStateID.Wait_HousePriest: return (new HouseWaitPriestState(Owner));
			case BuildingStateID.Wait_Worker: return (new WaitWorkerState(Owner));
			case BuildingStateID.Wait_Rent: return (new WaitRentState(Owner));
			case BuildingStateID.WaitBoat_Port: return (new PortWaitBoatState(Owner));
			case BuildingStateID.Wait_PortTradeAvailable: return (new PortWaitTradeAvailableState(Owner));
			case BuildingStateID.Wait_MarketTradeAvailable: return (new MarketWaitTradeAvailableState(Owner));
			case BuildingStateID.Wait_EmbellishCivillizationNeedsCare: return (new EmbellishCivillizationWaitNeedsCareState(Owner));
			case BuildingStateID.Wait_EmbellishCivillizationBroken: return (new EmbellishCivillizationWaitBrokenState(Owner));
			case BuildingStateID.Wait_EmbellishTreeGrowth: return (new EmbellishTreeWaitGrowthState(Owner));
			case BuildingStateID.Wait_EmbellishTreeMature: return (new EmbellishTreeWaitMatureState(Owner));
			case BuildingStateID.Wait_EmbellishTreeBlossom: return (new EmbellishTreeWaitBlossomState(Owner));
			case BuildingStateID.Wait_BeartrapHarvestAvailable: return (new BeartrapWaitHarvestAvailableState(Owner));
			case BuildingStateID.Wait_TreasureHarvestAvailable: return (new TreasureWaitHarvestAvailableState(Owner));
			case BuildingStateID.Wait_ObjectBuildingHarvestAvailable: return (new ObjectBuildingWaitHarvestAvailableState(Owner));

			// Input state collecting
			case BuildingStateID.Collect_Default: return (new DefaultCollectingState(Owner));
			case BuildingStateID.Collect_Bank: return (new BankCollecting(Owner));

			// Input state destroy
			case BuildingStateID.Destroy_Default: return (new DefaultDestroyState(Owner));
			case BuildingStateID.Destroy_EmbellishCivillization: return (new EmbellishCivillizationDestroyState(Owner));
			case BuildingStateID.Destroy_Obstacle: return (new ObstacleDestroyState(Owner));
			case BuildingStateID.Destroy_Croco: return (new CrocoDestroyState(Owner));
			case BuildingStateID.Destroy_Bridge: return (new BridgeDestroyState(Owner));
			case BuildingStateID.Destroy_Nomad: return (new NomadDestroyState(Owner));

			// Main building: Training
			case BuildingStateID.SpruceUp: return (new SpruceUpState(Owner));
			case BuildingStateID.Training: return (new TrainingState(Owner));
				
			// New harvest / collect animations
			case BuildingStateID.DigStone: return (new DigStone(Owner));

			// Chica State:
			case BuildingStateID.Burglary: return (new BurglaryState(Owner));

			// Treasure state
			case BuildingStateID.TreasureOpenedState: return (new TreasureOpenedState(Owner));

			// Object building state
			case BuildingStateID.ObjectBuilding_CollectedState: return (new ObjectBuildingCollectedState(Owner));

			default: Debug.LogError("No state exist for this BuildingSateID: " + ID); return null;
			}
		}

		/// <summary>
		/// Order matters: the new state is created before the old one exits. The old state's
		/// ExitState runs before the new state's EnterState, and the menu is refreshed last.
		/// </summary>
		public static void SwitchState(BuildingStateID ToStateID, Building Building, TransitionData TransitionData = null)
		{
			// Create new state
			BaseBuildingState NewState = CreateState( ToStateID, Building);

			// Set default
			if (TransitionData == null)
			{
				// Callers may pass null; a fresh TransitionData then carries the from-ID.
				TransitionData = new TransitionData();
			}

			// Exit State
			if (Building.CurrentState != null)
			{
				// Code in the old state that called SwitchState carries on running after this
				// method returns, with the new state already current.
				Building.CurrentState.ExitState();

				// A state flagged IrrelevantTransitionState passes on its own origin instead of
				// itself. If such a state came from Idle_Market, the next state records
				// Idle_Market as its origin.
				if (Building.CurrentState.IrrelevantTransitionState)
				{
					TransitionData.myTransitionFrom = Building.CurrentState.TransitionData.myTransitionFrom;
				}
				else
				{
					TransitionData.myTransitionFrom = Building.CurrentState.BuildingStateID;
				}
			}
			else
			{
				// The first state a building gets records None as its origin.
				TransitionData.myTransitionFrom = BuildingStateID.None;
			}

			// Set new state
			NewState.SetTransitionData(TransitionData);

			if (Building.myBuildingIsUnderDebug)
			{
				Debug.Log( "*** Switch State START ***");
				// Logged before CurrentState changes, so the "from" name is still the old state's.
				Debug.Log( "Building: " + Building.myBuildingName + "[" + Building.GetUniqueID() + "] switch state from " + Building.myCurrentStateName + " to " + ToStateID);
				Debug.Log( "***  Switch State END  ***");
			}

			// Change new state
			Building.CurrentState = NewState;

			// Enter new state
			Building.CurrentState.EnterState();
			
			Building.UpdateMenuInfo();
		}
		
		/// <summary>
		/// Same sequence as the ID overload, but the target ID is first resolved from the family
		/// and the building's type.
		/// </summary>
		public static void SwitchState(BuildingStateFamilyID ToFamily, Building Building, TransitionData TransitionData = null)
		{
			// Get state enum for given from, with father's class knowledge
			BuildingStateID NewStateEnum = GetStateEnumForFamily( Building, ToFamily);

			// Create new state, with child's class knowledge
			BaseBuildingState NewState = CreateState( NewStateEnum, Building);

			// Set default
			if (TransitionData == null)
			{
				TransitionData = new TransitionData();
			}
			
			// Exit State
			if (Building.CurrentState != null)
			{
				Building.CurrentState.ExitState();

				if (Building.CurrentState.IrrelevantTransitionState)
				{
					TransitionData.myTransitionFrom = Building.CurrentState.TransitionData.myTransitionFrom;
				}
				else
				{
					TransitionData.myTransitionFrom = Building.CurrentState.BuildingStateID;
				}
			}
			else
			{
				TransitionData.myTransitionFrom = BuildingStateID.None;
			}
			
			// Set new state
			NewState.SetTransitionData(TransitionData);

			if (Building.myBuildingIsUnderDebug)
			{
				Debug.Log( "*** Switch State START ***");
				Debug.Log( "Building: " + Building.myBuildingName + "[" + Building.GetUniqueID() + "] switch state from " + Building.myCurrentStateName + " to " + NewStateEnum);
				Debug.Log( "***  Switch State END  ***");
			}
			
			// Change new state
			Building.CurrentState = NewState;
			
			// Enter new state
			Building.CurrentState.EnterState();
			
			Building.UpdateMenuInfo();
		}

		/// <summary>
		/// Maps a family to a concrete state ID for this building. Families without a case log an
		/// error and return None, which CreateState in turn rejects with its own error and a null.
		/// </summary>
		private static BuildingStateID GetStateEnumForFamily(Building Building, BuildingStateFamilyID Family)
		{
			switch (Family)
			{
				case BuildingStateFamilyID.Trade:				return GetStateEnumForTradeState( Building);
				case BuildingStateFamilyID.Idle:				return GetStateEnumForIdleFamily( Building);
				case BuildingStateFamilyID.Construction:		return GetStateEnumForConstructionState( Building);
				case BuildingStateFamilyID.Destroy:				return GetStateEnumForDestroyState( Building);
				case BuildingStateFamilyID.Upgrade:				return GetStateEnumForUpgradeState( Building);
				case BuildingStateFamilyID.Collect:				return GetStateEnumForCollectingState( Building);
				default:
					Debug.LogError("Building state family [" + Family + "] with this kind of building [" + Building.mBuildingInfo.buildingType + "] not implemented!");
					return BuildingStateID.None;
			}
		}

		/// <summary>
		/// Port buildings trade through the port state. Every other building type falls back to the
		/// market trading state.
		/// </summary>
		private static BuildingStateID GetStateEnumForTradeState(Building Building)
		{	
			switch(Building.GetBuildingInfo().buildingTypeID)
			{
			case BuildingTypeID.Port:				return BuildingStateID.Trading_Port;
				default:								return BuildingStateID.Trading_Market;
			}
		}
	}
	#endregion
}
