using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class StoryTests
{
	// A new profile enters the episode: cinematic 1 (unlocked from the start) plays before the world map; a click ends it.
	[Fact]
	public void FirstCinematicPlaysBeforeTheWorldMap()
	{
		using (GameRun run = new GameRun().Start("AppInit"))
		{
			run.Until(() => LocalizationManager.IsLocaleInitialized(), 600, "locale loaded");
			SaveGameProfile profile = new SaveGameProfile("Ann");
			SaveGameGlobals.Instance.Profiles[0] = profile;
			SaveGames.SetCurrentProfile(0);
			LoadLevelHelper.LoadWorldMap();
			run.UntilLog("[Story] The river has given us a new valley.", 600);
			Assert.Same(GameObject.Find("Pyramid").transform, GameObject.Find("Sail").transform.parent.parent);
			run.Click(512, 384);
			run.Until(() => WorldMapGUI.IsLoaded, 300, "world map");
			Assert.DoesNotContain("[Story] Then let us build", run.Log);
			Assert.True(ProgressManager.CurrentProgress.IsCinematicPlayed(1));
		}
	}

	// The scenario parser drops a line with an unknown keyword (logged) and keeps the others in order.
	[Fact]
	public void ScenarioLineWithUnknownKeywordIsDropped()
	{
		string resources = Path.Combine(Path.GetTempPath(), "story-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(resources, "Platform", "Common", "Scenarios"));
		File.WriteAllText(Path.Combine(resources, "Platform", "Common", "Scenarios", "900.txt"),
			"TUTO_A lock everything\nTUTO_B blink building building_site\nnil trigout wait 2\n");
		using (GameRun run = new GameRun())
		{
			EngineHost.ResourcesPath = resources;
			ScenarioManager.ResetScenario();
			ScenarioManager.Load(900);
			List<string> events = new List<string>();
			ScenarioManager.RegisterEndEvent(e => events.Add(e.Message + "/" + e.TriggerOut.GetType().Name));
			ScenarioManager.SkipScenario();
			Assert.Equal(new[] { "/Sequence", "TUTO_A/NextButtonClicked", "/Wait" }, events);
			Assert.Contains("Unrecognized token: blink", run.Log);
		}
	}
}
