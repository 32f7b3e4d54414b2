/*
 * Enables and handles the two buttons of this menu, told apart by mAssociatedAction: "add_eater"
 * dispatches a worker in eater mode to the menu's building, any other action calls one back.
 * UpdateButtonState reads the building's EaterFunctionnality; adding needs fewer dispatched eaters
 * than WorkersCost, a free builder and an accessible building, removing needs one dispatched. A
 * click re-checks ButtonIsEnable, acts, then sends a MenuClicked scenario trigger.
 */
using UnityEngine;

/// <summary>
/// Button script for the special buildings and extractors menu (1031): sends one more worker to
/// eat there, up to the building's WorkersCost, or calls one back.
/// </summary>
public class SpecialBuildingMenuScript : InGameButtonBase
{
	protected override void UpdateButtonState()
	{
		Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
		Building.EaterFunctionnality eater = null;
		// A building without the eater functionality leaves the button's enabled state as it was.
		if (Building.BaseFunctionnality.GetThisFunctionnality(building.BuildingFunctionnality, out eater))
		{
			if (mButtonObject.mAssociatedAction == "add_eater")
				mButtonObject.SetEnabled(eater.EaterDispatchedCount < building.GetBuildingInfo().WorkersCost
					&& ResourceManager.Instance().GetAvailableBuilders() >= 1 && building.IsAccessible());
			else
				mButtonObject.SetEnabled(eater.EaterDispatchedCount > 0);
		}
		base.UpdateButtonState();
	}

	private void OnButtonClicked()
	{
		if (!mButtonObject.ButtonIsEnable) return;

		AudioManager.PlayOneShotSFX("012_gui_button_click", false);
		Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
		if (mButtonObject.mAssociatedAction == "add_eater")
		{
			Character.ActionType action = new WorkerCharacter.CharacterAction_EaterMode();
			// The same action object is given to the building and to the dispatch.
			building.SetCharacterActionOnBuilding(action);
			CharacterManager.Instance().DispatchEaterCharacter(CharacterType.CharacterType_Worker, action, building.GetUniqueID());
		}
		else
		{
			CharacterManager.Instance().RemoveEaterCharacter(building.GetUniqueID());
		}
		ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
	}
}
