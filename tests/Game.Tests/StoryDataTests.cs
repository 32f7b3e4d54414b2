using UnityEngine;
using Xunit;

// The story data beside cinematic 1 and scenario 100: a cinematic past the first, and the world-map
// tutorial that follows level 1.
public class StoryDataTests
{
	// A cinematic past the first, replayed as the world map's button does: its captions come from
	// Cinematics/Subtitles/2 through the locale, and at its end it counts as played.
	[Fact]
	public void ReplayedCinematicPlaysItsCaptions()
	{
		using (GameRun run = new GameRun().Start("AppInit"))
		{
			run.Until(() => LocalizationManager.IsLocaleInitialized(), 600, "locale loaded");
			SaveGameGlobals.Instance.Profiles[0] = new SaveGameProfile("Ann");
			SaveGames.SetCurrentProfile(0);
			LoadLevelHelper.PlayCinematic(2);
			run.UntilLog("[Story] Our cities grow all along the river.", 600);
			run.UntilLog("[Story] " + LocalizationManager.GetLocalizedText("CINEMATIC_2_LINE_2").str, 600);
			run.Until(() => ProgressManager.CurrentProgress.IsCinematicPlayed(2), 900, "cinematic ended");
		}
	}

	// Back on the map after level 1 (level 2 just open), scenario 101 runs: each step answered, level 2 is selected
	// and Play starts it.
	[Fact]
	public void WorldMapTutorialRunsAfterLevelOne()
	{
		using (GameRun run = new GameRun().Start("AppInit"))
		{
			run.Until(() => LocalizationManager.IsLocaleInitialized(), 600, "locale loaded");
			SaveGameGlobals.Instance.Profiles[0] = new SaveGameProfile("Ann");
			SaveGames.SetCurrentProfile(0);
			ProgressManager.CurrentProgress.OnCinematicPlayed(1);
			// As LevelEnder records the end of level 1.
			WorldMapPageHandler.Instance().UpdateUnlockValue();
			ProgressManager.OnLevelCompleted(1, MedalEnum.Silver, 100);
			LoadLevelHelper.LoadWorldMap();
			Answer(run, "Well done! Your first city", 665, 257);
			Answer(run, "Click on the city you have built.", 93, 260);
			Answer(run, "Here is your best time.", 665, 257);
			Answer(run, "Medals bring you scarabs.", 665, 257);
			Answer(run, "Here is the next city.", 665, 257);
			Answer(run, "Now click on Play", 930, 714);
			run.UntilLog("[Story] end of the scenario", 100);
			run.Until(() => LevelLoader.IsLoaded && LoadLevelHelper.ParamObject.mLevelToLoad == 2, 900, "level 2 loaded");
		}
	}

	private static void Answer(GameRun run, string text, float x, float y)
	{
		run.UntilLog("[Story] " + text, 600);
		run.Frames(30);
		run.Click(x, y);
	}
}
