// Stand-in for the Unity engine: Application (scene loading through the host's scene table, paths, platform, log callback).
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback sLogCallback;

		public static void RegisterLogCallback(LogCallback handler) { sLogCallback = handler; }

		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static bool isEditor { get { return false; } }
		public static SystemLanguage systemLanguage { get { return System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr" ? SystemLanguage.French : SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
		// As in a player, a "Data" folder in the program's folder: here the folder holding Resources.
		public static string dataPath
		{
			get { return Path.Combine(Path.GetDirectoryName(EngineHost.ResourcesPath ?? Path.Combine(Directory.GetCurrentDirectory(), "Resources")), "Data"); }
		}

		public static string loadedLevelName { get; internal set; } = "";

		// Loads happen at the end of the frame (see EngineHost.Step).
		public static void LoadLevel(string name) { EngineHost.QueueLoad(name, false); }
		public static void LoadLevelAdditive(string name) { EngineHost.QueueLoad(name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return EngineHost.QueueLoad(name, true); }

		public static void Quit() { EngineHost.QuitRequested = true; }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		// Nothing is drawn: the screenshot is a blank placeholder file at the path.
		public static void CaptureScreenshot(string filename) { Debug.Log("Application.CaptureScreenshot: " + filename); File.WriteAllBytes(filename, new byte[0]); }
	}
}
