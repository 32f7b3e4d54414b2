using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SocialTests
{
	private static GameRun Boot(string data = null)
	{
		GameRun run = new GameRun(data).Start("AppInit");
		run.Until(() => LocalizationManager.IsLocaleInitialized(), 600, "locale loaded");
		return run;
	}

	// GoldSpent stored 10 short of its goal; level 1's first house (50 food) fills it, capped at the goal; the pause
	// menu's Main menu saves it in the profile, and the next start loads it complete.
	[Fact]
	public void ACountFilledInALevelIsCompleteAfterARestart()
	{
		string data;
		using (GameRun run = Boot())
		try
		{
			data = run.DataPath;
			SaveGameGlobals.Instance.Profiles[0] = new SaveGameProfile("Ann");
			SaveGameGlobals.Instance.Profiles[0].Achievements["GoldSpent"] = "9990";
			SaveGames.SetCurrentProfile(0);
			ConfigSwitcher.IsScenarioDisabled = true;
			LoadLevelHelper.ParamObject.mLevelToLoad = 1;
			LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
			run.Until(() => LevelStarter.LevelStarterRunning, 300, "loading screen waiting for a click");
			run.Click(512, 200);
			run.Click(658, 358);
			run.Click(345, 725);
			CountAchievement spent = AchievementManager.Instance.Get<CountAchievement>("GoldSpent");
			run.Until(() => BuildingManager.Instance().GetBuildings().Any(b => b.GridPosX == 66 && b.GetBuildingInfo().IsHouse), 600, "house built");
			Assert.Equal(10000, spent.amount);
			run.Click(44, 85);
			run.Click(419, 538);
			run.Until(() => Application.loadedLevelName == "Menu", 300, "main menu");
			Assert.DoesNotContain("[Exception]", run.Log);
		}
		finally { ConfigSwitcher.IsScenarioDisabled = false; }
		using (GameRun run = Boot(data))
			Assert.Equal(100f, AchievementManager.Instance.Get<CountAchievement>("GoldSpent").GetProgress());
	}

	// The map's rating prompt (as My City asks for it): "Rate now" opens the review page and is kept, so the next
	// start does not ask again.
	[Fact]
	public void TheRatingPromptIsNotAskedAgainOnceRated()
	{
		string data;
		using (GameRun run = Boot())
		{
			data = run.DataPath;
			SaveGameGlobals.Instance.Profiles[0] = new SaveGameProfile("Ann");
			SaveGameGlobals.Instance.Profiles[0].Save();
			SaveGames.SetCurrentProfile(0);
			for (int cinematic = 1; cinematic <= 5; cinematic++)
				SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.CinematicPlayed[cinematic] = 1;
			SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
			PromptLauncher.ShowPromptRatingOnNextWorldMap = true;
			LoadLevelHelper.LoadWorldMap();
			run.UntilLog("[Dialog] Do you enjoy building your city? Please rate the game! | [Rate now] | [Later] | [Never]", 300);
			run.Frames(15);
			run.Click(312, 603);
			run.UntilLog("[Dialog] closed", 30);
			Assert.Contains("EtceteraWrapper.showWebView: Rate the game http://store.example/review", run.Log);
		}
		PromptLauncher.ShowPromptRatingOnNextWorldMap = true;
		using (GameRun run = Boot(data))
		{
			LoadLevelHelper.LoadWorldMap();
			run.Until(() => WorldMapGUI.IsLoaded, 300, "world map loaded");
			Assert.Equal(1, SaveGameGlobals.Instance.HasRatedGame);
			Assert.Null(GameObject.Find("ModalScreen"));
		}
	}

	// In the survey build, the survey screen's button quits and the watchdog opens the survey page.
	[Fact]
	public void TheSurveyButtonQuitsToTheSurveyPage()
	{
		FieldInfo survey = typeof(ConfigSwitcher).GetField("_IsPellaRaSurvey", BindingFlags.NonPublic | BindingFlags.Static);
		using (GameRun run = Boot())
		try
		{
			survey.SetValue(null, true);
			LoadLevelHelper.LoadLevel("SurveyScreen");
			run.UntilLog("[Screen] [Take the survey]", 30);
			run.Click(205, 535);
			run.UntilLog("Application.OpenURL: http://survey.example/s3/", 5);
		}
		finally { survey.SetValue(null, false); }
	}

	// Both mount sets used (BothMounts, a set kept over levels) and the achievements saved: the next start loads it
	// complete, not locked at 0.
	[Fact]
	public void ASetCompleteIsCompleteAfterARestart()
	{
		string data;
		using (GameRun run = Boot())
		{
			data = run.DataPath;
			SaveGameGlobals.Instance.Profiles[0] = new SaveGameProfile("Ann");
			SaveGames.SetCurrentProfile(0);
			SetTrigger<SpruceType> mounts = AchievementManager.Instance.Get<SetTrigger<SpruceType>>("BothMounts");
			mounts.Set(SpruceType.SpruceType_FirstSet);
			mounts.Set(SpruceType.SpruceType_SecondSet);
			Assert.Equal(100f, mounts.GetProgress());
			GameAchievements.Save();
		}
		using (GameRun run = Boot(data))
			Assert.Equal(100f, AchievementManager.Instance.Get<SetTrigger<SpruceType>>("BothMounts").GetProgress());
	}
}
