using UnityEngine;
using Xunit;

// The game started on Android: the sprite data is found on the mobile search list, so the menu comes up, and
// the map's Market button opens the market with the client config's three android bundles.
public class AndroidTests
{
	[Fact]
	public void TheAndroidStartReachesTheMarketWithTheConfigsBundles()
	{
		PlatformConfig.SimulatePlatformSpecificConfig(Platform.Android);
		try
		{
			using (GameRun run = new GameRun().Start("AppInit"))
			{
				run.Until(() => Application.loadedLevelName == "Menu" && BootTests.Title() == "Main Menu", 600, "main menu");
				SaveGameProfile profile = new SaveGameProfile("Ann");
				SaveGameGlobals.Instance.Profiles[0] = profile;
				profile.CurrentEpisode.CinematicPlayed[1] = 1;
				profile.Save();
				SaveGames.SetCurrentProfile(0);
				run.Click(820, 184);
				run.Until(() => Application.loadedLevelName == "WorldMap" && WorldMapGUI.IsLoaded, 300, "world map");
				run.Click(114, 714);
				run.Until(() => Application.loadedLevelName == "market", 30, "market");
				run.Frames(2);
				Assert.EndsWith("[Market] Handful | 0.99 | 100 | Pouch | 4.99 | 0 | 600 | -16% | Chest | 9.99 | 1500 | 7.99 | 7 days left",
					run.Log.TrimEnd());
				run.Click(93, 635);
				run.Until(() => Application.loadedLevelName == "WorldMap", 30, "back on the map");
				Assert.DoesNotContain("[Exception]", run.Log);
			}
		}
		finally
		{
			PlatformConfig.SimulatePlatformSpecificConfig(Platform.PC);
		}
	}
}
