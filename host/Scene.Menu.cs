/*
 * Builds the main menu scene: a camera, an empty 3D object container, an audio listener, the
 * raycaster, a cross-market object with its three components, the MenuManager and a ScreenLog.
 */
using UnityEngine;

namespace Host
{
	public static partial class SceneTable
	{
		static partial void Menu()
		{
			MakeCamera("AutoAdjustingCamera", true);
			new GameObject("3DObjectContainer");
			new GameObject("AudioListener").AddComponent<AudioListener>();
			// Its RayCasterManager sends the clicks to the menu's buttons (OnHitByRayCast).
			new GameObject("RayCasterUpdater").AddComponent<RayCasterUpdater>();
			new GameObject("CrossMarket", typeof(CrossMarketContainer), typeof(CrossMarketLoader), typeof(CrossMarketInput));
			new GameObject("MenuManager").AddComponent<MenuManager>();
			new GameObject("ScreenLog").AddComponent<ScreenLog>();
		}
	}
}
