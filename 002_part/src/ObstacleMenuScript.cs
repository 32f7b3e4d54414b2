/// <summary>
/// The obstacle menu script.
/// </summary>
public class ObstacleMenuScript : InGameButtonBase
{

    /// <summary>
    /// Writes the price onto the label of the two actions whose cost comes from the obstacle
    /// functionality: the nomad's gold cost and the bridge's stone cost, both at character size 26.
    /// Other actions, such as demolish and remove_crocodile, keep their existing label text. If the
    /// building has no obstacle functionality, no label is touched.
    /// </summary>
    protected override void LocalStart()
    {
        // The building is looked up by the menu's current building id and used without a null
        // check, so the menu must already point at a valid building when this runs.
        Building bldg = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

        Building.ObstacleFunctionnality obstacleFuncPL;
        // GetThisFunctionnality returns true only when the building's functionality is an obstacle
        // one, and only then is obstacleFuncPL filled in; every cost read below depends on that.
        if (Building.BaseFunctionnality.GetThisFunctionnality(bldg.BuildingFunctionnality, out obstacleFuncPL) == true)
        {
            if (mButtonObject.mAssociatedAction == "pay_nomad")
            {
                mButtonObject.textLabel.Text = obstacleFuncPL.NomadGoldCost.ToString();
                mButtonObject.textLabel.characterSize = 26;
            }
            else if (mButtonObject.mAssociatedAction == "repair_bridge")
            {
                mButtonObject.textLabel.Text = obstacleFuncPL.BridgeStoneCost.ToString();
                mButtonObject.textLabel.characterSize = 26;
            }
        }

    }

    /// <summary>
    /// Recomputes whether the button is enabled for its action, and every branch also requires
    /// bldg.IsAccessible(). Demolish needs enough available builders, pay_nomad needs a free priest
    /// and enough gold, repair_bridge needs builders and stone, and remove_crocodile needs a spruce
    /// set plus builders. For example, with NomadGoldCost 50 and 40 gold, pay_nomad stays disabled
    /// even with a priest free. An action string matching no branch, or a building without obstacle
    /// functionality, leaves the enabled state unchanged.
    /// </summary>
    protected override void UpdateButtonState()
    {
        Building bldg = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

        Building.ObstacleFunctionnality obstacleFuncPL;
        if (Building.BaseFunctionnality.GetThisFunctionnality(bldg.BuildingFunctionnality, out obstacleFuncPL) == true)
        {
            if (mButtonObject.mAssociatedAction == "demolish")
            {
                // The worker requirement comes from the building info's WorkersCost, while gold
                // and stone prices come from the obstacle functionality.
                if (ResourceManager.Instance().GetAvailableBuilders() >= mBuildingInfo.WorkersCost &&
                    bldg.IsAccessible() == true)
                {
                    mButtonObject.SetEnabled(true);
                }
                else
                {
                    mButtonObject.SetEnabled(false);
                }
            }
            else if (mButtonObject.mAssociatedAction == "pay_nomad")
            {
                // One available priest is required because the click dispatches exactly one priest
                // for this action.
                if (ResourceManager.Instance().GetAvailablePriests() >= 1 &&
                    ResourceManager.Instance().GetGold() >= obstacleFuncPL.NomadGoldCost &&
                     bldg.IsAccessible() == true)
                {
                    mButtonObject.SetEnabled(true);
                }
                else
                {
                    mButtonObject.SetEnabled(false);
                }
            }
            else if (mButtonObject.mAssociatedAction == "repair_bridge")
            {
                if (ResourceManager.Instance().GetAvailableBuilders() >= mBuildingInfo.WorkersCost &&
                    ResourceManager.Instance().GetStone() >= obstacleFuncPL.BridgeStoneCost &&
                    bldg.IsAccessible() == true)
                {
                    mButtonObject.SetEnabled(true);
                }
                else
                {
                    mButtonObject.SetEnabled(false);
                }
            }
            else if (mButtonObject.mAssociatedAction == "remove_crocodile")
            {
                // Crocodile removal is gated on the current spruce type being the first or second
                // set. With any other type, such as SpruceType_None, the button stays disabled
                // however many builders are free.
                if ((CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet
                    || CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
                    && ResourceManager.Instance().GetAvailableBuilders() >= mBuildingInfo.WorkersCost &&
                    bldg.IsAccessible() == true)
                {
                    mButtonObject.SetEnabled(true);
                }
                else
                {
                    mButtonObject.SetEnabled(false);
                }
            }
        }
        // The base update runs only after the per-action enabled state has been decided.
        base.UpdateButtonState();
    }

    /// <summary>
    /// Called when some button on this object is clicked
    /// </summary>
    private void OnButtonClicked()
    {
        // The Button component on the same GameObject decides whether the click does anything. A
        // disabled button is ignored entirely, so the checks in UpdateButtonState are what keep
        // unaffordable actions from running.
        Button btn = gameObject.GetComponent<Button>();
        if (btn.ButtonIsEnable == true)
        {
            AudioManager.PlayOneShotSFX("012_gui_button_click", false);

            Building currentBuilding = BuildingManager.Instance().
                        GetBuildingByID(mMenu.GetCurrentBuildingID());

            // Each case follows the same order. It creates a new character action, registers it on
            // the building with SetCharacterActionOnBuilding, then dispatches one character of the
            // matching type with that same action object and the current building id.
            switch (btn.mAssociatedAction)
            {
                case "demolish":
                    Character.ActionType charactionDem = new WorkerCharacter.CharacterAction_Demolish_Rock();
                    currentBuilding.SetCharacterActionOnBuilding(charactionDem);
                    CharacterManager.Instance().DispatchCharacter(
                        CharacterType.CharacterType_Worker,
                        charactionDem,
                        1,
                        mMenu.GetCurrentBuildingID());

                    break;
                case "pay_nomad":
                    Character.ActionType charactionNom = new PriestCharacter.CharacterAction_Pay_Nomad();
                    currentBuilding.SetCharacterActionOnBuilding(charactionNom);
                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, charactionNom, 1, mMenu.GetCurrentBuildingID());

                    // The nomad payment payload takes its gold from the obstacle's NomadGoldCost
                    // and its stone from the building info's StoneCost. It is set after dispatch
                    // and only when the obstacle functionality is found.
                    Building.ObstacleFunctionnality obstacleFunctPL;
                    if (Building.BaseFunctionnality.GetThisFunctionnality(currentBuilding.BuildingFunctionnality, out obstacleFunctPL) == true)
                    {
                        currentBuilding.Payload = new ExpensePayload(obstacleFunctPL.NomadGoldCost,
                            mBuildingInfo.StoneCost, EggType.None);
                    }
                    break;
                case "repair_bridge":
                    // Of the four actions, only repairing the bridge records a metrics action, and
                    // it is recorded as Build.
                    MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Build);

                    Character.ActionType charactionOnobst = new WorkerCharacter.CharacterAction_Repair_Bridge();
                    currentBuilding.SetCharacterActionOnBuilding(charactionOnobst);
                    CharacterManager.Instance().DispatchCharacter(
                        CharacterType.CharacterType_Worker,
                        charactionOnobst,
                        1,
                        mMenu.GetCurrentBuildingID());

                    Building.ObstacleFunctionnality obstacleFunctPLi;
                    if (Building.BaseFunctionnality.GetThisFunctionnality(currentBuilding.BuildingFunctionnality, out obstacleFunctPLi) == true)
                    {
                        // The bridge payload carries no gold, only the obstacle's BridgeStoneCost.
                        // For example, a cost of 30 gives an ExpensePayload of 0 gold and 30
                        // stone.
                        currentBuilding.Payload = new ExpensePayload(0,
                            obstacleFunctPLi.BridgeStoneCost, EggType.None);
                    }
                    break;
                case "remove_crocodile":
                    Character.ActionType charactionCroco= new WorkerCharacter.CharacterAction_Remove_Crocodile();
                    currentBuilding.SetCharacterActionOnBuilding(charactionCroco);
                    CharacterManager.Instance().DispatchCharacter(
                        CharacterType.CharacterType_Worker,
                        charactionCroco,
                        1,
                        mMenu.GetCurrentBuildingID());
                    // Crocodile removal takes both gold and stone from the building info and does
                    // no obstacle-functionality lookup.
                    currentBuilding.Payload = new ExpensePayload(mBuildingInfo.GoldCost,
                            mBuildingInfo.StoneCost, EggType.None);
                    break;
            }
            // The scenario trigger fires for every enabled click, including an action string that
            // matched no case.
            ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
        }
    }

    /// <summary>
    /// Called when the mouse is on the current button on this object
    /// </summary>
    public override void OnButtonInfo()
    {
        // Shows the cost popup only for buttons flagged with a resource popup. It places the popup
        // at the button's screen x and 122 units off on y, then fills per-action values, a title
        // and shows it. Demolish lists one worker and the building's CollectedStone as stone
        // production, so clearing shows a stone yield rather than a cost.
        if (mButtonObject.mHasResourcePopup)
        {
            Building bldg = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

            mMenu.mResourcePopup.SetPosition(new UnityEngine.Vector2(
                mButtonObject.ScreenPosition.x,
                mButtonObject.ScreenPosition.y - 122f));

            Building.ObstacleFunctionnality obstacleFuncPL;
            if (Building.BaseFunctionnality.GetThisFunctionnality(bldg.BuildingFunctionnality, out obstacleFuncPL) == true)
            {
                switch (mButtonObject.mAssociatedAction)
                {
                    case "demolish":
                        mMenu.mResourcePopup.SetValue(
                            ResourcePopup.ResourceItem.WorkerCost,
                            1);
                        mMenu.mResourcePopup.SetValue(
                            ResourcePopup.ResourceItem.StoneProduction,
                            mBuildingInfo.CollectedStone);
                        mMenu.mResourcePopup.SetTitle("CLEAR");
                        mMenu.mResourcePopup.ShowPopup(true);
                        break;

                    case "pay_nomad":
                        mMenu.mResourcePopup.SetValue(
                            ResourcePopup.ResourceItem.PriestCost,
                            1);
                        mMenu.mResourcePopup.SetValue(
                            ResourcePopup.ResourceItem.GoldCost,
                            obstacleFuncPL.NomadGoldCost);
                        mMenu.mResourcePopup.SetTitle("PAY_NOMAD");
                        mMenu.mResourcePopup.ShowPopup(true);
                        break;
                    case "repair_bridge":
                        mMenu.mResourcePopup.SetValue(
                            ResourcePopup.ResourceItem.WorkerCost,
                            1);
                        mMenu.mResourcePopup.SetValue(
                            ResourcePopup.ResourceItem.StoneCost,
                            obstacleFuncPL.BridgeStoneCost);
                        mMenu.mResourcePopup.SetTitle("REPAIR_BRIDGE");
                        mMenu.mResourcePopup.ShowPopup(true);
                        break;
                    case "remove_crocodile":
                        // Any spruce type other than the second set, including none, shows the
                        // first-set worker cost. In that case UpdateButtonState keeps the button
                        // disabled anyway.
                        if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet)
                        {
                            mMenu.mResourcePopup.SetValue(
                            ResourcePopup.ResourceItem.WorkerSecondSpruceUpCost,
                            1);
                        }
                        else
                        {
                            mMenu.mResourcePopup.SetValue(
                            ResourcePopup.ResourceItem.WorkerFirstSpruceUpCost,
                            1);
                        }
                        mMenu.mResourcePopup.SetTitle("REMOVE_CROCODILE");
                        mMenu.mResourcePopup.ShowPopup(true);
                        break;
                }
            }
        }
        // The base handler runs whether or not a popup was shown.
        base.OnButtonInfo();
    }

    /// <summary>
    /// Called when the mouse release the current button on this object
    /// </summary>
    public override void OnButtonQuit()
    {
        // While the scenario tooltip lock is set, the method returns before hiding the popup and
        // before calling the base handler, so the popup stays on screen.
        if (mScanario_TootipLocked == true)
        {
            return;
        }

        mMenu.mResourcePopup.ShowPopup(false);
        // The values are cleared after hiding because OnButtonInfo sets only a few items per
        // action; this keeps items from one hover out of the next popup.
        mMenu.mResourcePopup.ResetValue();

        base.OnButtonQuit();
    }
}
