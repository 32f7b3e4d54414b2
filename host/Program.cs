// The start: does the engine's part (scene table, frame loop, scripted input) and prints the log.
// dotnet run --project host -- [PLAYER ARGS] [--scene NAME] [--frames N] [--input FILE] [--data DIR] [--platform NAME] [--cwd DIR]
// The player's own arguments (Level-N, screenshot, nonetwork) come first: the game reads them from args[1] on.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = "AppInit", input = null, data = null, cwd = null;
			int frames = 600;
			int first = Array.FindIndex(args, a => a.StartsWith("--"));
			for (int i = first < 0 ? args.Length : first; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--scene": scene = args[i + 1]; break;
					case "--frames": frames = int.Parse(args[i + 1]); break;
					case "--input": input = args[i + 1]; break;
					case "--data": data = args[i + 1]; break;
					case "--platform": PlatformConfig.SimulatePlatformSpecificConfig((Platform)Enum.Parse(typeof(Platform), args[i + 1])); break;
					case "--cwd": cwd = args[i + 1]; break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
				}
			}
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
			LogWatch log = LogWatch.Install();
			for (string d = Directory.GetCurrentDirectory(); d != null; d = Path.GetDirectoryName(d))
				if (Directory.Exists(Path.Combine(d, "Resources", "Platform"))) { EngineHost.ResourcesPath = Path.Combine(d, "Resources"); break; }
			EngineHost.PersistentDataPath = data ?? Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
			SceneTable.Register();
			InputScript script = input == null ? new InputScript() : InputScript.Load(input);
			if (cwd != null) Directory.SetCurrentDirectory(Directory.CreateDirectory(cwd).FullName);
			EngineHost.LoadFirstScene(scene);
			int frame = 0;
			for (; frame < frames && !EngineHost.QuitRequested && !script.QuitRequested; frame++)
			{
				script.Apply(frame, log);
				EngineHost.Step();
			}
			Console.WriteLine("[Host] stopped after " + frame + " frames in scene " + Application.loadedLevelName);
			if (!EngineHost.QuitRequested)
			{
				// The player closes the program: OnApplicationQuit, then every object is destroyed.
				Application.Quit();
				EngineHost.Step();
			}
			return log.Exceptions > 0 ? 1 : 0;
		}
	}
}
