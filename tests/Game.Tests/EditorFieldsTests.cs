// The level editor's building panel: the instance fields Buildings.txt lists for a type (INSTANCE_FIELDS_N), edited in
// their text fields and written to the level file by Save. Repository, working folder and clicks as in EditorTests
// and host/inputs/editor-fields.txt.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class EditorFieldsTests : IDisposable
{
	private readonly EditorTests mEditor = new EditorTests();

	public void Dispose() { mEditor.Dispose(); }

	[Fact]
	public void AnInstanceFieldEditedInThePanelIsSavedInTheLevel()
	{
		using (GameRun run = new GameRun().Start("LevelEditorLoader"))
		{
			run.UntilLog("[Editor] levels: Level 1 (", 30);
			EditorTests.Click(run, 1250, 510, "levels: Level 1, Level 2 (");
			EditorTests.Load(run, 117, "[Editor] level 2:");
			EditorTests.Click(run, 1100, 165, "level 2 locked");
			EditorTests.NewBuilding(run, "dealer_obstacle");
			// The panel's first field, "dealer_gold_cost: ", its text field from x 1325; 25 typed after its 0.
			EditorTests.Type(run, 1337, 484, "25", null);
			EditorTests.Click(run, 1250, 678, "file: 2 BUILDING");
			Assert.Contains("INSTANCE_DEALER_GOLD_COST = 25", File.ReadAllText("SVN/Levels/2.txt"));
		}
	}
}
