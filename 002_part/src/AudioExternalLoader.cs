using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene object "AudioExternalLoader" of the "AUDIO" version: sound effects come from
/// "Audio/name.ogg" in the external data instead of Resources. The first request for a clip starts
/// its load and gets null (that effect is skipped); later requests get the clip once it is loaded.
/// </summary>
public class AudioExternalLoader : MonoBehaviour
{
	private Dictionary<string, WWW> mLoads = new Dictionary<string, WWW>();
	private Dictionary<string, AudioClip> mClips = new Dictionary<string, AudioClip>();

	public AudioClip GetAudioClip(string name)
	{
		AudioClip clip;
		if (mClips.TryGetValue(name, out clip))
		{
			return clip;
		}
		WWW www;
		if (!mLoads.TryGetValue(name, out www))
		{
			mLoads[name] = ExternalData.LoadAsyncWWW("Audio/" + name + ".ogg");
			return null;
		}
		if (!www.isDone)
		{
			return null;
		}
		mLoads.Remove(name);
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning("Can't load sound " + name + ": " + www.error);
			mClips[name] = null;
			return null;
		}
		clip = www.GetAudioClip(false);
		// Sounds are found again by name (e.g. stoppersistentsound).
		clip.name = name;
		mClips[name] = clip;
		return clip;
	}
}
