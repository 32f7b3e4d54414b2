/*
 * Drives the buttons of a dealer building's menu, where a priest trades gold for stone or stone
 * for gold depending on the button's associated action, "trade_gold" or "trade_stone". On start it
 * caches the current building, writes the trade amounts into the button label and adds two
 * resource overlay icons. The state update enables a trade only when a priest is free, the player
 * holds enough of the resource being paid, and the building is accessible. A click dispatches one
 * priest with the matching trade action and stores the amount paid as the building's payload,
 * while the info and quit handlers fill and then clear the menu's shared resource popup.
 */
using UnityEngine;

public class DealerMenuScript : InGameButtonBase
{
    /// <summary>
    /// Set in LocalStart from the menu's current building ID and refreshed in UpdateButtonText;
    /// UpdateButtonState dereferences it without a null check, so it must hold a building before
    /// the state update runs.
    /// </summary>
    private Building currentBuilding;
    
    /// <summary>
    /// Do any local script initialization here.
    /// </summary>
    protected override void LocalStart()
    {
        // Must be fetched before UpdateButtonText, which reads the building's dealer functionality
        // through this field.
        currentBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
        UpdateButtonText();
        
        // The left overlay is the resource paid and the right one the resource received, so the
        // two actions swap the icon order; buttons with any other action get no overlay.
        if (mButtonObject.mAssociatedAction == "trade_gold")
        {
            UpdateIcons(mButtonObject, "icon_tooltip_steak", "icon_tooltip_stone");
        }
        else if (mButtonObject.mAssociatedAction == "trade_stone")
        {
            UpdateIcons(mButtonObject, "icon_tooltip_stone", "icon_tooltip_steak");
        }
    }

    /// <summary>
    /// Check all conditions to see whether the button should be enabled
    /// </summary>
    protected override void UpdateButtonState()
    {
        Building.DealerFunctionnality dealerFunctionnality = null;
        // When the building has no dealer functionality, neither branch runs and the enabled state
        // stays as it was before base.UpdateButtonState.
        if (Building.BaseFunctionnality.GetThisFunctionnality(currentBuilding.BuildingFunctionnality, out dealerFunctionnality))
        {
            if (mButtonObject.mAssociatedAction == "trade_gold")
            {
                // All three tests must pass; for example, with a GoldCost of 10 and 9 gold in
                // stock the button is disabled even with a free priest and an accessible building.
                if ((ResourceManager.Instance().GetAvailablePriests() >= 1) &&
                    (ResourceManager.Instance().GetGold() >= dealerFunctionnality.GoldCost) &&
                    currentBuilding.IsAccessible())
                {
                    mButtonObject.SetEnabled(true);
                }
                else
                {
                    mButtonObject.SetEnabled(false);
                }
            }
            else if (mButtonObject.mAssociatedAction == "trade_stone")
            {
                if ((ResourceManager.Instance().GetAvailablePriests() >= 1) &&
                    (ResourceManager.Instance().GetStone() >= dealerFunctionnality.StoneCost) &&
                    currentBuilding.IsAccessible())
                {
                    mButtonObject.SetEnabled(true);
                }
                else
                {
                    mButtonObject.SetEnabled(false);
                }
            }
        }
        // Called on every path, after the enabled state has been decided.
        base.UpdateButtonState();
    }
    
    /// <summary>
    /// Update the text of the button depending on the resource cost/production of the building
    /// </summary>
    private void UpdateButtonText()
    {
        Building.DealerFunctionnality dealerFunctionnality = null;
        if (Building.BaseFunctionnality.GetThisFunctionnality(currentBuilding.BuildingFunctionnality, out dealerFunctionnality))
        {
            // Refreshes the cached building from the menu, but the dealer functionality used below
            // was read from the building held before this refresh.
            currentBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
            switch (mButtonObject.mAssociatedAction)
            {
                case "trade_gold":
                    // The first value is the amount paid and the second the amount received, so
                    // "trade_stone" passes the same two costs in the opposite order; the third
                    // value is the same for both actions.
                    mButtonObject.SetTradeLabelValues(dealerFunctionnality.GoldCost, dealerFunctionnality.StoneCost, 22);
                    break;
                case "trade_stone":
                    mButtonObject.SetTradeLabelValues(dealerFunctionnality.StoneCost, dealerFunctionnality.GoldCost, 22);
                    break;
            }
        }
    }

    private void UpdateIcons(Button button, string left, string right)
    {
        // Sprite names are built by suffix, so "icon_tooltip_stone" becomes
        // "icon_tooltip_stone_normal", "_down" and "_disable"; the normal sprite fills both the
        // first and third slots.
        button.AddOverlay(left + "_normal", left + "_down", left + "_normal", left + "_disable");
        button.AddSecondOverlay(right + "_normal", right + "_down", right + "_normal", right + "_disable");
    }

    /// <summary>
    /// Callback on button click, want to send this menu button a Priest character
    /// </summary>
    void OnButtonClicked()
    {
        // A click on a disabled button does nothing, not even the click sound.
        if (gameObject.GetComponent<Button>().ButtonIsEnable)
        {
            AudioManager.PlayOneShotSFX("012_gui_button_click");

            // Looked up fresh from the menu instead of using the cached field.
            Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

            switch (gameObject.GetComponent<Button>().mAssociatedAction)
            {
                case "trade_gold":
                    // The same action instance is attached to the building and then handed to the
                    // dispatch, which requests one priest for this building.
                    Character.ActionType characterActionTradeGold = new PriestCharacter.CharacterAction_Trade_Dealer_Gold ();
                    building.SetCharacterActionOnBuilding (characterActionTradeGold);
                    CharacterManager.Instance ().DispatchCharacter (CharacterType.CharacterType_Priest, characterActionTradeGold, 1, mMenu.GetCurrentBuildingID ());

                    // The payload records only the gold paid (gold, stone, egg); if the building
                    // has no dealer functionality, the priest is still dispatched but no payload
                    // is set.
                    Building.DealerFunctionnality dealerFunctionnalityTradeGold = null;
                    if (Building.BaseFunctionnality.GetThisFunctionnality(building.BuildingFunctionnality, out dealerFunctionnalityTradeGold))
                    {
                        building.Payload = new ExpensePayload(dealerFunctionnalityTradeGold.GoldCost, 0, EggType.None);
                    }
                    break;
                case "trade_stone":
                    Character.ActionType characterActionTradeStone = new PriestCharacter.CharacterAction_Trade_Dealer_Stone ();
                    building.SetCharacterActionOnBuilding (characterActionTradeStone);
                    CharacterManager.Instance ().DispatchCharacter (CharacterType.CharacterType_Priest, characterActionTradeStone, 1, mMenu.GetCurrentBuildingID ());
                    
                    Building.DealerFunctionnality dealerFunctionnalityTradeStone = null;
                    if (Building.BaseFunctionnality.GetThisFunctionnality(building.BuildingFunctionnality, out dealerFunctionnalityTradeStone))
                    {
                        building.Payload = new ExpensePayload(0, dealerFunctionnalityTradeStone.StoneCost, EggType.None);
                    }
                    break;
            }

            // Sent for every enabled click once the switch is done, including actions that match
            // neither case.
            ScenarioManager.SendTrigger (new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
        }
    }

    public override void OnButtonInfo()
    {
        // Buttons without a resource popup skip straight to the base handler.
        if(mButtonObject.mHasResourcePopup)
        {
            Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

            // Places the popup 122 units below the button's screen position.
            mMenu.mResourcePopup.SetPosition(new Vector2( mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y - 122f ));

            Building.DealerFunctionnality dealerFunctionnality = null;
            if (Building.BaseFunctionnality.GetThisFunctionnality(building.BuildingFunctionnality, out dealerFunctionnality))
            {
                switch (mButtonObject.mAssociatedAction)
                {
                    case "trade_gold":
                        // The priest cost is fixed at 1, matching the single priest dispatched and
                        // the ">= 1" check in UpdateButtonState.
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost, 1);
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, dealerFunctionnality.GoldCost);
                        // The stone amount of a gold trade is shown as production, the stone the
                        // player receives; "trade_stone" mirrors this with gold.
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneProduction, dealerFunctionnality.StoneCost);
                        mMenu.mResourcePopup.SetTitle("TRADE_GOLD");
                        mMenu.mResourcePopup.ShowPopup(true);
                        break;
                    case "trade_stone":
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost, 1);
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, dealerFunctionnality.StoneCost);
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction, dealerFunctionnality.GoldCost);
                        mMenu.mResourcePopup.SetTitle("TRADE_STONE");
                        mMenu.mResourcePopup.ShowPopup(true);
                        break;
                }
            }
        }

        // Runs whether or not the popup was filled.
        base.OnButtonInfo();
    }

    public override void OnButtonQuit()
    {
        // Hides and clears the popup without checking mHasResourcePopup, unlike the other menu
        // scripts.
        mMenu.mResourcePopup.ShowPopup(false);
        mMenu.mResourcePopup.ResetValue();
        base.OnButtonQuit();
    }
}
