/*
 * Wraps a jukebox track's AudioSource: listener volume is ignored so only the music volume
 * applies, and a stored volume serves as the starting point of fades. Each fade is handed to a
 * newly added AudioSourceFader.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(AudioSource))]
public class Music : MonoBehaviour
{
	bool isPlaying;
	float time;
	/// <summary>
	/// Starting volume for FadeOut and Fade; AudioManager refreshes it before fading.
	/// </summary>
	public float volume = 1.0f;


	public void Awake()
	{
		audio.ignoreListenerVolume = true;
	}
	
	void OnApplicationFocus(bool focus)
	{
		OnApplicationPause(!focus);
	}
	
	void OnApplicationPause(bool pause)
	{
	}
	
	IEnumerator restoreVolume()
	{
		yield return new WaitForSeconds(0.75f);
		audio.volume = 0;
		gameObject.AddComponent<AudioSourceFader>().InitFade(0, volume, 0.5f, false);
	}
	
	public void Play(float musicVolume)
	{
		volume = musicVolume;
		isPlaying = true;
		audio.volume = musicVolume;
		// Playback is skipped while the device media player has music playing, though isPlaying is
		// still set.
		if(!MediaPlayerBinding.IsMusicPlaying())
			audio.Play();
	}
	
	public void Stop()
	{
		isPlaying = false;
		audio.Stop();
	}
	
	public void FadeOut(bool unloadWhenDone, float duration)
	{
		// Each call adds another fader; with unloadWhenDone the whole track object is destroyed
		// when it reaches 0.
		gameObject.AddComponent<AudioSourceFader>().InitFade(volume, 0, duration, unloadWhenDone);
	}
	
	public void Fade(bool unloadWhenDone, float duration, float target)
	{
		gameObject.AddComponent<AudioSourceFader>().InitFade(volume, target, duration, unloadWhenDone);
	}

	public void FadeIn(float targetvol, float duration)
	{
		// Starts from silence whatever the current volume is.
		audio.volume = 0;
		gameObject.AddComponent<AudioSourceFader>().InitFade(0, targetvol, duration, false);
	}
}
