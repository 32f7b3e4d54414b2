/*
 * Drives a market's bottom-menu buttons: three trade levels and demolish. LocalStart caches the
 * selected building and writes each trade button's stone and gold labels. Every frame,
 * UpdateButtonState refreshes those labels when the trade info asks for it, enables trades based
 * on free priests and stone, and shows trade buttons only while the building waits for a trade. A
 * trade click dispatches one priest with the matching trade action and records the trade's stone
 * cost as the payload; demolish dispatches one worker. After any click the menu is refreshed and
 * switched to the button's submenu.
 */
using UnityEngine;

public class MarketMenuScript : InGameButtonBase 
{
    /// <summary>
    /// Cached in LocalStart and read by every handler, so it holds the building that was selected
    /// when the button started.
    /// </summary>
    Building mBuilding;
	
	protected override void LocalStart()
	{
        mBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
        UpdateButtonText();
	}


    /// <summary>
    /// Writes the label values for the trade level named by the action string. Nothing is written
    /// when the building has no trading market functionality.
    /// </summary>
    private void UpdateButtonText()
    {
		Building.TradingMarketFunctionnality tmf = null;
		if(Building.BaseFunctionnality.GetThisFunctionnality<Building.TradingMarketFunctionnality>(mBuilding.BuildingFunctionnality, out tmf))
		{
			mBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
	        switch (mButtonObject.mAssociatedAction)
	        {
	            case "market_level1":
					mButtonObject.SetTradeLabelValues(tmf.MarketTradeInfo.Trade_1_StoneCost,
						tmf.MarketTradeInfo.Trade_1_Gold, 26);
	                break;
	
	            case "market_level2":
					mButtonObject.SetTradeLabelValues(tmf.MarketTradeInfo.Trade_2_StoneCost,
						tmf.MarketTradeInfo.Trade_2_Gold, 26);
	                break;
	
	            case "market_level3":
					mButtonObject.SetTradeLabelValues(tmf.MarketTradeInfo.Trade_3_StoneCost,
						tmf.MarketTradeInfo.Trade_3_Gold, 26);
	                break;
	        }
		}
    }
    /// <summary>
    /// Runs every frame for trade buttons, re-adding stone and gold overlays. Each overlay is built
    /// from an icon name plus the _normal, _down, _normal and _disable suffixes.
    /// </summary>
    private void UpdateIcons(Button button)
    {
        string stoneIcon = "icon_tooltip_stone";
        string goldIcon = "icon_tooltip_steak";
        button.AddOverlay(stoneIcon + "_normal", stoneIcon + "_down", stoneIcon + "_normal", stoneIcon + "_disable");
        button.AddSecondOverlay(goldIcon + "_normal", goldIcon + "_down", goldIcon + "_normal", goldIcon + "_disable");
    }

    protected override void UpdateButtonState()
    {
		Building.TradingMarketFunctionnality tmf = null;
		// Without a market functionality none of the button logic runs, but the base lock below
		// still does.
		if(Building.BaseFunctionnality.GetThisFunctionnality<Building.TradingMarketFunctionnality>(mBuilding.BuildingFunctionnality, out tmf))
		{
			Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
	        switch (mButtonObject.mAssociatedAction)
	        {
	            case "market_level1":
					// IsUpdateNeeded is given the trade's level number, 1, 2 or 3. When it returns
					// true, the labels are rewritten before the affordability check.
					if(tmf.MarketTradeInfo.IsUpdateNeeded(1))
					{
						UpdateButtonText();
					}
					// A trade needs at least one free priest and enough stone. For example, 30
					// stone against a cost of 40 disables it.
					if(ResourceManager.Instance().GetAvailablePriests()<1 || 
						ResourceManager.Instance().GetStone()<tmf.MarketTradeInfo.Trade_1_StoneCost)
	                {
	                    mButtonObject.SetEnabled(false);
	                }
	                else if (building.IsAccessible())
	                {
	                    mButtonObject.SetEnabled(true);
	                }
	                UpdateIcons(mButtonObject);
	                break;
	
	            case "market_level2":
					if(tmf.MarketTradeInfo.IsUpdateNeeded(2))
					{
						UpdateButtonText();
					}
					if(ResourceManager.Instance().GetAvailablePriests()<1 || 
						ResourceManager.Instance().GetStone()<tmf.MarketTradeInfo.Trade_2_StoneCost)
	                {
	                    mButtonObject.SetEnabled(false);
	                }
	                else if (building.IsAccessible())
	                {
	                    mButtonObject.SetEnabled(true);
	                }
					UpdateIcons(mButtonObject);
	                break;
	
	            case "market_level3":
					if(tmf.MarketTradeInfo.IsUpdateNeeded(3))
					{
						UpdateButtonText();
					}
					if(ResourceManager.Instance().GetAvailablePriests()<1 || 
						ResourceManager.Instance().GetStone()<tmf.MarketTradeInfo.Trade_3_StoneCost)
	                {
	                    mButtonObject.SetEnabled(false);
	                }
	                else if (building.IsAccessible())
	                {
	                    mButtonObject.SetEnabled(true);
	                }
                    UpdateIcons(mButtonObject);
	                break;
	            case "demolish":
	                // Demolish needs one free builder and an accessible building; otherwise it is
	                // disabled outright.
	                if (ResourceManager.Instance().GetAvailableBuilders() >= 1 && building.IsAccessible())
	                {
	                    mButtonObject.SetEnabled(true);
	                }
	                else
	                {
	                    mButtonObject.SetEnabled(false);
	                }
	                break;
	        }
			
	        // Trade buttons are visible only while the building state is
	        // Wait_MarketTradeAvailable. This code never changes the demolish button's visibility.
	        if (mButtonObject.mAssociatedAction != "demolish")
	        {
	            if (mBuilding.CurrentState.BuildingStateID == Building.BuildingStateID.Wait_MarketTradeAvailable)
	            {
	                mButtonObject.SetVisible(true);
	            }
	            else mButtonObject.SetVisible(false);
	        }
		}
        base.UpdateButtonState();
    }

	void OnButtonClicked()
	{
		if(mButtonObject.ButtonIsEnable)
		{
			Building.TradingMarketFunctionnality tmf = null;
			if(Building.BaseFunctionnality.GetThisFunctionnality<Building.TradingMarketFunctionnality>(mBuilding.BuildingFunctionnality, out tmf))
			{
	            AudioManager.PlayOneShotSFX("012_gui_button_click", false);
				int priestCost = 0;
				switch (mButtonObject.mAssociatedAction)
				{
				    case "market_level1":
				 		MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Market_Port_Deal);
					
						priestCost = 0;
						
				 		Character.ActionType characterAction1 = new PriestCharacter.CharacterAction_PriestTrade_Level1();
						mBuilding.SetCharacterActionOnBuilding(characterAction1);
						CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, characterAction1, 1, 
							mMenu.GetCurrentBuildingID());

						// For every trade level the payload is the stone cost, zero gold and no
						// egg.
						mBuilding.Payload = new ExpensePayload( 
						                                       0, 
						                                       tmf.MarketTradeInfo.Trade_1_StoneCost,
						                                       EggType.None );
				        break;
					
				    case "market_level2":
				 		MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Market_Port_Deal);
						
						priestCost = 1;
						
				 		Character.ActionType characterAction2 = new PriestCharacter.CharacterAction_PriestTrade_Level2();
						mBuilding.SetCharacterActionOnBuilding(characterAction2);
						CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, characterAction2, 
						1, mMenu.GetCurrentBuildingID());

						mBuilding.Payload = new ExpensePayload( 
						                                        0, 
						                                        tmf.MarketTradeInfo.Trade_2_StoneCost,
						                                       EggType.None );

				        break;
				
				    case "market_level3":
				 		MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Market_Port_Deal);
						
						priestCost = 2;
						
				 		Character.ActionType characterAction3 = new PriestCharacter.CharacterAction_PriestTrade_Level3();
						mBuilding.SetCharacterActionOnBuilding(characterAction3);
						CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, characterAction3, 
						1, mMenu.GetCurrentBuildingID());

						mBuilding.Payload = new ExpensePayload( 
						                                       0, 
						                                       tmf.MarketTradeInfo.Trade_3_StoneCost,
						                                       EggType.None );
						                        break;
				
				
				    case "demolish":
				 		MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Destroy);
					
				 		Character.ActionType demolishAction = new WorkerCharacter.CharacterAction_Demolish();
						mBuilding.SetCharacterActionOnBuilding(demolishAction);
				 		CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, demolishAction, 
						1, mMenu.GetCurrentBuildingID());
					
				        break;
	
	
				}

	        	// After any dispatch the menu is rebuilt and switched to this button's submenu,
	        	// then the scenario is notified.
	        	mMenu.UpdateMenu();
			    mMenu.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);
			    ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
			}
		}
        
	}
	
	/// <summary>
	/// Every trade level shows a priest cost of 1 alongside its stone cost and gold production.
	/// Demolish shows one worker.
	/// </summary>
	public override void OnButtonInfo()
	{
		if(mButtonObject.mHasResourcePopup)
		{
			Building.TradingMarketFunctionnality tmf = null;
			if(Building.BaseFunctionnality.GetThisFunctionnality<Building.TradingMarketFunctionnality>(mBuilding.BuildingFunctionnality, out tmf))
			{
				mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x,
					mButtonObject.ScreenPosition.y + -122f));
		
				switch(mButtonObject.mAssociatedAction)
				{
					case "market_level1":
						mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost, 1);
						mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, 
							tmf.MarketTradeInfo.Trade_1_StoneCost);
						mMenu.mResourcePopup.SetTitle("MARKET_TRADE");
						mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction, 
							tmf.MarketTradeInfo.Trade_1_Gold);
				        mMenu.mResourcePopup.ShowPopup(true);
						break;
					case "market_level2":
						mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost, 1);
						mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, 
							tmf.MarketTradeInfo.Trade_2_StoneCost);
						mMenu.mResourcePopup.SetTitle("MARKET_TRADE");
						mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction, 
							tmf.MarketTradeInfo.Trade_2_Gold);
				        mMenu.mResourcePopup.ShowPopup(true);
						break;
					case "market_level3":
						mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost, 1);
						mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, 
							tmf.MarketTradeInfo.Trade_3_StoneCost);
						mMenu.mResourcePopup.SetTitle("MARKET_TRADE");
						mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction, 
							tmf.MarketTradeInfo.Trade_3_Gold);
				        mMenu.mResourcePopup.ShowPopup(true);
						break;
					case "demolish":
						mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, 1);
						mMenu.mResourcePopup.SetTitle("DEMOLISH");
				        mMenu.mResourcePopup.ShowPopup(true);
						break;
				}
			}
		}
        base.OnButtonInfo();
	}

	public override void OnButtonQuit()
	{
		// Unlike the house version, this clears the resource popup whether or not the button has
		// one.
		mMenu.mResourcePopup.ShowPopup(false);
		mMenu.mResourcePopup.ResetValue();
        base.OnButtonQuit();
	}
}
