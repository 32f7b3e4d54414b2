/*
 * Drives the priest worker: it builds the priest's animation table, chooses run or walk while
 * moving, and defines the nested action types that send a priest to collect, harvest, pay, trade
 * or activate at a destination building. Each concrete action type gives a Type code and an action
 * duration read from the destination's building info, and may add position offsets and per-frame
 * waiting behaviour; in most of them only the priest whose mCharacterID is 0 starts the building's
 * own action. BeginDispatch or the duration helpers fill the priest's Payload. When the timed
 * action ends, TimedActionFinished turns an IncomePayload into a collectable item, reports
 * metrics, destroys the payload, returns one priest to ResourceManager and sends the priest home.
 */
using Vector2 = UnityEngine.Vector2;

public class PriestCharacter : Character
{
	#region Public API
	public PriestCharacter() {}
	public override void Start ()
	{
		base.Start ();
		// Applies the spruce-up speed for whatever spruce type CharacterManager holds at start-up,
		// after the base class has finished its own start.
		SetCurrentSpruceUpSpeed (CharacterManager.Instance().GetCurrentSpruceType ());
	}

	protected override void InitAnimationHelper(SpruceType SpruceType, ref CharacterAnimationBindingHelper AnimationHelper)
	{
		// The helper is passed by reference and reset first, so each call rebuilds the table from
		// nothing for the given spruce type.
		AnimationHelper.ResetHelper();
		// A single priest sprite is created hidden and shared by every action registered below;
		// each action only picks a different animation name on it.
		Sprite PriestAnimationSprite = SpriteSet.InstanciateAnimatedSprite("priest", true);
		PriestAnimationSprite.hidden = true;
		
		// Run and walk use the same names and the same value in all three listed spruce types; a
		// spruce type outside these three cases registers no run or walk action.
		switch(SpruceType)
		{
		case global::SpruceType.SpruceType_None:
			AnimationHelper.AddAnimationAction(AnimationAction.Generic_Run, "run", PriestAnimationSprite, 15);
			AnimationHelper.AddAnimationAction(AnimationAction.Generic_Walk, "walk", PriestAnimationSprite, 15);
			break;
		case global::SpruceType.SpruceType_FirstSet:
			Sprite Mount = SpriteSet.InstanciateAnimatedSprite("mamothwoman", true);
			Mount.hidden = true;
			AnimationHelper.AddAnimationAction(AnimationAction.Generic_Run, "run", PriestAnimationSprite, 15);
			AnimationHelper.AddAnimationAction(AnimationAction.Generic_Walk, "walk", PriestAnimationSprite, 15);
			break;
		case global::SpruceType.SpruceType_SecondSet:
			Sprite Mount2 = SpriteSet.InstanciateAnimatedSprite("ostrich", true);
			Mount2.hidden = true;
			AnimationHelper.AddAnimationAction(AnimationAction.Generic_Run, "run", PriestAnimationSprite, 15);
			AnimationHelper.AddAnimationAction(AnimationAction.Generic_Walk, "walk", PriestAnimationSprite, 15);
			break;
		}
		// The actions from here on are registered for every spruce type, whichever case ran above.
		AnimationHelper.AddAnimationAction(AnimationAction.Generic_Idle, "idle", PriestAnimationSprite, 8);
		AnimationHelper.AddAnimationAction(AnimationAction.Generic_EndDance, "enddance", PriestAnimationSprite, 8);
		AnimationHelper.AddAnimationAction(AnimationAction.Priest_Collect,"collect", PriestAnimationSprite, 1);
		AnimationHelper.AddAnimationAction(AnimationAction.Priest_PayNomad,"talk", PriestAnimationSprite, 15);
		AnimationHelper.AddAnimationAction(AnimationAction.Priest_TradeDealer,"talk", PriestAnimationSprite, 15);
		// ActivatePort is registered together with its group and the talk animation; ExchangePort
		// and TradeMarket then join that same group instead of getting their own
		// AddAnimationAction call, so they follow the group registered here.
		AnimationHelper.AddAnimationAction(AnimationAction.Priest_ActivatePort,AnimationGroup.Priest_ActivatePort_ExchangePort_TradeMarket,"talk", PriestAnimationSprite, 1);
		AnimationHelper.AddAnimationToGroup(AnimationAction.Priest_ExchangePort, AnimationGroup.Priest_ActivatePort_ExchangePort_TradeMarket);
		AnimationHelper.AddAnimationToGroup(AnimationAction.Priest_TradeMarket, AnimationGroup.Priest_ActivatePort_ExchangePort_TradeMarket);

		AnimationHelper.AddAnimationAction(AnimationAction.Priest_CollectEgg,"collectegg", PriestAnimationSprite, 1);
	}
	public override CharacterType GetCharacterType(){return CharacterType.CharacterType_Priest;}
	#endregion
	#region Character Rework
	protected override void CancelActionSpecific()
	{
		// Cancelling gives the priest back to ResourceManager's pool, one per cancelled character.
		ResourceManager.Instance().FreePriests(1);
	}
	protected override void UpdateCharacterSkin(){}
	protected override void UpdateDance()
	{
		// Dancing always faces Bottom and lets PlayAnimRandom choose how the end-dance animation
		// plays.
		PlayAnimRandom(AnimationAction.Generic_EndDance, CharacterDirection.Bottom);
	}
	protected override void TimedActionFinished()
	{
		// The return path runs from the building the priest just worked at to the main building,
		// and it is computed before the state changes to running back home.
		mPath = CalculatePathToDestination(mDestinationLocation, GetMainBuildingLocation());
		ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.CharacterActionDone(this));
		
		// A bank destination replaces the payload with the gold collected from the smoker, with
		// zero as the second value; if the bank functionality is not found, the payload set at
		// dispatch stays.
		if (mDestination.GetBuildingInfo().buildingTypeID == BuildingTypeID.Bank)
		{
			Building.BankingFunctionnality BankingFunctionnality = null;
			if (Building.BaseFunctionnality.GetThisFunctionnality<Building.BankingFunctionnality>(mDestination.BuildingFunctionnality, out BankingFunctionnality))
			{
				Payload = new IncomePayload(BankingFunctionnality.CollectGoldFromSmoker(), 0);
			}
		}
		// Only an IncomePayload yields a collectable item; any other payload type skips the whole
		// block below but is still destroyed afterwards.
		IncomePayload ThisPayload = Payload as IncomePayload;
		
		if(ThisPayload != null)
		{
			// The item appears at an offset from the building centre of (-30, 50); a
			// Dealer_Obstacle building uses half of that, (-15, 25).
			Vector2 collectOffset = new Vector2(-30.0f, 50.0f);
			
			if(mDestination.GetBuildingInfo().buildingTypeID == BuildingTypeID.Dealer_Obstacle)
			{
				collectOffset = new Vector2(-15.0f, 25.0f);
			}
			CollectableItem ThisCollectedItem = CreateCollectibleItem(ThisPayload, mDestination.GetCenterPositionWithOffset2(), collectOffset);
			
			// Smoker collections mark the item for the Bank objective and record the withdrawn
			// gold in the metrics.
			if (Action is CharacterAction_Collect_Smoker)
			{
				ThisCollectedItem.mObjectiveEvent = CollectableItem.ObjectiveEvent.Bank;
				InGameMetrics.Instance().EventOnBankWithdrawal(ThisPayload.Gold);
			}
			
			// Every trade action except ExchangePort marks the item for the Market objective, so
			// market levels 1 to 3 and ActivatePort do, while port exchanges do not.
			if(Action is PriestTradeActionType && !(Action is CharacterAction_Priest_ExchangePort))
			{
				ThisCollectedItem.mObjectiveEvent =  CollectableItem.ObjectiveEvent.Market;
			}
		}
		
		
		// Metrics: every PriestTradeActionType, the port actions included, counts as a market
		// deal, and only the two dealer trades count as a dealer payment; Pay_Nomad and Fire_camp
		// fall into neither branch.
		if (Action is PriestTradeActionType)
		{
			InGameMetrics.Instance().EventOnMarketDeal(Action);
		}
		else if(Action is CharacterAction_Trade_Dealer_Gold || Action is CharacterAction_Trade_Dealer_Stone)
		{
			InGameMetrics.Instance().EventOnDealerPaid(Action);
		}
		
		
		// The payload is destroyed and cleared, the priest is returned to the pool and sent home,
		// and idle animals are removed, so a finished priest carries nothing and no longer counts
		// as busy.
		Payload.Destroy();
		Payload = null;
		ResourceManager.Instance().FreePriests(1);
		State = new CharacterStateRunning_Backhome();
		RemoveAllIdleAnimals();
	}
	protected override void FreeCharacter()
	{
		// Only a priest that still carries stuff sends the action-done trigger and is returned to
		// the pool; an empty priest is freed without either.
		if(CarriesStuff == true)
		{
			ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.CharacterActionDone(this));
			ResourceManager.Instance().FreePriests(1);
		}
	}
	protected override AnimationAction GetMovementAnimationAction()
	{
		// A priest walks only when it carries stuff and is on its way back home; in every other
		// case, including going out, it runs.
		if(CarriesStuff && State is CharacterStateRunning_Backhome)
		{
			return AnimationAction.Generic_Walk;
		}
		else
		{
			return AnimationAction.Generic_Run;
		}
	}

	public override bool IsStateNeedIdleAnimal(ActionType.CharacterAction CharacterAction)
	{
		// The action argument is ignored: whether any action needs an idle animal depends only on
		// the SpruceUpPriest feature flag.
		return ConfigSwitcher.FeatureFlags.SpruceUpPriest;
	}
	protected override Sprite GetMountsprite()
	{
		// Each call creates a new mount sprite for the current spruce type; SpruceType_None and
		// any other unlisted value return null.
		switch(CharacterManager.Instance().GetCurrentSpruceType())
		{
		case SpruceType.SpruceType_FirstSet:
			return (SpriteSet.InstanciateAnimatedSprite("mamothwoman", true));
		case SpruceType.SpruceType_SecondSet:
			return (SpriteSet.InstanciateAnimatedSprite("ostrich", true));
		}
		return null;
	}
	#endregion
	#region Action types
	
	/// <summary>
	/// Base for every priest action; its waiting behaviour is the plain collect case, which the
	/// derived types replace when they need another building action or animation.
	/// </summary>
	public abstract class PriestActionType : ActionType
	{
		protected PriestActionType()
		{
			
		}
		
		public override void UpdateWaitingCharacter(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			
			// When several priests wait at the same building, only the one whose mCharacterID is 0
			// starts the building's Collect action and leaves BigBrother's suspect list; every
			// waiting priest still plays the collect animation.
			if(ThisPriest.mCharacterID == 0)
			{
				ThisPriest.mDestination.StartAction(Building.BuildingAction.Collect);
				BigBrother.Instance().RemoveCharacterToSuspectList(sender);
			}
			
			ThisPriest.PlayAnim(AnimationAction.Priest_Collect, CharacterDirection.Top, true);
			AddAnimalIfNeeded(sender);
		}
	}
	
	/// <summary>
	/// Paying tax to dealer so that he lets us pass
	/// </summary>
	public class CharacterAction_Pay_Nomad:PriestActionType
	{
		/// <summary>
		/// Type codes identify each action; this group of dealer-related actions uses 3001 to 3003.
		/// </summary>
		public override int Type { get { return 3001; } }
		
		public override Vector2 GetPositionOffset(CharacterDirection dirAnim)
		{
			// The offset places the priest next to the nomad for each facing direction; opposite
			// directions use negated values, such as Right (-35, 0) against Left (35, 0). An
			// unlisted direction gets no offset.
			switch(dirAnim)
			{
				case CharacterDirection.Bottom:
				{
					return new Vector2(10.0f, -22.0f);
				}
				case CharacterDirection.Right:
				{
					return new Vector2(-35.0f, 0.0f);
				}
				case CharacterDirection.Left:
				{
					return new Vector2(35.0f, 0.0f);
				}
				case CharacterDirection.Top:
				{
					return new Vector2(-10.0f, 22.0f);
				}
			}
			return new Vector2(0.0f, 0.0f);
		}
		public override void UpdateActionDuration(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			// Paying the nomad lasts as long as the destination's TimeToBuildInSeconds, not its
			// collect time.
			ThisPriest.mActionDuration = ThisPriest.mDestination.GetBuildingInfo().TimeToBuildInSeconds;
		}
		public override void UpdateWaitingCharacter(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			
			if(ThisPriest.mCharacterID == 0)
			{
				// The nomad building receives Demolish as its action, started only by the priest
				// whose mCharacterID is 0.
				ThisPriest.mDestination.StartAction(Building.BuildingAction.Demolish);
				BigBrother.Instance().RemoveCharacterToSuspectList(sender);
			}
			
			Vector2 relativePosition;
			Vector2 BuildingCenter = Grid.Instance().GetScreenCenterPosition(ThisPriest.mDestination.GridPosX, ThisPriest.mDestination.GridPosY);
			// The facing direction comes from the priest's position with its offset removed
			// towards the building's grid centre on screen, and the same direction drives both the
			// priest's talk and the nomad's animation, so the two face each other.
			CharacterDirection dirAnim = GetDirection(ThisPriest.CenterPosition - ThisPriest.mOffset, BuildingCenter, out relativePosition);
			ThisPriest.PlayAnim(AnimationAction.Priest_TradeDealer, dirAnim, true);
			Building.ObstacleFunctionnality ObstacleFunctionnality = null;
			if (Building.BaseFunctionnality.GetThisFunctionnality<Building.ObstacleFunctionnality>(ThisPriest.mDestination.BuildingFunctionnality, out ObstacleFunctionnality))
			{
				ObstacleFunctionnality.PlayNomadAnim(dirAnim);
			}
			
			AddAnimalIfNeeded(sender);
		}
	}
	
	/// <summary>
	/// Selling gold to dealer in exchange of Stone resource
	/// </summary>
	public class CharacterAction_Trade_Dealer_Gold: PriestActionType
	{
		public override int Type { get { return 3002; } }
		public override Vector2 GetPositionOffset(CharacterDirection dirAnim)
		{
			switch(dirAnim)
			{
				case CharacterDirection.Bottom:
				{
					return new Vector2(10.0f, -22.0f);
				}
				case CharacterDirection.Right:
				{
					return new Vector2(-35.0f, 0.0f);
				}
				case CharacterDirection.Left:
				{
					return new Vector2(35.0f, 0.0f);
				}
				case CharacterDirection.Top:
				{
					return new Vector2(-10.0f, 22.0f);
				}
			}
			return new Vector2(0.0f, 0.0f);
		}
		/// <summary>
		/// Only a priest carrying stuff is returned to the pool and reported as done when freed
		/// during this action.
		/// </summary>
		public override void FreeCharacter(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			if(ThisPriest.CarriesStuff == true)
			{
				ResourceManager.Instance().FreePriests(1);
				ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.CharacterActionDone(sender));
			}
		}
		public override void UpdateWaitingCharacter(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			
			Vector2 relativePosition;
			Vector2 BuildingCenter = Grid.Instance().GetScreenCenterPosition(ThisPriest.mDestination.GridPosX, ThisPriest.mDestination.GridPosY);
			CharacterDirection dirAnim = GetDirection(ThisPriest.CenterPosition - ThisPriest.mOffset, BuildingCenter, out relativePosition);
			ThisPriest.PlayAnim(AnimationAction.Priest_TradeDealer, dirAnim, true);
			
			// Unlike Pay_Nomad, the talk animation starts before the id check, but the building
			// action is still started only by the priest whose mCharacterID is 0.
			if(ThisPriest.mCharacterID == 0)
			{
				ThisPriest.mDestination.StartAction(Building.BuildingAction.Demolish);
				BigBrother.Instance().RemoveCharacterToSuspectList(sender);
			}
			
			Building.DealerFunctionnality DealerFunctionnality = null;
			if (Building.BaseFunctionnality.GetThisFunctionnality<Building.DealerFunctionnality>(ThisPriest.mDestination.BuildingFunctionnality, out DealerFunctionnality))
			{
				DealerFunctionnality.PlayNomadAnim(dirAnim);
			}
			
			AddAnimalIfNeeded(sender);
		}
		
		public override void BeginDispatch(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			Building.DealerFunctionnality DealerFunctionnality = null;
			// Expects the destination to have a DealerFunctionnality; the payload carries its
			// StoneCost as the second value and zero gold, matching
			// UpdateDealerTradeGoldActionDuration.
			Building.BaseFunctionnality.GetThisFunctionnality<Building.DealerFunctionnality>(ThisPriest.mDestination.BuildingFunctionnality, out DealerFunctionnality);
			ThisPriest.Payload =  new IncomePayload(0, DealerFunctionnality.StoneCost);
		}
		
		public override void UpdateActionDuration(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			ThisPriest.mActionDuration = ThisPriest.mDestination.GetBuildingInfo().TimeToBuildInSeconds;
		}
	}
	
	/// <summary>
	/// Selling stone to dealer in exchange of gold
	/// </summary>
	public class CharacterAction_Trade_Dealer_Stone: PriestActionType
	{
		public override int Type { get { return 3003; } }
		public override Vector2 GetPositionOffset(CharacterDirection dirAnim)
		{
			switch(dirAnim)
			{
				case CharacterDirection.Bottom:
				{
					return new Vector2(10.0f, -22.0f);
				}
				case CharacterDirection.Right:
				{
					return new Vector2(-35.0f, 0.0f);
				}
				case CharacterDirection.Left:
				{
					return new Vector2(35.0f, 0.0f);
				}
				case CharacterDirection.Top:
				{
					return new Vector2(-10.0f, 22.0f);
				}
			}
			return new Vector2(0.0f, 0.0f);
		}
		public override void FreeCharacter(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			if(ThisPriest.CarriesStuff == true)
			{
				ResourceManager.Instance().FreePriests(1);
				ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.CharacterActionDone(sender));
			}
		}
		public override void UpdateWaitingCharacter(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			
			Vector2 relativePosition;
			Vector2 BuildingCenter = Grid.Instance().GetScreenCenterPosition(ThisPriest.mDestination.GridPosX, ThisPriest.mDestination.GridPosY);
			CharacterDirection dirAnim = GetDirection(ThisPriest.CenterPosition - ThisPriest.mOffset, BuildingCenter, out relativePosition);
			ThisPriest.PlayAnim(AnimationAction.Priest_TradeDealer, dirAnim, true);
			
			if(ThisPriest.mCharacterID == 0)
			{
				ThisPriest.mDestination.StartAction(Building.BuildingAction.Demolish);
				BigBrother.Instance().RemoveCharacterToSuspectList(sender);
			}
			
			Building.DealerFunctionnality DealerFunctionnality = null;
			if (Building.BaseFunctionnality.GetThisFunctionnality<Building.DealerFunctionnality>(ThisPriest.mDestination.BuildingFunctionnality, out DealerFunctionnality))
			{
				DealerFunctionnality.PlayNomadAnim(dirAnim);
			}
			
			AddAnimalIfNeeded(sender);
		}

		public override void BeginDispatch(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			Building.DealerFunctionnality DealerFunctionnality = null;
			Building.BaseFunctionnality.GetThisFunctionnality<Building.DealerFunctionnality>(ThisPriest.mDestination.BuildingFunctionnality, out DealerFunctionnality);
			// The mirror of the gold trade: the payload carries the dealer's GoldCost as gold and
			// zero stone, and the destination is expected to have a DealerFunctionnality.
			ThisPriest.Payload =  new IncomePayload(DealerFunctionnality.GoldCost, 0);
		}
		
		public override void UpdateActionDuration(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			ThisPriest.mActionDuration = ThisPriest.mDestination.GetBuildingInfo().TimeToBuildInSeconds;
		}
	}
	
	public class CharacterAction_Collect: PriestActionType
	{
		public override int Type { get { return 2503; } }
		

		public override void BeginDispatch(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			// The payload is the building's CollectedGold read at dispatch time, and the
			// building's icon is removed at once, before the priest arrives.
			ThisPriest.Payload =  new IncomePayload(ThisPriest.mDestination.GetBuildingInfo().CollectedGold, 0);
			ThisPriest.mDestination.RemoveIcon();
		}
		
		public override void UpdateActionDuration(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			// Collecting lasts the destination's TimeToCollectInSeconds, not its build time.
			ThisPriest.mActionDuration = ThisPriest.mDestination.GetBuildingInfo().TimeToCollectInSeconds;
		}
	}
	

	
	public class CharacterAction_HarvestEgg: PriestActionType
	{
		public override int Type { get { return 2505; } }

		
		public override void UpdateWaitingCharacter(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			
			if(ThisPriest.mCharacterID == 0)
			{
				// The egg sound and the Harvest building action are started once, by the priest
				// whose mCharacterID is 0, while every waiting priest plays the egg animation.
				AudioManager.PlayOneShotSFX("042_egg_harvest");
				ThisPriest.mDestination.StartAction(Building.BuildingAction.Harvest);
				BigBrother.Instance().RemoveCharacterToSuspectList(sender);
			}

			ThisPriest.PlayAnim(AnimationAction.Priest_CollectEgg, CharacterDirection.Top, true);
			AddAnimalIfNeeded(sender);
		}
		
		/// <summary>
		/// This empty override means dispatching an egg harvest sets no payload here.
		/// </summary>
		public override void BeginDispatch(Character sender)
		{
		}
		
		public override void UpdateActionDuration(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			ThisPriest.mActionDuration = ThisPriest.mDestination.GetBuildingInfo().TimeToCollectInSeconds;
		}
	}

	public class CharacterAction_Collect_Smoker: PriestActionType
	{
		public override int Type { get { return 2504; } }

		
		/// <summary>
		/// Smoker gold is added to the main building through FoodChanged and also counted towards
		/// the objective of gold taken from the temple.
		/// </summary>
		protected override void AddGold(Building mainBuilding, int gold)
		{
			mainBuilding.FoodChanged(gold, false);
			ObjectiveEventManager.Instance().OnEventXGoldFromTemple(gold);
		}
		
		public override void UpdateActionDuration(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			ThisPriest.mActionDuration = ThisPriest.mDestination.GetBuildingInfo().TimeToCollectInSeconds;
		}
	}
	
	public abstract class PriestTradeActionType: PriestActionType
	{
		protected PriestTradeActionType()
		{
			
		}
		
		/// <summary>
		/// Sets both the payload and the duration; the destination's building info is expected to
		/// be a MarketBuildingInfo, since the cast result is used directly.
		/// </summary>
		static public void UpdateTradeActionDuration(PriestCharacter sender, int gold)
		{
			sender.Payload = new IncomePayload(gold, 0);
			sender.mActionDuration = (sender.mDestination.GetBuildingInfo() as MarketBuildingInfo).TimeToCollectInSeconds;
		}
		
		/// <summary>
		/// Dealer gold trade: the payload holds the given amount as stone with zero gold, and the
		/// duration is the building's collect time.
		/// </summary>
		static public void UpdateDealerTradeGoldActionDuration(PriestCharacter sender, int stone)
		{
			sender.Payload = new IncomePayload(0, stone);
			sender.mActionDuration = sender.mDestination.GetBuildingInfo().TimeToCollectInSeconds;
		}
		
		static public void UpdateDealerTradeStoneActionDuration(PriestCharacter sender, int gold)
		{
			sender.Payload = new IncomePayload(gold, 0);
			sender.mActionDuration = sender.mDestination.GetBuildingInfo().TimeToCollectInSeconds;
		}

		/// <summary>
		/// Only the duration is set, from the port's exchange time; Payload is left as it is.
		/// </summary>
		static public void UpdatePortTradeActionDuration(PriestCharacter sender, int amount, ResourceType type)
		{
			sender.mActionDuration = (sender.mDestination.GetBuildingInfo() as PortBuildingInfo).TimeToExchangeInSeconds;
		}

		public override void UpdateWaitingCharacter(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			
			// Trade actions start the building's Trade action only from the priest whose
			// mCharacterID is 0, and all waiting priests face Top with the market animation.
			if(ThisPriest.mCharacterID == 0)
			{
				ThisPriest.mDestination.StartAction(Building.BuildingAction.Trade);
				BigBrother.Instance().RemoveCharacterToSuspectList(sender);
			}
			
			ThisPriest.PlayAnim(AnimationAction.Priest_TradeMarket, CharacterDirection.Top, true);
			AddAnimalIfNeeded(sender);
		}

		/// <summary>
		/// Trade gold goes to the main building through FoodChanged with no objective event; levels
		/// 1 to 3 override this to add the market objective, while the port actions keep this
		/// version.
		/// </summary>
		protected override void AddGold(Building mainBuilding, int gold)
		{
			mainBuilding.FoodChanged(gold, false);
		}
	}
	
	public class CharacterAction_PriestTrade_Level1: PriestTradeActionType
	{
		public override int Type { get { return 2506; } }

		
		public override void UpdateActionDuration(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			Building.TradingMarketFunctionnality TradingMarketFunctionnality = null;
			// If the destination has no TradingMarketFunctionnality, neither the payload nor the
			// duration is set; otherwise level 1 uses the market's Trade_1_Gold amount.
			if (Building.BaseFunctionnality.GetThisFunctionnality<Building.TradingMarketFunctionnality>(ThisPriest.mDestination.BuildingFunctionnality, out TradingMarketFunctionnality))
			{
				UpdateTradeActionDuration(ThisPriest, TradingMarketFunctionnality.MarketTradeInfo.Trade_1_Gold);
			}
		}
		protected override void AddGold(Building mainBuilding, int gold)
		{
			mainBuilding.FoodChanged(gold, false);
			ObjectiveEventManager.Instance().OnEventXGoldFromMarket(gold);
		}
	}
	
	public class CharacterAction_PriestTrade_Level2: PriestTradeActionType
	{
		public override int Type { get { return 2507; } }
		
		
		public override void UpdateActionDuration(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			Building.TradingMarketFunctionnality TradingMarketFunctionnality = null;
			if (Building.BaseFunctionnality.GetThisFunctionnality<Building.TradingMarketFunctionnality>(ThisPriest.mDestination.BuildingFunctionnality, out TradingMarketFunctionnality))
			{
				// Same as level 1 but with the market's Trade_2_Gold amount as payload.
				UpdateTradeActionDuration(ThisPriest, TradingMarketFunctionnality.MarketTradeInfo.Trade_2_Gold);
			}
		}
		protected override void AddGold(Building mainBuilding, int gold)
		{
			mainBuilding.FoodChanged(gold, false);
			ObjectiveEventManager.Instance().OnEventXGoldFromMarket(gold);
		}
	}
	
	public class CharacterAction_PriestTrade_Level3: PriestTradeActionType
	{
		public override int Type { get { return 2508; } }
		
		
		public override void UpdateActionDuration(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			Building.TradingMarketFunctionnality TradingMarketFunctionnality = null;
			if (Building.BaseFunctionnality.GetThisFunctionnality<Building.TradingMarketFunctionnality>(ThisPriest.mDestination.BuildingFunctionnality, out TradingMarketFunctionnality))
			{
				// Same as level 1 but with the market's Trade_3_Gold amount as payload.
				UpdateTradeActionDuration(ThisPriest, TradingMarketFunctionnality.MarketTradeInfo.Trade_3_Gold);
			}
		}
		protected override void AddGold(Building mainBuilding, int gold)
		{
			mainBuilding.FoodChanged(gold, false);
			ObjectiveEventManager.Instance().OnEventXGoldFromMarket(gold);
		}
	}
	
	public class CharacterAction_Priest_ActivatePort: PriestTradeActionType
	{
		public override int Type { get { return 8001; } }
		
		
		public override void UpdateActionDuration(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			// Activation lasts the port's TimeToActivateInSeconds; the destination is expected to
			// carry a PortBuildingInfo.
			ThisPriest.mActionDuration = (ThisPriest.mDestination.GetBuildingInfo() as PortBuildingInfo).TimeToActivateInSeconds;
		}
		public override void UpdateWaitingCharacter(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			
			if(ThisPriest.mCharacterID == 0)
			{
				// Starts the port's ActivatePort building action instead of Trade, again only from
				// the priest whose mCharacterID is 0.
				ThisPriest.mDestination.StartAction(Building.BuildingAction.ActivatePort);
				BigBrother.Instance().RemoveCharacterToSuspectList(sender);
			}
			
			ThisPriest.PlayAnim(AnimationAction.Priest_ActivatePort, CharacterDirection.Top, true);
			AddAnimalIfNeeded(sender);
		}
	}

	public class CharacterAction_Priest_ExchangePort: PriestTradeActionType
	{
		public override int Type { get { return 8002; } }
		
		
		public override void UpdateActionDuration(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			ThisPriest.mActionDuration = (ThisPriest.mDestination.GetBuildingInfo() as PortBuildingInfo).TimeToExchangeInSeconds;
		}
		public override void UpdateWaitingCharacter(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			
			// There is no mCharacterID check here, so every waiting priest starts the Trade action
			// and is removed from the suspect list, on each call.
			ThisPriest.mDestination.StartAction(Building.BuildingAction.Trade);
			BigBrother.Instance().RemoveCharacterToSuspectList(sender);

			ThisPriest.PlayAnim(AnimationAction.Priest_ExchangePort, CharacterDirection.Top, true);
			AddAnimalIfNeeded(sender);
		}
	}

	/// <summary>
	/// Dealer trades fire near camp in exchange of channeling people in their home
	/// </summary>
	public class CharacterAction_Fire_camp: PriestActionType
	{
		public override int Type { get { return 9005; } }
		/// <summary>
		/// The fire camp places the priest farther out than the dealer actions, such as 51 instead
		/// of 35 to the side, with opposite directions again negated.
		/// </summary>
		public override Vector2 GetPositionOffset(CharacterDirection dirAnim)
		{
			switch(dirAnim)
			{
			case CharacterDirection.Bottom:
			{
				return new Vector2(0.0f, -32.0f);
			}
			case CharacterDirection.Right:
			{
				return new Vector2(-51.0f, 0.0f);
			}
			case CharacterDirection.Left:
			{
				return new Vector2(51.0f, 0.0f);
			}
			case CharacterDirection.Top:
			{
				return new Vector2(0.0f, 32.0f);
			}
			}
			return new Vector2(0.0f, 0.0f);
		}
		/// <summary>
		/// Only a priest carrying stuff is returned to the pool and reported as done when freed
		/// during this action.
		/// </summary>
		public override void FreeCharacter(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			if(ThisPriest.CarriesStuff == true)
			{
				ResourceManager.Instance().FreePriests(1);
				ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.CharacterActionDone(sender));
			}
		}

		public override void UpdateWaitingCharacter(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			
			Vector2 relativePosition;
			Vector2 BuildingCenter = Grid.Instance().GetScreenCenterPosition(ThisPriest.mDestination.GridPosX, ThisPriest.mDestination.GridPosY);
			CharacterDirection dirAnim = GetDirection(ThisPriest.CenterPosition - ThisPriest.mOffset, BuildingCenter, out relativePosition);
			ThisPriest.PlayAnim(AnimationAction.Priest_TradeDealer, dirAnim, true);
			
			if(ThisPriest.mCharacterID == 0)
			{
				// The fire camp receives Demolish as its building action, started only by the
				// priest whose mCharacterID is 0; the facing direction is shared with the camp's
				// nomad animation.
				ThisPriest.mDestination.StartAction(Building.BuildingAction.Demolish);
				BigBrother.Instance().RemoveCharacterToSuspectList(sender);
			}
			
			Building.FireCampFunctionnality FireCampFunctionnality = null;
			if (Building.BaseFunctionnality.GetThisFunctionnality<Building.FireCampFunctionnality>(ThisPriest.mDestination.BuildingFunctionnality, out FireCampFunctionnality))
			{
				FireCampFunctionnality.PlayNomadAnim(dirAnim);
			}
			
			AddAnimalIfNeeded(sender);
		}
		
		public override void BeginDispatch(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			Building.FireCampFunctionnality FireCampFunctionnality = null;
			// Expects the destination to have a FireCampFunctionnality; its StoneCost becomes the
			// payload's second value with zero gold.
			Building.BaseFunctionnality.GetThisFunctionnality<Building.FireCampFunctionnality>(ThisPriest.mDestination.BuildingFunctionnality, out FireCampFunctionnality);
			ThisPriest.Payload =  new IncomePayload(0, FireCampFunctionnality.StoneCost);
		}

		public override void UpdateActionDuration(Character sender)
		{
			PriestCharacter ThisPriest = sender as PriestCharacter;
			// The build time is multiplied by the character-type speedup from CharacterManager;
			// for example, a 10-second build time with a value of 2 gives a duration of 20.
			ThisPriest.mActionDuration = ThisPriest.mDestination.GetBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
		}
	}
	#endregion
}
