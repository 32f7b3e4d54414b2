// Host side: nothing is drawn, so this prints the story's texts as they come on screen: the cutscene caption and the
// scenario's dialog boxes (world map and levels), and the end of a scenario.
using System;
using UnityEngine;

namespace Host
{
	public class StoryLog : MonoBehaviour
	{
		private string mShown;
		private bool mScenario;

		private void LateUpdate()
		{
			string shown = null;
			GameObject caption = GameObject.Find("Subtitles");
			if (caption != null && caption.GetComponent<global::TextLabel>().textMesh.gameObject.activeSelf)
				shown = caption.GetComponent<global::TextLabel>().Text;
			foreach (ScenarioDisplay box in FindObjectsOfType(typeof(ScenarioDisplay)))
				if (box.IsVisible()) shown = box.GetComponent<TextMesh>().text;
			foreach (ScenarioDialogDisplay box in FindObjectsOfType(typeof(ScenarioDialogDisplay)))
				if (box.IsVisible()) shown = box.GetComponent<TextMesh>().text;
			if (shown != null && shown != mShown)
				Console.WriteLine("[Story] " + shown.Replace("\n", " "));
			mShown = shown;
			if (mScenario && !ScenarioManager.ScenarioActivated)
				Console.WriteLine("[Story] end of the scenario");
			mScenario = ScenarioManager.ScenarioActivated;
		}
	}
}
