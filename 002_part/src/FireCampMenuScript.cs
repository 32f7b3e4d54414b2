/*
 * Drives the "Stop_Fire" button of a fire camp menu, where one priest is sent to the building and
 * gold is spent. On start the label shows the gold cost; the state update enables the button when
 * a priest is free, gold covers the cost and the building is accessible. A click dispatches the
 * priest with the fire camp action and records the gold as the building's payload, then fires a
 * scenario trigger. The info and quit handlers show and clear the shared resource popup.
 */
using UnityEngine;

public class FireCampMenuScript : InGameButtonBase
{
    /// <summary>
    /// Do any local script initialization here.
    /// </summary>
    protected override void LocalStart()
    {
        Building building = BuildingManager.Instance ().GetBuildingByID (mMenu.GetCurrentBuildingID ());
        Building.FireCampFunctionnality fireCampFunctionnality = null;
        // The label is set only when the building has fire camp functionality and the button's
        // action is "Stop_Fire"; otherwise it is left as it is.
        if (Building.BaseFunctionnality.GetThisFunctionnality(building.BuildingFunctionnality, out fireCampFunctionnality))
        {
            if (mButtonObject.mAssociatedAction == "Stop_Fire")
            {
                mButtonObject.textLabel.Text = fireCampFunctionnality.GoldCost.ToString ();
                mButtonObject.textLabel.characterSize = 26;
            }
        }
    }

    /// <summary>
    /// Check all conditions to see whether the button should be enabled
    /// </summary>
    protected override void UpdateButtonState()
    {
        Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

        Building.FireCampFunctionnality fireCampFunctionnality = null;
        // Without fire camp functionality, the enabled state is left unchanged before the base
        // update.
        if (Building.BaseFunctionnality.GetThisFunctionnality(building.BuildingFunctionnality, out fireCampFunctionnality))
        {
            if (mButtonObject.mAssociatedAction == "Stop_Fire")
            {
                // The gold test uses ">=", so with a GoldCost of 20 and exactly 20 gold the button
                // is enabled.
                if ((ResourceManager.Instance().GetAvailablePriests() >= 1) && 
                    (ResourceManager.Instance().GetGold() >= fireCampFunctionnality.GoldCost) && building.IsAccessible())
                {
                    mButtonObject.SetEnabled(true);
                }
                else
                {
                    mButtonObject.SetEnabled(false);
                }
            }
        }

        base.UpdateButtonState();
    }

    /// <summary>
    /// Callback on button click, want to send this menu button a Priest character
    /// </summary>
    void OnButtonClicked()
    {
        if (gameObject.GetComponent<Button>().ButtonIsEnable)
        {
            AudioManager.PlayOneShotSFX("012_gui_button_click");

            Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

            switch (gameObject.GetComponent<Button>().mAssociatedAction)
            {
                case "Stop_Fire":
                    Character.ActionType characterActionTradeGold = new PriestCharacter.CharacterAction_Fire_camp ();
                    // The action is attached to the building and the same instance is dispatched,
                    // requesting one priest.
                    building.SetCharacterActionOnBuilding (characterActionTradeGold);
                    CharacterManager.Instance ().DispatchCharacter (CharacterType.CharacterType_Priest, characterActionTradeGold, 1, mMenu.GetCurrentBuildingID ());

                    Building.FireCampFunctionnality fireCampFunctionnalityTradeGold = null;
                    if (Building.BaseFunctionnality.GetThisFunctionnality(building.BuildingFunctionnality, out fireCampFunctionnalityTradeGold))
                    {
                        // Only gold is recorded; if the functionality is missing, the priest is
                        // still dispatched but no payload is set.
                        building.Payload = new ExpensePayload(fireCampFunctionnalityTradeGold.GoldCost, 0, EggType.None);
                    }
                    break;
            }

            // Sent for every enabled click, whatever the action.
            ScenarioManager.SendTrigger (new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
        }
    }

    
    public override void OnButtonInfo()
    {
        if(mButtonObject.mHasResourcePopup)
        {
            Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
            
            mMenu.mResourcePopup.SetPosition(new Vector2( mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y - 122f ));

            Building.FireCampFunctionnality fireCampFunctionnality = null;
            if (Building.BaseFunctionnality.GetThisFunctionnality(building.BuildingFunctionnality, out fireCampFunctionnality))
            {
                switch (mButtonObject.mAssociatedAction)
                {
                    case "Stop_Fire":
                        // The priest cost of 1 matches the single priest dispatched on click.
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost, 1);
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, fireCampFunctionnality.GoldCost);
                        mMenu.mResourcePopup.SetTitle("STOP_FIRE");
                        mMenu.mResourcePopup.ShowPopup(true);
                        break;
                }
            }
        }
        
        base.OnButtonInfo();
    }


    public override void OnButtonQuit()
    {
        // Hides and clears the popup without checking mHasResourcePopup.
        mMenu.mResourcePopup.ShowPopup(false);
        mMenu.mResourcePopup.ResetValue();
        base.OnButtonQuit();
    }
}
