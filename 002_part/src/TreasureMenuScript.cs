/*
 * Controls the dig-treasure button of a building's in-game menu. UpdateButtonState looks up the
 * menu's current building and hides the upgrade button unless that building is waiting for a
 * treasure harvest. Otherwise it enables the button only when gold, stone and free builders cover
 * the building's costs, and with the magnifying-glass bonus it shows the treasure's type and
 * amount on the button. A click sends one worker to dig, and the info and quit handlers fill and
 * hide the shared resource popup. OnButtonInfo reads the building cached by UpdateButtonState, so
 * that update must have run with a found building first.
 */
using UnityEngine;

public class TreasureMenuScript : InGameButtonBase
{
    /// <summary>
    /// Cached by UpdateButtonState and read by OnButtonInfo for the bonus details; treasureFunc is
    /// filled from it in both places.
    /// </summary>
    Building building;
    Building.TreasureFunctionnality treasureFunc;
	
	protected override void UpdateButtonState()
    {
        Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
        // With no building for the current ID the method returns before base.UpdateButtonState,
        // and the cached building keeps its previous value.
        if (building == null)
        {
            return;
        }
        this.building = building;

        BuildingInfo info = building.GetBuildingInfo();

        int goldCost = 0, stoneCost = 0, workerCost = 0;

        // Outside the harvest-ready state the upgrade button is only hidden, and its enabled flag
        // is left as it was.
        if (building.CurrentState.BuildingStateID != Building.BuildingStateID.Wait_TreasureHarvestAvailable)
        {
            if (mButtonObject.mAssociatedAction == "upgrade")
            {
                mButtonObject.SetVisible(false);
            }
        }
        else
        {
            building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
            info = building.GetBuildingInfo();

            goldCost = info.GoldCost;
            stoneCost = info.StoneCost;
            workerCost = info.WorkersCost;

            // Any single shortfall disables the button; for example, 100 gold against a gold cost
            // of 120 disables it even if stone and builders suffice.
            if (ResourceManager.Instance().GetGold() < goldCost ||
                ResourceManager.Instance().GetStone() < stoneCost ||
                ResourceManager.Instance().GetAvailableBuilders() < workerCost)
            {
                if (mButtonObject.mAssociatedAction == "upgrade")
                    mButtonObject.SetEnabled(false);
            }
            else
            {
                // With enough resources the button is enabled only when the building is
                // accessible.
                if (mButtonObject.mAssociatedAction == "upgrade")
                    mButtonObject.SetEnabled(building.IsAccessible());
            }
        }
        if (ConsumablesManager.Instance().IsBonusActive(ConsumablesManager.BonusType.MagnifyinGlass))
        {
            // Each nonzero treasure type overwrites sprite and label in turn, so the last nonzero
            // one in the order food, stone, worker, priest is shown; with food 50 and stone 20 the
            // button shows the stone sprite and 20.
            mButtonObject.textLabel.characterSize = 24;
            Building.BaseFunctionnality.GetThisFunctionnality<Building.TreasureFunctionnality>(building.BuildingFunctionnality, out treasureFunc);
            if (treasureFunc.TreasureFood != 0)
            {
                mButtonObject.UpdateSprite("button_treasure_money_normal", "button_treasure_money_down", "button_treasure_money_normal", "button_treasure_money_disable");
                mButtonObject.textLabel.Text = treasureFunc.TreasureFood.ToString();
            }
            if (treasureFunc.TreasureStone != 0)
            {
                mButtonObject.UpdateSprite("button_treasure_stone_normal", "button_treasure_stone_down", "button_treasure_stone_normal", "button_treasure_stone_disable");
                mButtonObject.textLabel.Text = treasureFunc.TreasureStone.ToString();
            }
            if (treasureFunc.TreasureWorker != 0)
            {
                mButtonObject.UpdateSprite("button_treasure_worker_normal", "button_treasure_worker_down", "button_treasure_worker_normal", "button_treasure_worker_disable");
                mButtonObject.textLabel.Text = treasureFunc.TreasureWorker.ToString();
            }
            if (treasureFunc.TreasurePriest != 0)
            {
                mButtonObject.UpdateSprite("button_treasure_priest_normal", "button_treasure_priest_down", "button_treasure_priest_normal", "button_treasure_priest_disable");
                mButtonObject.textLabel.Text = treasureFunc.TreasurePriest.ToString();
            }
        }
        // The base update runs after the sprite and label changes on every path that found a
        // building.
        base.UpdateButtonState();
    }

    void OnButtonClicked()
    {
        // A disabled button gives no sound and no action.
        if (this.gameObject.GetComponent<Button>().ButtonIsEnable)
        {
            AudioManager.PlayOneShotSFX("012_gui_button_click", false);

            switch (this.gameObject.GetComponent<Button>().mAssociatedAction)
            {
                case "upgrade":
                    // The same action object is set on the building and passed to the dispatch,
                    // which asks for one worker sent to the current building ID.
                    Character.ActionType action = new WorkerCharacter.CharacterAction_Dig_Treasure();
                    BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).SetCharacterActionOnBuilding(action);
                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, action, 1, mMenu.GetCurrentBuildingID());
                    ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
                    break;
                // Any other associated action does nothing on click.
                default: break;
            }
        }
    }

    public override void OnButtonInfo()
    {
        // Only an upgrade button with a resource popup fills it; base.OnButtonInfo runs in every
        // case.
        if (mButtonObject.mHasResourcePopup == true && this.gameObject.GetComponent<Button>().mAssociatedAction == "upgrade")
        {
            BuildingInfo info = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).GetBuildingInfo();

            // The popup is placed at the button's screen x with its y shifted by -122.
            mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y + -122f));

            // Zero costs are skipped, so only the nonzero costs are set on the popup.
            if (info.WorkersCost > 0)
            {
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, info.WorkersCost);
            }
            if (info.StoneCost > 0)
            {
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, info.StoneCost);
            }
            if (info.GoldCost > 0)
            {
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, info.GoldCost);
            }

            if (ConsumablesManager.Instance().IsBonusActive(ConsumablesManager.BonusType.MagnifyinGlass))
            {
                // Unlike the button, which shows one treasure, every nonzero treasure amount is
                // set here, with food treasure shown as the gold production item.
                Building.BaseFunctionnality.GetThisFunctionnality<Building.TreasureFunctionnality>(building.BuildingFunctionnality, out treasureFunc);
                if (treasureFunc.TreasureFood != 0)
                {
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction, treasureFunc.TreasureFood);
                }
                if (treasureFunc.TreasureStone != 0)
                {
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneProduction, treasureFunc.TreasureStone);
                }
                if (treasureFunc.TreasureWorker != 0)
                {
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerProduction, treasureFunc.TreasureWorker);
                }
                if (treasureFunc.TreasurePriest != 0)
                {
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestProduction, treasureFunc.TreasurePriest);
                }
            }

            mMenu.mResourcePopup.SetTitle("Treasure_title");
            mMenu.mResourcePopup.ShowPopup(true);
        }
        base.OnButtonInfo();
    }

    public override void OnButtonQuit()
    {
        // Only buttons with a resource popup hide it and call ResetValue on it before the base
        // quit handler.
        if (mButtonObject.mHasResourcePopup == true)
        {
            mMenu.mResourcePopup.ShowPopup(false);
            mMenu.mResourcePopup.ResetValue();
        }
        base.OnButtonQuit();
    }
}
