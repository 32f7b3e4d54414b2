using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The shipped levels' content: levels 6 and 8 offer the bonus choices not offered elsewhere, level 6
// stocks every egg kind, and the second mount set opens at level 8. Each level started as the world map does, its
// scenario off (a bonus is then bought on OK).
public class LevelContentTests
{
	private static ResourceManager Res { get { return ResourceManager.Instance(); } }

	private static Button Shown(string action)
	{
		return Array.Find((Button[])UnityEngine.Object.FindObjectsOfType(typeof(Button)), b => b.mAssociatedAction == action && b.ButtonIsVisible);
	}

	// The level with 100 soft cash; its bonus screen is up when this returns.
	private static GameRun Play(int level)
	{
		GameRun run = LevelRestTests.Play(level);
		run.Until(() => ConsumablesManager.IsVisible, 300, "bonus screen");
		run.Frames(60);
		return run;
	}

	// Each choice (5, 10, 15 soft cash, left to right) bought and in play: the fertilizer, speed and rent factors, the
	// surprise's own pick (random), food and stone picked up beside the main building.
	[Theory]
	[InlineData(6, 0, "[Rest] bonuses: GrowthBoost x2", null)]
	[InlineData(6, 1, "[Rest] bonuses: SpeedBonus x1.5", null)]
	[InlineData(6, 2, "[Rest] bonus items: RandomBonus", null)]
	[InlineData(8, 0, "[Rest] bonus items: AddGoldConsumable 50", "HUD food 250, stone 150")]
	[InlineData(8, 1, "[Rest] bonus items: AddStoneConsumable 50", "HUD food 200, stone 200")]
	[InlineData(8, 2, "[Rest] bonuses: RentBonus x1.5", null)]
	public void EachBonusChoiceIsBought(int level, int choice, string shown, string picked)
	{
		GameRun run = Play(level);
		run.Click(318 + 166 * choice, 394);
		run.Click(512, 581);
		run.Until(() => !ConsumablesManager.IsVisible, 120, "bonus screen closed");
		Assert.Equal(95 - 5 * choice, SaveGameGlobals.Instance.CurrentProfile.InGameMoney);
		Assert.Contains(shown, run.Log);
		Assert.Single(Array.FindAll((BaseConsumable[])UnityEngine.Object.FindObjectsOfType(typeof(BaseConsumable)), c => !(c is RandomBonus) && !(c is CollectableItem)));
		if (picked != null)
		{
			run.Click(214, 375);
			run.Frames(2);
			Assert.Contains(picked, run.Log);
		}
		LevelRestTests.Done(run);
	}

	// Level 6 stocks one egg of each kind: the stone, fast and slow eggs are laid on the site one after the other (each
	// in the slot after the food egg's) and harvested; then only the food egg's button is left.
	[Fact]
	public void EveryEggKindIsLaidAndHarvested()
	{
		GameRun run = LevelRestTests.Play(6);
		LevelRestTests.SkipBonus(run);
		foreach (string egg in new[] { "stoneegg", "fastegg", "slowegg" })
		{
			LevelRestTests.Order(run, 76, 45, 1);
			run.Frames(2);
			Assert.NotNull(Shown("build_" + egg.Replace("egg", "_egg")));
			run.Click(549, 718);
			run.Until(() => LevelRestTests.At(76, 45).GetBuildingInfo().buildingType == egg && LevelRestTests.At(76, 45).CurrentState.BuildingStateID == Building.BuildingStateID.Wait_Egg_Mature, 1200, egg + " mature");
			int harvest = Res.GetGold() + Res.GetStone();
			LevelRestTests.Order(run, 76, 45, 0);
			run.Until(() => LevelRestTests.At(76, 45).CurrentState.BuildingStateID == Building.BuildingStateID.Idle_BuildSite, 900, egg + " harvested");
			Assert.Equal(harvest + 30, Res.GetGold() + Res.GetStone());
		}
		LevelRestTests.Order(run, 76, 45, 1);
		run.Frames(2);
		Assert.NotNull(Shown("build_food_egg"));
		Assert.Null(Shown("build_stone_egg") ?? Shown("build_fast_egg") ?? Shown("build_slow_egg"));
		LevelRestTests.Done(run);
	}

	// In level 7 the second mount set's button is locked (no script), so the first set bought stays current and the
	// mammoth objective is met; level 8 sells the second set.
	[Fact]
	public void SecondMountSetOpensAtLevel8()
	{
		GameRun run = LevelRestTests.Play(7);
		LevelRestTests.SkipBonus(run);
		LevelRestTests.Order(run, 36, 45, 3);
		Assert.Null(Array.Find((Button[])UnityEngine.Object.FindObjectsOfType(typeof(Button)), b => b.UID == 1304).GetComponent<InGameButtonBase>());
		Assert.Equal(100, Res.GetGold());
		run.Click(545, 725);
		run.Until(() => CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet
			&& System.Linq.Enumerable.First(ObjectiveManager.Objectives).IsCompleted(), 900, "mammoths, objective met");
		LevelRestTests.Done(run);

		run = LevelRestTests.Play(8);
		LevelRestTests.SkipBonus(run);
		LevelRestTests.Order(run, 36, 45, 3);
		run.Until(() => CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet, 900, "second set");
		LevelRestTests.Done(run);
	}
}
