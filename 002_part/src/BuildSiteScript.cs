/*
 * Runs a building-site button whose only click action opens a bottom-menu submenu; its state
 * update disables it when it leads to submenu 4101 while no eggs are held.
 */
using UnityEngine;

public class BuildSiteScript : InGameButtonBase
{
    protected override void LocalStart ()
	{
    }
    
	protected override void UpdateButtonState ()
	{
		Building lBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

        if (mButtonObject.mSubMenuID == 4101 && ResourceManager.Instance().GetAllEggCount() <= 0)
        {
            mButtonObject.SetEnabled(false);
        }
        else
        {
            // If the building is accessible the button is enabled; otherwise the enabled flag is
            // left unchanged.
            if (lBuilding.IsAccessible())
                mButtonObject.SetEnabled(true);
        }

		base.UpdateButtonState();
	}

	private void OnButtonClicked()
	{
		// Clicks are ignored while the menu shows a tutorial tooltip, even before the enable
		// check.
		if (mMenu.IsTutoTooltip())
			return;
		
		if(!gameObject.GetComponent<Button>().ButtonIsEnable) return;

		BottomMenuGUI lBottomMenuGUI = GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();

		switch(gameObject.GetComponent<Button>().mAssociatedAction)
		{
		    case "open_menu":
				AudioManager.PlayOneShotSFX("012_gui_button_click", false);
				
				lBottomMenuGUI.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);
                ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));

				break;
		}
	}
}
