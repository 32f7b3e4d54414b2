/*
 * Runs the hire and spruce buttons of the main building menu. LocalStart adds a plus overlay to
 * the two hire buttons. Each state update reskins the hire buttons when the current spruce type
 * changes, then enables buttons from gold, from head counts against the building maximums, and
 * from the current or pending spruce type. A click starts training or a spruce-up on the current
 * building, refreshes the menu and moves to the button's submenu, and hovering fills the shared
 * resource popup. Building data comes from casting the base's mBuildingInfo to
 * MainBuildingBuildingInfo, which throws if it holds another type.
 */
using UnityEngine;

public class BigCavernMenuScript : InGameButtonBase
{
    /// <summary>
    /// Last spruce type this button has seen, so the sprite swap below runs only when
    /// CharacterManager reports a different type; a type with no matching sprite set updates the
    /// field without changing sprites.
    /// </summary>
    private SpruceType previousButtonType;

    protected override void LocalStart()
    {
        switch(mButtonObject.mAssociatedAction)
        {
			case "hire_worker":
			case "hire_priest":
				// Only the two hire actions get the plus overlay; other actions keep the plain
				// button.
				mButtonObject.AddOverlay("icon_button_plus_normal", "icon_button_plus_down", "icon_button_plus_normal", "icon_button_plus_disable", new Vector2(60f, 28f));
				break;
        }
    }

    protected override void UpdateButtonState()
    {
        MainBuildingBuildingInfo lBuilding = (MainBuildingBuildingInfo)mBuildingInfo;

        switch (mButtonObject.mAssociatedAction)
        {
            case "hire_worker":
                if (CharacterManager.Instance().GetCurrentSpruceType() != previousButtonType)
                {
                    previousButtonType = CharacterManager.Instance().GetCurrentSpruceType();

                    if (previousButtonType == SpruceType.SpruceType_FirstSet)
                        mButtonObject.UpdateSprite("button_mamoth_brown_normal", "button_mamoth_brown_down", "button_simple_rollover", "button_mamoth_brown_disable");
                    else if (previousButtonType == SpruceType.SpruceType_SecondSet)
                        mButtonObject.UpdateSprite("button_triceratops_normal", "button_triceratops_down", "button_simple_rollover", "button_triceratops_disable");
                }

                // Disabled when the builder count has reached MaximumWorker or gold is below
                // HireWorkerCost; for example, a maximum of 5 with 5 builders disables it whatever
                // the gold.
                if (ResourceManager.Instance().GetBuilders() >= lBuilding.MaximumWorker || ResourceManager.Instance().GetGold() < lBuilding.HireWorkerCost)
                    mButtonObject.SetEnabled(false);
                else
                    mButtonObject.SetEnabled(true);
                break;

            case "hire_priest":
                // Priest reskinning also needs the SpruceUpPriest feature flag; with the flag off,
                // previousButtonType is never updated for this button and its sprites stay as they
                // were.
                if (ConfigSwitcher.FeatureFlags.SpruceUpPriest && CharacterManager.Instance().GetCurrentSpruceType() != previousButtonType)
                {
                    previousButtonType = CharacterManager.Instance().GetCurrentSpruceType();

                    if (previousButtonType == SpruceType.SpruceType_FirstSet)
                        mButtonObject.UpdateSprite("button_mamoth_white_normal", "button_mamoth_white_down", "button_simple_rollover", "button_mamoth_white_disable");
                    else if (previousButtonType == SpruceType.SpruceType_SecondSet)
                        mButtonObject.UpdateSprite("button_ostrich_normal", "button_ostrich_down", "button_simple_rollover", "button_ostrich_disable");
                }

                // Same rule as the worker button, using the priest count, MaximumPriest and
                // HirePriestCost.
                if (ResourceManager.Instance().GetPriests() >= lBuilding.MaximumPriest || ResourceManager.Instance().GetGold() < lBuilding.HirePriestCost)
                    mButtonObject.SetEnabled(false);
                else
                    mButtonObject.SetEnabled(true);
                break;

            case "spruce_firstSet":
                // The first set can be bought only when no spruce type is current or pending and
                // gold covers FirstSetCost.
                if ((ResourceManager.Instance().GetGold() < lBuilding.FirstSetCost)
                    || CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet
                    || CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet
					|| CharacterManager.Instance().GetPendingSpruceUpType() == SpruceType.SpruceType_SecondSet
					|| CharacterManager.Instance().GetPendingSpruceUpType() == SpruceType.SpruceType_FirstSet)
                    mButtonObject.SetEnabled(false);
                else
                    mButtonObject.SetEnabled(true);
                break;

            case "spruce_secondSet":
                // The second set is blocked only when the second set itself is current or pending,
                // so it stays buyable after the first set as long as gold covers SecondSetCost.
                if ((ResourceManager.Instance().GetGold() < lBuilding.SecondSetCost)
                    || CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet
                    || CharacterManager.Instance().GetPendingSpruceUpType() == SpruceType.SpruceType_SecondSet)
                    mButtonObject.SetEnabled(false);
                else
                    mButtonObject.SetEnabled(true);
                break;
        }

        base.UpdateButtonState();
    }

    private void OnButtonClicked()
    {
        // Disabled buttons ignore clicks before any sound plays or any timer starts.
        if (!mButtonObject.ButtonIsEnable) return;

        AudioManager.PlayOneShotSFX("012_gui_button_click", false);

        switch (mButtonObject.mAssociatedAction)
        {
			case "hire_worker":
				MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Character_Training);
				// UpdateMenu runs before SetCurrentMenu, so the menu is refreshed and then
				// switched to the button's submenu; every case keeps this order.
				BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).StartTraining(CharacterType.CharacterType_Worker);

				mMenu.UpdateMenu();
				mMenu.SetCurrentMenu(mButtonObject.mSubMenuID);
				break;

            case "hire_priest":
				MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Character_Training);
				BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).StartTraining(CharacterType.CharacterType_Priest);

				mMenu.UpdateMenu();
				mMenu.SetCurrentMenu(mButtonObject.mSubMenuID);
				break;

            case "spruce_firstSet":
                BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).StartSpruceUp(SpruceType.SpruceType_FirstSet);
                mMenu.UpdateMenu();
                mMenu.SetCurrentMenu(mButtonObject.mSubMenuID);
                break;

            case "spruce_secondSet":
                BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).StartSpruceUp(SpruceType.SpruceType_SecondSet);
                mMenu.UpdateMenu();
                mMenu.SetCurrentMenu(mButtonObject.mSubMenuID);
                break;
        }
        // Runs after the switch for every enabled click, including actions that no case matches,
        // so the level timer starts and the scenario trigger is sent even then.
        ResourceManager.Instance().StartLevelTimer(true);
        ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));

    }

    public override void OnButtonInfo()
    {
        if (mButtonObject.mHasResourcePopup)
        {
            // The popup is placed 122 units below the button in y before the action decides what
            // to show.
            mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y - 122f));
            switch (mButtonObject.mAssociatedAction)
            {
                case "hire_worker":
                    // When the cost is zero nothing is added and the popup is not shown for this
                    // button; the same holds for the other three actions.
                    if (((MainBuildingBuildingInfo)mBuildingInfo).HireWorkerCost > 0)
                    {
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, ((MainBuildingBuildingInfo)mBuildingInfo).HireWorkerCost);

                        // The production line depends on the current spruce type; a type other
                        // than these three adds no production line, only the gold cost.
                        if(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_None)
                            mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerProduction, 1);
						else if(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
							mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerFirstSpruceUpProduction, 1);
						else if(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet)
							mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerSecondSpruceUpProduction, 1);
						
                        mMenu.mResourcePopup.SetTitle("TRAIN_WORKER");
                        mMenu.mResourcePopup.ShowPopup(true);
                   }
                    break;
                case "hire_priest":
                    if (((MainBuildingBuildingInfo)mBuildingInfo).HirePriestCost > 0)
                    {
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, ((MainBuildingBuildingInfo)mBuildingInfo).HirePriestCost);
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestProduction, 1);
                        mMenu.mResourcePopup.SetTitle("TRAIN_PRIEST");
                        mMenu.mResourcePopup.ShowPopup(true);
                    }
                    break;

                case "spruce_firstSet":
                    if (((MainBuildingBuildingInfo)mBuildingInfo).FirstSetCost > 0)
                    {
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, ((MainBuildingBuildingInfo)mBuildingInfo).FirstSetCost);
                        // The spruce popups add a value of -1 under the matching spruce item next
                        // to the gold cost.
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.FirstSetSpruce, -1);
                        mMenu.mResourcePopup.SetTitle("SPRUCE_TO_CAMEL");
                        mMenu.mResourcePopup.ShowPopup(true);
                    }
                    break;

                case "spruce_secondSet":
                    if (((MainBuildingBuildingInfo)mBuildingInfo).SecondSetCost > 0)
                    {
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, ((MainBuildingBuildingInfo)mBuildingInfo).SecondSetCost);
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.SecondSetSpruce, -1);
                        mMenu.mResourcePopup.SetTitle("SPRUCE_TO_ELEPHANT");
                        mMenu.mResourcePopup.ShowPopup(true);
                    }
                    break;
            }
        }

        base.OnButtonInfo();
    }

    public override void OnButtonQuit()
    {
        if (mButtonObject.mHasResourcePopup)
        {
            mMenu.mResourcePopup.ShowPopup(false);
            mMenu.mResourcePopup.ResetValue();
        }

        base.OnButtonQuit();
    }
}
