/*
 * Front-end flows past the boot. OpenWorldMap builds a profile in slot 0 with levels won with gold
 * and loads the world map, and PlayLevel clicks a revealed level's button. Each test then drives
 * clicks and frames, checking scene names, the game's static state and the log, and every one ends
 * by asserting no [Exception] was logged.
 */
using UnityEngine;
using Xunit;

public class FrontEndTests
{
	// A profile made as the menu's name screen makes it, its cinematics seen and levels 1..won won with gold.
	private static GameRun OpenWorldMap(int won, bool goldJustWon = false)
	{
		GameRun run = new GameRun().Start("AppInit");
		// The profile is only made once the locale is loaded.
		run.Until(() => LocalizationManager.IsLocaleInitialized(), 600, "locale loaded");
		SaveGameProfile profile = new SaveGameProfile("Ann");
		SaveGameGlobals.Instance.Profiles[0] = profile;
		profile.Save();
		SaveGames.SetCurrentProfile(0);
		for (int cinematic = 1; cinematic <= 5; cinematic++)
			profile.CurrentEpisode.CinematicPlayed[cinematic] = 1;
		for (int level = 1; level <= won; level++)
		{
			// Each won level is also marked seen, so with won 5 only level 6 is unseen and gets
			// revealed on the map.
			profile.CurrentEpisode.LevelSeenOnWorldMap[level] = 1;
			ProgressManager.OnLevelCompleted(level, MedalEnum.Gold, 100);
		}
		profile.CurrentEpisode.LastLevelGoldJustUnlocked = goldJustWon;
		LoadLevelHelper.LoadWorldMap();
		// With goldJustWon the map is not awaited; the caller waits for the unlock screen instead.
		if (!goldJustWon)
			run.Until(() => Application.loadedLevelName == "WorldMap" && WorldMapGUI.IsLoaded, 300, "world map loaded");
		return run;
	}

	// Two clicks on a level button once its reveal is over, at its place on screen under the scrolled map camera.
	private static void PlayLevel(GameRun run, int level)
	{
		GameObject button = GameObject.Find("LevelButton" + level);
		run.Until(() => button.GetComponent<NewUnlockedWorldMapRadioButton>().TweenIsDone, 200, "level revealed");
		// The button's offset from the map camera, added to the point 512,384 with y flipped,
		// gives the click point.
		Vector3 at = button.transform.position - GameObject.Find("AutoAdjustingCamera_menu").transform.position;
		run.Click(512 + at.x, 384 - at.y);
		run.Click(512 + at.x, 384 - at.y);
	}

	[Fact]
	public void WorldMapRevealsTheNewLevelByItsEventScriptAndStartsIt()
	{
		using (GameRun run = OpenWorldMap(5))
		{
			Assert.Equal("worldmap_level_gold", GameObject.Find("LevelButton5").GetComponent<RadioButton>().NormalSpriteName);
			Assert.Equal("PRchap1_Instru", AudioManager.current_BGM);
			PlayLevel(run, 6);
			Assert.Equal(600f, GameObject.Find("AutoAdjustingCamera_menu").transform.position.x);
			run.Until(() => Application.loadedLevelName == "LoadingScreen", 100, "loading started");
			Assert.Equal(6, LoadLevelHelper.ParamObject.mLevelToLoad);
			Assert.Equal(1, SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LevelSeenOnWorldMap[6]);
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	[Fact]
	public void ABonusLevelAppearsOnceItsLevelIsWonWhileTheUnboughtMapStopsAtTheDemoEnd()
	{
		using (GameRun run = OpenWorldMap(15))
		{
			Assert.Equal("worldmap_level_bonus", GameObject.Find("LevelButton44").GetComponent<RadioButton>().NormalSpriteName);
			// After 15 won levels the bonus level 44 shows but 45 does not, and the map stops at
			// the last demo level.
			Assert.Null(GameObject.Find("LevelButton45"));
			Assert.NotNull(GameObject.Find("LevelButton" + ConfigSwitcher.WIP.LastDemoLevelEnv0));
			Assert.Null(GameObject.Find("LevelButton" + (ConfigSwitcher.WIP.LastDemoLevelEnv0 + 1)));
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	[Fact]
	public void PastTheLastFreeLevelTheEpisodeCanBeNeitherBoughtNorRestored()
	{
		using (GameRun run = OpenWorldMap(ConfigSwitcher.WIP.LastFreemiumLevel))
		{
			// The level after the last free one opens the purchase screen; its buttons are clicked
			// first to cancel buying, then to restore, which finds nothing.
			PlayLevel(run, ConfigSwitcher.WIP.LastFreemiumLevel + 1);
			run.Until(() => Object.FindObjectsOfType(typeof(EpisodeButtoniOS)).Length > 0, 100, "purchase screen");
			run.Frames(5);
			run.Click(290, 440);
			run.UntilLog("purchase cancelled", 30);
			run.Click(290, 529);
			run.UntilLog("EtceteraWrapper.showAlert: Nothing to restore", 30);
			Assert.Equal(0, SaveGameGlobals.Instance.DLCPurchased[0]);
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	[Fact]
	public void MyCityShowsTheNewGoldBuildingThenTheMapAsksForARating()
	{
		using (GameRun run = OpenWorldMap(6, true))
		{
			run.Until(() => GameObject.Find("BackButton") != null && GameObject.Find("BackButton").GetComponent<Button>().ButtonIsEnable, 300, "unlock played");
			Assert.NotNull(GameObject.Find("MetaGoalIdentifier"));
			// Leaving returns to the world map, where a modal rating prompt must appear.
			run.Click(460, 711);
			run.Until(() => Application.loadedLevelName == "WorldMap" && GameObject.Find("ModalScreen") != null, 300, "rating prompt");
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	[Fact]
	public void CreditsAfterTheLastCinematicGoBackToTheMapAtFullVolume()
	{
		using (GameRun run = OpenWorldMap(1))
		{
			// These parameters make the Menu scene open the credits as if entered from the map.
			LoadLevelHelper.ParamObject.mCameFromWorldMap = true;
			LoadLevelHelper.ParamObject.mMenuToLoad = "Credits";
			LoadLevelHelper.LoadLevel("Menu");
			run.UntilLog("Thank you for playing", 600);
			run.Click(888, 569);
			run.Until(() => Application.loadedLevelName == "WorldMap" && WorldMapGUI.IsLoaded, 300, "back on the map");
			Assert.Equal(1f, AudioManager.VolumeMultiplier);
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	[Fact]
	public void TheCoinMarketOpensOnlyOnAPlatformTheClientConfigHasBundlesFor()
	{
		using (GameRun run = OpenWorldMap(1))
		{
			try
			{
				run.UntilLog("Got client config", 300);
				run.Click(114, 714);
				// On the default PC platform the market stays closed and no bundles are loaded.
				run.UntilLog("EtceteraWrapper.showAlert: Market closed", 30);
				Assert.Empty(Market.BundleCollection);
				// Switched to Android, the same button opens the market after a second click, with
				// bundles of 100, 600 and 1500.
				PlatformConfig.SimulatePlatformSpecificConfig(Platform.Android);
				run.Click(114, 714);
				run.Frames(5);
				run.Click(114, 714);
				run.Until(() => Application.loadedLevelName == "market", 30, "market");
				Assert.Equal(new[] { 100, 600, 1500 }, Market.BundleCollection.ConvertAll(b => b.ItemAmount).ToArray());
				run.Frames(5);
				run.Click(93, 635);
				run.Until(() => Application.loadedLevelName == "WorldMap", 30, "back on the map");
			}
			finally
			{
				// The platform is put back even when an assertion fails, so later tests do not run
				// as Android.
				PlatformConfig.SimulatePlatformSpecificConfig(Platform.PC);
			}
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}
}
