using UnityEngine;

/// <summary>
/// Named sprite draw layers.
/// </summary>
public static class FDrawLayerManager
{
	public enum EnumDrawLayerGUIMainMenu
	{
		// The pause filter: under the menu buttons, which draw from layer 2.
		PAUSE_BUTTON = 1,
	}
}
