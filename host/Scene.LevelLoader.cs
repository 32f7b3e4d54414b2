using UnityEngine;

namespace Host
{
	public static partial class SceneTable
	{
		// The level scene: the loader (with ServiceManager, which takes its OnConfigLoaded) and the objects the code finds by name.
		static partial void LevelLoader()
		{
			MakeCamera("AutoAdjustingCamera", true);
			new GameObject("AudioListener").AddComponent<AudioListener>();
			GameObject loader = new GameObject("LevelLoader");
			loader.AddComponent<ServiceManager>();
			loader.AddComponent<global::LevelLoader>();
			new GameObject("SceneSerializer").AddComponent<SceneSerializer>();
			new GameObject("ResourceGUI").AddComponent<ResourceGUI>();
			new GameObject("BottomMenuGUI").AddComponent<BottomMenuGUI>();
			GameObject background = new GameObject("BackgroundLevel");
			background.AddComponent<MeshRenderer>();
			background.AddComponent<BoxCollider>();
			new GameObject("BackgroundBaker").AddComponent<BackgroundBaker>();
			new GameObject("CharacterContainer");
			new GameObject("BuildingContainer");
			new GameObject("TutorialAnimation").AddComponent<TutorialAnimation>();
			new GameObject("StoryLog").AddComponent<StoryLog>();
			// Behind everything: a tap that hits nothing else unselects; a building counts a tap only when this is hit too.
			GameObject unselect = new GameObject("UnselectBuilding");
			unselect.transform.position = new Vector3(512f, -384f, 500f);
			unselect.AddComponent<BoxCollider>().size = new Vector3(1024f, 768f, 1f);
			unselect.AddComponent<UnselectBuilding>();
			new GameObject("LevelLog").AddComponent<LevelLog>();
			new GameObject("RestLog").AddComponent<RestLog>();
			new GameObject("BGMPlayer").AddComponent<BGMPlayer>();
			new GameObject("PauseLog").AddComponent<PauseLog>();
		}
	}
}
