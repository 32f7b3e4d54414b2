/*
 * Plays level 4 twice in one game run under one new profile and checks that the bonus tutorial
 * credits the starting gift only the first time. Each load goes through LoadLevel4. Continue steps
 * through each story line by waiting for its log text, letting 60 frames pass and clicking.
 * run.Log is read after both plays, so the final count of the gift text covers both of them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Level 4's bonus tutorial, its scenario on: Scenarios/4 opens the bonus screen with the starting gift; a profile that
// has had the gift gets Scenarios/4-1, which opens the screen and gives nothing more.
public class BonusTutorialTests
{
	private static void LoadLevel4(GameRun run)
	{
		LoadLevelHelper.ParamObject.mLevelToLoad = 4;
		LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
		run.Until(() => LevelStarter.LevelStarterRunning, 300, "loading screen waiting for a click");
		// This click at the screen centre dismisses the loading screen once LevelStarter is
		// waiting for input.
		run.Click(512, 200);
	}

	private static void Continue(GameRun run, string text)
	{
		run.UntilLog("[Story] " + text, 600);
		run.Frames(60);
		run.Click(115, 227);
	}

	[Fact]
	public void StartingGiftIsGivenOnceAndTheScenarioOpensTheBonusScreen()
	{
		GameRun run = new GameRun().Start("AppInit");
		run.Until(() => LocalizationManager.IsLocaleInitialized(), 600, "locale loaded");
		SaveGameGlobals.Instance.Profiles[0] = new SaveGameProfile("Ann");
		SaveGames.SetCurrentProfile(0);
		SaveGameProfile profile = SaveGameGlobals.Instance.CurrentProfile;

		LoadLevel4(run);
		foreach (string text in new[] { "Before a city starts", "Here are your scarabs", "Each bonus costs", "While a bonus works", "Let us look" })
			Continue(run, text);
		run.UntilLog("[Dialog] A gift to start your city: 15 scarabs!", 300);
		Assert.True(ConsumablesManager.IsVisible);
		Assert.Equal(15, profile.InGameMoney);
		Assert.Equal(1, profile.HasReceiveBoost);
		run.Frames(60);
		run.Click(512, 589);
		run.UntilLog("[Story] Click on a bonus", 600);
		run.Click(780, 179);
		run.UntilLog("[Story] end of the scenario", 300);

		LoadLevel4(run);
		Continue(run, "A bonus can help you build this city.");
		run.Until(() => ConsumablesManager.IsVisible, 300, "bonus screen from Scenarios/4-1");
		run.UntilLog("[Story] Click on a bonus", 600);
		// Still 15 after the second play, so the gift was not credited again.
		Assert.Equal(15, profile.InGameMoney);
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Log, "A gift to start your city"));
		LevelRestTests.Done(run);
	}
}
