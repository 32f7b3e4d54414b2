using UnityEngine;

/// <summary>
/// Button script for the smoker (bank) menu: a priest takes the food kept there, at most the
/// bank's MaximumGoldPerCollect, back to the main building.
/// </summary>
public class SmokerMenuScript : InGameButtonBase
{
	protected override void UpdateButtonState()
	{
		Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
		Building.BankingFunctionnality bank = null;
		if (Building.BaseFunctionnality.GetThisFunctionnality(building.BuildingFunctionnality, out bank))
			mButtonObject.SetEnabled(bank.CurrentBankGoldTotal > 0 && ResourceManager.Instance().GetAvailablePriests() >= 1 && building.IsAccessible());
		base.UpdateButtonState();
	}

	private void OnButtonClicked()
	{
		if (!mButtonObject.ButtonIsEnable) return;

		AudioManager.PlayOneShotSFX("012_gui_button_click", false);
		Character.ActionType action = new PriestCharacter.CharacterAction_Collect_Smoker();
		BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).SetCharacterActionOnBuilding(action);
		CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, action, 1, mMenu.GetCurrentBuildingID());
		ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
	}
}
