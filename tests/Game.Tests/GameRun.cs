// Test helper: runs the game through the engine stand-in the way the host does (same scene table), with a fresh
// data folder, and records the log so a test can read what happened.
using System;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
	private static readonly StringWriterTee sLog = StringWriterTee.Install();
	public string DataPath { get; private set; }

	public GameRun(string dataPath = null)
	{
		EngineHost.Reset();
		Time.timeScale = 1f;
		// The game's static state as a fresh process has it: the reset LoadLevelHelper does before a scene change, and
		// the loaded flags that only a new process clears.
		typeof(LoadLevelHelper).GetMethod("ResetManagers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		typeof(LevelLoader).GetProperty("IsLoaded").SetValue(null, false);
		typeof(WorldMapGUI).GetProperty("IsLoaded").SetValue(null, false);
		typeof(MetricsManagerScript).GetField("ClientConfigReceivedEvent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		PauseManager.OnLevelWasLoaded(0);
		AudioManager.jukebox.Clear();
		typeof(AudioManager).GetProperty("current_BGM").SetValue(null, null);
		sLog.Clear();
		DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		EngineHost.ResourcesPath = ResourcesFolder();
		EngineHost.PersistentDataPath = DataPath;
		Host.SceneTable.Register();
	}

	// The repository's Resources folder, wherever the test binaries were built.
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void FindResources()
	{
		System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		EngineHost.ResourcesPath = ResourcesFolder();
	}

	private static string ResourcesFolder([System.Runtime.CompilerServices.CallerFilePath] string source = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "..", "Resources"));
	}

	public string Log { get { return sLog.Text; } }

	public GameRun Start(string scene) { EngineHost.LoadFirstScene(scene); return this; }

	public void Frames(int count) { for (int i = 0; i < count; i++) EngineHost.Step(); }

	// Steps frames until the condition holds; fails the test after maxFrames.
	public void Until(Func<bool> condition, int maxFrames, string what)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (condition()) return;
			EngineHost.Step();
		}
		Assert.Fail("not reached after " + maxFrames + " frames: " + what + "\n" + Tail());
	}

	public void UntilLog(string text, int maxFrames) { Until(() => Log.Contains(text), maxFrames, "log line " + text); }

	// A left click at (x, y) in screen pixels from the top-left, pressed for one frame.
	public void Click(float x, float y)
	{
		Input.SetMousePosition(new Vector3(x, Screen.height - y, 0f));
		Input.SetMouseButton(0, true);
		EngineHost.Step();
		Input.SetMouseButton(0, false);
		EngineHost.Step();
	}

	public string Tail() { string t = Log; return t.Length > 4000 ? t.Substring(t.Length - 4000) : t; }

	// A test that pointed the engine at other data leaves it on the repository's for the next one.
	public void Dispose() { EngineHost.Reset(); EngineHost.ResourcesPath = ResourcesFolder(); }

	private sealed class StringWriterTee : TextWriter
	{
		private readonly TextWriter mOut;
		private readonly StringBuilder mText = new StringBuilder();
		private StringWriterTee(TextWriter output) { mOut = output; }
		public static StringWriterTee Install() { StringWriterTee tee = new StringWriterTee(Console.Out); Console.SetOut(tee); return tee; }
		public override Encoding Encoding { get { return Encoding.UTF8; } }
		public override void Write(char value) { lock (mText) mText.Append(value); }
		public string Text { get { lock (mText) return mText.ToString(); } }
		public void Clear() { lock (mText) mText.Clear(); }
	}
}
