using UnityEngine;

namespace Host
{
	public static partial class SceneTable
	{
		// The demo's last screen (LevelEnder after level 11 when ISPELLARASURVEY): the survey text and its button, which
		// quits, and the watchdog that opens the survey page when the game quits.
		static partial void SurveyScreen()
		{
			MakeCamera("AutoAdjustingCamera", true);
			new GameObject("RayCasterUpdater").AddComponent<RayCasterUpdater>();
			GameObject text = new GameObject("SurveyText", typeof(MeshRenderer));
			text.transform.position = new Vector3(80f, -200f, -10f);
			new GameObject("Survey").AddComponent<Survey>().text = text.AddComponent<TextMesh>();
			new GameObject("SurveyWatchDog").AddComponent<SurveyWatchDog>();
			new GameObject("ScreenLog").AddComponent<ScreenLog>();
		}
	}
}
