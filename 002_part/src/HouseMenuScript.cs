/*
 * Drives the upgrade and demolish buttons in a house's bottom menu. It subclasses
 * InGameButtonBase, whose Start and Update call UpdateButtonState every frame. The state check,
 * the click handler and the hover popup all look up the selected building through the menu's
 * building ID. GetUpgradeBuildingInfo maps the house's current stage to the next stage's info, so
 * the costs that are shown, checked and charged all come from that next stage. A click dispatches
 * one worker with a matching action, and an upgrade also stores the next stage's gold and stone
 * cost as the building's payload.
 */
using UnityEngine;

public class HouseMenuScript : InGameButtonBase 
{
	/// <summary>
	/// Runs every frame from the base Update. It sets visibility and enabled state from the current
	/// resources, then calls the base so a scenario lock can still force the button off.
	/// </summary>
	protected override void UpdateButtonState()
    {
		// mMenu is assigned in the base Start, so this guard covers calls that run before Start
		// has set it.
		if(mMenu == null)
		{
			Debug.LogWarning("Crash évité UpdateButtonState(mMenu)");
			return;
		}
		Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
		if(building == null)
		{
			Debug.LogWarning("Crash évité UpdateButtonState (building)");
			return ;
		}
		BuildingInfo bInfo = building.GetBuildingInfo();
		int goldCost = 0;
        int stoneCost = 0;
        int workerCost = 0; 
		
		// A State4 house has no next stage, so its upgrade button is hidden rather than disabled.
		// The demolish handling further down still runs.
		if(bInfo.buildingTypeID == BuildingTypeID.House01_State4 
			|| bInfo.buildingTypeID == BuildingTypeID.House02_State4
			|| bInfo.buildingTypeID == BuildingTypeID.House03_State4
			|| bInfo.buildingTypeID == BuildingTypeID.House04_State4)
		{
			if(mButtonObject.mAssociatedAction == "upgrade")
			{
				mButtonObject.SetVisible(false);
			}
		}
		else
		{
			// Costs come from the next stage, not the current one. For a House01_State2, the
			// checks below use House01_State3's gold, stone and worker costs.
			bInfo = GetUpgradeBuildingInfo();
			
	        goldCost = bInfo.GoldCost;
	        stoneCost = bInfo.StoneCost;
	        workerCost = bInfo.WorkersCost;
			// Upgrade is blocked when any one cost is unaffordable, or when the next stage needs a
			// spruce set other than the current one. For example, 40 gold against a gold cost of
			// 50 disables the button whatever the stone and builders are.
			if(ResourceManager.Instance().GetGold() < goldCost || 
				ResourceManager.Instance().GetStone() < stoneCost || 
				ResourceManager.Instance().GetAvailableBuilders()<workerCost ||
				(bInfo.NeedFirstSet && 
					CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_FirstSet) ||
				(bInfo.NeedSecondSet && 
					CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_SecondSet))
	        {
				if(mButtonObject.mAssociatedAction == "upgrade")
				{
					mButtonObject.SetEnabled(false);
				}
	        }
	        else if(building.IsAccessible())
			{
				if(mButtonObject.mAssociatedAction == "upgrade")
				{
					mButtonObject.SetEnabled(true);
				}
			}
		}
		if(mButtonObject.mAssociatedAction == "demolish")
		{
			// Demolishing needs one free builder, which matches the single worker dispatched on
			// click.
			mButtonObject.SetEnabled(ResourceManager.Instance().GetAvailableBuilders()>=1);
		}

		// Called last so the base scenario lock overrides anything set above.
		base.UpdateButtonState();
    }

	void OnButtonClicked()
	{
		// A click on a disabled button does nothing.
		if(gameObject.GetComponent<Button>().ButtonIsEnable)
		{
			AudioManager.PlayOneShotSFX("012_gui_button_click", false);
	       	// Any pending menu action is cancelled before the new one is dispatched.
	       	mMenu.CancelAction();
			Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
			switch(gameObject.GetComponent<Button>().mAssociatedAction)
			{
			
				case "upgrade":
		            MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Build);
					
			 		Character.ActionType characterAction = new WorkerCharacter.CharacterAction_Upgrade();
					// The same action object is attached to the building and handed to the
					// dispatched worker, with one worker sent in each case.
					building.SetCharacterActionOnBuilding(characterAction);
		    		CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, characterAction, 
						1, mMenu.GetCurrentBuildingID());

					BuildingInfo bInfo = GetUpgradeBuildingInfo();
					

					// The payload records what the upgrade will spend: the next stage's gold and
					// stone, with no egg.
					building.Payload = new ExpensePayload( 
					                                         bInfo.GoldCost, 
					                                         bInfo.StoneCost,
					                                         EggType.None );
					

					// Only the upgrade click sends a scenario trigger; demolish sends none.
					ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));

			 		break;
				
				case "demolish":
		            MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Destroy);
					

			 		Character.ActionType demolishAction = new WorkerCharacter.CharacterAction_Demolish();
					building.SetCharacterActionOnBuilding(demolishAction);
			 		CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, demolishAction, 
						1, mMenu.GetCurrentBuildingID());
					

					break;
				
			}
		}
	}

	
	/// <summary>
	/// Steps State1 to State2, State2 to State3 and State3 to State4 within the same house number.
	/// Any other type, including State4, gets its own info back unchanged.
	/// </summary>
	private BuildingInfo GetUpgradeBuildingInfo()
	{
		BuildingInfo bInfo = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).GetBuildingInfo();
		if(bInfo.buildingTypeID == BuildingTypeID.House01_State1)
		{
			bInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House01_State2);
		}
		else if(bInfo.buildingTypeID == BuildingTypeID.House01_State2)
		{
			bInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House01_State3);
		}
		else if(bInfo.buildingTypeID == BuildingTypeID.House01_State3)
		{			
			bInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House01_State4);
		}
		else if(bInfo.buildingTypeID == BuildingTypeID.House02_State1)
		{
			bInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House02_State2);
		}
		else if(bInfo.buildingTypeID == BuildingTypeID.House02_State2)
		{
			bInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House02_State3);
		}
		else if(bInfo.buildingTypeID == BuildingTypeID.House02_State3)
		{			
			bInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House02_State4);
		}
		else if(bInfo.buildingTypeID == BuildingTypeID.House03_State1)
		{
			bInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House03_State2);
		}
		else if(bInfo.buildingTypeID == BuildingTypeID.House03_State2)
		{
			bInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House03_State3);
		}
		else if(bInfo.buildingTypeID == BuildingTypeID.House03_State3)
		{			
			bInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House03_State4);
		}
		else if(bInfo.buildingTypeID == BuildingTypeID.House04_State1)
		{
			bInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House04_State2);
		}
		else if(bInfo.buildingTypeID == BuildingTypeID.House04_State2)
		{
			bInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House04_State3);
		}
		else if(bInfo.buildingTypeID == BuildingTypeID.House04_State3)
		{			
			bInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House04_State4);
		}
		return bInfo;
	}
	
	/// <summary>
	/// Fills the resource popup with the next stage's costs and production, then lets the base show
	/// any text popup.
	/// </summary>
	public override void OnButtonInfo()
	{
		if(mButtonObject.mHasResourcePopup)
		{
			if(gameObject.GetComponent<Button>().mAssociatedAction == "upgrade")
			{
				
	
				BuildingInfo bInfo = GetUpgradeBuildingInfo();
							
				mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x,
					mButtonObject.ScreenPosition.y + -122f));
				// The worker cost goes under one of three popup items, depending on which spruce
				// set the next stage needs. If both flags are set, the first set wins.
				if(bInfo.WorkersCost>0)
				{
					if(bInfo.NeedFirstSet)
					{
						mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerFirstSpruceUpCost, bInfo.WorkersCost);
					}
					else if(bInfo.NeedSecondSet)
					{
						mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerSecondSpruceUpCost, bInfo.WorkersCost);
					}
					else
					{
						mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, bInfo.WorkersCost);
					}
				}
				// Zero values are skipped so the popup lists only the costs and outputs that
				// apply.
				if(bInfo.StoneCost>0)
				{
					mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, bInfo.StoneCost);
				}
				if(bInfo.GoldCost>0)
				{
					mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, bInfo.GoldCost);
				}
				if(bInfo.CollectedGold>0)
				{
					mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction, bInfo.CollectedGold);
				}
				if(bInfo.CollectedStone>0)
				{
					mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneProduction, bInfo.CollectedStone);
				}
				mMenu.mResourcePopup.SetTitle("IMPROVE");
	        	mMenu.mResourcePopup.ShowPopup(true);
			}
			else if(gameObject.GetComponent<Button>().mAssociatedAction == "demolish")
			{
				BuildingInfo bInfo = GetUpgradeBuildingInfo();
				
				mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x,
					mButtonObject.ScreenPosition.y + -122f));
				mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, 
					bInfo.WorkersCost);
				mMenu.mResourcePopup.SetTitle("DEMOLISH");
	        	mMenu.mResourcePopup.ShowPopup(true);
			}
		}
        base.OnButtonInfo();
	}

	//Mouse-Off on Button Event
	public override void OnButtonQuit()
	{
		// ResetValue empties the popup so the next hover starts from blank values.
		if(mButtonObject.mHasResourcePopup)
		{
			mMenu.mResourcePopup.ShowPopup(false);
			mMenu.mResourcePopup.ResetValue();
		}
        base.OnButtonQuit();
	}

}
