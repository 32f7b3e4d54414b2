/*
 * Drives the "repair" and "demolish" buttons of an embellishment building's menu; each sends one
 * worker to the building. On start the repair label shows the building's collected gold. The state
 * update shows or hides repair according to the embellish feature flag and the building's state,
 * and enables either button when a builder is free and the building is accessible. A click records
 * a metric, plays the click sound and dispatches the worker with a demolish or embellish action,
 * and only repair also fires a scenario trigger. The info popup takes its costs from
 * mBuildingInfo, and the quit handler clears it.
 */
using UnityEngine;

/// <summary>
/// Script for main button actions of the embellish menu in the player camp GUI
/// </summary>
public class EmbellishMenuScript : InGameButtonBase
{
    protected override void LocalStart()
    {
        Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
        if (mButtonObject.mAssociatedAction == "repair")
        {
            // The label shows CollectedGold, the same value the repair popup lists as gold
            // production; the character size is fixed at 26.
            mButtonObject.textLabel.Text = building.GetBuildingInfo().CollectedGold.ToString();
            mButtonObject.textLabel.characterSize = 26;
        }
    }

    /// <summary>
    /// Check all conditions to see whether the button should be enabled
    /// </summary>
    protected override void UpdateButtonState()
    {
        // base.UpdateButtonState is called inside each action branch, so a button whose action is
        // neither "repair" nor "demolish" never reaches it.
        if (mButtonObject.mAssociatedAction == "repair")
        {
            Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

            // Under the Civilization flag, repair is hidden while the building is in
            // Idle_EmbellishCivillization; under Tree, it is hidden in every state except
            // Idle_EmbellishTree.
            if ((building.CurrentState.BuildingStateID == Building.BuildingStateID.Idle_EmbellishCivillization && ConfigSwitcher.FeatureFlags.EmbellishFlag == ConfigSwitcher.EmbellishFeatureFlag.Civilization) ||
                (building.CurrentState.BuildingStateID != Building.BuildingStateID.Idle_EmbellishTree && ConfigSwitcher.FeatureFlags.EmbellishFlag == ConfigSwitcher.EmbellishFeatureFlag.Tree))
            {
                // Visibility is tested first so SetVisible is called only on a change; while
                // hidden, the enabled state is not updated.
                if (mButtonObject.ButtonIsVisible)
                {
                    mButtonObject.SetVisible(false);
                }
            }
            else
            {
                if (mButtonObject.ButtonIsVisible == false)
                {
                    mButtonObject.SetVisible(true);
                }

                // With 0 free builders, or an inaccessible building, a visible repair button stays
                // disabled.
                if ((ResourceManager.Instance().GetAvailableBuilders() >= 1) && building.IsAccessible())
                {
                    mButtonObject.SetEnabled(true);
                }
                else
                {
                    mButtonObject.SetEnabled(false);
                }
            }

            base.UpdateButtonState();
        }
	
        // Demolish has no visibility rule and uses the same builder and accessibility test as
        // repair.
        if (mButtonObject.mAssociatedAction == "demolish")
        {
            Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

            if ((ResourceManager.Instance().GetAvailableBuilders() >= 1) && building.IsAccessible())
            {
                mButtonObject.SetEnabled(true);
            }
            else
            {
                mButtonObject.SetEnabled(false);
            }
            
            base.UpdateButtonState();
        }
    }
    
    /// <summary>
    /// Callback on button click, want to send this menu button a worker character
    /// </summary>
    void OnButtonClicked()
    {
        // A disabled button records no metric and plays no sound.
        if (gameObject.GetComponent<Button> ().ButtonIsEnable) 
        {
            switch(gameObject.GetComponent<Button>().mAssociatedAction) 
            {
                case "demolish":
                {
                    // Demolish records Tree_Destroying and repair records Tree_Harvesting; each is
                    // recorded before the sound and the dispatch.
                    MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Tree_Destroying);
                    AudioManager.PlayOneShotSFX("012_gui_button_click");

                    Character.ActionType characterAction = new WorkerCharacter.CharacterAction_Demolish ();
                    // The action is attached to the building and the same instance is dispatched
                    // with one worker; unlike the dealer trades, no expense payload is set.
                    BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).SetCharacterActionOnBuilding (characterAction);
                    CharacterManager.Instance().DispatchCharacter (CharacterType.CharacterType_Worker, characterAction, 1, mMenu.GetCurrentBuildingID ());
                    break;
                }
                case "repair":
                {
                    MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Tree_Harvesting);
                    AudioManager.PlayOneShotSFX("012_gui_button_click");
                    
                    Character.ActionType characterAction = new WorkerCharacter.CharacterAction_DoActionOnEmbellish ();
                    BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).SetCharacterActionOnBuilding (characterAction);
                    CharacterManager.Instance().DispatchCharacter (CharacterType.CharacterType_Worker, characterAction, 1, mMenu.GetCurrentBuildingID ());
                    // Only repair sends the scenario trigger.
                    ScenarioManager.SendTrigger (new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
                    break;
                }
            }
        }
    }

    public override void OnButtonInfo ()
    {
        if (mButtonObject.mHasResourcePopup)
        {
            if (mButtonObject.mAssociatedAction == "demolish")
            {
                // The demolish popup lists the worker cost from mBuildingInfo and takes its title
                // from the button's tooltip ID.
                mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y - 122f));
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, mBuildingInfo.WorkersCost);
                mMenu.mResourcePopup.SetTitle(mButtonObject.mTooltipTitleID);
                mMenu.mResourcePopup.ShowPopup(true);
            }

            if (mButtonObject.mAssociatedAction == "repair")
            {
                Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

                Building.EmbellishTreeFunctionnality embellishFunctionnality = null;
                // The repair popup appears only when the building has an
                // EmbellishTreeFunctionnality, but every value it shows comes from mBuildingInfo,
                // not from that functionality.
                if (Building.BaseFunctionnality.GetThisFunctionnality(building.BuildingFunctionnality, out embellishFunctionnality))
                {
                    mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y - 122f));
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, mBuildingInfo.WorkersCost);
                    // JoyPerHouse is listed here as a joy cost of the repair.
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.JoyCost, mBuildingInfo.JoyPerHouse);
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction, mBuildingInfo.CollectedGold);
                    mMenu.mResourcePopup.SetTitle("HARVEST_TREE");
                    mMenu.mResourcePopup.ShowPopup(true);
                }
            }
        }
        
        base.OnButtonInfo();
    }

    public override void OnButtonQuit()
    {
        if (mButtonObject.mHasResourcePopup)
        {
            // Hides and clears the popup for any button that has one, whichever action it carries.
            mMenu.mResourcePopup.ShowPopup(false);
            mMenu.mResourcePopup.ResetValue();
        }
        
        base.OnButtonQuit();
    }
}
