using UnityEngine;

namespace Host
{
	public static partial class SceneTable
	{
		// My City: the city's GUI, the unlock effect it finds by name, the raycaster for its button and the music.
		static partial void MetaGoal()
		{
			MakeCamera("AutoAdjustingCamera", true);
			new GameObject("AudioListener").AddComponent<AudioListener>();
			new GameObject("RayCasterUpdater").AddComponent<RayCasterUpdater>();
			new GameObject("MetaGoalUnlockAnimation").AddComponent<MetaGoalAnimation>();
			new GameObject("MetaGoalGUI").AddComponent<MetaGoalGUI>();
			new GameObject("BGMPlayer").AddComponent<BGMPlayer>();
			new GameObject("ScreenLog").AddComponent<ScreenLog>();
		}
	}
}
