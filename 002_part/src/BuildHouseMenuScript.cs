/*
 * Runs a building menu's build buttons for homes, quarry, temple, market, pyramid and upgrade,
 * plus its open_menu button. The Action property turns the button's action string into a worker
 * action whose Type also keys the building info used for costs. A state update enables a build
 * button only when gold, stone, free builders and any required spruce set are met and the building
 * is accessible. A click dispatches one worker, records the gold and stone cost as the building's
 * payload, and moves to the button's submenu.
 */
using UnityEngine;

public class BuildHouseMenuScript : InGameButtonBase
{
	protected override void UpdateButtonState ()
	{
		// Fetched up front but used only in the branch below; when resources suffice and the
		// building is not accessible, the enabled flag is left as it was.
		Building lBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

        if (mButtonObject.mAssociatedAction != "open_menu")
        {
			BuildingInfo lBuildingInfo = BuildingsInfoLoader.GetBuildingInfo((BuildingTypeID)Action.Type);

			// check for resource amount?
			if( (ResourceManager.Instance().GetGold() < lBuildingInfo.GoldCost) || 
			    (ResourceManager.Instance().GetStone() < lBuildingInfo.StoneCost) ||
			    (ResourceManager.Instance().GetAvailableBuilders() < lBuildingInfo.WorkersCost) ||
			   (lBuildingInfo.NeedFirstSet && CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_FirstSet) ||
			   (lBuildingInfo.NeedSecondSet && CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_SecondSet))
			{
				mButtonObject.SetEnabled(false);
			}
			else
			{
				if(lBuilding.IsAccessible())
					mButtonObject.SetEnabled(true);
			}
        }

		base.UpdateButtonState();
	}

	private void OnButtonClicked()
	{
		if(!gameObject.GetComponent<Button>().ButtonIsEnable) return;

		AudioManager.PlayOneShotSFX("012_gui_button_click", false);

		switch(mButtonObject.mAssociatedAction)
		{
		    case "open_menu":
				BottomMenuGUI lBottomMenuGUI = GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();
				lBottomMenuGUI.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);
				break;

            default:
				MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Build);

                Building lBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
                // Action is read three times here, and each read makes a new object of the same
                // type: one stored on the building, one dispatched with one worker, and one used
                // to find the building info.
                lBuilding.SetCharacterActionOnBuilding(Action);
				CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, Action, 1, mMenu.GetCurrentBuildingID());
				BuildingInfo lBuildingInfo = BuildingsInfoLoader.GetBuildingInfo((BuildingTypeID)Action.Type);
                // The payload is set after dispatch, from the same building info the enable check
                // used, with EggType.None.
                lBuilding.Payload = new ExpensePayload(lBuildingInfo.GoldCost, lBuildingInfo.StoneCost, EggType.None);

				mMenu.UpdateMenu();
				mMenu.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);
                ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
				break;	
		}
	}

	/// <summary>
	/// Maps each known action string to a new worker action; build_temple maps to
	/// CharacterAction_Build_Bank, and unknown strings give CharacterAction_None.
	/// </summary>
	private Character.ActionType Action
    {
		get
        {
            switch (mButtonObject.mAssociatedAction)
            {
				case "build_home_1_0":
					return new WorkerCharacter.CharacterAction_Build_Home_1();
					
				case "build_home_2_0":
					return new WorkerCharacter.CharacterAction_Build_Home_2();
					
				case "build_home_3_0":
					return new WorkerCharacter.CharacterAction_Build_Home_3();

				case "build_home_4_0":
					return new WorkerCharacter.CharacterAction_Build_Home_4();
					
				case "build_quarry":
					return new WorkerCharacter.CharacterAction_Build_Quarry();
					
				case "build_temple":
					return new WorkerCharacter.CharacterAction_Build_Bank();
					
				case "build_market":
					return new WorkerCharacter.CharacterAction_Build_Market();

				case "build_pyramid":
					return new WorkerCharacter.CharacterAction_Build_Pyramid();

				case "upgrade":
					return new WorkerCharacter.CharacterAction_Upgrade();

                default:
                    return new Character.CharacterAction_None();
            }
        }
    }

    public override void OnButtonInfo()
    {
		if(mScanario_TootipLocked) return;

		if(mButtonObject.mHasResourcePopup)
		{
			BuildingInfo lBuilding = BuildingsInfoLoader.GetBuildingInfo((BuildingTypeID)Action.Type);
			mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y - 122f));

			if(lBuilding.WorkersCost > 0)
			{
				// The worker cost goes under a spruce-specific item when the building needs a set,
				// and under plain WorkerCost otherwise; costs and productions of zero are left
				// off.
				if(lBuilding.NeedFirstSet)
					mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerFirstSpruceUpCost, lBuilding.WorkersCost);
				else if(lBuilding.NeedSecondSet)
					mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerSecondSpruceUpCost, lBuilding.WorkersCost);
				else
					mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, lBuilding.WorkersCost);
			}
				
			if(lBuilding.StoneCost > 0)
				mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, lBuilding.StoneCost);

			if(lBuilding.GoldCost > 0)
				mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, lBuilding.GoldCost);
				
			if(lBuilding.CollectedGold > 0)
				mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction, lBuilding.CollectedGold);

			if(lBuilding.CollectedStone > 0)
				mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneProduction, lBuilding.CollectedStone);
			
			mMenu.mResourcePopup.SetTitle(lBuilding.displayName);
			mMenu.mResourcePopup.ShowPopup(true);
		}
		
		base.OnButtonInfo();
	}

	public override void OnButtonQuit()
	{
		if(mScanario_TootipLocked) return;

		if(mButtonObject.mHasResourcePopup)
		{		
			mMenu.mResourcePopup.ShowPopup(false);
			mMenu.mResourcePopup.ResetValue();
		}
		
		base.OnButtonQuit();
	}
}
