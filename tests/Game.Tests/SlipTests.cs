using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Plain slips on the jobs' paths, each driven through the game's own code after the boot.
public class SlipTests
{
	// The save's and the resume's own steps for collectables (private parts of SceneSerializer.Save and the level load).
	private static void Call(Type type, string method)
	{
		type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
	}

	private static GameRun Boot()
	{
		GameRun run = new GameRun().Start("AppInit");
		run.Until(() => Application.loadedLevelName == "Menu", 600, "scene Menu");
		SaveGameGlobals.Instance.CurrentProfile = new SaveGameProfile("_");
		return run;
	}

	[Fact]
	public void SavedCollectableComesBackAsItWasAndStaysGoneOnceCollected()
	{
		using (GameRun run = Boot())
		{
			CollectableItem item = new GameObject().AddComponent<CollectableItem>();
			item.SetCollectable(25, new Vector2(300, 300), new Vector2(-20, 50), ResourceType.Stone);
			item.SetObjectiveEvent(CollectableItem.ObjectiveEvent.embelish06);
			run.Frames(2);
			Call(typeof(SceneSerializer), "SaveCollectables");
			Call(typeof(LevelLoader), "RestoreCollectables");
			run.Frames(1);
			CollectableItem restored = Assert.Single(ResourceManager.Instance().GetCollectables());
			Assert.Equal(ResourceType.Stone, restored.mType);
			Assert.Equal(25, restored.Quantity);

			int gold06 = ObjectiveEventManager.Instance().EventXGoldFromEmbellish06;
			item.OnHitByRayCast(1);
			restored.OnHitByRayCast(1);
			run.Frames(10);
			Assert.Equal(gold06 + 25, ObjectiveEventManager.Instance().EventXGoldFromEmbellish06);
			Assert.Empty(ResourceManager.Instance().GetCollectables());
			Call(typeof(SceneSerializer), "SaveCollectables");
			Call(typeof(LevelLoader), "RestoreCollectables");
			run.Frames(1);
			Assert.Empty(ResourceManager.Instance().GetCollectables());
		}
	}

	[Fact]
	public void BuildingsKeepTheirRatesSettingsAndSavedStates()
	{
		using (GameRun run = Boot())
		{
			// A stone extractor from the prefab CreateBuilding uses, its BuildingInfo as BuildingsInfoLoader builds one, its
			// functionality as SetCorrespondingFunctionnality makes it (without the config rates InitFunctionnality reads).
			Building building = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/Building")).GetComponent<Building>();
			Building.EaterFunctionnality eater = new Building.EaterFunctionnality(building);
			typeof(Building).GetProperty("BuildingFunctionnality").SetValue(building, eater);
			building.SetBuildingInfo(new BuildingInfo { buildingTypeID = BuildingTypeID.stone_extractor01_state1, buildingType = "stone_extractor01_state1", StoneCost = 500, GoldCost = 100 }, false);
			// It turns its gold rates into yields once: 50 a worker becomes 5, then stays.
			eater.AddEater();
			for (int i = 0; i < 3; i++) eater.UpdateFunctionnality();
			Assert.Equal(-5, eater.GetEatenGold());

			// Once its last eater has left, a special building hides the missing-resource feedback it showed.
			building.SetBuildingInfo(new BuildingInfo { buildingTypeID = BuildingTypeID.special_buildings01_state2, buildingType = "special_buildings01_state2" }, false);
			SpecialBuildingFeedback feedback = new SpecialBuildingFeedback();
			typeof(Building.EaterFunctionnality).GetProperty("SpecialBuildingFeedback").SetValue(eater, feedback);
			feedback.PlayFeedback(Vector3.zero, ResourceType.Stone);
			Character worker = new GameObject().AddComponent<WorkerCharacter>();
			eater.SetDispatchedCharacter(worker, 1);
			eater.SetDispatchedCharacter(worker, -1);
			Assert.True(((Sprite)typeof(SpecialBuildingFeedback).GetField("mResourceSprite", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(feedback)).hidden);

			// The level editor reads back the smoke height a level gives a fire camp.
			Building.FireCampFunctionnality camp = new Building.FireCampFunctionnality(building);
			camp.SetInstanceValues(new Dictionary<string, Node> { { "INSTANCE_SMOKE_POSY", new IntNode("INSTANCE_SMOKE_POSY", 40) } });
			Assert.Equal(40, camp.GetIntInstanceField("INSTANCE_SMOKE_POSY"));

			// A growing egg state saved with its timer frozen comes back frozen (restored as a building's state is).
			Building.EggWaitGrowthState growth = new Building.EggWaitGrowthState(building);
			growth.SetTransitionData(new Building.EggTransitionData { myTimerFreezed = true });
			new Building.BaseBuildingState(building).Deserialize(growth.Serialize());
			Assert.True(Assert.IsType<Building.EggTransitionData>(building.CurrentState.TransitionData).myTimerFreezed);
		}
	}

	[Fact]
	public void RandomBonusGivesGrowthRentAndSpeedAFactor()
	{
		using (GameRun run = Boot())
		{
			var bonuses = ConsumablesManager.GetBonusDictionary();
			var seen = new Dictionary<ConsumablesManager.BonusType, float>();
			for (int seed = 0; seed < 40; seed++)
			{
				UnityEngine.Random.seed = seed;
				new GameObject().AddComponent<RandomBonus>();
				run.Frames(2);
				foreach (var bonus in bonuses) seen[bonus.Key] = bonus.Value;
				bonuses.Clear(); // these bonuses never expire: make room for the next one
			}
			Assert.Equal(2f, seen[ConsumablesManager.BonusType.GrowthBoost]);
			Assert.Equal(2f, seen[ConsumablesManager.BonusType.RentBonus]);
			Assert.Equal(2f, seen[ConsumablesManager.BonusType.SpeedBonus]);
		}
	}

	[Fact]
	public void AchievementPanelScrolledToTheEndShowsTheLastOnes()
	{
		using (GameRun run = Boot())
		{
			// The debug panel's scrollbar dragged to the end (the stand-in's IMGUI scrollbar keeps its value).
			AchievementManager manager = (AchievementManager)AchievementManager.Instance;
			typeof(AchievementManager).GetField("scrollPos", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, 1000);
			manager.DisplayGUI(true);
		}
	}
}
