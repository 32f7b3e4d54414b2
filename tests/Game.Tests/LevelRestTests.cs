using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rest of a level, each group from a level of its own (Levels/3..7) started as the world map does, its
// scenario off: obstacles, trading, the smoker and its thieves, eggs/plant/treasure/mummy, the bonus bought before it.
public class LevelRestTests
{
	internal static ResourceManager Res { get { return ResourceManager.Instance(); } }

	internal static Building At(int x, int y)
	{
		foreach (Building b in BuildingManager.Instance().GetBuildings())
			if (b.GridPosX == x && b.GridPosY == y) return b;
		return null;
	}

	private static Building.BuildingStateID State(int x, int y) { return At(x, y).CurrentState.BuildingStateID; }

	internal static void ClickAt(GameRun run, int x, int y)
	{
		Vector2 at = Grid.Instance().GetScreenCenterPosition(x, y);
		run.Click(at.x, at.y);
	}

	// A building, then the bottom menu's button number i (0 first).
	internal static void Order(GameRun run, int x, int y, int i)
	{
		ClickAt(run, x, y);
		run.Click(345 + 100 * i, 725);
	}

	internal static GameRun Play(int level, int softCash = 100)
	{
		GameRun run = new GameRun().Start("AppInit");
		run.Until(() => LocalizationManager.IsLocaleInitialized(), 600, "locale loaded");
		SaveGameGlobals.Instance.Profiles[0] = new SaveGameProfile("Ann") { InGameMoney = softCash };
		SaveGames.SetCurrentProfile(0);
		ConfigSwitcher.IsScenarioDisabled = true;
		LoadLevelHelper.ParamObject.mLevelToLoad = level;
		LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
		run.Until(() => LevelStarter.LevelStarterRunning, 300, "loading screen waiting for a click");
		run.Click(512, 200);
		return run;
	}

	// Levels 6 and 8 offer bonuses before they start: the screen's X closes it, nothing bought.
	internal static void SkipBonus(GameRun run)
	{
		run.Until(() => ConsumablesManager.IsVisible, 300, "bonus screen");
		run.Frames(60);
		run.Click(780, 179);
		run.Until(() => !ConsumablesManager.IsVisible, 120, "bonus screen closed");
		Assert.Null(GameObject.Find("gui_bonus_label"));
	}

	internal static void Done(GameRun run)
	{
		Assert.DoesNotContain("[Exception]", run.Log);
		ConfigSwitcher.IsScenarioDisabled = false;
		run.Dispose();
	}

	// The rock cleared opens the road to the fire camp behind it and brings back its stone; the crocodile is refused
	// without the mounts; the dealer takes food and gives stone.
	[Fact]
	public void ObstaclesAreClearedAndTheRoadOpens()
	{
		GameRun run = Play(3);
		Assert.False(At(50, 45).IsAccessible());
		Order(run, 46, 56, 0);
		run.Until(() => State(46, 56) == Building.BuildingStateID.Idle_ObstacleRemoved && Res.GetStone() == 70, 900, "rock demolished");
		Assert.True(At(50, 45).IsAccessible());

		Order(run, 62, 56, 0);
		run.Frames(10);
		Assert.Equal(Building.BuildingStateID.Idle_CrocodileObstacle, State(62, 56));
		Assert.Equal(2, Res.GetAvailableBuilders());

		Order(run, 78, 56, 0);
		Assert.Equal(275, Res.GetGold());
		run.Until(() => Res.GetStone() == 85, 900, "dealer paid");
		Done(run);
	}

	// 40 stone is short of the market's 50-stone deal; the quarry digs 25, then the deal gives 100 food; the port's ship
	// brings the first mount set.
	[Fact]
	public void MarketQuarryAndPortTrade()
	{
		GameRun run = Play(4);
		run.Until(() => State(46, 45) == Building.BuildingStateID.Wait_MarketTradeAvailable, 600, "market deals");
		Order(run, 46, 45, 0);
		run.Frames(10);
		Assert.Equal(2, Res.GetAvailablePriests());

		Order(run, 66, 45, 1);
		run.Until(() => Res.GetStone() == 65, 900, "quarry dug");
		Order(run, 46, 45, 0);
		run.Until(() => Res.GetGold() == 280, 900, "market deal");

		Order(run, 56, 45, 0);
		run.Until(() => State(56, 45) == Building.BuildingStateID.Wait_PortTradeAvailable, 1200, "ship in");
		Order(run, 56, 45, 1);
		run.Until(() => CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet, 900, "mounts");
		Done(run);
	}

	// Level 5's first thief, pressed as it steps out (it freezes), then shaken the given number of times and let go.
	private static ThiefCharacter FreezeAndShake(GameRun run, int shakes)
	{
		ThiefCharacter thief = null;
		run.Until(() => (thief = Array.Find((ThiefCharacter[])UnityEngine.Object.FindObjectsOfType(typeof(ThiefCharacter)), t => t.State is Character.CharacterStateRunning)) != null, 900, "thief out");
		Vector2 at = Grid.Instance().GetScreenCenterPosition(70, 45);
		Input.SetMousePosition(new Vector3(at.x, Screen.height - at.y, 0f));
		Input.SetMouseButton(0, true);
		run.Frames(2);
		Assert.True(thief.State is ThiefCharacter.CharacterStateGetCaught);
		for (int i = 0; i < shakes; i++)
		{
			Input.SetMousePosition(new Vector3(at.x - 250f * ((i + 1) % 2), Screen.height - at.y, 0f));
			run.Frames(3);
		}
		Input.SetMouseButton(0, false);
		run.Frames(2);
		return thief;
	}

	// Half of the rent goes into the smoker; a thief shaken five times gives back its 40 food.
	[Fact]
	public void ThiefIsFrozenAndShakenForItsFood()
	{
		GameRun run = Play(5);
		run.Until(() => At(46, 45).CurrentState is Building.WaitRentState, 900, "rent ready");
		ClickAt(run, 46, 45);
		Building.BankingFunctionnality bank = (Building.BankingFunctionnality)At(56, 45).BuildingFunctionnality;
		run.Until(() => bank.CurrentBankGoldTotal == 15, 900, "rent in the smoker");
		int food = Res.GetGold();
		FreezeAndShake(run, 6);
		Assert.Equal(food + 40, Res.GetGold());
		Done(run);
	}

	// Shaken three times (8, 6, 5 back) and let go: when it vanishes it gives the rest of its 40 food, no more.
	[Fact]
	public void ThiefLetGoPaysBackNoMoreThanItCarried()
	{
		GameRun run = Play(5);
		run.Until(() => At(46, 45).CurrentState is Building.WaitRentState, 900, "rent ready");
		ClickAt(run, 46, 45);
		run.Until(() => ((Building.BankingFunctionnality)At(56, 45).BuildingFunctionnality).CurrentBankGoldTotal == 15, 900, "rent in");
		int food = Res.GetGold();
		ThiefCharacter thief = FreezeAndShake(run, 3);
		Assert.Equal(food + 19, Res.GetGold());
		run.Until(() => thief.State is Character.CharacterStateInvisible, 900, "thief gone");
		Assert.Equal(food + 40, Res.GetGold());
		Done(run);
	}

	// One egg of each kind in stock (the stone egg's button shows): the food egg laid, grown and harvested. The plant is
	// dug, then empty; the treasure gives its food and lets a mummy out.
	[Fact]
	public void EggPlantTreasureAndMummy()
	{
		GameRun run = Play(6);
		SkipBonus(run);
		ClickAt(run, 76, 45);
		run.Click(445, 725);
		run.Frames(2);
		Assert.True(Array.Find((Button[])UnityEngine.Object.FindObjectsOfType(typeof(Button)), b => b.mAssociatedAction == "build_stone_egg").ButtonIsVisible);
		run.Click(450, 718);
		Assert.Equal(0, Res.GetEggTypeCount(EggType.FoodEgg));
		Order(run, 66, 45, 0);
		run.Until(() => State(76, 45) == Building.BuildingStateID.Wait_Egg_Mature, 1200, "egg mature");
		Order(run, 76, 45, 0);
		run.Until(() => State(76, 45) == Building.BuildingStateID.Idle_BuildSite, 900, "egg harvested");
		Assert.Contains("[Rest] Mummy0: Character_State_Mummy_Appear", run.Log);

		Order(run, 56, 45, 0);
		run.Until(() => At(56, 45).GetBuildingInfo().IsBeartrapUncovered, 900, "plant dug");
		Assert.Equal(100 + 30 + 30 + 25, Res.GetGold());
		Done(run);
	}

	// With 7 soft cash only the first choice (5) can be bought: the second is refused; the hidden treasures bought show
	// on the map and give their food.
	[Fact]
	public void BonusBoughtWithSoftCash()
	{
		GameRun run = Play(7, 7);
		run.Until(() => ConsumablesManager.IsVisible, 300, "bonus screen");
		run.Frames(60);
		run.Click(484, 394);
		Assert.Equal(-1, ConsumablesManager.Instance().SelectedBonus);
		run.Click(318, 394);
		run.Click(512, 581);
		run.Until(() => ConsumablesManager.Instance().ressourceList.Count == 2, 300, "treasures shown");
		Assert.Equal(2, SaveGameGlobals.Instance.CurrentProfile.InGameMoney);
		run.Until(() => !ConsumablesManager.IsVisible, 120, "bonus screen closed");
		run.Click(600, 250);
		run.Until(() => Res.GetGold() == 125, 300, "treasure picked");
		Done(run);
	}
	// Level 8: the totem takes two eaters (a third is refused); each eats 10 stone and 10 food per 2 s tick, the totem
	// grows at 40 and 80 eaten and is done at 120. A priest brings the smoker's 15 food (half the rent) home.
	[Fact]
	public void SpecialBuildingEatsAndSmokerIsCollected()
	{
		GameRun run = Play(8);
		SkipBonus(run);
		run.Until(() => At(46, 45).CurrentState is Building.WaitRentState, 900, "rent ready");
		ClickAt(run, 46, 45);
		for (int i = 0; i < 3; i++)
			Order(run, 70, 45, 0);
		Assert.Equal(1, Res.GetAvailableBuilders());
		run.Until(() => Res.GetStone() == 130, 900, "first tick");
		Building.BankingFunctionnality bank = (Building.BankingFunctionnality)At(56, 45).BuildingFunctionnality;
		run.Until(() => bank.CurrentBankGoldTotal == 15, 900, "rent in the smoker");
		Order(run, 56, 45, 0);
		run.Until(() => ObjectiveEventManager.Instance().EventXGoldFromTemple == 15, 900, "smoker collected");
		run.Until(() => At(70, 45).GetBuildingInfo().buildingTypeID == BuildingTypeID.special_buildings01_state4, 1800, "totem done");
		Assert.Equal(30, Res.GetStone());
		Done(run);
	}
}
