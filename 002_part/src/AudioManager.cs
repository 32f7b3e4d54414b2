/*
 * Static audio hub: it keeps sound and music volume as steps from 0 to 10, saved through
 * SaveGameGlobals, plays sound effects as AudioSource components added to one of two persistent
 * owner objects, and runs background music through a jukebox of named GameObjects, each carrying
 * an AudioSource and a Music component. Init must run before any play call, since it creates the
 * owners and loads the saved volumes, and OnLevelWasLoaded replaces both owners after each scene
 * load. Sound volume reaches the game through AudioListener.volume, while music volume is written
 * directly onto the current track, whose Music component ignores listener volume. AudioPause, on
 * the pausable owner, stops and restarts that owner's sources on menu pause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class AudioManager
{
	private static GameObject soundOwner;
	private static GameObject pausableSoundOwner;
	/// <summary>
	/// The setter is empty, so assignments compile but change nothing.
	/// </summary>
	public static GameObject PausableSoundOwner { get { return pausableSoundOwner; } private set { } }
	/// <summary>
	/// Assigned only when VersionTag is "AUDIO"; while set, one-shot effects are taken from it
	/// instead of AssetLoader, and a name it cannot supply is skipped with no warning.
	/// </summary>
	private static AudioExternalLoader mExternalLoader = null;
	public static void Init()
	{
		if (ConfigSwitcher.VersionTag == "AUDIO") {
			GameObject externaLoader = GameObject.Find("AudioExternalLoader");
			mExternalLoader = externaLoader.GetComponent<AudioExternalLoader>();
		}

		// The saved steps are read before SoundDirty, which writes the sound step back and applies
		// it to the listener.
		mMusicVolume = SaveGameGlobals.Instance.MusicVolume;
		mSoundVolume = SaveGameGlobals.Instance.SoundVolume;
		SoundDirty();
		
		// Both owners carry AudioSourceFadeOutAndDestroy so FadeOutAndDestroySFX can find it next
		// to any source they hold; only the pausable owner gets AudioPause.
		soundOwner = new GameObject("Sound Owner", typeof(DontDestroyOnLoadBehavior), typeof(AudioSourceFadeOutAndDestroy));
		pausableSoundOwner = new GameObject("Pausable Sound Owner", typeof(DontDestroyOnLoadBehavior), typeof(AudioSourceFadeOutAndDestroy), typeof(AudioPause));
	}
	
	/*
	 * Music Engine
	 */
	
	public static Dictionary<string, GameObject> jukebox = new Dictionary<string, GameObject>();
	/// <summary>
	/// Key of the playing track in jukebox, or null; every music method indexes jukebox with it, so
	/// a non-null value must be a key.
	/// </summary>
	public static string current_BGM { get; private set; }
	
	private static GameObject listener = null;
	/// <summary>
	/// Multiplies only the listener volume, so it scales sound effects but not music, whose source
	/// ignores listener volume.
	/// </summary>
	private static float mVolumeMultiplier = 1.0f;
	/// <summary>
	/// Volume steps run from 0 to 10 and the float properties divide by 10, so step 7 gives 0.7.
	/// </summary>
	private static int mSoundVolume = 10;
	private static int mMusicVolume = 10;
	
	
	public static float MusicVolume { get { return mMusicVolume / 10.0f; } }
	public static float VolumeMultiplier
	{
		get { return mVolumeMultiplier; }
		set {
			mVolumeMultiplier = value;
			SoundDirty();
		}
	}
	
	public static float SoundVolume { get { return mSoundVolume / 10.0f; } }
	
	public static int GetSoundVolume()
	{
		return mSoundVolume;
	}
	
	public static void IncreaseSoundVolume()
	{
		// Clamped at 10, so extra presses change nothing but still save and reapply.
		mSoundVolume = mSoundVolume == 10 ? 10 : mSoundVolume + 1;
		SoundDirty();
	}
	
	public static void DecreaseSoundVolume()
	{
		mSoundVolume = mSoundVolume == 0 ? 0 : mSoundVolume - 1;
		SoundDirty();
	}
	
	private static void SoundDirty()
	{
		SaveGameGlobals.Instance.SoundVolume = mSoundVolume;
		// For example, sound step 5 with multiplier 0.5 gives a listener volume of 0.25.
		AudioListener.volume = SoundVolume*VolumeMultiplier;
	}
	
	public static int GetMusicVolume()
	{
		return mMusicVolume;
	}
	
	public static void IncreaseMusicVolume()
	{
		mMusicVolume = mMusicVolume == 10 ? 10 : mMusicVolume + 1;
		MusicDirty();
	}
	
	public static void DecreaseMusicVolume()
	{
		mMusicVolume = mMusicVolume == 0 ? 0 : mMusicVolume - 1;
		MusicDirty();
	}
	
	public static void MuteMusic()
	{
		mMusicVolume = 0;
		MusicDirty();
	}
	
	/// <summary>
	/// Updates both Music.volume, which later fades start from, and the source volume. A stopped
	/// track is restarted unless the device media player is playing music, so raising music from 0
	/// starts a track that PlayBGM left silent.
	/// </summary>
	private static void MusicDirty()
	{
		SaveGameGlobals.Instance.MusicVolume = mMusicVolume;
		if(current_BGM != null)
		{
			jukebox[current_BGM].GetComponent<Music>().volume = MusicVolume;
			jukebox[current_BGM].audio.volume = MusicVolume;
			if(!jukebox[current_BGM].audio.isPlaying && !MediaPlayerBinding.IsMusicPlaying())
				jukebox[current_BGM].audio.Play();
		}
	}
	
	public static void PlayOneShotSFX(string name)
	{
		PlayOneShotSFX(name, true);
	}
	
	/// <summary>
	/// affectedByPause picks the pausable owner, whose sources AudioPause stops during a menu
	/// pause.
	/// </summary>
	public static void PlayOneShotSFX(string name, bool affectedByPause)
	{
		if(ConfigSwitcher.IsSoundsDisabled)
			return;

		AudioClip clip = null;
		
		if(mExternalLoader != null) {
			clip = mExternalLoader.GetAudioClip(name);
			if (clip == null)
				return;
		} else {
			clip = AssetLoader.Load<AudioClip>("Audio/" + name);
		}

		AudioSource source;
		if(affectedByPause)
			source = pausableSoundOwner.AddComponent<AudioSource>();
		else
			source = soundOwner.AddComponent<AudioSource>();
		
		if(clip != null)
		{
			source.PlayOneShot(clip);
			// Each call adds its own AudioSource, and the delayed Destroy removes it once the
			// clip's length has passed.
			GameObject.Destroy(source, clip.length);
		}
		else
			Debug.LogWarning("Can't play sound named : " + name);
	}
	
	public static AudioSource PlayLoopingSFX(string name)
	{
		return PlaySFXWithHandle(name, true, true);
	}
	
	public static AudioSource PlayNotLoopingSFX(string name)
	{
		return PlaySFXWithHandle(name, true, false);
	}
	
	/// <summary>
	/// The returned source is the handle for StopSFX or FadeOutAndDestroySFX. This path ignores the
	/// external loader and always loads from "Audio/", and it returns null while sounds are
	/// disabled.
	/// </summary>
	public static AudioSource PlaySFXWithHandle(string name, bool affectedByPause, bool Loop)
	{
		if(ConfigSwitcher.IsSoundsDisabled)
			return null;
		
		AudioSource source;
		if(affectedByPause)
			source = pausableSoundOwner.AddComponent<AudioSource>();
		else
			source = soundOwner.AddComponent<AudioSource>();
		
		source.clip = AssetLoader.Load<AudioClip>("Audio/" + name);
		source.playOnAwake = false;
		source.loop = Loop;
		source.volume = 1.0f;
		source.Play();
		return source;
	}
	
	public static void StopSFX(AudioSource audiosource)
	{
		if(ConfigSwitcher.IsSoundsDisabled)
			return;
			
		if(audiosource != null)
			GameObject.Destroy(audiosource);
	}
	
	public static void FadeOutAndDestroySFX(AudioSource audiosource, float duration)
	{
		if(ConfigSwitcher.IsSoundsDisabled)
			return;
			
		// The lookup finds the fader on the owner object that holds the source, because
		// AddComponent placed the source there.
		if(audiosource != null)
			audiosource.gameObject.GetComponent<AudioSourceFadeOutAndDestroy>().Fade(audiosource, duration);
	}
	
	/// <summary>
	/// Asking for the current track returns true without restarting it. Otherwise the old track
	/// stops, a missing name is preloaded as looping, non-disposable music, and playback starts
	/// only when the music step is above 0. current_BGM is still set while muted, so MusicDirty can
	/// start the track later.
	/// </summary>
	public static bool PlayBGM(string name)
	{		
		if(ConfigSwitcher.IsSoundsDisabled)
			return false;
		
		if(name == current_BGM)
			return true;
		
		if(current_BGM != null)
			StopBGM();

		if (!jukebox.ContainsKey(name)) {
			Preload(name, true, true, true);
		}

		jukebox[name].audio.volume = MusicVolume;
		jukebox[name].GetComponent<Music>().volume = MusicVolume;

		if (mMusicVolume > 0)
			jukebox[name].GetComponent<Music>().Play(MusicVolume);

		current_BGM = name;
		return true;
	}
	
	public static void StopBGM()
	{
		if(ConfigSwitcher.IsSoundsDisabled)
			return;
		
		if(current_BGM != null)
			jukebox[current_BGM].GetComponent<Music>().Stop();
		current_BGM = null;
	}
	
	
	public static void FadeOutAndDestroyBGM(float duration)
	{
		if(ConfigSwitcher.IsSoundsDisabled)
			return;
	
		// Music.FadeOut with true lets the fader destroy the whole object, so the entry is removed
		// now, and a later PlayBGM of the same name preloads a fresh object.
		if(current_BGM != null && jukebox[current_BGM] != null) {
			jukebox[current_BGM].GetComponent<Music>().volume = MusicVolume;
			jukebox[current_BGM].GetComponent<Music>().FadeOut(true, duration);
			jukebox.Remove(current_BGM);
		}
		current_BGM = null;
	}
	
	public static void FadeOutBGM(float duration)
	{
		if(ConfigSwitcher.IsSoundsDisabled)
			return;
	
		// The object stays in jukebox for reuse; current_BGM is cleared at once, so the track
		// counts as stopped while it is still fading.
		if(current_BGM != null) {
			jukebox[current_BGM].GetComponent<Music>().volume = MusicVolume;
			jukebox[current_BGM].GetComponent<Music>().FadeOut(false, duration);
		}
		current_BGM = null;
	}
	
	public static void FadeBGM(float duration, float target)
	{
		// Nothing is faded while music is at step 0.
		if(ConfigSwitcher.IsSoundsDisabled || MusicVolume == 0)
			return;

		if(current_BGM != null) {
			// Music.volume is refreshed first because Fade uses it as the starting volume.
			jukebox[current_BGM].GetComponent<Music>().volume = MusicVolume;
			jukebox[current_BGM].GetComponent<Music>().Fade(false, duration, target);
		}
	}

	public static void FadeInBGM(float targetvol, float duration)
	{
		if(ConfigSwitcher.IsSoundsDisabled)
			return;
		
		if(current_BGM != null) {
			jukebox[current_BGM].GetComponent<Music>().FadeIn(targetvol, duration);
		}
	}
	
	/// <summary>
	/// Parents the object under "Audio", which survives scene loads, or "AudioDisposable", which is
	/// created fresh and is not marked to persist. The object is then moved to the "AudioListener"
	/// object's position, which is looked up once and cached.
	/// </summary>
	private static void AddClipToParent(GameObject obj, bool nonDisposable)
	{
		string parentName = nonDisposable ? "Audio" : "AudioDisposable";
		GameObject parent = GameObject.Find(parentName);
		if (parent == null)
		{
			parent = new GameObject();
			if (nonDisposable)
				GameObject.DontDestroyOnLoad(parent);
			parent.name = parentName;
		}
		obj.transform.parent = parent.transform;
		if (listener == null)
			listener = GameObject.Find("AudioListener");
		obj.transform.position = listener.transform.position;
	}
	
	public static void Preload(string name, bool loop, bool nonDisposable, bool music)
	{
		AudioClip clip = AssetLoader.Load<AudioClip>("Audio/" + name);
		Preload(clip, name, loop, nonDisposable, music);
	}

	/// <summary>
	/// A missing clip is only logged: the object is still built and, for music, added to jukebox.
	/// Dictionary.Add throws on a repeated name, so PlayBGM preloads only names it does not hold
	/// yet.
	/// </summary>
	public static void Preload(AudioClip clip, string name, bool loop, bool nonDisposable, bool music)
	{
		GameObject go = new GameObject();
		go.AddComponent<AudioSource>();
		
		if(clip)
		{
			go.audio.clip = clip;
		}
		else
		{
			Debug.LogError("Sound: " + name + " Does not exist in Resources/Audio");		
		}
		
		if(music)
		{
			go.AddComponent<Music>();
		}

		go.name = name;
		go.audio.playOnAwake = false;
		go.audio.loop = loop;

		AddClipToParent(go, nonDisposable);
		
		if(music)
		{
			jukebox.Add(name, go);
		}
		
	}
	
	/// <summary>
	/// Playback position stored by PauseBGM and restored by ResumeBGM.
	/// </summary>
	public static float current_BGMTimePaused = 0;
	public static void PauseBGM()
	{
		if(ConfigSwitcher.IsSoundsDisabled)
			return;
		
		if(current_BGM == null)
			return;
		
		current_BGMTimePaused = jukebox[current_BGM].audio.time;
		// Stop resets the position, which is why the time is saved first.
		jukebox[current_BGM].audio.Stop();
	}

	public static void ResumeBGM()
	{
		if(ConfigSwitcher.IsSoundsDisabled)
			return;
		
		if(current_BGM == null)
			return;
		
		if(!MediaPlayerBinding.IsMusicPlaying() && !jukebox[current_BGM].audio.isPlaying)
		{
			jukebox[current_BGM].audio.Play();
			// The time is set after Play so playback resumes from the saved position instead of
			// the start.
			jukebox[current_BGM].audio.time = current_BGMTimePaused;
		}
	}

	// Used to say : "oh, one of the sound owners is lost, we need to create a new one"
	// However since Unity 3.5.x, destroying a game object does not free it immediately
	// So if we tried to play a sound in the next frame, it would fail because the Game Object was not lost yet
	public static void OnLevelWasLoaded(int level)
	{
		// Sounds still attached to the old owners are discarded with them; the replacements are
		// created in the same call.
		GameObject.Destroy(soundOwner);
		GameObject.Destroy(pausableSoundOwner);
		soundOwner = new GameObject("Sound Owner", typeof(DontDestroyOnLoadBehavior), typeof(AudioSourceFadeOutAndDestroy));
		pausableSoundOwner = new GameObject("Pausable Sound Owner", typeof(DontDestroyOnLoadBehavior), typeof(AudioSourceFadeOutAndDestroy), typeof(AudioPause));
		
		if(ConfigSwitcher.IsSoundsDisabled)
			return;
	}
}
public class AudioPause : MonoBehaviour
{
	bool menuPaused;
	bool appPaused;
	
	public void OnMenuPause( bool pause )
	{
		menuPaused = pause;
		DoPause();
	}
	
	// Pause all attached audio sources if any forms of pause is in effect
	private void DoPause()
	{
		// Stop, not Pause, is used, so resumed sources start again from the beginning; only
		// enabled sources are restarted.
		AudioSource[] ass = GetComponents<AudioSource>();
		if ( menuPaused )
		{
			foreach ( AudioSource audioSource in ass )
			{
				audioSource.Stop();
			}
		}
		else
		{
			foreach ( AudioSource audioSource in ass )
			{
				if ( audioSource.enabled )
					audioSource.Play();
			}
		}
	}
}
