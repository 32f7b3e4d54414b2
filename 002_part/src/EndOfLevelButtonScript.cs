using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The results screen's buttons, by their action: "Continue" to the world map, "Retry" the level,
/// "MetaGoalThenContinue"/"MetaGoalThenRetry" through My City first, "SurveyScreen" to the demo
/// survey. The click-to-continue button has no action: LevelEnder polls it.
/// </summary>
public class EndOfLevelButtonScript : MonoBehaviour
{
	private void OnButtonClicked()
	{
		string action = GetComponent<Button>().mAssociatedAction;
		if (string.IsNullOrEmpty(action))
		{
			return;
		}
		AudioManager.PlayOneShotSFX("001_menu_button_click");

		ParamsObject param = LoadLevelHelper.ParamObject;
		switch (action)
		{
			case "Continue":
				// The map may pass through My City, which then returns to the map.
				param.mSceneToLoad = "WorldMap";
				LoadLevelHelper.LoadWorldMap();
				break;
			case "Retry":
				SetRetry(param);
				LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
				break;
			case "MetaGoalThenContinue":
				// My City's continue and back buttons then go to the world map.
				param.mSceneToLoad = "WorldMap";
				LoadLevelHelper.LoadLevel("MetaGoal");
				break;
			case "MetaGoalThenRetry":
				// My City's continue then loads the level again.
				SetRetry(param);
				param.mSceneToLoad = "LevelLoader";
				LoadLevelHelper.LoadLevel("MetaGoal");
				break;
			case "SurveyScreen":
				LoadLevelHelper.LoadLevel("SurveyScreen");
				break;
			default:
				Debug.LogError("Unknown end of level action " + action);
				break;
		}
	}

	/// <summary>
	/// The same level from scratch, not the saved game.
	/// </summary>
	private static void SetRetry(ParamsObject param)
	{
		param.mLevelToLoad = LevelLoader.Instance.GetCurrentLevel();
		param.mContinueGame = false;
		param.mLevelRetry = true;
	}
}
