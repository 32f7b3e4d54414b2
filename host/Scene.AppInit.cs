/*
 * Builds the start scene: a set of managers, each on its own GameObject, an AppInit object whose
 * LoadLevelAtEndOfFrame is aimed at the "Menu" scene, and an auto-adjusting camera. The PC variant
 * adds only the full-screen handler.
 */
using UnityEngine;

namespace Host
{
	public static partial class SceneTable
	{
		static partial void AppInit()
		{
			new GameObject("AchievementManager").AddComponent<AchievementManager>();
			new GameObject("FacebookWrapperEventListener").AddComponent<FacebookWrapperEventListener>();
			new GameObject("SocialLog").AddComponent<SocialLog>();
			new GameObject("AudioListener").AddComponent<AudioListener>();
			// The metrics component receives its URL from the current MetricsServer entry as it is
			// created.
			new GameObject("MetricsManager").AddComponent<MetricsManagerScript>().URL = MetricsServer.Current.Url;
			new GameObject("CrossMarketManager").AddComponent<CrossMarketManager>();
			new GameObject("AdManager").AddComponent<AdManagerScript>();
			new GameObject("ProductLoader").AddComponent<ProductLoader>();
			GameObject init = new GameObject("AppInit");
			init.AddComponent<AppInit>();
			// Set here so that the loader on the AppInit object moves on to "Menu".
			init.AddComponent<LoadLevelAtEndOfFrame>().levelToLoad = "Menu";
			MakeCamera("AutoAdjustingCamera", true);
		}

		// Loaded additively by AppInit on PC: the window/fullscreen keeper, kept across scenes.
		static partial void AppInitAdditivePC()
		{
			new GameObject("FullScreenHandler").AddComponent<FullScreenHandler>();
		}
	}
}
