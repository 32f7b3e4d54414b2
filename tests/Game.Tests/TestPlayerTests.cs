// The test player, started as the level editor's Test Level starts it: the PC player whose build config loads levels from
// Subversion (platform Web: Resources/Platform/Web/BuildConfig), with Level-N as its argument, in the editor's working
// folder. The player reads its arguments from the process's command line, so the host runs as a process of its own.
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class TestPlayerTests : IDisposable
{
	private readonly string mDir = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
	private readonly string mRoot = Path.GetDirectoryName(EngineHost.ResourcesPath);

	public void Dispose() { Directory.Delete(mDir, true); }

	[Fact]
	public void LevelNLoadsTheLevelLastCommittedToTheRepositoryFromTheWorkingCopy()
	{
		// The repository and the editor's working copy (SVN/ in its working folder), then level 1 committed from another
		// working copy with 90 starting food: the player brings its working copy up to date before it reads the level.
		string url = Run("sh", Path.Combine(mRoot, "host", "inputs", "editor-repo.sh") + " " + mDir, mRoot).Trim();
		Run("svn", "checkout -q " + url + " " + Path.Combine(mDir, "work", "SVN"), mRoot);
		Run("svn", "checkout -q " + url + " " + Path.Combine(mDir, "other"), mRoot);
		string level = Path.Combine(mDir, "other", "Levels", "1.txt");
		File.WriteAllText(level, File.ReadAllText(level).Replace("GOLD = 60", "GOLD = 90"));
		Run("svn", "commit -q -m \"Starting food\" " + level, mRoot);
		// A profile, as the player's own saves have one.
		Directory.CreateDirectory(Path.Combine(mDir, "data", "Saves"));
		foreach (string save in Directory.GetFiles(Path.Combine(mRoot, "host", "inputs", "frontend-save", "Saves")))
			File.Copy(save, Path.Combine(mDir, "data", "Saves", Path.GetFileName(save)));

		string log = Run("dotnet", typeof(Host.Program).Assembly.Location + " Level-1 --platform Web --cwd " + Path.Combine(mDir, "work")
			+ " --data " + Path.Combine(mDir, "data") + " --frames 300", mRoot);
		Assert.Contains("[Level] level 1 loaded", log);
		Assert.Contains("[Level] HUD food 90,", log);
		Assert.DoesNotContain("[Screen] Main Menu", log);
	}

	private static string Run(string file, string arguments, string cwd)
	{
		Process p = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = cwd });
		string output = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		Assert.True(p.ExitCode == 0, file + " " + arguments + " exited " + p.ExitCode + "\n" + output);
		return output;
	}
}
