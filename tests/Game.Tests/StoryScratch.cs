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
			run.Click(165, 257); run.Frames(30); Dump();
			run.Click(658, 358); run.Frames(30); Dump();
			foreach (Button b in Object.FindObjectsOfType(typeof(Button))) if (b.UID == 1401) run.Click(b.GetCenterPosition().x, b.GetCenterPosition().y);
			run.Frames(300); Dump();
			System.Console.Error.WriteLine(run.Log.Substring(run.Log.IndexOf("hideActivityView")));
		}
	}
	static void Dump() {
		foreach (Building b in Object.FindObjectsOfType(typeof(Building)))
		{
			BoxCollider c = b.GetComponent<BoxCollider>();
			System.Console.Error.WriteLine("B " + b.name + " type=" + b.GetBuildingInfo().GenericBuildingType + " pos2=" + b.GetPositionWithOffset2() + " center2=" + b.GetCenterPositionWithOffset2() + " col=" + (c ? c.transform.position + c.center.ToString() + c.size : "-") + " state=" + b.CurrentState);
		}
		foreach (Button b in Object.FindObjectsOfType(typeof(Button)))
			System.Console.Error.WriteLine("Btn " + b.name + " uid=" + b.UID + " screen=" + b.ScreenPosition + " vis=" + b.ButtonIsVisible + " en=" + b.ButtonIsEnable + " sprite=" + (b.NormalButtonSprite != null ? b.NormalButtonSprite.GetPosition() + " " + b.NormalButtonSprite.width + "x" + b.NormalButtonSprite.height : "-"));
	}
}
