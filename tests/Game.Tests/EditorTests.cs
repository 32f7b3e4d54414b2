// The level editor from its start in the editor build (platform WindowsTool, scene LevelEditorLoader) against a local
// Subversion repository made by host/inputs/editor-repo.sh, in a working folder of its own. Clicks as in host/inputs/editor.txt.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each instance gets its own temporary folder. The constructor creates the Subversion repository
/// there, exports its URL, moves the working directory into the folder and switches to the editor
/// build, and Dispose undoes these steps; EditorFieldsTests reuses this setup by holding an
/// instance.
/// </summary>
public class EditorTests : IDisposable
{
	private readonly string mDir = Path.Combine(Path.GetTempPath(), "editor-test-" + Guid.NewGuid().ToString("N"));
	private readonly string mCwd = Directory.GetCurrentDirectory();
	private readonly string mUrl;

	public EditorTests()
	{
		// The script's standard output, trimmed, is taken as the repository URL; Run fails the
		// construction if the script exits non-zero.
		mUrl = Run("sh", Path.Combine(EngineHost.ResourcesPath, "..", "host", "inputs", "editor-repo.sh") + " " + mDir).Trim();
		Environment.SetEnvironmentVariable("SVN_LEVELS_URL", mUrl);
		// Relative paths the editor writes, such as SVN/Levels/2.txt, land inside the test's work
		// folder.
		Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(mDir, "work")).FullName);
		EditorBuild(true);
	}

	public void Dispose()
	{
		EditorBuild(false);
		RayCasterManager.OnLevelWasLoaded(-1);
		typeof(LevelLoader).GetProperty("IsLoaded").SetValue(null, false);
		// The old working directory is restored before the delete, since the current one lies
		// inside mDir.
		Directory.SetCurrentDirectory(mCwd);
		Environment.SetEnvironmentVariable("SVN_LEVELS_URL", null);
		Directory.Delete(mDir, true);
	}

	// The build flags are read again from BuildConfig, the editor's (Resources/Tool) or the player's.
	private static void EditorBuild(bool on)
	{
		PlatformConfig.SimulatePlatformSpecificConfig(on ? Platform.WindowsTool : Platform.PC);
		// The platform is set first, so clearing the private init flag makes ConfigSwitcher
		// initialise again under the chosen build.
		typeof(ConfigSwitcher).GetField("mIsInit", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
	}

	[Fact]
	public void AddsALevelPlacesABuildingAndARoadSavesCommitsAndLoadsItBack()
	{
		using (GameRun run = new GameRun().Start("LevelEditorLoader"))
		{
			run.UntilLog("[Editor] levels: Level 1 (", 30);
			// The add button turns the one-level list into Level 1, Level 2; the second menu line,
			// at y 117, is then loaded and locked.
			Click(run, 1250, 510, "levels: Level 1, Level 2 (");
			Load(run, 117, "[Editor] level 2:");
			Click(run, 1100, 165, "level 2 locked");
			NewBuilding(run, "house01_state1");
			// In the roads panel two waypoints are added and renamed NewA and NewB; the log must
			// then show NewB at 58,49 and a road NewA-NewB.
			Click(run, 1318, 45, null);
			Click(run, 1200, 165, "waypoints New 57,49 |");
			Type(run, 1320, 165, "A", "waypoints NewA 57,49 |");
			Click(run, 1200, 237, null);
			Type(run, 1320, 165, "B", "NewB 57,49 |");
			Keys(run, KeyCode.RightArrow);
			Click(run, 1100, 565, null);
			Click(run, 1170, 365, null);
			Click(run, 1225, 392, "NewB 58,49 | roads NewA-NewB |");
			// Save, then the commit dialog with the message A house, which the svn log check below
			// looks for.
			Click(run, 1250, 678, "file: 2 BUILDING, 2 WAYPOINT, 1 CONNECTION");
			Click(run, 1150, 72, null);
			Type(run, 1100, 200, "A house", null);
			Click(run, 1100, 290, "[Editor] level 2: buildings");
			Assert.Contains("A house", Run("svn", "log " + mUrl + "/Levels/2.txt"));
			Assert.Contains("BUILDINGTYPE = house01_state1", Run("svn", "cat " + mUrl + "/Levels/2.txt"));

			// Ctrl+Alt+Q goes back to the editor menu, and level 2 is loaded again from the
			// repository; the saved house must sit where NewBuilding placed its site, 54,45.
			Keys(run, KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.Q);
			run.Until(() => Application.loadedLevelName == "LevelEditorLoader", 5, "back to the menu");
			run.Frames(2);
			Load(run, 117, null);
			run.Until(() => Application.loadedLevelName == "LevelLoader" && LevelLoader.IsLoaded, 120, "level 2 loaded again");
			LevelDesigner designer = GameObject.Find("LevelDesigner").GetComponent<LevelDesigner>();
			Assert.Contains(designer.mBuildingsList.Cast<Building>(), b => b.GetBuildingInfo().buildingType == "house01_state1" && b.GridPosX == 54 && b.GridPosY == 45);
			Assert.Single(designer.mConnectionsList);
		}
	}

	[Fact]
	public void TheLastLevelDeletedTwiceThenLevelsAddedFromAnEmptyList()
	{
		using (GameRun run = new GameRun().Start("LevelEditorLoader"))
		{
			run.UntilLog("[Editor] levels: Level 1 (", 30);
			// The repository holds only Level 1, so the first delete leaves an empty list; the
			// second delete works on the empty list and must not throw, and two adds rebuild Level
			// 1, Level 2.
			Click(run, 1250, 540, "[Editor] levels:  (");
			Click(run, 1250, 540, null);
			Click(run, 1250, 510, null);
			Click(run, 1250, 510, "[Editor] levels: Level 1, Level 2 (");
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	[Fact]
	public void RefusesToEditALevelLockedBySomeoneElse()
	{
		// A second checkout locks level 1 as someone, so the editor's list shows that owner and
		// its own lock request must not succeed.
		Run("svn", "checkout -q " + mUrl + " " + Path.Combine(mDir, "other"));
		Run("svn", "lock --username someone " + Path.Combine(mDir, "other", "Levels", "1.txt"));
		using (GameRun run = new GameRun().Start("LevelEditorLoader"))
		{
			run.UntilLog("[Editor] levels: Level 1 (someone) (", 30);
			Click(run, 1250, 90, "[Editor] level 1:");
			Click(run, 1100, 165, null);
			// New building is clicked as an edit attempt; afterwards the editor must stay unlocked
			// and the repository lock unchanged.
			Click(run, 1234, 45, null);
			run.Frames(5);
			LevelDesigner designer = GameObject.Find("LevelDesigner").GetComponent<LevelDesigner>();
			Assert.False(designer.mLocked);
			Assert.DoesNotContain("level 1 locked", run.Log);
			Assert.Contains("Lock Owner: someone", Run("svn", "info " + mUrl + "/Levels/1.txt"));
		}
	}

	// Starting resources (1234,18): the gold field (from 1044,105) emptied, then a digit typed after the stones.
	[Fact]
	public void AnEmptiedStartingResourceKeepsItsValueAndTheOthersUpdate()
	{
		using (GameRun run = OpenLevelOne())
		{
			Click(run, 1234, 18, null);
			LevelDesigner designer = GameObject.Find("LevelDesigner").GetComponent<LevelDesigner>();
			int gold = designer.mGold, stones = designer.mStones;
			// One backspace per digit of the current gold empties its field.
			Type(run, 1150, 115, new string('\b', gold.ToString().Length), null);
			Type(run, 1150, 139, "7", null);
			run.Frames(2);
			Assert.Equal(gold, designer.mGold);
			// Typing appends to the existing stones digits, so 40 stones become 407.
			Assert.Equal(stones * 10 + 7, designer.mStones);
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	// Roads (1318,45): a new waypoint's label clicked to drag it, then Delete (1200,261) while it is dragged.
	[Fact]
	public void AWaypointDeletedWhileDraggedStopsTheDrag()
	{
		using (GameRun run = OpenLevelOne())
		{
			Click(run, 1318, 45, null);
			Click(run, 1200, 165, ", New 57,49 |");
			GameObject marker = GameObject.Find("Waypoint - New");
			// The marker's position, with y negated, is used as screen pixels from the top-left
			// and offset onto its label.
			Click(run, marker.transform.position.x + 25, -marker.transform.position.y + 12, null);
			Click(run, 1200, 261, null);
			run.Frames(5);
			// Only the text after the last [Editor] line is searched, so the deleted waypoint must
			// be gone from the latest state.
			Assert.DoesNotContain("New 57,49", run.Log.Substring(run.Log.LastIndexOf("[Editor]")));
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	// New building (a building site at 54,45), then its type chosen in the type list as the editor builds it (sorted
	// names, 27 px a line from y 140, 250 px high), wheeled into view.
	internal static void NewBuilding(GameRun run, string type)
	{
		Click(run, 1234, 45, null);
		Click(run, 1100, 554, "building_site 54,45");
		List<string> types = BuildingsInfoLoader.GetListOfTypeNames();
		types.Sort();
		int line = 27 * types.IndexOf(type), notches = line / 20;
		// The pointer is put over the list, 200 px from the top, so the wheel scrolls it.
		Input.SetMousePosition(new Vector3(1250, Screen.height - 200, 0));
		Input.AddMouseScroll(-0.1f * notches);
		run.Frames(1);
		Click(run, 1250, 150 + line - 20 * notches, type + " 54,45 |");
	}

	// The editor started, level 1 loaded and locked for editing.
	private static GameRun OpenLevelOne()
	{
		GameRun run = new GameRun().Start("LevelEditorLoader");
		run.UntilLog("[Editor] levels: Level 1 (", 30);
		Click(run, 1250, 90, "[Editor] level 1:");
		Click(run, 1100, 165, "level 1 locked");
		return run;
	}

	internal static void Click(GameRun run, float x, float y, string until)
	{
		run.Click(x, y);
		if (until != null)
			run.UntilLog(until, 60);
	}

	// Selects the menu's line at y, then Load.
	internal static void Load(GameRun run, float y, string until)
	{
		Click(run, 1100, y, null);
		Click(run, 1250, 90, until);
	}

	// Text typed into the field at (x, y).
	internal static void Type(GameRun run, float x, float y, string text, string until)
	{
		// The click focuses the field, and the queued text is then given one frame.
		run.Click(x, y);
		Input.AddInputString(text);
		run.Frames(1);
		if (until != null)
			run.UntilLog(until, 60);
	}

	// Keys held together for one frame.
	private static void Keys(GameRun run, params KeyCode[] keys)
	{
		foreach (KeyCode key in keys) Input.SetKey(key, true);
		run.Frames(1);
		// The keys are released and one more frame is stepped, so the release is seen before the
		// next input.
		foreach (KeyCode key in keys) Input.SetKey(key, false);
		run.Frames(1);
	}

	private static string Run(string file, string arguments)
	{
		Process p = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true, UseShellExecute = false });
		// Output is read to the end before waiting, so a full pipe cannot block the child; any
		// non-zero exit fails the calling test.
		string output = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		Assert.Equal(0, p.ExitCode);
		return output;
	}
}
