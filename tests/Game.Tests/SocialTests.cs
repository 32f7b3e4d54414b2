using UnityEngine;
using Xunit;

public class SocialTests
{
	// Boots with a profile whose cinematics are seen, then opens the world map.
	private static GameRun OpenWorldMap(string data = null)
	{
		GameRun run = new GameRun(data).Start("AppInit");
		run.Until(() => LocalizationManager.IsLocaleInitialized(), 600, "locale loaded");
		if (SaveGameGlobals.Instance.CurrentProfile == null)
		{
			SaveGameGlobals.Instance.Profiles[0] = new SaveGameProfile("Ann");
			SaveGames.SetCurrentProfile(0);
			for (int cinematic = 1; cinematic <= 5; cinematic++)
				SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.CinematicPlayed[cinematic] = 1;
		}
		LoadLevelHelper.LoadWorldMap();
		run.Until(() => Application.loadedLevelName == "WorldMap" && WorldMapGUI.IsLoaded, 300, "world map loaded");
		return run;
	}

	[Fact]
	public void TheRatingPromptIsNotAskedAgainOnceDeclined()
	{
		string data;
		PromptLauncher.ShowPromptRatingOnNextWorldMap = true;
		using (GameRun run = OpenWorldMap())
		{
			data = run.DataPath;
			run.UntilLog("[Dialog] Do you enjoy building your city? Please rate the game! | [Rate now] | [Later] | [Never]", 30);
			run.Frames(15);
			run.Click(712, 602);
			run.UntilLog("[Dialog] closed", 30);
		}
		PromptLauncher.ShowPromptRatingOnNextWorldMap = true;
		using (GameRun run = OpenWorldMap(data))
		{
			Assert.Equal(-1, SaveGameGlobals.Instance.HasRatedGame);
			Assert.Null(GameObject.Find("ModalScreen"));
		}
	}
}
