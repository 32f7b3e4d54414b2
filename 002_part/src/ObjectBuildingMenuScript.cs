/*
 * Drives an object building's collect button, which uses the action string "upgrade" in its bottom
 * menu. UpdateButtonState hides the button outside the harvest-ready state and, in that state,
 * enables it when the building is accessible. A click sends one worker with a collect action and
 * notifies the scenario. Hover shows the building's own worker, stone and gold costs in the
 * resource popup.
 */
using UnityEngine;

public class ObjectBuildingMenuScript : InGameButtonBase 
{
	/// <summary>
	/// Reassigned from the current building ID on each UpdateButtonState.
	/// </summary>
	Building building;
	Building.ObjectBuildingFunctionnality objectfunc;

	protected override void UpdateButtonState()
    {
		// While no building is selected nothing runs, not even the base lock.
		if(BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()) == null)
		{
			return;
		}
		building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
		BuildingInfo bInfo = building.GetBuildingInfo();

		
		int goldCost = 0;
        int stoneCost = 0;
        int workerCost = 0; 
		
		// Outside the harvest-ready state the button is hidden. Visibility is set back to true
		// only in the base Start.
		if(building.CurrentState.BuildingStateID != Building.BuildingStateID.Wait_ObjectBuildingHarvestAvailable)
		{
			if(mButtonObject.mAssociatedAction == "upgrade")
			{
					mButtonObject.SetVisible(false);
			}
		}
		else
		{
			bInfo = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).GetBuildingInfo();
					
	        
	        if(ResourceManager.Instance().GetAvailableBuilders()<workerCost)
	        {
				if(mButtonObject.mAssociatedAction == "upgrade")
				{
					mButtonObject.SetEnabled(false);
				}
	        }
	        else if(building.IsAccessible())
			{
				if(mButtonObject.mAssociatedAction == "upgrade")
				{
					mButtonObject.SetEnabled(true);
				}
			}
		}

		base.UpdateButtonState();
    }

	void OnButtonClicked()
	{
		if(gameObject.GetComponent<Button>().ButtonIsEnable)
		{
            AudioManager.PlayOneShotSFX("012_gui_button_click", false);
			switch(gameObject.GetComponent<Button>().mAssociatedAction)
			{
			
				case "upgrade":
	
					// Unlike the house upgrade, no payload is set and no pending menu action is
					// cancelled before dispatch.
					Character.ActionType characterAction = new WorkerCharacter.CharacterAction_Collect_Object_Building();
					BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).SetCharacterActionOnBuilding(characterAction);
					CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, characterAction, 
					1, mMenu.GetCurrentBuildingID());

					ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
	 				break;
					
			}
		}
	}

	public override void OnButtonInfo()
	{
		// Both conditions must hold for the popup to be filled. Either way, the base still handles
		// any text popup.
		if(mButtonObject.mHasResourcePopup)
		if(gameObject.GetComponent<Button>().mAssociatedAction == "upgrade")
		{
			BuildingInfo bInfo = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).GetBuildingInfo();
			mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x,
				mButtonObject.ScreenPosition.y + -122f));
			// Zero costs are left out of the popup.
			if(bInfo.WorkersCost>0)
			{
				mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, bInfo.WorkersCost);
			}
			if(bInfo.StoneCost>0)
			{
				mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, bInfo.StoneCost);
			}
			if(bInfo.GoldCost>0)
			{
				mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, bInfo.GoldCost);
			}
			mMenu.mResourcePopup.SetTitle("object_building_title");
        	mMenu.mResourcePopup.ShowPopup(true);
		}
        base.OnButtonInfo();
	}

	//Mouse-Off on Button Event
	public override void OnButtonQuit()
	{
		if(mButtonObject.mHasResourcePopup)
		{
			mMenu.mResourcePopup.ShowPopup(false);
			mMenu.mResourcePopup.ResetValue();
		}
        base.OnButtonQuit();
	}

}
