using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StoryScratch
{
	[Fact]
	public void Scratch()
	{
		using (GameRun run = new GameRun().Start("AppInit"))
		{
			run.Until(() => LocalizationManager.IsLocaleInitialized(), 600, "locale loaded");
			SaveGameProfile profile = new SaveGameProfile("Ann");
			SaveGameGlobals.Instance.Profiles[0] = profile;
			SaveGames.SetCurrentProfile(0);
			profile.CurrentEpisode.CinematicPlayed[1] = 1;
			LoadLevelHelper.ParamObject.mLevelToLoad = 1;
			LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
			run.Until(() => GameObject.Find("LevelStarter") != null, 600, "level starter");
			run.Frames(10);
			run.Click(512, 300);
			run.Frames(60);
			Dump();
			Next(run, "Welcome, chief"); ClickContinue(run);
			Next(run, "Your goal"); ClickContinue(run);
			Next(run, "Click on the building site"); run.Click(658, 358);
			Next(run, "Now click on the house"); ClickButton(run, 1401);
			Next(run, "Your builder"); 
			Next(run, "This house has paid"); run.Click(518, 336);
			Next(run, "Your priest");
			Next(run, "You need a second"); run.Click(350, 309);
			Next(run, "Click on the builder"); ClickButton(run, 1301);
			Next(run, "Well done"); ClickContinue(run);
			run.Frames(300); Dump();
			System.Console.Error.WriteLine(run.Log.Substring(run.Log.IndexOf("hideActivityView")));
		}
	}
	static void Next(GameRun run, string text) { run.UntilLog("[Story] " + text, 900); run.Frames(40); Dump(); }
	static void ClickContinue(GameRun run) { GameObject c = GameObject.Find("ScenarioDisplay_continue"); Button b = c.GetComponent<Button>(); System.Console.Error.WriteLine("continue at " + b.GetCenterPosition()); run.Click(b.GetCenterPosition().x, b.GetCenterPosition().y); }
	static void ClickButton(GameRun run, int uid) { foreach (Button b in Object.FindObjectsOfType(typeof(Button))) if (b.UID == uid) { System.Console.Error.WriteLine("button at " + b.GetCenterPosition()); run.Click(b.GetCenterPosition().x, b.GetCenterPosition().y); return; } }
	static void Dump() {
		System.Console.Error.WriteLine("== active=" + ScenarioManager.ScenarioActivated + " gold=" + ResourceManager.Instance().GetGold() + " t=" + Time.time);

		foreach (Building b in Object.FindObjectsOfType(typeof(Building)))
		{
			BoxCollider c = b.GetComponent<BoxCollider>();
			System.Console.Error.WriteLine("B " + b.name + " type=" + b.GetBuildingInfo().GenericBuildingType + " pos2=" + b.GetPositionWithOffset2() + " center2=" + b.GetCenterPositionWithOffset2() + " col=" + (c ? c.transform.position + c.center.ToString() + c.size : "-") + " state=" + b.CurrentState);
		}
		foreach (Button b in Object.FindObjectsOfType(typeof(Button)))
			System.Console.Error.WriteLine("Btn " + b.name + " uid=" + b.UID + " screen=" + b.ScreenPosition + " vis=" + b.ButtonIsVisible + " en=" + b.ButtonIsEnable + " col=" + (b.GetComponent<BoxCollider>() ? b.GetComponent<BoxCollider>().transform.position + "" + b.GetComponent<BoxCollider>().center + b.GetComponent<BoxCollider>().size : "-") + " sprite=" + (b.NormalButtonSprite != null ? b.NormalButtonSprite.GetPosition() + " " + b.NormalButtonSprite.width + "x" + b.NormalButtonSprite.height : "-"));
	}
}
