/*
 * Enables and runs the quarry's three dig buttons. GetDig maps the button's associated action to a
 * worker action, a gold cost and a worker count, choosing fields by the current spruce type.
 * UpdateButtonState enables a dig button only when gold, free builders and building access allow
 * it. The click handler rechecks the enabled flag, sends the workers, stores the cost on the
 * building, then refreshes the menu.
 */
using UnityEngine;

/// <summary>
/// Button script for the quarry menu (MenuQuarry): three dig levels, each sending workers to dig
/// stone for a food cost, both set by the quarry info for the current mount set.
/// </summary>
public class QuarryMenuScript : InGameButtonBase
{
	protected override void UpdateButtonState()
	{
		Character.ActionType action;
		int gold, workers;
		// Buttons whose action is not a dig level skip this check, so their enabled state is not
		// changed here.
		if (GetDig(out action, out gold, out workers))
		{
			mButtonObject.SetEnabled(ResourceManager.Instance().GetGold() >= gold
				&& ResourceManager.Instance().GetAvailableBuilders() >= workers
				&& BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).IsAccessible());
		}
		base.UpdateButtonState();
	}

	/// <summary>
	/// The action, food cost and worker count of this button's dig level; false for any other
	/// action.
	/// </summary>
	private bool GetDig(out Character.ActionType action, out int gold, out int workers)
	{
		QuarryBuildingInfo info = (QuarryBuildingInfo)mBuildingInfo;
		SpruceType spruce = CharacterManager.Instance().GetCurrentSpruceType();
		// Each ternary below takes the FirstSet field, else the SecondSet field, else the plain
		// one; any other spruce type gets the plain fields. Example: SecondSet on "quarry_level2"
		// gives Trade_2_SecondSet_GoldCost.
		bool first = spruce == SpruceType.SpruceType_FirstSet, second = spruce == SpruceType.SpruceType_SecondSet;
		switch (mButtonObject.mAssociatedAction)
		{
			case "quarry_level1":
				action = new WorkerCharacter.CharacterAction_WorkerTrade_Level1();
				gold = first ? info.Trade_1_FirstSet_GoldCost : second ? info.Trade_1_SecondSet_GoldCost : info.Trade_1_GoldCost;
				workers = first ? info.Trade_1_FirstSet_Required_Worker : second ? info.Trade_1_SecondSet_Required_Worker : info.Trade_1_Required_Worker;
				return true;
			case "quarry_level2":
				action = new WorkerCharacter.CharacterAction_WorkerTrade_Level2();
				gold = first ? info.Trade_2_FirstSet_GoldCost : second ? info.Trade_2_SecondSet_GoldCost : info.Trade_2_GoldCost;
				workers = first ? info.Trade_2_FirstSet_Required_Worker : second ? info.Trade_2_SecondSet_Required_Worker : info.Trade_2_Required_Worker;
				return true;
			case "quarry_level3":
				action = new WorkerCharacter.CharacterAction_WorkerTrade_Level3();
				gold = first ? info.Trade_3_FirstSet_GoldCost : second ? info.Trade_3_SecondSet_GoldCost : info.Trade_3_GoldCost;
				workers = first ? info.Trade_3_FirstSet_Required_Worker : second ? info.Trade_3_SecondSet_Required_Worker : info.Trade_3_Required_Worker;
				return true;
		}
		// Out values must be set on every return; callers stop on false and never use these zeros.
		action = null;
		gold = workers = 0;
		return false;
	}

	private void OnButtonClicked()
	{
		Character.ActionType action;
		int gold, workers;
		// A disabled button or a non-dig action does nothing, not even the click sound.
		if (!mButtonObject.ButtonIsEnable || !GetDig(out action, out gold, out workers))
			return;

		AudioManager.PlayOneShotSFX("012_gui_button_click", false);
		Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
		// The same action object goes to the building and to the dispatched workers.
		building.SetCharacterActionOnBuilding(action);
		CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, action, workers, mMenu.GetCurrentBuildingID());
		// No gold is taken in this method; the cost is left on the building as an ExpensePayload.
		building.Payload = new ExpensePayload(gold, 0, EggType.None);

		mMenu.UpdateMenu();
		mMenu.SetCurrentMenu(mButtonObject.mSubMenuID);
		ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
	}
}
