using System.IO;
using UnityEngine;
using Xunit;
public class EditorScratch
{
	[Fact]
	public void EditorThenBoot()
	{
		using (var t = new EditorTests()) t.AddsALevelPlacesABuildingAndARoadSavesCommitsAndLoadsItBack();
		using (var t = new EditorTests()) t.RefusesToEditALevelLockedBySomeoneElse();
		using (GameRun run = new GameRun().Start("AppInit"))
		{
			run.Until(() => Application.loadedLevelName == "Menu" && BootTests.Title() == "Main Menu", 600, "main menu");
			File.WriteAllText("/tmp/ed/scratch.txt", run.Log);
		}
	}
}
