// Host side: nothing is drawn, so this prints each dialog (ModalScreen) once open: its text, then its [buttons] left
// to right, and "closed" when it goes; and every achievement whose progress changes (or is not 0 when first seen).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public class SocialLog : MonoBehaviour
	{
		private static readonly FieldInfo sAchievements = typeof(AchievementManager).GetField("_achievements", BindingFlags.NonPublic | BindingFlags.Instance);
		private readonly Dictionary<string, float> mProgress = new Dictionary<string, float>();
		private string mDialog = string.Empty;

		private void Awake() { DontDestroyOnLoad(gameObject); }

		private void LateUpdate()
		{
			string dialog = string.Empty;
			// ModalScreen renames its object in Start, once it is shown.
			foreach (ModalScreen screen in FindObjectsOfType(typeof(ModalScreen)))
				if (screen.name == "ModalScreen")
				{
					List<Transform> buttons = new List<Transform>();
					foreach (Transform child in screen.transform)
						if (child.GetComponent<CustomButton>() != null && child.GetComponentInChildren<TextMesh>() != null) buttons.Add(child);
					buttons.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
					dialog = screen.transform.Find("ScreenText").GetComponent<TextMesh>().text.Replace("\n", " ");
					foreach (Transform button in buttons) dialog += " | [" + button.GetComponentInChildren<TextMesh>().text + "]";
				}
			if (dialog != mDialog) Console.WriteLine("[Dialog] " + (dialog.Length > 0 ? dialog : "closed"));
			mDialog = dialog;

			var achievements = AchievementManager.Instance == null ? null : (Dictionary<string, Achievement>)sAchievements.GetValue(AchievementManager.Instance);
			if (achievements == null) return;
			foreach (Achievement achievement in achievements.Values)
			{
				float progress = achievement.GetProgress(), last;
				if (mProgress.TryGetValue(achievement.ID, out last) ? last != progress : progress != 0f)
					Console.WriteLine("[Achievement] " + achievement);
				mProgress[achievement.ID] = progress;
			}
		}
	}
}
