using UnityEngine;

/// <summary>
/// Sprite draw layers of the main menu art, back to front.
/// </summary>
public enum MenuDrawLayers
{
	BACKGROUNDS = 0,
	MENU_BG = 1,
	PPAL_PERSO = 2,
}
