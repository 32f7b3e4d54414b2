/*
 * Base component for bottom-menu buttons tied to the selected building. Start finds the Button,
 * the BottomMenuGUI object by name and the building info, then runs the subclass LocalStart before
 * the first UpdateButtonState. Update recomputes the scenario lock and calls UpdateButtonState
 * each frame; overrides end by calling the base, so the lock disables the button last. Scenario
 * commands, registered in Start and unregistered in OnDisable, can show a button's tooltip and
 * hold it open until a hide command arrives.
 */
using UnityEngine;

public class InGameButtonBase : MonoBehaviour 
{

	/// <summary>
	/// True when the menu is scenario controlled and this button's UID is locked. It is recomputed
	/// every frame in Update.
	/// </summary>
	bool mScenario_locked = false;
    protected bool mScanario_TootipLocked = false;
	
	protected Button mButtonObject;
	protected BottomMenuGUI mMenu;
	public BuildingInfo mBuildingInfo;
	
	Sprite InaccessibleIcon = null;
	
	// General Start & Update
	void Start () 
	{
		mButtonObject = gameObject.GetComponent<Button>();
		mButtonObject.SetVisible(true);
		// Needs a scene object named BottomMenuGUI. Without one, Find returns null and the
		// GetComponent call throws.
		mMenu = GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();
		// Unlike Update, this line assumes a building is selected and calls GetBuildingInfo
		// without a null check.
		mBuildingInfo = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).GetBuildingInfo();
		
		if(mMenu.IsMenuControlled() && mMenu.IsMenuItemLocked(mButtonObject.UID))
		{
			mScenario_locked = true;
		}
		
		// LocalStart runs before the first state update so subclasses can cache what
		// UpdateButtonState reads.
		LocalStart();
		UpdateButtonState();

        ScenarioManager.RegisterCommand(OnScenarioCommand);
	}

    void OnDisable()
    {
        ScenarioManager.UnregisterCommand(OnScenarioCommand);
    }
	
	void Update()
	{
		Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
		// A deselected or removed building leaves the buttons without one until the menu is rebuilt.
		if(building == null)
		{
			return;
		}
		if(mMenu.IsMenuControlled() && mMenu.IsMenuItemLocked(mButtonObject.UID))
		{
			mScenario_locked = true;
		}
		else mScenario_locked = false;
		
		UpdateButtonState();
		
		// The icon is created once, only while the MagnifyinGlass bonus is active. It stays until
		// the component is destroyed.
		if(building.IsAccessible()==false)
		{
			if(ConsumablesManager.Instance().IsBonusActive
				(ConsumablesManager.BonusType.MagnifyinGlass))
			{
				if(InaccessibleIcon==null)
				{
					InaccessibleIcon = createInaccessibleIcon();
				}
			}
			
		}
	}
	
	// SubClass overloading methodes 
	protected virtual void LocalStart()
	{	
	}
	
	protected virtual void UpdateButtonState()
	{	
		if(mScenario_locked)
		{
			mButtonObject.SetEnabled(false);
		}
	}

	public virtual void OnButtonInfo()
	{
        // While a scenario holds the tooltip open, hovering in and out is ignored so the tooltip
        // stays shown.
        if (mScanario_TootipLocked)
            return;

		if(mButtonObject.mHasTextPopup)
		{
			mMenu.mTextPopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x,
				mButtonObject.ScreenPosition.y + -122f));
			mMenu.mTextPopup.SetTitle(mButtonObject.mTooltipTitleID);
			mMenu.mTextPopup.SetText(mButtonObject.mTooltipTextID);
			mMenu.mTextPopup.ShowPopup(true);
		}
	}
	
	public virtual void OnButtonQuit()
	{
        if (mScanario_TootipLocked)
            return;

		if(mButtonObject.mHasTextPopup)
		{
			mMenu.mTextPopup.ShowPopup(false);
		}
	}
    

    public void OnScenarioCommand(ScenarioManager.ScenarioCommand command)
    {
        var callTip = command as ScenarioManager.ScenarioCommand.DisplayTooltip;
        var callTipHide = command as ScenarioManager.ScenarioCommand.HideTooltip;


        // A DisplayTooltip affects only the button whose UID matches and, unless SubMenu is -1,
        // whose submenu also matches.
        if (callTip != null)
        {
            if (mButtonObject.UID != callTip.ID)
                return;

            if (callTip.SubMenu != -1)
            {
                if (mButtonObject.mSubMenuID != callTip.SubMenu)
                    return;
            }

            // OnButtonInfo runs before the lock is set, because it would return early once the
            // lock is on.
            OnButtonInfo();
            mScanario_TootipLocked = true;

            var tutoAnim = ScenarioManager.TutorialAnimation;
            tutoAnim.DisplayTutorialAnimation(mButtonObject.ScreenPosition + new Vector2(-15, -80), TutorialAnimationType.arrow_on_top_right);
        }
        else if (callTipHide != null)
        {
            // The lock is cleared before OnButtonQuit for the same reason, so the hide actually
            // runs.
            mScanario_TootipLocked = false;
            OnButtonQuit();
        }
    }
	
	protected Sprite createInaccessibleIcon()
	{
		Sprite inaccessibleIcon = SpriteSet.InstanciateSprite("icon_inaccessible");
		// For dealer buildings the icon sits 65 units right of the button centre instead of 30.
		if(BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).GetBuildingInfo().IsDealer)
		{
			inaccessibleIcon.SetCenterPosition(mButtonObject.GetCenterPosition() + new Vector2(65, 25));
		}
		else
		{
	    	inaccessibleIcon.SetCenterPosition(mButtonObject.GetCenterPosition() + new Vector2(30, 25));
		}
		inaccessibleIcon.SetZ(-825);
		return inaccessibleIcon;
	}
	
	void OnDestroy()
	{
		if(InaccessibleIcon!= null)
		{
			InaccessibleIcon.FreeSprite();
			InaccessibleIcon = null;
		}
		
	}
}
