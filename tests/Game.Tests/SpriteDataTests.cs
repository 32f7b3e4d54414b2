using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The sprite sheets hold the names the code asks for (issue 23): the magnifying glass bought before level 7 puts its
// bouncing arrow over the treasure once the level clock starts (a priest sent to the house's rent).
public class SpriteDataTests
{
	[Fact]
	public void MagnifyingGlassPutsItsArrowOverTheTreasure()
	{
		GameRun run = new GameRun().Start("AppInit");
		run.Until(() => LocalizationManager.IsLocaleInitialized(), 600, "locale loaded");
		SaveGameGlobals.Instance.Profiles[0] = new SaveGameProfile("Ann") { InGameMoney = 100 };
		SaveGames.SetCurrentProfile(0);
		ConfigSwitcher.IsScenarioDisabled = true;
		try
		{
			LoadLevelHelper.ParamObject.mLevelToLoad = 7;
			LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
			run.Until(() => LevelStarter.LevelStarterRunning, 300, "loading screen waiting for a click");
			run.Click(512, 200);
			run.Until(() => ConsumablesManager.IsVisible, 300, "bonus screen");
			run.Frames(60);
			run.Click(512, 394);
			run.Click(512, 581);
			Building house = null, treasure = null;
			foreach (Building b in BuildingManager.Instance().GetBuildings())
			{
				if (b.GridPosX == 46 && b.GridPosY == 45) house = b;
				if (b.GetBuildingInfo().isTreasure) treasure = b;
			}
			run.Until(() => house.CurrentState is Building.WaitRentState, 900, "rent ready");
			Vector2 at = Grid.Instance().GetScreenCenterPosition(46, 45);
			run.Click(at.x, at.y);
			run.Until(() => treasure.MagnifyingGlass != null || run.Log.Contains("[Exception]"), 300, "glass used");
			Assert.DoesNotContain("[Exception]", run.Log);
			Assert.Equal("tuto1_arrow_double", treasure.MagnifyingGlass.Name);
		}
		finally
		{
			ConfigSwitcher.IsScenarioDisabled = false;
			run.Dispose();
		}
	}
}
