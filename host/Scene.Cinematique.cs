using UnityEngine;

namespace Host
{
	public static partial class SceneTable
	{
		// The cutscene scene: CinematicLoader and the objects it finds by name (camera, caption with its background,
		// fade mask, the caption camera whose ray a click must hit, and one portrait per speaker).
		static partial void Cinematique()
		{
			Camera main = MakeCamera("AutoAdjustingCamera", true);
			new GameObject("AudioListener").AddComponent<AudioListener>();
			Camera subtitle = new GameObject("SubtitleCamera").AddComponent<Camera>();
			subtitle.orthographic = true;
			subtitle.orthographicSize = main.orthographicSize;
			subtitle.transform.position = main.transform.position;
			subtitle.depth = 1f;

			TextLabel subtitles = new GameObject("Subtitles").AddComponent<TextLabel>();
			subtitles.textFromLocal = true;
			subtitles.material = Resources.Load<Material>("GUI/RedLithosFontBlack");
			subtitles.transform.position = new Vector3(200f, -680f, -992f);
			CinematicPanel("SubtitlesBackground", new Vector3(512f, -690f, -990f), new Vector3(1024f, 120f, 1f));
			// Full-screen, in front of the cutscene: it takes the click that ends it.
			CinematicPanel("FadeMask", new Vector3(512f, -384f, -985f), new Vector3(1024f, 768f, 1f)).AddComponent<BoxCollider>();
			foreach (string name in new[] { "Hapou", "Hattie", "Kanak", "Senmout", "Touti", "Trex" })
				CinematicPanel("Thumb" + name, new Vector3(90f, -680f, -991f), new Vector3(128f, 128f, 1f));

			new GameObject("StoryLog").AddComponent<StoryLog>();
			new GameObject("CinematicLoader").AddComponent<CinematicLoader>().cinematicShader = Resources.Load<Shader>("Shaders/Cinematic");
		}

		static GameObject CinematicPanel(string name, Vector3 position, Vector3 scale)
		{
			GameObject go = new GameObject(name);
			go.transform.position = position;
			go.transform.localScale = scale;
			go.AddComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("Cinematics/" + name);
			return go;
		}
	}
}
