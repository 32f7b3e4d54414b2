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
			SaveGameGlobals.Instance.Profiles[0] = new SaveGameProfile("Ann");
			SaveGames.SetCurrentProfile(0);
			LoadLevelHelper.LoadWorldMap();
			run.UntilLog("[Story] The river has given us a new valley.", 600);
			Assert.Same(GameObject.Find("Temple").transform, GameObject.Find("Sail").transform.parent.parent);
			run.Click(512, 384);
			run.Until(() => WorldMapGUI.IsLoaded, 300, "world map");
			Assert.DoesNotContain("[Story] Then let us build", run.Log);
			Assert.True(ProgressManager.CurrentProgress.IsCinematicPlayed(1));
		}
	}

	// Level 1 from its start: each step of its tutorial answered as the player would, to the end, which unlocks all.
	[Fact]
	public void LevelOneTutorialRunsToItsEnd()
	{
		using (GameRun run = StartLevelOne())
		{
			Answer(run, "Welcome, chief!", 512, 553);
			Assert.NotNull(GameObject.Find("LetterBoxPanelTop"));
			Answer(run, "Your goal", 165, 257);
			Assert.Null(GameObject.Find("LetterBoxPanelTop"));
			Answer(run, "Click on the building site.", 658, 358);
			Answer(run, "Now click on the house", 332, 722);
			Answer(run, "Its rent is ready.", 518, 336);
			Answer(run, "You need a second builder.", 350, 309);
			run.UntilLog("[Story] Click on the builder", 300);
			Button hire = Array.Find((Button[])UnityEngine.Object.FindObjectsOfType(typeof(Button)), b => b.UID == 1301);
			run.Until(() => hire.ButtonIsEnable, 600, "rent brought home");
			run.Click(332, 722);
			Answer(run, "Well done!", 635, 177);
			run.UntilLog("[Story] end of the scenario", 100);
			Assert.Equal(2, BuildingManager.Instance().GetBuildingsOfType("house01_state1", false).Count);
		}
	}

	// Level 1's welcome box fades in (0.75 s): a click on its continue button during the fade does nothing.
	[Fact]
	public void WelcomeBoxCannotBeContinuedWhileItFadesIn()
	{
		using (GameRun run = StartLevelOne())
		{
			run.UntilLog("[Story] Welcome, chief!", 600);
			run.Frames(5);
			run.Click(512, 553);
			run.Frames(60);
			Assert.DoesNotContain("[Story] Your goal", run.Log);
			Answer(run, "Welcome, chief!", 512, 553);
			run.UntilLog("[Story] Your goal", 90);
		}
	}

	// A new profile in level 1, its loading screen clicked away.
	private static GameRun StartLevelOne()
	{
		GameRun run = new GameRun().Start("AppInit");
		run.Until(() => LocalizationManager.IsLocaleInitialized(), 600, "locale loaded");
		SaveGameGlobals.Instance.Profiles[0] = new SaveGameProfile("Ann");
		SaveGames.SetCurrentProfile(0);
		LoadLevelHelper.ParamObject.mLevelToLoad = 1;
		LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
		run.Until(() => GameObject.Find("LevelStarter") != null, 600, "level loaded");
		run.Click(512, 300);
		return run;
	}

	private static void Answer(GameRun run, string text, float x, float y)
	{
		run.UntilLog("[Story] " + text, 600);
		run.Frames(30);
		run.Click(x, y);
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
		Directory.Delete(resources, true);
	}
}
