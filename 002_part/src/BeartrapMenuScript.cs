/*
 * Drives the "upgrade" button in the menu of the current building. Each state update enables,
 * disables or hides the button from the building's state and from the gold, stone and free builder
 * counts. A click sends one worker with a dig action to that building, and hovering fills the
 * shared resource popup with the building's costs. Every override ends by calling its base method.
 */
using UnityEngine;

public class BeartrapMenuScript : InGameButtonBase
{
	protected override void UpdateButtonState ()
	{
		// Returns early, skipping base.UpdateButtonState, when no building matches the menu's
		// current ID, so the lookups below never see null.
		if(BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()) == null) return;

		Building lBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
		BuildingInfo lBuildingInfo = lBuilding.GetBuildingInfo();

		int lCurrentCost = 0;
		int lCurrentStoneCost = 0;
		int lCurrentWorkerCost = 0;

		// The button is live only while the building waits for harvest; in any other state the
		// upgrade button is hidden rather than disabled.
		if(lBuilding.CurrentState.BuildingStateID == Building.BuildingStateID.Wait_BeartrapHarvestAvailable)
		{
			lBuildingInfo = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).GetBuildingInfo();
			lCurrentCost =  lBuildingInfo.GoldCost;
			lCurrentStoneCost = lBuildingInfo.StoneCost;
			lCurrentWorkerCost = lBuildingInfo.WorkersCost;

			// check for resource amount?
			if( (ResourceManager.Instance().GetGold() < lCurrentCost) || 
			    (ResourceManager.Instance().GetStone() < lCurrentStoneCost) ||
			    (ResourceManager.Instance().GetAvailableBuilders() < lCurrentWorkerCost) )
			{
				if(mButtonObject.mAssociatedAction == "upgrade")
					mButtonObject.SetEnabled(false);
			}
			else
			{
				// When resources suffice but the building is not accessible, the enabled flag is
				// left as it was.
				if(lBuilding.IsAccessible() && mButtonObject.mAssociatedAction == "upgrade")
					mButtonObject.SetEnabled(true);
			}
		}
		else
		{
			// hide upgrade
			if(mButtonObject.mAssociatedAction == "upgrade")
				mButtonObject.SetVisible(false);
		}
		
		base.UpdateButtonState();
	}
	
	private void OnButtonClicked()
	{
		if(!gameObject.GetComponent<Button>().ButtonIsEnable) return;
		
		AudioManager.PlayOneShotSFX("012_gui_button_click", false);
				
		switch(gameObject.GetComponent<Button>().mAssociatedAction)
		{
		    case "upgrade":
				MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Build);
				// The same action object is stored on the building and handed to the dispatch
				// call, which asks for one worker bound to this building ID.
				Character.ActionType lDollAction = new WorkerCharacter.CharacterAction_Dig_Bearplant();
				BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).SetCharacterActionOnBuilding(lDollAction);
			    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker,lDollAction,1,mMenu.GetCurrentBuildingID());
			    ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
				break;
		}
	}

	public override void OnButtonInfo()
	{
		if(mButtonObject.mHasResourcePopup)
		{
			switch(gameObject.GetComponent<Button>().mAssociatedAction)
			{
			    case "upgrade":
					BuildingInfo lBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).GetBuildingInfo();
					// Places the popup 122 units below the button in y. Each cost is added only
					// when above zero, while the title and display happen even if every cost is
					// zero.
					mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y - 122f));
			        if(lBuilding.WorkersCost > 0)
				        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, lBuilding.WorkersCost);
					if(lBuilding.StoneCost > 0)
				        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, lBuilding.StoneCost);
				    if(lBuilding.GoldCost > 0)
				        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, lBuilding.GoldCost);
					mMenu.mResourcePopup.SetTitle("Treasure_title");
					mMenu.mResourcePopup.ShowPopup(true);
					break;
			}
		}
		
		base.OnButtonInfo();
	}
	
	public override void OnButtonQuit()
	{
		if(mButtonObject.mHasResourcePopup)
		{
			// Hides and then clears the popup, only for buttons that have one.
			mMenu.mResourcePopup.ShowPopup(false);
			mMenu.mResourcePopup.ResetValue();
		}
		
		base.OnButtonQuit();
	}
}
