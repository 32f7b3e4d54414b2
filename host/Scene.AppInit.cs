using UnityEngine;

namespace Host
{
	public static partial class SceneTable
	{
		static partial void AppInit()
		{
			new GameObject("AchievementManager").AddComponent<AchievementManager>();
			new GameObject("AudioListener").AddComponent<AudioListener>();
			GameObject init = new GameObject("AppInit");
			init.AddComponent<AppInit>();
			init.AddComponent<LoadLevelAtEndOfFrame>().levelToLoad = "Menu";
			MakeCamera("AutoAdjustingCamera", true);
		}
	}
}
