// The start: does the engine's part (scene table, frame loop, scripted input) and prints the log.
// dotnet run --project host -- [--scene NAME] [--frames N] [--input FILE] [--data DIR]
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = "AppInit", input = null, data = null;
			int frames = 600;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--scene": scene = args[i + 1]; break;
					case "--frames": frames = int.Parse(args[i + 1]); break;
					case "--input": input = args[i + 1]; break;
					case "--data": data = args[i + 1]; break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
				}
			}
			LogWatch log = LogWatch.Install();
			for (string d = Directory.GetCurrentDirectory(); d != null; d = Path.GetDirectoryName(d))
				if (Directory.Exists(Path.Combine(d, "Resources", "Platform"))) { EngineHost.ResourcesPath = Path.Combine(d, "Resources"); break; }
			EngineHost.PersistentDataPath = data ?? Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
			SceneTable.Register();
			InputScript script = input == null ? new InputScript() : InputScript.Load(input);
			EngineHost.LoadFirstScene(scene);
			int frame = 0;
			for (; frame < frames && !EngineHost.QuitRequested && !script.QuitRequested; frame++)
			{
				script.Apply(frame, log);
				EngineHost.Step();
			}
			Console.WriteLine("[Host] stopped after " + frame + " frames in scene " + Application.loadedLevelName);
			return log.Exceptions > 0 ? 1 : 0;
		}
	}
}
