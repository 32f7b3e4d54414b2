/*
 * Drives the harvest button of an egg building's menu, where one priest is sent to collect the
 * egg. The state update first guards against a missing menu or building, then enables harvest when
 * a priest is free, or hides the button once the egg has reached the Wait_Egg_Rotten state. A
 * click cancels any pending menu action, dispatches the priest with a harvest action and fires a
 * scenario trigger. The info and quit handlers show and clear a popup listing the one-priest cost.
 */
using UnityEngine;

/// <summary>
/// Script for main button actions of the egg menu in the player camp GUI
/// </summary>
public class EggMenuScript : InGameButtonBase
{
    /// <summary>
    /// Check all conditions to see whether the button should be enabled
    /// </summary>
    protected override void UpdateButtonState()
    {
        if (null == mMenu)
        {
            // Returning here also skips base.UpdateButtonState, so the base update does not run
            // for this frame.
            Debug.LogWarning("Crash évité UpdateButtonState(mMenu)");
            return;
        }

        Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
        if (null == building) 
        {
            Debug.LogWarning("Crash évité UpdateButtonState (building)");
            return;
        }

        if (mButtonObject.mAssociatedAction == "harvest")
        {
            // A rotten egg hides the button instead of disabling it, and nothing in this script
            // makes it visible again.
            if (building.CurrentState.BuildingStateID != Building.BuildingStateID.Wait_Egg_Rotten)
            {
                // The comparison is passed straight through, so with 0 free priests the button is
                // disabled.
                mButtonObject.SetEnabled(ResourceManager.Instance().GetAvailablePriests () >= 1);
            }
            else
            {
                mButtonObject.SetVisible(false);
            }
        }
        base.UpdateButtonState();
    }

    /// <summary>
    /// Callback on button click, want to send this menu button a priest character
    /// </summary>
    void OnButtonClicked()
    {
        if (gameObject.GetComponent<Button> ().ButtonIsEnable) 
        {
            AudioManager.PlayOneShotSFX("012_gui_button_click");

            // Runs for every enabled click, before the building lookup and before any action
            // check.
            mMenu.CancelAction();

            Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

            switch(gameObject.GetComponent<Button>().mAssociatedAction) 
            {
            case "harvest":
                Character.ActionType characterAction = new PriestCharacter.CharacterAction_HarvestEgg ();
                building.SetCharacterActionOnBuilding (characterAction);
                CharacterManager.Instance().DispatchCharacter (CharacterType.CharacterType_Priest, characterAction, 1, mMenu.GetCurrentBuildingID ());
                // Only the harvest case sends the trigger, so a click on an unmatched action sends
                // none.
                ScenarioManager.SendTrigger (new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
                break;
            }
        }
    }

    public override void OnButtonInfo ()
    {
        // The popup is shown only for harvest buttons that have one, and lists just the priest
        // cost and a fixed title.
        if(mButtonObject.mHasResourcePopup && gameObject.GetComponent<Button>().mAssociatedAction == "harvest")
        {
            mMenu.mResourcePopup.SetPosition(new Vector2( mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y - 122f ));
            mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost, 1);
            mMenu.mResourcePopup.SetTitle("HARVEST_EGG");
            mMenu.mResourcePopup.ShowPopup(true);
        }  
        
        base.OnButtonInfo();
    }

    public override void OnButtonQuit()
    {
        // Buttons without a popup leave the shared popup untouched.
        if(mButtonObject.mHasResourcePopup)
        {
            mMenu.mResourcePopup.ShowPopup(false);
            mMenu.mResourcePopup.ResetValue();
        }  
        
        base.OnButtonQuit();
    }

    
}
