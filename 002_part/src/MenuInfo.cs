using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One MENU of the in-level bottom menu: its id, the script its buttons get, and its items.
/// </summary>
public class MenuInfo
{
	public int menuID;
	public string script;
	public List<MenuItemInfo> menuItems;
}
