// Host side: nothing is drawn or heard, so this prints the pause as it changes: the level time it stopped at, the time
// scale, the music and the pausable sounds, and the pause menu's buttons (left column, then right) with their actions.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public class PauseLog : MonoBehaviour
	{
		private string mLast;

		private void LateUpdate()
		{
			int sounds = 0;
			if (AudioManager.PausableSoundOwner != null)
				foreach (AudioSource source in AudioManager.PausableSoundOwner.GetComponents<AudioSource>())
					if (source.isPlaying) sounds++;
			string music = AudioManager.current_BGM == null ? "none" : AudioManager.jukebox[AudioManager.current_BGM].audio.isPlaying ? "playing" : "stopped";
			List<Button> buttons = new List<Button>();
			foreach (Button button in FindObjectsOfType(typeof(Button)))
				if (PauseManager.IsPauseMenuContains(button.gameObject) && button.enabled) buttons.Add(button);
			buttons.Sort((a, b) => a.ScreenPosition.x != b.ScreenPosition.x ? a.ScreenPosition.x.CompareTo(b.ScreenPosition.x) : a.ScreenPosition.y.CompareTo(b.ScreenPosition.y));
			bool paused = PauseManager.Instance().IsPauseActivated();
			string text = (paused ? "on at " + (int)ResourceManager.Instance().GetElapsedTime() + " s of level time" : "off") + ": time scale " + Time.timeScale + ", music " + music + ", sounds playing " + sounds
				+ (buttons.Count == 0 ? "" : ", menu: " + string.Join(", ", buttons.ConvertAll(b => b.textLabel.Text + " (" + b.mAssociatedAction + ")")));
			if (text != mLast)
				Console.WriteLine("[Pause] " + text);
			mLast = text;
		}
	}
}
