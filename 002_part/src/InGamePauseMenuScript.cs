/*
 * Handles the pause menu's buttons by their action string: resume, restart, leaving to the world
 * map or main menu, and several time and resource cheats. Resume, restart and the navigation cases
 * break to the DeactivatePause call at the end. The time and resource cheats return early and
 * leave the game paused, while the pass cheats close the pause themselves before completing the
 * level.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGamePauseMenuScript : MonoBehaviour
{
	// Button Event
    public void OnButtonClicked()
	{
        AudioManager.PlayOneShotSFX("001_menu_button_click");
        // Elapsed time is read once here and used by the two time-shift cases.
        float time = ResourceManager.Instance().GetElapsedTime();

		switch(gameObject.GetComponent<Button>().mAssociatedAction)
		{
            case "Resume":
                ResumeSound();
                InGameMetrics.Instance().EventOnResumeFromPause();
				break;
			case "Restart":
                // A restart with less than 60 seconds of elapsed time is logged as an early
                // restart.
                if (ResourceManager.Instance().GetElapsedTime() < 60f)
                {
					FlurryLibBinding.LogEvent("RESTART_EARLY_FROM_PAUSE");
                }
                // The shared load parameters are set to reload the current level as a new game,
                // and then the level loader scene is loaded.
                ParamsObject paramsObject = LoadLevelHelper.ParamObject;
                paramsObject.mLevelToLoad = LevelLoader.Instance.GetCurrentLevel();
                paramsObject.mContinueGame = false;
                InGameMetrics.Instance().EventOnRestart();
                LoadLevelHelper.LoadLevel("LevelLoader",new List<LoadingScreenWaitableObject>(),true);
				break;
            case "World_Map":
                WorldMapPageHandler.Instance().UpdateUnlockValue();
                // Unlock values are refreshed and the game is saved before either scene change.
                SceneSerializer.GetInstance().SaveGame();
				LoadLevelHelper.LoadWorldMap();
				break;
            case "Main_Menu":
                WorldMapPageHandler.Instance().UpdateUnlockValue();
                SceneSerializer.GetInstance().SaveGame();
                LoadLevelHelper.LoadLevel("Menu");
				break;
			case "IncrementTime":
				// Elapsed time moves back by 10 and is clamped at 0. For example, 7 seconds
				// becomes 0, not -3.
				ResourceManager.Instance().SetCurrentTime(Mathf.Clamp(time - 10, 0, int.MaxValue));
				return;
				
			case "DecrementTime":
				// Elapsed time moves forward by 10, with no upper bound.
				ResourceManager.Instance().SetCurrentTime(time + 10);
				return;
				
			case "MaxResources":
				ResourceManager.Instance().ChangeFoodRessource(99999);
				ResourceManager.Instance().ChangeStoneRessource(99999);
				MainBuildingBuildingInfo mbi = BuildingManager.GetMainBuilding().GetBuildingInfo() as MainBuildingBuildingInfo;
				// Priests and builders are raised by the gap to the main building's maximums, so
				// the totals end exactly at the cap.
				ResourceManager.Instance().ChangeTotalPriest(mbi.MaximumPriest - ResourceManager.Instance().GetPriests());
				ResourceManager.Instance().ChangeTrainedBuilder(mbi.MaximumWorker - ResourceManager.Instance().GetBuilders());
				return;

            case "PassGold":
                // Each pass cheat sets the time just below a threshold (one second before the gold
                // or silver time, ten before the level time, or a fixed 5999) and then completes
                // the level.
                ResourceManager.Instance().SetCurrentTime(ResourceManager.Instance().LevelGoldTime - 1);
                PauseManager.Instance().DeactivatePause();
                ObjectiveManager.CheatLevelComplete();
                return;

            case "PassSilver":
                ResourceManager.Instance().SetCurrentTime(ResourceManager.Instance().LevelSilverTime - 1);
                PauseManager.Instance().DeactivatePause();
                ObjectiveManager.CheatLevelComplete();
                return;

            case "PassBronze":
                ResourceManager.Instance().SetCurrentTime(ResourceManager.Instance().GetLevelTime() - 10);
                PauseManager.Instance().DeactivatePause();
                ObjectiveManager.CheatLevelComplete();
                return;

            case "PassOK":
                ResourceManager.Instance().SetCurrentTime(5999);
                PauseManager.Instance().DeactivatePause();
                ObjectiveManager.CheatLevelComplete();
                return;
		}
		// Reached only by the non-cheat cases.
		PauseManager.Instance().DeactivatePause();
	}

    private static void ResumeSound()
    {
       
    }
		
}
