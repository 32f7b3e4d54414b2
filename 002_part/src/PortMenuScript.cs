/// <summary>
/// Port Menu script
/// </summary>
public class PortMenuScript : InGameButtonBase
{
    /// <summary>
    /// The cached building is set in LocalStart and refreshed by UpdateButtonText. UpdateIcons,
    /// UpdateButtonState, the trade helpers and the click and hover handlers all read it directly,
    /// so LocalStart must run before any of them.
    /// </summary>
    private Building mBuilding = null;

    /// <summary>
    /// Called before update is call for the first time.
    /// </summary>
    protected override void LocalStart()
    {
        // UpdateButtonText repeats this lookup itself, so the building is fetched twice on start.
        mBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
        UpdateButtonText();

        // The activation price is read through an `as PortBuildingInfo` cast. If the building info
        // is not a PortBuildingInfo, the cast yields null and reading ActivationCostInGold throws,
        // so this action assumes a port building.
        if (mButtonObject.mAssociatedAction == "activate_port")
        {
            mButtonObject.textLabel.Text = ((mBuildingInfo as PortBuildingInfo).ActivationCostInGold).ToString();
            mButtonObject.textLabel.characterSize = 26;
        }
    }

    /// <summary>
    /// Updates the button text.
    /// </summary>
    private void UpdateButtonText()
    {
        // The building is fetched again on every call. Because UpdateButtonState calls this for
        // exchange_port, mBuilding follows the menu's current building on each update.
        mBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

        // Only the exchange button carries trade text; every other action leaves its label alone.
        switch (mButtonObject.mAssociatedAction)
        {
            case "exchange_port":
                Building.TradingPortFunctionnality bldgFuncTrading;
                // The && short-circuits, so PortTradeInfo is only checked once the trading
                // functionality is found. The label then shows the give count and the receive
                // count at size 26; a trade of 20 stone for 1 worker shows 20 and 1.
                if (Building.BaseFunctionnality.GetThisFunctionnality(mBuilding.BuildingFunctionnality, out bldgFuncTrading) == true &&
                    bldgFuncTrading.PortTradeInfo != null)
                {
                    mButtonObject.SetTradeLabelValues(bldgFuncTrading.PortTradeInfo.CurrentTrade.GiveResourceCount, bldgFuncTrading.PortTradeInfo.CurrentTrade.ReceiveResourceCount, 26);
                }
                break;
        }
    }

    /// <summary>
    /// Updates the texture overlay for the trade buttons.
    /// </summary>
    private void UpdateIcons()
    {
        // Builds two overlay icon names, one from the resource given and one from the resource
        // received. Each gets the suffixes _normal, _down, _normal and _disable for the button's
        // four visual states.
        Building.TradingPortFunctionnality bldgFuncTrading;
        if (Building.BaseFunctionnality.GetThisFunctionnality(mBuilding.BuildingFunctionnality, out bldgFuncTrading) == true &&
            bldgFuncTrading.PortTradeInfo != null)
        {
            // A give count of -1 skips the whole icon update, leaving the overlays as they were.
            if (bldgFuncTrading.PortTradeInfo.CurrentTrade.GiveResourceCount != -1)
            {
                Building.PortTradeInfos currentTradeInfo = bldgFuncTrading.PortTradeInfo;

                string leftPart = string.Empty;
                string rightPart = string.Empty;
                // Only Food and Stone are accepted on the giving side. Any other type logs an
                // error and leaves leftPart empty.
                switch (currentTradeInfo.CurrentTrade.GiveResourceType)
                {
                    case ResourceType.Food:
                        leftPart = "icon_tooltip_steak";
                        break;
                    case ResourceType.Stone:
                        leftPart = "icon_tooltip_stone";
                        break;
                    default:
                        UnityEngine.Debug.LogError(
                            "This kind of resource is not valid for the left part of a trade : " +
                            currentTradeInfo.CurrentTrade.GiveResourceType.ToString());
                        break;
                }

                switch (currentTradeInfo.CurrentTrade.ReceiveResourceType)
                {
                    case ResourceType.Food:
                        rightPart = "icon_tooltip_steak";
                        break;
                    case ResourceType.Stone:
                        rightPart = "icon_tooltip_stone";
                        break;
                    case ResourceType.Priest:
                        // The priest icon depends on the SpruceUpPriest feature flag and the
                        // current spruce type. With the flag off or the spruce type None, the same
                        // icon is used. FirstSet gets a second icon, and any other type, in
                        // practice SecondSet, gets a third.
                        if (ConfigSwitcher.FeatureFlags.SpruceUpPriest == true)
                        {
                            if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_None)
                            {
                                rightPart = "icon_tooltip_woman";
                            }
                            else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
                            {
                                rightPart = "icon_tooltip_white_mammoth";
                            }
                            else
                            {
                                rightPart = "icon_tooltip_ostrich";
                            }
                        }
                        else
                        {
                            rightPart = "icon_tooltip_woman";
                        }
                        break;
                    case ResourceType.SpruceFirstSet:
                        rightPart = "icon_tooltip_upgrade_mamoth";
                        break;
                    case ResourceType.SpruceSecondSet:
                        rightPart = "icon_tooltip_upgrade_trice_ostrish";
                        break;
                    case ResourceType.Worker:
                        rightPart = "icon_tooltip_man";
                        break;
                    case ResourceType.FoodEgg:
                        rightPart = "icon_tooltip_food_egg";
                        break;
                    case ResourceType.StoneEgg:
                        rightPart = "icon_tooltip_stone_egg";
                        break;
                    case ResourceType.SlowEgg:
                        rightPart = "icon_tooltip_slow_egg";
                        break;
                    case ResourceType.FastEgg:
                        rightPart = "icon_tooltip_fast_egg";
                        break;
                    default:
                        UnityEngine.Debug.LogError(
                            "This kind of resource is not valid for the right part of a trade : " +
                            currentTradeInfo.CurrentTrade.ReceiveResourceType.ToString());
                        break;
                }

                // The overlays are added only when both sides resolved to a name. If either switch
                // hit its error branch, the button keeps whatever overlays it had.
                if (leftPart.Length > 0 && rightPart.Length > 0)
                {
                    mButtonObject.AddOverlay(leftPart + "_normal", leftPart + "_down", leftPart + "_normal", leftPart + "_disable");
                    mButtonObject.AddSecondOverlay(rightPart + "_normal", rightPart + "_down", rightPart + "_normal", rightPart + "_disable");
                }
            }
        }
    }

    /// <summary>
    /// Updates the state of the button.
    /// </summary>
    protected override void UpdateButtonState()
    {
        // Nothing per-action happens unless the building has trading-port functionality, and that
        // includes activate_port. The base update still runs either way.
        Building.TradingPortFunctionnality bldgFuncTrading;
        if (Building.BaseFunctionnality.GetThisFunctionnality(mBuilding.BuildingFunctionnality, out bldgFuncTrading) == true)
        {
            switch (mButtonObject.mAssociatedAction)
            {
                case "activate_port":
                    // Once the port has left the Idle_PortNotActivated state, the activate button
                    // is hidden, but its enabled state below is still recomputed.
                    if (mBuilding.CurrentState.BuildingStateID != Building.BuildingStateID.Idle_PortNotActivated)
                    {
                        mButtonObject.SetVisible(false);
                    }

                    // The button is disabled when no priest is free or gold is below the
                    // activation cost. It is enabled only when affordable and the building is
                    // accessible. If affordable but inaccessible, the previous enabled state is
                    // kept. For example, with a cost of 100, 100 gold and a free priest, it
                    // enables.
                    if (ResourceManager.Instance().GetAvailablePriests() < 1 ||
                            ResourceManager.Instance().GetGold() < (mBuilding.GetBuildingInfo() as PortBuildingInfo).ActivationCostInGold)
                    {
                        mButtonObject.SetEnabled(false);
                    }
                    else if (mBuilding.IsAccessible() == true)
                    {
                        mButtonObject.SetEnabled(true);
                    }
                    break;

                case "exchange_port":
                    // The text and icons are refreshed on every update so the label and overlays
                    // track the port's current trade.
                    UpdateButtonText();
                    UpdateIcons();

                    // The order of these checks matters. The null test on PortTradeInfo comes
                    // before HaveEnoughResources, which dereferences PortTradeInfo without its own
                    // null check.
                    if (ResourceManager.Instance().GetAvailablePriests() < 1 ||
                        bldgFuncTrading.PortTradeInfo == null ||
                        !HaveEnoughResources())
                    {
                        mButtonObject.SetEnabled(false);
                    }
                    else if (mBuilding.IsAccessible() == true)
                    {
                        mButtonObject.SetEnabled(true);
                    }

                    // The checks below can only disable the button. Because they run after the
                    // enable decision above, they override it when they apply.
                    if (bldgFuncTrading.PortTradeInfo != null)
                    {
                        // Disable second set spruce purchase if already spruced up to second set or pending
                        if ((bldgFuncTrading.PortTradeInfo.CurrentTrade.ReceiveResourceType == ResourceType.SpruceSecondSet) &&
                            (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet ||
                            CharacterManager.Instance().GetPendingSpruceUpType() == SpruceType.SpruceType_SecondSet))
                        {
                            mButtonObject.SetEnabled(false);
                        }

                        // Disable first set spruce purchase if already spruced up to second set or pending
                        if ((bldgFuncTrading.PortTradeInfo.CurrentTrade.ReceiveResourceType == ResourceType.SpruceFirstSet) &&
                            (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet ||
                            CharacterManager.Instance().GetPendingSpruceUpType() == SpruceType.SpruceType_SecondSet))
                        {
                            mButtonObject.SetEnabled(false);
                        }

                        // Disable first set spruce purchase if already spruced up to first set or pending
                        if (bldgFuncTrading.PortTradeInfo.CurrentTrade.ReceiveResourceType == ResourceType.SpruceFirstSet &&
                            (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet ||
                            CharacterManager.Instance().GetPendingSpruceUpType() == SpruceType.SpruceType_FirstSet))
                        {
                            mButtonObject.SetEnabled(false);
                        }

                        // Disable priest purchase if maximum priest or last pending priest
                        if (bldgFuncTrading.PortTradeInfo.CurrentTrade.ReceiveResourceType == ResourceType.Priest)
                        {
                            // Buying a priest is blocked at the main building's MaximumPriest or
                            // when the last slot is already being trained. For example, with a
                            // maximum of 5 and 5 priests, it is blocked; with 4 priests and a
                            // priest in training, it is also blocked.
                            if (ResourceManager.Instance().GetPriests() >= (BuildingManager.GetMainBuilding().GetBuildingInfo() as MainBuildingBuildingInfo).MaximumPriest ||
                                LastPriestPending())
                            {
                                mButtonObject.SetEnabled(false);
                            }
                        }

                        // Disable worker purchase if maximum worker or last pending worker
                        if (bldgFuncTrading.PortTradeInfo.CurrentTrade.ReceiveResourceType == ResourceType.Worker)
                        {
                            if (ResourceManager.Instance().GetBuilders() >= (BuildingManager.GetMainBuilding().GetBuildingInfo() as MainBuildingBuildingInfo).MaximumWorker ||
                                LastWorkerPending())
                            {
                                mButtonObject.SetEnabled(false);
                            }
                        }

                        // Disable egg purchase if already at max egg
                        if (bldgFuncTrading.PortTradeInfo.CurrentTrade.ReceiveResourceType == ResourceType.FastEgg ||
                            bldgFuncTrading.PortTradeInfo.CurrentTrade.ReceiveResourceType == ResourceType.SlowEgg ||
                            bldgFuncTrading.PortTradeInfo.CurrentTrade.ReceiveResourceType == ResourceType.FoodEgg ||
                            bldgFuncTrading.PortTradeInfo.CurrentTrade.ReceiveResourceType == ResourceType.StoneEgg)
                        {
                            // Egg purchases of any of the four kinds are blocked once the total
                            // egg count of all kinds reaches 9.
                            if (ResourceManager.Instance().GetAllEggCount() >= 9)
                            {
                                mButtonObject.SetEnabled(false);
                            }
                        }

                    }

                    // The exchange button is visible only while the port is in
                    // Wait_PortTradeAvailable and has trade info, and then only if the building is
                    // accessible. An inaccessible building in that state keeps its previous
                    // visibility.
                    if (mBuilding.CurrentState.BuildingStateID != Building.BuildingStateID.Wait_PortTradeAvailable
                         || bldgFuncTrading.PortTradeInfo == null)
                    {
                        mButtonObject.SetVisible(false);
                    }
                    else if (mBuilding.IsAccessible() == true)
                    {
                        mButtonObject.SetVisible(true);
                    }
                    break;

                default:
                    break;
            }
        }

        // The base update runs after the per-action enabled and visible states are set.
        base.UpdateButtonState();
    }

    /// <summary>
    /// Determines whether resources exist for the trade.
    /// </summary>
    /// <returns><c>true</c> if this instance has enough resources; otherwise, <c>false</c>.</returns>
    private bool HaveEnoughResources()
    {
        // Food on the giving side is checked against gold, matching ModifyResources and
        // SetTradePopUpCost, which also put Food amounts in the gold slot. Stone is checked
        // against stone. None, any other give type, or a missing functionality returns false.
        // PortTradeInfo must be non-null, which UpdateButtonState ensures before calling.
        Building.TradingPortFunctionnality bldgFuncTrading;
        if (Building.BaseFunctionnality.GetThisFunctionnality(mBuilding.BuildingFunctionnality, out bldgFuncTrading) == true)
        {
            Building.PortTradeInfos currentTradeInfo = bldgFuncTrading.PortTradeInfo;

            switch (currentTradeInfo.CurrentTrade.GiveResourceType)
            {
                case ResourceType.None:
                    return false;

                case ResourceType.Food:
                    return ResourceManager.Instance().GetGold() >= currentTradeInfo.CurrentTrade.GiveResourceCount;

                case ResourceType.Stone:
                    return ResourceManager.Instance().GetStone() >= currentTradeInfo.CurrentTrade.GiveResourceCount;
            }
        }
        return false;
    }

    /// <summary>
    /// Determines whether this last available priest is already pending.
    /// </summary>
    /// <returns><c>true</c> if this last available priest is already pending; otherwise, <c>false</c></returns>
    private static bool LastPriestPending()
    {
        // Returns true when priests sit exactly one below the main building's MaximumPriest and
        // the main building is training a priest, so that trainee would fill the last slot. For
        // example, with a maximum of 5, 4 priests and a priest in training, it returns true.
        return ResourceManager.Instance().GetPriests() == (BuildingManager.GetMainBuilding().GetBuildingInfo() as MainBuildingBuildingInfo).MaximumPriest - 1
                     && BuildingManager.GetMainBuilding().IsTraining(CharacterType.CharacterType_Priest);
    }

    /// <summary>
    /// Determines whether this last available worker is already pending.
    /// </summary>
    /// <returns><c>true</c> if this last available worker is already pending; otherwise, <c>false</c></returns>
    private static bool LastWorkerPending()
    {
        // This is the same rule for workers, using MaximumWorker and worker training. For example,
        // with a maximum of 8, 7 builders and a worker in training, it returns true.
        return ResourceManager.Instance().GetBuilders() == (BuildingManager.GetMainBuilding().GetBuildingInfo() as MainBuildingBuildingInfo).MaximumWorker - 1
                     && BuildingManager.GetMainBuilding().IsTraining(CharacterType.CharacterType_Worker);
    }

    /// <summary>
    /// Modifies the resources.
    /// </summary>
    private void ModifyResources()
    {
        // Puts the trade's give amount into the building's payload: Food goes into the first
        // (gold) slot and Stone into the second. None returns without setting a payload, and other
        // give types leave the payload unchanged. PortTradeInfo is dereferenced without a null
        // check, so callers must check it first.
        Building.TradingPortFunctionnality bldgFuncTrading;
        if (Building.BaseFunctionnality.GetThisFunctionnality(mBuilding.BuildingFunctionnality, out bldgFuncTrading) == true)
        {
            Building.PortTradeInfos currentTradeInfo = bldgFuncTrading.PortTradeInfo;

            switch (currentTradeInfo.CurrentTrade.GiveResourceType)
            {
                case ResourceType.None:
                    return;

                case ResourceType.Food:
                    mBuilding.Payload = new ExpensePayload(currentTradeInfo.CurrentTrade.GiveResourceCount,
                        0, EggType.None);
                    break;

                case ResourceType.Stone:
                    mBuilding.Payload = new ExpensePayload(0, currentTradeInfo.CurrentTrade.GiveResourceCount,
                        EggType.None);
                    break;
            }
        }
    }

    /// <summary>
    /// Sets the trade pop up cost.
    /// </summary>
    private void SetTradePopUpCost()
    {
        // Adds the trade's cost to the popup, showing Food as GoldCost and Stone as StoneCost.
        // Other give types add nothing, and PortTradeInfo must not be null.
        Building.TradingPortFunctionnality bldgFuncTrading;
        if (Building.BaseFunctionnality.GetThisFunctionnality(mBuilding.BuildingFunctionnality, out bldgFuncTrading) == true)
        {
            Building.PortTradeInfos currentTradeInfo = bldgFuncTrading.PortTradeInfo;

            switch (currentTradeInfo.CurrentTrade.GiveResourceType)
            {
                case ResourceType.None:
                    return;

                case ResourceType.Food:
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost,
                currentTradeInfo.CurrentTrade.GiveResourceCount);
                    break;

                case ResourceType.Stone:
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost,
                currentTradeInfo.CurrentTrade.GiveResourceCount);
                    break;
            }
        }
    }

    /// <summary>
    /// Sets the trade pop up in return.
    /// </summary>
    private void SetTradePopUpInReturn()
    {
        // Maps the received resource type to a popup item showing the received count; Food is
        // shown as GoldProduction. None and unlisted types add no item.
        Building.TradingPortFunctionnality bldgFuncTrading;
        if (Building.BaseFunctionnality.GetThisFunctionnality(mBuilding.BuildingFunctionnality, out bldgFuncTrading) == true)
        {
            Building.PortTradeInfos currentTradeInfo = bldgFuncTrading.PortTradeInfo;

            switch (currentTradeInfo.CurrentTrade.ReceiveResourceType)
            {
                case ResourceType.None:
                    break;

                case ResourceType.Food:
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction,
                        currentTradeInfo.CurrentTrade.ReceiveResourceCount);
                    break;

                case ResourceType.Stone:
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneProduction,
                        currentTradeInfo.CurrentTrade.ReceiveResourceCount);
                    break;
                case ResourceType.SpruceSecondSet:
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.SecondSetSpruce,
                        currentTradeInfo.CurrentTrade.ReceiveResourceCount);
                    break;
                case ResourceType.SpruceFirstSet:
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.FirstSetSpruce,
                        currentTradeInfo.CurrentTrade.ReceiveResourceCount);
                    break;
                case ResourceType.Worker:
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerProduction,
                        currentTradeInfo.CurrentTrade.ReceiveResourceCount);
                    break;
                case ResourceType.Priest:
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestProduction,
                        currentTradeInfo.CurrentTrade.ReceiveResourceCount);
                    break;
                case ResourceType.FoodEgg:
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.FoodEggProduction,
                        currentTradeInfo.CurrentTrade.ReceiveResourceCount);
                    break;
                case ResourceType.StoneEgg:
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneEggProduction,
                        currentTradeInfo.CurrentTrade.ReceiveResourceCount);
                    break;
                case ResourceType.SlowEgg:
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.SlowEggProduction,
                        currentTradeInfo.CurrentTrade.ReceiveResourceCount);
                    break;
                case ResourceType.FastEgg:
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.FastEggProduction,
                        currentTradeInfo.CurrentTrade.ReceiveResourceCount);
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Called when some button on this object is clicked
    /// </summary>
    private void OnButtonClicked()
    {
        // The click is handled only when the button is enabled and the building has trading
        // functionality; otherwise nothing happens, not even the click sound.
        if (mButtonObject.ButtonIsEnable == true)
        {
            Building.TradingPortFunctionnality bldgFuncTrading;
            if (Building.BaseFunctionnality.GetThisFunctionnality(mBuilding.BuildingFunctionnality, out bldgFuncTrading) == true)
            {
                AudioManager.PlayOneShotSFX("012_gui_button_click", false);

                switch (mButtonObject.mAssociatedAction)
                {
                    case "activate_port":
                        // Port activation registers the priest action on the building, sets a
                        // payload of ActivationCostInGold gold and no stone, then dispatches one
                        // priest.
                        Character.ActionType charactionAct = new PriestCharacter.CharacterAction_Priest_ActivatePort();
                        mBuilding.SetCharacterActionOnBuilding(charactionAct);
                        mBuilding.Payload = new ExpensePayload(
                            (mBuilding.GetBuildingInfo() as PortBuildingInfo).ActivationCostInGold,
                            0, EggType.None);

                        CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, charactionAct, 1, mMenu.GetCurrentBuildingID());
                        break;
                    case "exchange_port":
                        // This metric is recorded on every enabled exchange click, even when there
                        // is no trade info and nothing is dispatched.
                        MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Market_Port_Deal);
                        if (bldgFuncTrading.PortTradeInfo != null)
                        {
                            // avoid sending wrong spruce info when clicking on upgrade button
                            if (bldgFuncTrading.PortTradeInfo.CurrentTrade.ReceiveResourceType == ResourceType.SpruceFirstSet)
                            {
                                // The pending spruce type is set at click time. This lets
                                // UpdateButtonState's GetPendingSpruceUpType checks block another
                                // spruce purchase before the dispatched priest completes the
                                // trade.
                                CharacterManager.Instance().SetPendingSpruceUpType(SpruceType.SpruceType_FirstSet);
                            }
                            else if (bldgFuncTrading.PortTradeInfo.CurrentTrade.ReceiveResourceType == ResourceType.SpruceSecondSet)
                            {
                                CharacterManager.Instance().SetPendingSpruceUpType(SpruceType.SpruceType_SecondSet);
                            }
                            Character.ActionType charactionEx = new PriestCharacter.CharacterAction_Priest_ExchangePort();
                            mBuilding.SetCharacterActionOnBuilding(charactionEx);
                            // The payload is filled with the trade's cost after the action is
                            // registered on the building and before the priest is dispatched.
                            ModifyResources();
                            CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, charactionEx, 1, mMenu.GetCurrentBuildingID());
                        }
                        break;
                }
                // For any handled action, the menu is refreshed and then switched to the sub-menu
                // id set on this GameObject's Button component.
                mMenu.UpdateMenu();

                mMenu.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);

                // The scenario trigger is sent after the menu has been updated and switched.
                ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
            }
        }
    }

    /// <summary>
    /// Called when the mouse is on the current button on this object
    /// </summary>
    public override void OnButtonInfo()
    {
        // For the exchange button, the popup is reset before being filled with one priest, the
        // trade's cost and its return, so items from an earlier trade are not shown. The activate
        // branch sets its values without a reset.
        if (mButtonObject.mHasResourcePopup)
        {
            Building.TradingPortFunctionnality bldgFuncTrading;
            if (Building.BaseFunctionnality.GetThisFunctionnality(mBuilding.BuildingFunctionnality, out bldgFuncTrading) == true)
            {
                mMenu.mResourcePopup.SetPosition(new UnityEngine.Vector2(
                    mButtonObject.ScreenPosition.x,
                mButtonObject.ScreenPosition.y - 122f));

                switch (mButtonObject.mAssociatedAction)
                {
                    case "exchange_port":
                        if (bldgFuncTrading.PortTradeInfo != null)
                        {
                            mMenu.mResourcePopup.ResetValue();
                            mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost,
                                    1);
                            SetTradePopUpCost();
                            SetTradePopUpInReturn();
                            mMenu.mResourcePopup.SetTitle("EXCHANGE");
                            mMenu.mResourcePopup.ShowPopup(true);
                        }
                        break;

                    case "activate_port":
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost,
                            1);
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost,
                            (mBuilding.GetBuildingInfo() as PortBuildingInfo).ActivationCostInGold);
                        mMenu.mResourcePopup.SetTitle("ACTIVATE");
                        mMenu.mResourcePopup.ShowPopup(true);
                        break;
                }

            }
        }
        base.OnButtonInfo();
    }

    /// <summary>
    /// Called when the mouse release the current button on this object
    /// </summary>
    public override void OnButtonQuit()
    {
        // Unlike the obstacle menu, this method has no tooltip-lock check, so leaving the button
        // always hides and clears the popup.
        mMenu.mResourcePopup.ShowPopup(false);
        mMenu.mResourcePopup.ResetValue();

        base.OnButtonQuit();
    }
}
