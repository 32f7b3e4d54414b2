using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class PauseSaveTests
{
	// Level 2 played a while, paused (time stops, no cheat buttons in the shipped config), saved by the pause menu's
	// Main menu; a new start continues it as left, though one record names another class and holds a foreign member:
	// the loader reports it and goes on without that member. The save is then erased, and quitting saves again.
	[Fact]
	public void LevelSavedFromThePauseMenuContinuesAsLeft()
	{
		string data, before;
		float time;
		using (GameRun run = new GameRun().Start("AppInit"))
		{
			data = run.DataPath;
			run.Until(() => LocalizationManager.IsLocaleInitialized(), 600, "locale loaded");
			SaveGameGlobals.Instance.Profiles[0] = new SaveGameProfile("Ann");
			SaveGames.SetCurrentProfile(0);
			EpisodesManager.Instance.SelectContent(EpisodesManager.Instance.ContentList[0]);
			LoadLevelHelper.ParamObject.mLevelToLoad = 2;
			LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
			run.Until(() => GameObject.Find("LevelStarter") != null, 600, "level loaded");
			run.Click(512, 300);
			run.Click(556, 322);
			run.Click(332, 722);
			run.UntilLog("objective Build 3 houses 1 more", 900);
			run.Click(696, 344);
			run.UntilLog("Priest0: Invisible Collect", 900);
			run.Click(44, 85);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(4, Array.FindAll((Button[])UnityEngine.Object.FindObjectsOfType(typeof(Button)), b => PauseManager.IsPauseMenuContains(b.gameObject)).Length);
			before = State();
			time = ResourceManager.Instance().GetElapsedTime();
			run.Click(419, 538);
			run.UntilLog("[Screen] Main Menu", 300);
			Assert.DoesNotContain("[Exception]", run.Log);
		}
		string file = Path.Combine(data, "Saves", "Profile0.Gameplay.txt");
		File.WriteAllText(file, File.ReadAllText(file).Replace("GameStateBuildings.1=ClassType=Building:::", "GameStateBuildings.1=ClassType=House:::mRoof=red:::"));
		using (GameRun run = Continue(data, 2))
		{
			run.Click(512, 300);
			Assert.Contains("[Error] Trying to deserialize class of type House into class of typeBuilding", run.Log);
			Assert.Equal(before, State());
			Assert.InRange(ResourceManager.Instance().GetElapsedTime(), time, time + 1f);
			Assert.Equal(0, SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateBuildingCount);
			Application.Quit();
			run.Frames(1);
			Assert.Contains("GameStateBuildingCount=4", File.ReadAllText(file));
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}

	// Level 5 saved while a thief runs home with the smoker's 15 gold: continued, the smoker still holds what it held.
	[Fact]
	public void SmokerRobbedAndSavedIsNotRobbedAgainOnContinue()
	{
		string data;
		int held;
		using (GameRun run = LevelRestTests.Play(5))
		{
			data = run.DataPath;
			run.Until(() => LevelRestTests.At(46, 45).CurrentState is Building.WaitRentState, 900, "rent ready");
			LevelRestTests.ClickAt(run, 46, 45);
			Building.BankingFunctionnality bank = (Building.BankingFunctionnality)LevelRestTests.At(56, 45).BuildingFunctionnality;
			run.Until(() => bank.CurrentBankGoldTotal == 15, 900, "rent in the smoker");
			run.Until(() => Array.Exists((ThiefCharacter[])UnityEngine.Object.FindObjectsOfType(typeof(ThiefCharacter)), t => t.Payload is SmokerExpensePayload), 6000, "smoker robbed");
			held = bank.CurrentBankGoldTotal;
			run.Click(44, 85);
			run.Click(419, 538);
			run.UntilLog("[Screen] Main Menu", 300);
		}
		using (GameRun run = Continue(data, 5))
		{
			Assert.Equal(held, ((Building.BankingFunctionnality)LevelRestTests.At(56, 45).BuildingFunctionnality).CurrentBankGoldTotal);
			LevelRestTests.Done(run);
		}
	}

	// A new start on the data folder, its saved level continued from the main menu.
	private static GameRun Continue(string data, int level)
	{
		GameRun run = new GameRun(data).Start("AppInit");
		run.UntilLog("[Screen] Main Menu", 900);
		run.Click(820, 184);
		run.UntilLog("Continue your game at level " + level + "?", 300);
		run.Click(820, 312);
		run.Until(() => GameObject.Find("LevelStarter") != null, 600, "level loaded");
		return run;
	}

	// The buildings with their place and state, the gold and each objective's remaining count.
	private static string State()
	{
		List<string> parts = new List<string>();
		foreach (Building b in BuildingManager.Instance().GetBuildings())
			parts.Add(b.GetBuildingInfo().buildingType + " (" + b.GridPosX + "," + b.GridPosY + ") " + b.CurrentState.BuildingStateID);
		parts.Sort();
		parts.Add("gold " + ResourceManager.Instance().GetGold());
		foreach (Objective o in ObjectiveManager.Objectives)
			parts.Add(o.RemainingObjectiveTextMesh.text.Trim());
		return string.Join("; ", parts);
	}
}
