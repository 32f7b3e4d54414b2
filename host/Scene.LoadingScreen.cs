using UnityEngine;

namespace Host
{
	public static partial class SceneTable
	{
		// The loading screen: its driver and the timer its tips state waits on; the next scene is added on top of it.
		static partial void LoadingScreen()
		{
			MakeCamera("Loading-AutoAdjustingCamera", false);
			new GameObject("LoadingTimer").AddComponent<LoadingScreenWaitableObject>().Duration = 2f;
			new GameObject("LoadingScreen").AddComponent<global::LoadingScreen>();
		}
	}
}
