/*
 * Drives the buttons of an embellishment site, where a worker builds one of six embellishments
 * chosen by the button's associated action. Each check looks up the BuildingInfo keyed by the Type
 * of the action object, and the Action property creates a new action instance on every read. The
 * button is enabled when gold, stone and free builders cover the costs and the required spruce set
 * matches. A click dispatches one worker, stores the gold and stone cost as the building's
 * payload, refreshes the menu and switches to the button's submenu. The info popup lists only the
 * nonzero costs and the joy produced.
 */
using System;
using UnityEngine;

/// <summary>
/// Script for main button actions of the Embellish Site Action menu in the player camp GUI
/// </summary>
public class EmbellishSiteMenuScript : InGameButtonBase
{
    /// <summary>
    /// Check all conditions to see whether the button should be enabled
    /// </summary>
    protected override void UpdateButtonState()
    {
        // The action's Type is cast to BuildingTypeID to select which building info supplies the
        // costs.
        BuildingInfo buildingInfo = BuildingsInfoLoader.GetBuildingInfo((BuildingTypeID)Action.Type);
        // Any one shortfall disables the button; for example, GoldCost 50, StoneCost 0,
        // WorkersCost 1 with 60 gold, no stone, one builder and no set flag enables it, while
        // NeedFirstSet also requires the current spruce type to be exactly the first set.
        if (ResourceManager.Instance ().GetGold () < buildingInfo.GoldCost ||
            ResourceManager.Instance ().GetStone () < buildingInfo.StoneCost ||
            ResourceManager.Instance ().GetAvailableBuilders () < buildingInfo.WorkersCost ||
            (buildingInfo.NeedFirstSet && CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_FirstSet) ||
            (buildingInfo.NeedSecondSet && CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_SecondSet))
        {
            mButtonObject.SetEnabled (false);
        } 
        else
        {
            mButtonObject.SetEnabled (true);
        }
        base.UpdateButtonState();
    }

    /// <summary>
    /// Callback on button click, want to send this menu button a worker character
    /// </summary>
    void OnButtonClicked()
    {
        if (gameObject.GetComponent<Button> ().ButtonIsEnable) {
            MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Tree_Planting);
            AudioManager.PlayOneShotSFX("012_gui_button_click");
            
            // Action is read once here, so the building, the dispatch and the cost lookup all use
            // the same instance.
            Character.ActionType characterAction = Action;
            Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
            building.SetCharacterActionOnBuilding (characterAction);
            CharacterManager.Instance().DispatchCharacter (CharacterType.CharacterType_Worker, characterAction, 1, mMenu.GetCurrentBuildingID ());
            BuildingInfo buildingInfo = BuildingsInfoLoader.GetBuildingInfo((BuildingTypeID)characterAction.Type);
            // Unlike the dealer trades, both the gold and the stone cost go into the payload.
            building.Payload = new ExpensePayload(buildingInfo.GoldCost, buildingInfo.StoneCost, EggType.None);
            // The menu is refreshed before switching to the submenu named by the clicked button.
            mMenu.UpdateMenu();
            mMenu.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);

            ScenarioManager.SendTrigger (new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
        }
    }


    /// <summary>
    /// Returns a new action object on each read; any unmatched action string yields
    /// CharacterAction_None.
    /// </summary>
    private Character.ActionType Action
    {
        get
        {
            switch (mButtonObject.mAssociatedAction)
            {
            case "build_embellish01":
                return new WorkerCharacter.CharacterAction_Build_Embellish01();
            case "build_embellish02":
                return new WorkerCharacter.CharacterAction_Build_Embellish02();
            case "build_embellish03":
                return new WorkerCharacter.CharacterAction_Build_Embellish03();
            case "build_embellish04":
                return new WorkerCharacter.CharacterAction_Build_Embellish04();
            case "build_embellish05":
                return new WorkerCharacter.CharacterAction_Build_Embellish05();
            case "build_embellish06":
                return new WorkerCharacter.CharacterAction_Build_Embellish06();
            default:
                return new Character.CharacterAction_None ();
            }  
        }
    }

    public override void OnButtonInfo ()
    {
        if(mButtonObject.mHasResourcePopup)
        {
            BuildingInfo buildingInfo = BuildingsInfoLoader.GetBuildingInfo((BuildingTypeID)Action.Type);
            mMenu.mResourcePopup.SetPosition(new Vector2( mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y - 122f ));
            // The worker cost goes to one of three popup rows; if both set flags are true,
            // NeedFirstSet wins because it is tested first.
            if(buildingInfo.WorkersCost > 0)
            {
                if(buildingInfo.NeedFirstSet)
                {
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerFirstSpruceUpCost, buildingInfo.WorkersCost);
                }
                else if(buildingInfo.NeedSecondSet)
                {
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerSecondSpruceUpCost, buildingInfo.WorkersCost);
                }
                else
                {
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, buildingInfo.WorkersCost);
                }
            }
            // Zero values are skipped, so the popup lists only the costs that apply; OnButtonQuit
            // clears them with ResetValue.
            if(buildingInfo.StoneCost > 0)
            {
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, buildingInfo.StoneCost);
            }
            if(buildingInfo.GoldCost > 0)
            {
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, buildingInfo.GoldCost);
            }
            if(buildingInfo.JoyPerHouse > 0)
            {
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.JoyProduction, buildingInfo.JoyPerHouse);
            }
            
            // The title comes from the building info's displayName rather than a fixed string ID.
            mMenu.mResourcePopup.SetTitle(buildingInfo.displayName);
            mMenu.mResourcePopup.ShowPopup(true);
        }  
        
        base.OnButtonInfo();
    }

    public override void OnButtonQuit()
    {
        if(mButtonObject.mHasResourcePopup)
        {
            mMenu.mResourcePopup.ShowPopup(false);
            mMenu.mResourcePopup.ResetValue();
        }  
        
        base.OnButtonQuit();
    }
}
