/*
 * Nested Building state classes for the waiting phases of a building's life: embellishment wear,
 * tree growth stages, market and port trade countdowns, harvestable objects and a generic
 * wait-for-priest state. Each timed state keeps a Timer and compares it against a duration read
 * from mOwner.mBuildingInfo in EnterState. When the threshold is crossed, UpdateState calls
 * BuildingStateMachine.SwitchState. Character actions become a StandardTransitionData carrying the
 * pending action and often the elapsed time, and control passes to Wait_Worker or Wait_Priest.
 * States receiving data with myTransitionTimerActive set call forceTime, so progress survives a
 * round trip. Serialization appends the timer after an '@' separator to the base state's string.
 */
using System;
using UnityEngine;
using System.Text;
using System.Linq;

public partial class Building : MonoBehaviour
{
	
	/// <summary>
	/// Keeps all WaitPriestState behaviour and only replaces the state ID with Wait_HousePriest.
	/// </summary>
	public class HouseWaitPriestState : WaitPriestState
	{	
		public HouseWaitPriestState (Building Owner) : base (Owner)
		{
			mBuildingStateID = BuildingStateID.Wait_HousePriest;
		}
	}
	
	/// <summary>
	/// Counts how long an embellishment stays in need of care. Once the elapsed time reaches
	/// MalfunctionnalDurationInSecond from the building info, it moves to the broken state. A
	/// demolish or care action hands control to Wait_Worker instead.
	/// </summary>
	public class EmbellishCivillizationWaitNeedsCareState : BaseBuildingState
	{		
		/// <summary>
		/// Threshold in seconds, loaded on each EnterState; it stays 0 until the state has been
		/// entered.
		/// </summary>
		private float mGettingWorseDuration         = 0f;
		/// <summary>
		/// Cached in EnterState; it stays null when the building has no embellish functionality,
		/// and sprite refreshes in UpdateState are then skipped.
		/// </summary>
		private EmbellishBaseFunctionnality mEmbellishFunctionnality;
		private Timer mGettingWorseTimer            = new Timer();
		
		public EmbellishCivillizationWaitNeedsCareState (Building Owner) : base (Owner)
		{
			mBuildingStateID = BuildingStateID.Wait_EmbellishCivillizationNeedsCare;
		}
		
		#region serialization
		/// <summary>
		/// The saved form is the base string, then '@', then the timer's own serialized text; every
		/// timed state in this file uses the same layout.
		/// </summary>
		public override string Serialize ()
		{
			StringBuilder sb = new StringBuilder (256);
			sb.Append (base.Serialize ());
			sb.Append ('@');
			sb.Append (mGettingWorseTimer.Serialize ());
			return sb.ToString ();
		}
		
		protected override void RestoreValues (string s)
		{
			base.RestoreValues (s);
			string[] strs = s.Split ('@');
			// Reads the third '@'-separated field, so this relies on the base part splitting into
			// exactly two fields and the timer text containing no '@'.
			mGettingWorseTimer.Deserialize (strs [2]);
		}
		#endregion
		
		
		/// <summary>
		/// Only Demolish and DoActionOnEmbellish leave this state; any other action is ignored and
		/// the wear timer keeps running.
		/// </summary>
		public override void SetCharacterActionOnBuilding (Character.ActionType.CharacterAction Action)
		{
			switch (Action) {
			case Character.ActionType.CharacterAction.Demolish:
				StandardTransitionData lTransitionData = new StandardTransitionData ();
				lTransitionData.myPendingAction = Action;
				lTransitionData.myPendingBuildingInfos = BuildingTypeID.Embelish_Site;
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_Worker, mOwner, lTransitionData);
				break;
			case Character.ActionType.CharacterAction.DoActionOnEmbellish:
				StandardTransitionData lTransitionData2 = new StandardTransitionData ();
				lTransitionData2.myPendingAction = Action;
				// Hands the elapsed wear time to Wait_Worker, but unlike the tree and trade states
				// it does not set myTransitionTimerActive.
				lTransitionData2.myTransitionTimerValue = mGettingWorseTimer.getTime ();
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_Worker, mOwner, lTransitionData2);
				break;
			}
		}
		
		public override void EnterState ()
		{
			base.EnterState ();
			// Requires the building info to be a CivilizationEmbellishInfo; the threshold is
			// re-read on every entry.
			mGettingWorseDuration = (mOwner.mBuildingInfo as CivilizationEmbellishInfo).MalfunctionnalDurationInSecond;						
			AudioManager.PlayOneShotSFX ("064_embellish_malfunction");
			//Sprite
			if (Building.BaseFunctionnality.GetThisFunctionnality<EmbellishBaseFunctionnality> (mOwner.BuildingFunctionnality, out mEmbellishFunctionnality)) {
				mEmbellishFunctionnality.InitSpritesCorrespondingWithState (mBuildingStateID);		
			}
			
			// Every embellishment state in this file recomputes the joy total on entry, after its
			// sprites are set.
			ResourceManager.Instance().UpdateJoyAmount();
		}
		
		public override void ExitState ()
		{
			// Plays on every exit, including a switch to Wait_Worker for care or demolition, not
			// only on the move to the broken state.
			AudioManager.PlayOneShotSFX ("065_embellish_break");
			base.ExitState ();
		}
		
		public override void UpdateState ()
		{
			// The timer starts on the first update rather than in EnterState, and only if it is
			// not already running, so a running timer is never restarted here.
			if (!mGettingWorseTimer.IsTimerRunning ()) {
				mGettingWorseTimer.startTime ();
			}
			mGettingWorseTimer.Update ();
			//Sprite
			if (mEmbellishFunctionnality != null) {
				mEmbellishFunctionnality.UpdateSpritesCorrespondingWithState ();		
			}
			
			// The test uses >=, so a duration of 0 sends the building to the broken state on its
			// first update.
			if (mGettingWorseTimer.getTime () >= mGettingWorseDuration) {
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_EmbellishCivillizationBroken, mOwner);
			}
		}
	}
	
	public partial class EmbellishCivillizationWaitBrokenState : BaseBuildingState
	{		
		/// <summary>
		/// Accepts the same two actions as the needs-care state but has no timer of its own.
		/// </summary>
		public override void SetCharacterActionOnBuilding (Character.ActionType.CharacterAction Action)
		{
			switch (Action) {
			case Character.ActionType.CharacterAction.Demolish:
				StandardTransitionData lTransitionData = new StandardTransitionData ();
				lTransitionData.myPendingAction = Action;
				lTransitionData.myPendingBuildingInfos = BuildingTypeID.Embelish_Site;
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_Worker, mOwner, lTransitionData);
				break;
			case Character.ActionType.CharacterAction.DoActionOnEmbellish:
				StandardTransitionData lTransitionData2 = new StandardTransitionData ();
				lTransitionData2.myPendingAction = Action;
				// Where the needs-care state passes its elapsed seconds, a broken embellishment
				// passes Mathf.Infinity as the timer value.
				lTransitionData2.myTransitionTimerValue = Mathf.Infinity;
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_Worker, mOwner, lTransitionData2);
				break;
			}
		}
		
		public override void EnterState ()
		{
			base.EnterState ();
			//Sprite
			
			if (Building.BaseFunctionnality.GetThisFunctionnality<EmbellishBaseFunctionnality> (mOwner.BuildingFunctionnality, out mEmbellishFunctionnality)) {
				mEmbellishFunctionnality.InitSpritesCorrespondingWithState (mBuildingStateID);		
			}
			
			ResourceManager.Instance().UpdateJoyAmount();
		}
		
		public override void UpdateState ()
		{
			//Sprite
			if (mEmbellishFunctionnality != null) {					
				// Sprites are refreshed before the base update runs.
				mEmbellishFunctionnality.UpdateSpritesCorrespondingWithState ();		
			}
			
			base.UpdateState ();
		}
		
		public override void ExitState ()
		{
			base.ExitState ();
		}
	}
	
	/// <summary>
	/// First of three timed tree stages: growth, then mature, then blossom. Each lasts a third of
	/// TimeBetweenCollectionInSeconds, so 90 s gives 30 s per stage. The blossom stage ends in the
	/// Idle family.
	/// </summary>
	public class EmbellishTreeWaitGrowthState : BaseBuildingState
	{		
		private float mGrowthDuration = 0f;
		private Timer mGrowthTimer    = new Timer();
		public EmbellishTreeWaitGrowthState (Building Owner) : base (Owner)
		{
			mBuildingStateID = BuildingStateID.Wait_EmbellishTreeGrowth;
		}
		
		#region serialization
		public override string Serialize ()
		{
			StringBuilder sb = new StringBuilder (256);
			sb.Append (base.Serialize ());
			sb.Append ('@');
			sb.Append (mGrowthTimer.Serialize ());
			return sb.ToString ();
		}
		
		protected override void RestoreValues (string s)
		{
			base.RestoreValues (s);
			string[] strs = s.Split ('@');
			mGrowthTimer.Deserialize (strs [2]);
		}
		#endregion

		
		/// <summary>
		/// Returns the unclamped elapsed fraction of the stage; for example, 12 s of a 30 s stage
		/// gives 0.4.
		/// </summary>
		public override float GetRentProgress ()
		{
			return (mGrowthTimer.getTime () / mGrowthDuration);	
		}
		#region Interractions	
		
		public override void SetCharacterActionOnBuilding (Character.ActionType.CharacterAction Action)
		{
			switch (Action) {
			case Character.ActionType.CharacterAction.Demolish:
				StandardTransitionData lTransitionData = new StandardTransitionData ();
				lTransitionData.myPendingAction = Action;
				// The active flag plus the elapsed time let a receiving state resume the timer
				// through forceTime, as EnterState below does.
				lTransitionData.myTransitionTimerActive = true;
				lTransitionData.myTransitionTimerValue = mGrowthTimer.getTime ();
				lTransitionData.myPendingBuildingInfos = BuildingTypeID.Embelish_Site;
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_Worker, mOwner, lTransitionData);
				break;
			}
		}
		
		#endregion

		
		public override void EnterState ()
		{
			base.EnterState ();
			// Restores the carried time only when the data is a StandardTransitionData with the
			// flag set; otherwise the timer is left as it is.
			if (this.mTransitionData is StandardTransitionData) {
				StandardTransitionData s = this.mTransitionData as StandardTransitionData;
				if (s.myTransitionTimerActive) {
					mGrowthTimer.forceTime (s.myTransitionTimerValue);
				}
			}
			
			// Sprite
			EmbellishBaseFunctionnality lEmbellishFunctionnality = null;
			if (Building.BaseFunctionnality.GetThisFunctionnality<EmbellishBaseFunctionnality> (mOwner.BuildingFunctionnality, out lEmbellishFunctionnality)) {
				lEmbellishFunctionnality.InitSpritesCorrespondingWithState (mBuildingStateID);				
			}
					
			// Resetting to the unboosted third on each entry re-arms the one-time bonus check in
			// UpdateState.
			mGrowthDuration = mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds / 3f;
			
			ResourceManager.Instance().UpdateJoyAmount();
		}
		
		public override void UpdateState ()
		{
			if (!mGrowthTimer.IsTimerRunning()) {
				mGrowthTimer.startTime();
			}
			
			// Bonus check
			if (mGrowthDuration == mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds / 3f
			    && ConsumablesManager.Instance().IsBonusActive(ConsumablesManager.BonusType.GrowthBoost))
			{
				mGrowthDuration /= ConsumablesManager.Instance().GetBonusFactor(ConsumablesManager.BonusType.GrowthBoost);
			}
			
			mGrowthTimer.Update ();
			// This uses a strict > comparison, unlike the >= of the needs-care and trade states.
			if (mGrowthTimer.getTime () > mGrowthDuration) {
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_EmbellishTreeMature, mOwner);
			}			
		}		
		
	}
	
	/// <summary>
	/// Second tree stage, with the same timer, bonus and demolish handling as the growth stage;
	/// when its third of the collection time elapses, it advances to the blossom stage.
	/// </summary>
	public class EmbellishTreeWaitMatureState : BaseBuildingState
	{		
		private float mMatureDuration = 0f;
		private Timer mMatureTimer    = new Timer();
		public EmbellishTreeWaitMatureState (Building Owner) : base (Owner)
		{
			mBuildingStateID = BuildingStateID.Wait_EmbellishTreeMature;
		}

		#region serialization
		public override string Serialize ()
		{
			StringBuilder sb = new StringBuilder (256);
			sb.Append (base.Serialize ());
			sb.Append ('@');
			sb.Append (mMatureTimer.Serialize ());
			return sb.ToString ();
		}
		
		protected override void RestoreValues (string s)
		{
			base.RestoreValues (s);
			string[] strs = s.Split ('@');
			mMatureTimer.Deserialize (strs [2]);
		}
		#endregion

		public override float GetRentProgress ()
		{
			return (mMatureTimer.getTime () / mMatureDuration);
		}
		#region Interractions
		
		public override void SetCharacterActionOnBuilding (Character.ActionType.CharacterAction Action)
		{
			switch (Action) {
			case Character.ActionType.CharacterAction.Demolish:
				StandardTransitionData lTransitionData = new StandardTransitionData ();
				lTransitionData.myPendingAction = Action;
				lTransitionData.myTransitionTimerActive = true;
				// Carries the elapsed mature time with the active flag set, as the growth stage
				// does with its own timer.
				lTransitionData.myTransitionTimerValue = mMatureTimer.getTime ();
				lTransitionData.myPendingBuildingInfos = BuildingTypeID.Embelish_Site;
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_Worker, mOwner, lTransitionData);
				break;
			}
		}
		#endregion
		
		public override void EnterState ()
		{
			base.EnterState ();
			if (this.mTransitionData is StandardTransitionData) {
				StandardTransitionData s = this.mTransitionData as StandardTransitionData;
				if (s.myTransitionTimerActive) {
					mMatureTimer.forceTime (s.myTransitionTimerValue);
				}
			}
			// Sprite
			EmbellishBaseFunctionnality lEmbellishFunctionnality = null;			
			if (Building.BaseFunctionnality.GetThisFunctionnality<EmbellishBaseFunctionnality> (mOwner.BuildingFunctionnality, out lEmbellishFunctionnality)) {
				lEmbellishFunctionnality.InitSpritesCorrespondingWithState (mBuildingStateID);
				
			}
			// Each stage reads the same third, so the stages are equal in length unless the growth
			// boost is active during one of them.
			mMatureDuration = mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds / 3f;
			
			ResourceManager.Instance().UpdateJoyAmount();
		}
		
		public override void UpdateState ()
		{
			if (!mMatureTimer.IsTimerRunning()) {
				mMatureTimer.startTime();
			}
			
			// Bonus check
			if (mMatureDuration == mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds / 3f
			    && ConsumablesManager.Instance().IsBonusActive(ConsumablesManager.BonusType.GrowthBoost))
			{
				mMatureDuration /= ConsumablesManager.Instance().GetBonusFactor(ConsumablesManager.BonusType.GrowthBoost);
			}
			
			mMatureTimer.Update ();
			if (mMatureTimer.getTime () > mMatureDuration) {
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_EmbellishTreeBlossom, mOwner);
			}			
		}
	}
	
	/// <summary>
	/// Final tree stage; once its third of the collection time passes, the building goes back to
	/// the Idle state family.
	/// </summary>
	public class EmbellishTreeWaitBlossomState : BaseBuildingState
	{		
		private float mBlossomDuration = 0f;
		private Timer mBlossomTimer    = new Timer();
		
		public EmbellishTreeWaitBlossomState (Building Owner) : base (Owner)
		{
			mBuildingStateID = BuildingStateID.Wait_EmbellishTreeBlossom;
		}

		#region serialization
		public override string Serialize ()
		{
			StringBuilder sb = new StringBuilder (256);
			sb.Append (base.Serialize ());
			sb.Append ('@');
			sb.Append (mBlossomTimer.Serialize ());
			return sb.ToString ();
		}
		
		protected override void RestoreValues (string s)
		{
			base.RestoreValues (s);
			string[] strs = s.Split ('@');
			mBlossomTimer.Deserialize (strs [2]);
		}
		#endregion


		public override float GetRentProgress ()
		{
			return (mBlossomTimer.getTime () / mBlossomDuration);
		}
		#region Interractions
		
		public override void SetCharacterActionOnBuilding (Character.ActionType.CharacterAction Action)
		{
			switch (Action) {
			case Character.ActionType.CharacterAction.Demolish:
				StandardTransitionData lTransitionData = new StandardTransitionData ();
				lTransitionData.myPendingAction = Action;
				lTransitionData.myTransitionTimerActive = true;
				// The elapsed blossom time goes to Wait_Worker with the flag set, so it can be
				// restored through forceTime.
				lTransitionData.myTransitionTimerValue = mBlossomTimer.getTime ();
				lTransitionData.myPendingBuildingInfos = BuildingTypeID.Embelish_Site;
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_Worker, mOwner, lTransitionData);
				break;
			}
		}
		#endregion

		
		public override void EnterState ()
		{
			base.EnterState ();
			if (this.mTransitionData is StandardTransitionData) {
				StandardTransitionData s = this.mTransitionData as StandardTransitionData;
				if (s.myTransitionTimerActive) {
					mBlossomTimer.forceTime (s.myTransitionTimerValue);
				}
			}
			// Sprite
			EmbellishBaseFunctionnality lEmbellishFunctionnality = null;
			if (Building.BaseFunctionnality.GetThisFunctionnality<EmbellishBaseFunctionnality> (mOwner.BuildingFunctionnality, out lEmbellishFunctionnality)) {
				lEmbellishFunctionnality.InitSpritesCorrespondingWithState (mBuildingStateID);				
			}
			
			mBlossomDuration = mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds / 3f;
			
			ResourceManager.Instance().UpdateJoyAmount();
			
		
		}
		
		public override void UpdateState ()
		{
			if (!mBlossomTimer.IsTimerRunning()) {
				mBlossomTimer.startTime();
			}
			
			// Bonus check
			if (mBlossomDuration == mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds / 3f
			    && ConsumablesManager.Instance().IsBonusActive(ConsumablesManager.BonusType.GrowthBoost))
			{
				mBlossomDuration /= ConsumablesManager.Instance().GetBonusFactor(ConsumablesManager.BonusType.GrowthBoost);
			}
			mBlossomTimer.Update ();
			if (mBlossomTimer.getTime () > mBlossomDuration) {
				// The switch targets a state family, not a single state ID, and the blossom sound
				// plays right after the switch request.
				BuildingStateMachine.SwitchState (BuildingStateFamilyID.Idle, mOwner);
				AudioManager.PlayOneShotSFX ("049_arbre_blossom");
			}
		}
	}
	
	
	/// <summary>
	/// Counts up to the market's TimeBeforeDeal, then marks a trade available, refreshes its value
	/// and re-enters itself. Priest trade actions move to Wait_Priest and carry the elapsed time,
	/// so WaitPriestState can show progress and a Cancel can resume the countdown.
	/// </summary>
	public class MarketWaitTradeAvailableState : BaseBuildingState
	{
		private float mTradeAvailableDuration = 0f;
		private Timer mTradeAvailableTimer    = new Timer();
		
		/// <summary>
		/// Fetched on each entry; it may stay null if the building lacks a trading market
		/// functionality.
		/// </summary>
		TradingMarketFunctionnality mMarketFunctionnality = null;
		
		public MarketWaitTradeAvailableState (Building Owner) : base (Owner)
		{
			mBuildingStateID = BuildingStateID.Wait_MarketTradeAvailable;
		}
		
		#region serialization
		public override string Serialize ()
		{
			StringBuilder sb = new StringBuilder (256);
			sb.Append (base.Serialize ());
			sb.Append ('@');
			sb.Append (mTradeAvailableTimer.Serialize ());
			return sb.ToString ();
		}
		
		protected override void RestoreValues (string s)
		{
			base.RestoreValues (s);
			string[] strs = s.Split ('@');
			mTradeAvailableTimer.Deserialize (strs [2]);
		}
		#endregion
		
		public override float GetTradeAvailableProgress ()
		{
			// The guard avoids dividing by a zero duration; clamping turns an overrun, such as 50
			// s over a 40 s deal time, into 1.
			if (mTradeAvailableDuration != 0f) {
				return Mathf.Clamp01 (mTradeAvailableTimer.getTime () / mTradeAvailableDuration);	
			} 
			return 0f;
		}
		
		public override void SetCharacterActionOnBuilding (Character.ActionType.CharacterAction Action)
		{
			switch (Action) {
			// All three priest trade levels take one path; the level itself travels to Wait_Priest
			// as myPendingAction.
			case Character.ActionType.CharacterAction.PriestTrade_Level1:
			case Character.ActionType.CharacterAction.PriestTrade_Level2:
			case Character.ActionType.CharacterAction.PriestTrade_Level3:
				StandardTransitionData lTransitionData = new StandardTransitionData ();
				lTransitionData.myTransitionTimerActive = true;
				lTransitionData.myTransitionTimerValue = mTradeAvailableTimer.getTime ();
				lTransitionData.myPendingAction = Action;
			
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_Priest, mOwner, lTransitionData);
				break;
			case Character.ActionType.CharacterAction.Demolish:
				StandardTransitionData lTransitionData2 = new StandardTransitionData ();
				lTransitionData2.myPendingAction = Action;
				lTransitionData2.myTransitionTimerActive = true;
				lTransitionData2.myTransitionTimerValue = mTradeAvailableTimer.getTime ();
				// Demolishing a market requests BuildSite as the pending building type, where the
				// embellishments request Embelish_Site.
				lTransitionData2.myPendingBuildingInfos = BuildingTypeID.BuildSite;
			
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_Worker, mOwner, lTransitionData2);
				break;
			}
		}		
		
		public override void EnterState ()
		{
			base.EnterState ();
			// The duration stays 0 unless the functionality is found and the info is a
			// MarketBuildingInfo; with 0, the >= test in UpdateState passes on the first update.
			BaseFunctionnality.GetThisFunctionnality<TradingMarketFunctionnality> (mOwner.BuildingFunctionnality, out mMarketFunctionnality);
			if (mMarketFunctionnality != null) {
				if (mMarketFunctionnality.TraderSprite == null) {
					mMarketFunctionnality.InstanciateTradeSprite ();
				}
			
				if (mOwner.mBuildingInfo is MarketBuildingInfo) {
					mTradeAvailableDuration = (mOwner.mBuildingInfo as MarketBuildingInfo).TimeBeforeDeal;
				}
			}
			// startTime runs before forceTime, so a carried value overrides the fresh start; for
			// example, returning from Wait_Priest with 45 s resumes the countdown at 45 s.
			if (!mTradeAvailableTimer.IsTimerRunning()) {
				mTradeAvailableTimer.startTime();
			}
			if (this.mTransitionData is StandardTransitionData) {
				StandardTransitionData s = this.mTransitionData as StandardTransitionData;
				if (s.myTransitionTimerActive) {
					mTradeAvailableTimer.forceTime (s.myTransitionTimerValue);
				}
			}
		}
		
		public override void UpdateState ()
		{
			mTradeAvailableTimer.Update ();
			if (mTradeAvailableTimer.getTime () >= mTradeAvailableDuration) {
				
				if (mMarketFunctionnality != null) {
					mMarketFunctionnality.TradeAvailable ();	
					mMarketFunctionnality.UpdateTradeValue ();
				}
			
				// Re-enters its own state ID with null transition data, so EnterState skips the
				// forceTime branch on that entry.
				BuildingStateMachine.SwitchState (mBuildingStateID, mOwner, null);
			}
		}
	}
	
	/// <summary>
	/// Port countdown to the next offer. Part-way through it launches the ship, so the ship is
	/// under way before the offer time; at the full time it renews the port trade and re-enters
	/// itself. An Exchange_Port action moves to Wait_Priest carrying the elapsed time.
	/// </summary>
	public class PortWaitTradeAvailableState : BaseBuildingState
	{		
		/// <summary>
		/// Elapsed time at which StartShip is triggered.
		/// </summary>
		private float mBoatDepartureDuration   = 0f;
		private float mTradeAvailableDuration  = 0f;
		private Timer mTradeAvailableTimer     = new Timer();
		
		TradingPortFunctionnality mPortFunctionnality = null;
		
		public PortWaitTradeAvailableState (Building Owner) : base (Owner)
		{
			mBuildingStateID = Building.BuildingStateID.Wait_PortTradeAvailable;
		}
		
		#region serialization		
		public override string Serialize ()
		{
			StringBuilder sb = new StringBuilder (256);
			sb.Append (base.Serialize ());
			sb.Append ('@');
			sb.Append (mTradeAvailableTimer.Serialize ());
			return sb.ToString ();
		}
		
		protected override void RestoreValues (string s)
		{
			base.RestoreValues (s);
			string[] strs = s.Split ('@');
			mTradeAvailableTimer.Deserialize (strs [2]);
		}
		#endregion

		public override float GetTradeAvailableProgress ()
		{
			if (mTradeAvailableDuration != 0f) {
				return Mathf.Clamp01 (mTradeAvailableTimer.getTime () / mTradeAvailableDuration);	
			} 
			return 0f;
		}
		
		
		public override void SetCharacterActionOnBuilding (Character.ActionType.CharacterAction Action)
		{
			switch (Action) {
			case Character.ActionType.CharacterAction.Exchange_Port:                                
				StandardTransitionData lTransitionData = new StandardTransitionData ();
				lTransitionData.myTransitionTimerActive = true;
				lTransitionData.myTransitionTimerValue = mTradeAvailableTimer.getTime ();
				lTransitionData.myPendingAction = Action;
			
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_Priest, mOwner, lTransitionData);
				break;
			}
		}
		
		public override void EnterState ()
		{
			base.EnterState ();
			BaseFunctionnality.GetThisFunctionnality<TradingPortFunctionnality> (mOwner.BuildingFunctionnality, out mPortFunctionnality);
			if (mPortFunctionnality != null) {
				if (mPortFunctionnality.TraderSprite == null) {
					mPortFunctionnality.InstanciateTradeSprite ();		
				}
				if (mOwner.mBuildingInfo is PortBuildingInfo) {
					mTradeAvailableDuration = (mOwner.mBuildingInfo as PortBuildingInfo).TimeBetweenOffersInSeconds;
					// The ship starts TIME_FOR_SHIP_TO_ARRIVE seconds before the offer. With 120 s
					// between offers and an arrival time of 20 s, the ship starts at 100 s and the
					// trade renews at 120 s.
					mBoatDepartureDuration = (mOwner.mBuildingInfo as PortBuildingInfo).TimeBetweenOffersInSeconds - TradingPortFunctionnality.TIME_FOR_SHIP_TO_ARRIVE;
				}
			}
			if (!mTradeAvailableTimer.IsTimerRunning()) {
				mTradeAvailableTimer.startTime();
			}
			
			
			if (this.mTransitionData is StandardTransitionData) {
				StandardTransitionData s = this.mTransitionData as StandardTransitionData;
				if (s.myTransitionTimerActive) {
					mTradeAvailableTimer.forceTime (s.myTransitionTimerValue);
				}
			}
			
		}
		
		public override void ExitState ()
		{
			base.ExitState ();
			
			// The cached reference is dropped on exit; EnterState fetches it again on the next
			// entry.
			mPortFunctionnality = null;
		}
		
		public override void UpdateState ()
		{
			mTradeAvailableTimer.Update ();
			// The full-time check comes first, so on the frame it passes, the ship-start branch is
			// not evaluated.
			if (mTradeAvailableTimer.getTime () >= mTradeAvailableDuration) {
				
				if (mPortFunctionnality != null) {
					// Clearing IsShipStarted before renewal lets the next cycle start its ship
					// again.
					mPortFunctionnality.IsShipStarted = false;
					mPortFunctionnality.TradeAvailable ();	
					mPortFunctionnality.RenewPortTrade ();					
				}
				BuildingStateMachine.SwitchState (mBuildingStateID, mOwner, null);
			} else {
				// The IsShipStarted check limits StartShip to one call per cycle; with no port
				// functionality, nothing happens until the full time is reached.
				if (mTradeAvailableTimer.getTime () >= mBoatDepartureDuration && mPortFunctionnality != null && 
				    !mPortFunctionnality.IsShipStarted) {
					mPortFunctionnality.StartShip ();
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the same two port thresholds as the trade-available state, but overrides no character
	/// action handling. On reaching the full offer time, it switches to Wait_PortTradeAvailable
	/// rather than re-entering itself.
	/// </summary>
	public class PortWaitBoatState : BaseBuildingState
	{		
		private float mBoatArrivingDuration      = 0f;
		private float mBoatReadyToTradeDuration  = 0f;
		private Timer mBoatTimer = new Timer();
		
		TradingPortFunctionnality mPortFunctionnality = null;
		public PortWaitBoatState (Building Owner) : base (Owner)
		{
			mBuildingStateID = Building.BuildingStateID.WaitBoat_Port;
		}
		
		#region serialization		
		public override string Serialize ()
		{
			StringBuilder sb = new StringBuilder (256);
			sb.Append (base.Serialize ());
			sb.Append ('@');
			sb.Append (mBoatTimer.Serialize ());
			return sb.ToString ();
		}
		
		protected override void RestoreValues (string s)
		{
			base.RestoreValues (s);
			string[] strs = s.Split ('@');
			mBoatTimer.Deserialize (strs [2]);
		}
		#endregion
		
		
		public override float GetTradeAvailableProgress ()
		{
			if (mBoatReadyToTradeDuration != 0f) {
				return Mathf.Clamp01 (mBoatTimer.getTime () / mBoatReadyToTradeDuration);	
			}
			
			return 0f;
			
		}
		
		public override void EnterState ()
		{
			base.EnterState ();
			BaseFunctionnality.GetThisFunctionnality<TradingPortFunctionnality> (mOwner.BuildingFunctionnality, out mPortFunctionnality);
			// Both casts require the building info to be a PortBuildingInfo; the arrival threshold
			// is the offer time minus TIME_FOR_SHIP_TO_ARRIVE.
			mBoatArrivingDuration = (mOwner.mBuildingInfo as PortBuildingInfo).TimeBetweenOffersInSeconds - TradingPortFunctionnality.TIME_FOR_SHIP_TO_ARRIVE;
			mBoatReadyToTradeDuration = (mOwner.mBuildingInfo as PortBuildingInfo).TimeBetweenOffersInSeconds;
			if (!mBoatTimer.IsTimerRunning()) {
				mBoatTimer.startTime();
			}
			if (this.mTransitionData is StandardTransitionData) {
				StandardTransitionData s = this.mTransitionData as StandardTransitionData;
				if (s.myTransitionTimerActive) {
					mBoatTimer.forceTime (s.myTransitionTimerValue);
				}
			}
		}
		
		public override void ExitState ()
		{
			base.ExitState ();
			mPortFunctionnality = null;
		}
		
		public override void UpdateState ()
		{
			mBoatTimer.Update ();
			// With no port functionality, the timer still advances but neither the ship start nor
			// the state switch happens.
			if (mPortFunctionnality != null) {
				if (mBoatTimer.getTime () >= mBoatReadyToTradeDuration) {				
					mPortFunctionnality.IsShipStarted = false;
					mPortFunctionnality.TradeAvailable ();
					mPortFunctionnality.RenewPortTrade ();
					BuildingStateMachine.SwitchState (BuildingStateID.Wait_PortTradeAvailable, mOwner, null);
				} else {
					if (mBoatTimer.getTime () >= mBoatArrivingDuration && !mPortFunctionnality.IsShipStarted) {
						mPortFunctionnality.StartShip ();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Waits until a character performs Collect_Object_building; that single action sends the
	/// building to Wait_Worker, and all other actions are ignored.
	/// </summary>
	public class ObjectBuildingWaitHarvestAvailableState : BaseBuildingState
	{
		public ObjectBuildingWaitHarvestAvailableState (Building Owner) : base (Owner)
		{
			mBuildingStateID = BuildingStateID.Wait_ObjectBuildingHarvestAvailable;
		}
		
		public override void EnterState ()
		{
			base.EnterState ();
		}
		
		public override void ExitState ()
		{
			base.ExitState ();
		}
		
		public override void SetCharacterActionOnBuilding (Character.ActionType.CharacterAction Action)
		{
			if (Action == Character.ActionType.CharacterAction.Collect_Object_building) {
				StandardTransitionData lTransitionData = new StandardTransitionData ();
				lTransitionData.myPendingAction = Action;
				
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_Worker, mOwner, lTransitionData);
			}
		}
	}
	
	/// <summary>
	/// Waits until a character performs Dig_Treasure, which sends the building to Wait_Worker; all
	/// other actions are ignored.
	/// </summary>
	public class TreasureWaitHarvestAvailableState : BaseBuildingState
	{
		public TreasureWaitHarvestAvailableState (Building Owner) : base (Owner)
		{
			mBuildingStateID = BuildingStateID.Wait_TreasureHarvestAvailable;
		}
		
		public override void EnterState ()
		{
			base.EnterState ();
		}
		
		public override void ExitState ()
		{
			base.ExitState ();
		}
		
		public override void SetCharacterActionOnBuilding (Character.ActionType.CharacterAction Action)
		{
			if (Action == Character.ActionType.CharacterAction.Dig_Treasure) {
				StandardTransitionData lTransitionData = new StandardTransitionData ();
				lTransitionData.myPendingAction = Action;
				
				BuildingStateMachine.SwitchState (BuildingStateID.Wait_Worker, mOwner, lTransitionData);
			}
		}
	}	
	
	public partial class WaitPriestState : BaseBuildingState
	{		
		/// <summary>
		/// Holds a building while a character is awaited. The incoming transition data keeps the
		/// pending action, any frozen timer value and myTransitionFrom. StartAction later routes on
		/// that action to a state family or to a specific state.
		/// </summary>
		public WaitPriestState (Building Owner) : base (Owner)
		{
			mBuildingStateID = BuildingStateID.Wait_Priest;
			mIrrelevantTransitionState = true;
		}
		
		#region serialization		
		/// <summary>
		/// This state adds no fields, so its saved form is the base string alone.
		/// </summary>
		public override string Serialize ()
		{
			StringBuilder sb = new StringBuilder (256);
			sb.Append (base.Serialize ());		
			return sb.ToString ();
		}
		
		protected override void RestoreValues (string s)
		{
			base.RestoreValues(s);
		}
		#endregion
		
		/// <summary>
		/// Returns 1 when a Collect is pending and -1 in every other case, a value outside the 0..1
		/// range of the timed states' ratios.
		/// </summary>
		public override float GetRentProgress ()
		{
			if (mTransitionData is StandardTransitionData) {
				StandardTransitionData s = mTransitionData as StandardTransitionData;
				if (s.myPendingAction == Character.ActionType.CharacterAction.Collect) {
					return 1.0f;
				}			
			}
			
			return -1.0f;
		}
		
		/// <summary>
		/// Progress comes from the timer value frozen in the transition data, so it does not
		/// advance while waiting; for example, 60 s of a 120 s offer time gives 0.5.
		/// </summary>
		public override float GetTradeAvailableProgress ()
		{

			if (mTransitionData is StandardTransitionData) {
				StandardTransitionData s = mTransitionData as StandardTransitionData;
				if (s.myPendingAction == Character.ActionType.CharacterAction.Exchange_Port) {
					// This cast requires the info to be a PortBuildingInfo whenever Exchange_Port
					// is pending; the trade branch below likewise needs a MarketBuildingInfo.
					return Mathf.Clamp01 (s.myTransitionTimerValue / (mOwner.mBuildingInfo as PortBuildingInfo).TimeBetweenOffersInSeconds);
				}
				if (s.myPendingAction == Character.ActionType.CharacterAction.PriestTrade_Level1 ||
				    s.myPendingAction == Character.ActionType.CharacterAction.PriestTrade_Level2 ||
				    s.myPendingAction == Character.ActionType.CharacterAction.PriestTrade_Level3) {
					
					return Mathf.Clamp01 (s.myTransitionTimerValue / (mOwner.mBuildingInfo as MarketBuildingInfo).TimeBeforeDeal);
				}		
			}
			
			return -1.0f;
		}

		
		/// <summary>
		/// Always reports 0 while waiting.
		/// </summary>
		public override float GetProgress ()
		{
			return 0f;
		}
		#region Interractions
		
		/// <summary>
		/// Routes a building action according to the pending character action recorded when this
		/// state was entered; combinations not listed leave the building in this state.
		/// </summary>
		public override void StartAction (BuildingAction BuildingAction)
		{
			
			switch (BuildingAction) {		
			case BuildingAction.Cancel:
				if (mTransitionData is StandardTransitionData) {
					// Returns to the state that requested the wait and passes the same data back.
					// The market and port states sent their elapsed time with the active flag set,
					// so their EnterState resumes the countdown through forceTime.
					BuildingStateMachine.SwitchState ((mTransitionData as StandardTransitionData).myTransitionFrom, mOwner, mTransitionData);
				}
				break;
			case BuildingAction.Collect:
				if (mTransitionData is StandardTransitionData) {
					StandardTransitionData s = mTransitionData as StandardTransitionData;
					// The current building type is stamped on the data before any switch. Only
					// Collect and Collect_Smoker continue to the Collect family.
					s.myPendingBuildingInfos = mOwner.mBuildingInfo.buildingTypeID;
					switch (s.myPendingAction) {
					case Character.ActionType.CharacterAction.Collect:
					case Character.ActionType.CharacterAction.Collect_Smoker:
						BuildingStateMachine.SwitchState (BuildingStateFamilyID.Collect, mOwner, s);
						break;
					}
				}
				break;
			
			
			case BuildingAction.Demolish:
				if (mTransitionData is StandardTransitionData) {
					StandardTransitionData s = mTransitionData as StandardTransitionData;
					s.myPendingBuildingInfos = mOwner.mBuildingInfo.buildingTypeID;
					// Pay_Nomad, both dealer trades and Stop_Fire_Camp all lead to the Destroy
					// family with the same data; any other pending action leaves the state
					// unchanged.
					switch (s.myPendingAction) {
					case Character.ActionType.CharacterAction.Pay_Nomad:
						BuildingStateMachine.SwitchState (BuildingStateFamilyID.Destroy, mOwner, s);							
						break;
					case Character.ActionType.CharacterAction.Trade_Dealer_Gold:
					case Character.ActionType.CharacterAction.Trade_Dealer_Stone:
						BuildingStateMachine.SwitchState (BuildingStateFamilyID.Destroy, mOwner, s);
						break;
					case Character.ActionType.CharacterAction.Stop_Fire_Camp:
						BuildingStateMachine.SwitchState (BuildingStateFamilyID.Destroy, mOwner, s);
						break;
					} 
				}
				break;
			
			case BuildingAction.ActivatePort:	
				// Switches without checking the pending action or the type of the transition data.
				BuildingStateMachine.SwitchState (BuildingStateID.Activate_Port, mOwner, mTransitionData);
				break;
			case BuildingAction.Trade:					
				StandardTransitionData lTransitionData = mTransitionData as StandardTransitionData;
				// Port exchange and all three priest trade levels go to the Trade family with the
				// unchanged data; other pending actions are ignored.
				switch (lTransitionData.myPendingAction) {
				case Character.ActionType.CharacterAction.Exchange_Port:
					BuildingStateMachine.SwitchState (BuildingStateFamilyID.Trade, mOwner, mTransitionData);
					break;
				case Character.ActionType.CharacterAction.PriestTrade_Level1:
				case Character.ActionType.CharacterAction.PriestTrade_Level2:
				case Character.ActionType.CharacterAction.PriestTrade_Level3:
					BuildingStateMachine.SwitchState (BuildingStateFamilyID.Trade, mOwner, mTransitionData);
					break;
				}
				break;
			
			case BuildingAction.Harvest:
				StandardTransitionData harvestTransitionData = mTransitionData as StandardTransitionData;
	
				// Only a pending Harvest_Egg leads to the HarvestEgg state.
				switch (harvestTransitionData.myPendingAction) {
				case Character.ActionType.CharacterAction.Harvest_Egg:
						BuildingStateMachine.SwitchState(BuildingStateID.HarvestEgg,mOwner, mTransitionData);
					break;
				}
				break;
			}			
		}
		#endregion
	}
}
