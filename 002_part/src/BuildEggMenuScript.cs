/*
 * Runs the egg buttons of the bottom menu and the button that opens their submenu. For each egg
 * button, the type of the Action property picks an egg type. The button is shown with its stock
 * count only while that egg is in stock, packed into one of four slots, and enabled only if a
 * builder is free. A click stores an ExpensePayload naming the egg on the current building, puts
 * the matching worker action on the building and dispatches one worker. Every enabled click
 * refreshes the menu and switches to the button's submenu.
 */
using UnityEngine;
using System;

public class BuildEggMenuScript : InGameButtonBase
{
    /// <summary>
    /// Four fixed screen slots in egg order; before the bottom menu offset is applied, a visible
    /// egg button takes the slot whose index counts the stocked egg types ahead of it.
    /// </summary>
    readonly Vector2[] mEggPosition = new Vector2[] {   new Vector2(405f, 683f),
                                                        new Vector2(504f, 683f),
                                                        new Vector2(603f, 683f),
                                                        new Vector2(702f, 683f)};

	protected override void UpdateButtonState ()
	{
        if (mButtonObject.mAssociatedAction != "open_menu")
        {
			EggType lCurrentEggButtonType = EggType.None;
			// Type codes with no case here, including the CharacterAction_None default, leave
			// EggType.None, so the enable check below is skipped.
			switch(Action.Type) {
				case 9001:
					lCurrentEggButtonType = EggType.FoodEgg;
					break;
				case 9002:
					lCurrentEggButtonType = EggType.StoneEgg;
					break;
				case 9003:
					lCurrentEggButtonType = EggType.FastUnknownEgg;
					break;
				case 9004:
					lCurrentEggButtonType = EggType.SlowUnknownEgg;
					break;
			}
			
			SetEggPositionAndVisibility(lCurrentEggButtonType);
			
			// ButtonIsVisible reflects the stock check just made in SetEggPositionAndVisibility,
			// so hidden buttons keep their previous enabled flag.
			if(lCurrentEggButtonType != EggType.None && mButtonObject.ButtonIsVisible)
			{
				if(ResourceManager.Instance().GetAvailableBuilders() >= 1)
				{
					mButtonObject.SetEnabled(true);
				}
				else
				{
					mButtonObject.SetEnabled(false);
				}
			}
        }

        base.UpdateButtonState();
    }

	private void SetEggPositionAndVisibility(EggType CurrentEggButtonType)
	{
		// lPosIndex counts how many egg types earlier in the order food, stone, fast, slow are in
		// stock. For example, with food 0, stone 2 and fast 1, the fast button gets index 1 and
		// the x of 504. The index stays within 0 to 3, matching the four slots.
		int lPosIndex = 0;
		int lUserStockCount = 0;
		switch(Action.Type) {
			case 9001:
				lUserStockCount = ResourceManager.Instance().GetEggTypeCount(EggType.FoodEgg);
				break;
			case 9002:
				if(ResourceManager.Instance().GetEggTypeCount(EggType.FoodEgg) > 0)
					lPosIndex++;
				
				lUserStockCount = ResourceManager.Instance().GetEggTypeCount(EggType.StoneEgg);
				break;
			case 9003:
				if(ResourceManager.Instance().GetEggTypeCount(EggType.FoodEgg) > 0)
					lPosIndex++;
				
				if(ResourceManager.Instance().GetEggTypeCount(EggType.StoneEgg) > 0)
					lPosIndex++;
				
				lUserStockCount = ResourceManager.Instance().GetEggTypeCount(EggType.FastUnknownEgg);
				break;
			case 9004:
				if(ResourceManager.Instance().GetEggTypeCount(EggType.FoodEgg) > 0)
					lPosIndex++;
				
				if(ResourceManager.Instance().GetEggTypeCount(EggType.StoneEgg) > 0)
					lPosIndex++;
				
				if(ResourceManager.Instance().GetEggTypeCount(EggType.FastUnknownEgg) > 0)
					lPosIndex++;

				lUserStockCount = ResourceManager.Instance().GetEggTypeCount(EggType.SlowUnknownEgg);
				break;
		}
		mButtonObject.ScreenPosition = BottomMenuGUI.GetButtonPositionWithNeededOffset(mEggPosition[lPosIndex]);
		mButtonObject.SetButtonPosition(mButtonObject.ScreenPosition);
		mButtonObject.SetZ(-800);
		
		// A count of zero hides the button and clears its label; otherwise the label shows the
		// stock count at character size 26.
		if(ResourceManager.Instance().GetEggTypeCount(CurrentEggButtonType) > 0)
		{
			mButtonObject.textLabel.Text = lUserStockCount.ToString();
			mButtonObject.textLabel.characterSize = 26;
			mButtonObject.SetVisible(true);
		}
		else
		{
			mButtonObject.textLabel.Text = "";
			mButtonObject.SetVisible(false);
		}
	}
	
	private void OnButtonClicked()
	{
		if(!gameObject.GetComponent<Button>().ButtonIsEnable) return;
		
		AudioManager.PlayOneShotSFX("012_gui_button_click", false);
		
		Building lBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
        // Stays null for open_menu and unknown actions, so no worker is dispatched for them.
        Character.ActionType lEggAction = null;

		switch(mButtonObject.mAssociatedAction)
		{
            case "open_menu":
				BottomMenuGUI lBottomMenuGUI = GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();
				lBottomMenuGUI.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);	
				break;

            case "build_food_egg":
                MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Build);
                // Egg payloads carry zero gold and zero stone, only the egg type.
                lBuilding.Payload = new ExpensePayload(0, 0, EggType.FoodEgg);
                lEggAction = new WorkerCharacter.CharacterAction_Build_Food_Egg();
                break;

            case "build_stone_egg":
                MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Build);
                lBuilding.Payload = new ExpensePayload(0, 0, EggType.StoneEgg);
                lEggAction = new WorkerCharacter.CharacterAction_Build_Stone_Egg();
                break;

            case "build_fast_egg":
                MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Build);
                lBuilding.Payload = new ExpensePayload(0, 0, EggType.FastUnknownEgg);
                lEggAction = new WorkerCharacter.CharacterAction_Build_Fast_Egg();
                break;

            case "build_slow_egg":
                MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Build);
                lBuilding.Payload = new ExpensePayload(0, 0, EggType.SlowUnknownEgg);
                lEggAction = new WorkerCharacter.CharacterAction_Build_Slow_Egg();
                break;
		}

        if (lEggAction != null)
        {
            lBuilding.SetCharacterActionOnBuilding(lEggAction);
            CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, lEggAction, 1, mMenu.GetCurrentBuildingID());
        }

		// The refresh and submenu switch run for every enabled click, open_menu included.
		mMenu.UpdateMenu();
		mMenu.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);
        ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
	}

	/// <summary>
	/// Builds a new action object on every read, and callers use only its Type. Action strings
	/// outside the four egg cases give CharacterAction_None.
	/// </summary>
	private Character.ActionType Action
    {
		get
        {
            switch (mButtonObject.mAssociatedAction)
            {
				case "build_food_egg":
					return new WorkerCharacter.CharacterAction_Build_Food_Egg();
					
				case "build_stone_egg":
					return new WorkerCharacter.CharacterAction_Build_Stone_Egg();
					
				case "build_fast_egg":
					return new WorkerCharacter.CharacterAction_Build_Fast_Egg();
					
				case "build_slow_egg":
					return new WorkerCharacter.CharacterAction_Build_Slow_Egg();
                    
                default:
                    return new Character.CharacterAction_None();
            }
        }
    }

    public override void OnButtonInfo()
    {
		// While the scenario tooltip lock is set, hover and quit both return without calling their
		// base methods.
		if(mScanario_TootipLocked) return;

		if(mButtonObject.mHasResourcePopup)
		{
			// Building info is looked up by casting the action type to BuildingTypeID; only the
			// worker cost and the display name reach the popup.
			BuildingInfo lBuilding = BuildingsInfoLoader.GetBuildingInfo((BuildingTypeID)Action.Type);
			mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y - 122f));

			if(lBuilding.WorkersCost > 0)
				mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, lBuilding.WorkersCost);

			mMenu.mResourcePopup.SetTitle(lBuilding.displayName);
			mMenu.mResourcePopup.ShowPopup(true);
		}
		
		base.OnButtonInfo();
    }

	public override void OnButtonQuit()
	{
		if(mScanario_TootipLocked) return;

		if(mButtonObject.mHasResourcePopup)
		{		
			mMenu.mResourcePopup.ShowPopup(false);
			mMenu.mResourcePopup.ResetValue();
		}
		
		base.OnButtonQuit();
	}
}
