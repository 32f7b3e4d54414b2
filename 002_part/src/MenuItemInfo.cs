using UnityEngine;

/// <summary>
/// One MENU_ITEM of the in-level bottom menu, as read from Configs/Menu by BottomMenuGUI.
/// </summary>
public class MenuItemInfo
{
	public int buttonUID;
	public string itemName;
	public string textID;
	public string type;
	public int submenuID;
	public int unlockedLevel;
	public string action;
	public int positionX;
	public int positionY;
	public bool hasResourcePopup;
	public bool hasTextPopup;
	public string tooltipTitleID;
	public string tooltipTextID;
	public string font;
}
