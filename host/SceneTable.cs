// The engine's scene table: for each scene the code loads, the root objects the code finds there by name or type,
// with the project's components and the inspector values it needs. Each scene is built in its own Scene.<Name>.cs.
using UnityEngine;

namespace Host
{
	public static partial class SceneTable
	{
		public static void Register()
		{
			EngineHost.RegisterScene("AppInit", () => AppInit());
			EngineHost.RegisterScene("AppInitAdditivePC", () => AppInitAdditivePC());
			EngineHost.RegisterScene("Menu", () => Menu());
			EngineHost.RegisterScene("EpisodeInit", () => EpisodeInit());
			EngineHost.RegisterScene("WorldMap", () => WorldMap());
			EngineHost.RegisterScene("MetaGoal", () => MetaGoal());
			EngineHost.RegisterScene("market", () => Market());
			EngineHost.RegisterScene("LoadingScreen", () => LoadingScreen());
			EngineHost.RegisterScene("LevelLoader", () => LevelLoader());
			EngineHost.RegisterScene("Cinematique", () => Cinematique());
			EngineHost.RegisterScene("LevelEditorLoader", () => LevelEditorLoader());
			EngineHost.RegisterScene("SurveyScreen", () => SurveyScreen());
		}

		static partial void AppInit();
		static partial void AppInitAdditivePC();
		static partial void Menu();
		static partial void EpisodeInit();
		static partial void WorldMap();
		static partial void MetaGoal();
		static partial void Market();
		static partial void LoadingScreen();
		static partial void LevelLoader();
		static partial void Cinematique();
		static partial void LevelEditorLoader();
		static partial void SurveyScreen();

		// An orthographic camera that maps world (x, -y) to screen pixels, as the game's sprites are placed.
		public static Camera MakeCamera(string name, bool autoAdjust)
		{
			GameObject go = new GameObject(name);
			go.transform.position = new Vector3(512f, -384f, -1000f);
			Camera camera = go.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 384f;
			camera.nearClipPlane = 0.3f;
			camera.farClipPlane = 3000f;
			go.tag = "MainCamera";
			if (autoAdjust) go.AddComponent<AutoAdjustingCamera>();
			return camera;
		}
	}
}
