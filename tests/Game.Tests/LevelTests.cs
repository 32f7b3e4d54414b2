using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelTests
{
	private static int Food { get { return ResourceManager.Instance().GetGold(); } }

	private static Building At(int x, int y)
	{
		foreach (Building b in BuildingManager.Instance().GetBuildings())
			if (b.GridPosX == x && b.GridPosY == y) return b;
		return null;
	}

	// The sprite a building shows for its state.
	private static string SpriteOf(Building b)
	{
		return ((Sprite)typeof(Building).GetField("mCurrentSprite", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(b)).Name;
	}

	// A click on a building where the grid puts it (its collider), then on the bottom menu's first button.
	private static void Build(GameRun run, int x, int y)
	{
		Vector2 at = Grid.Instance().GetScreenCenterPosition(x, y);
		run.Click(at.x, at.y);
		run.Click(345, 725);
	}

	// Level 2 as the world map starts it (LevelRadioButton), its scenario off: a house, a refused house, the rent,
	// a second house; then the results give the medal and the soft cash and the progress is saved.
	[Fact]
	public void Level2IsPlayedToItsResults()
	{
		using (GameRun run = new GameRun().Start("AppInit"))
		try
		{
			run.Until(() => LocalizationManager.IsLocaleInitialized(), 600, "locale loaded");
			SaveGameGlobals.Instance.Profiles[0] = new SaveGameProfile("Ann");
			SaveGames.SetCurrentProfile(0);
			ConfigSwitcher.IsScenarioDisabled = true;
			LoadLevelHelper.ParamObject.mLevelToLoad = 2;
			LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
			run.Until(() => LevelStarter.LevelStarterRunning, 300, "loading screen waiting for a click");
			run.Click(512, 200);
			Assert.Equal(70, Food);

			string site = SpriteOf(At(58, 42));
			Build(run, 58, 42);
			Assert.Equal(20, Food);
			run.Until(() => At(58, 42).GetBuildingInfo().IsHouse && At(58, 42).CurrentState.BuildingStateID == Building.BuildingStateID.Idle_House, 600, "house built");
			Assert.NotEqual(site, SpriteOf(At(58, 42)));
			Assert.StartsWith("house01", SpriteOf(At(58, 42)));

			Build(run, 78, 42);
			run.Frames(30);
			Assert.Equal(20, Food);
			Assert.Equal(Building.BuildingStateID.Idle_BuildSite, At(78, 42).CurrentState.BuildingStateID);
			Assert.Equal(1, ResourceManager.Instance().GetAvailableBuilders());

			run.Until(() => At(68, 42).CurrentState is Building.WaitRentState, 600, "rent ready");
			Vector2 house = Grid.Instance().GetScreenCenterPosition(68, 42);
			run.Click(house.x, house.y);
			run.Until(() => Food == 50, 600, "rent collected");

			Build(run, 78, 42);
			run.Until(() => Object.FindObjectsOfType(typeof(LevelEnder)).Length > 0, 900, "results");
			run.Frames(2);
			Assert.True(ProgressManager.Progress.IsLevelWonWithGold(2));
			Assert.Equal(3 * GlobalConfig.GetOrCreate().GetIntValue("SOFTCASH_PER_MEDAL"), SaveGameGlobals.Instance.CurrentProfile.InGameMoney);
			SaveGames.Init();
			Assert.Equal(1, SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LevelCompleted[2]);
			Assert.DoesNotContain("[Exception]", run.Log);
		}
		finally { ConfigSwitcher.IsScenarioDisabled = false; }
	}
}
