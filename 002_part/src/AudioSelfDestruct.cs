/*
 * Two components that remove audio on a timer: the first destroys its own object, kept across
 * scenes, once its clip's length has elapsed. The second drains the volume of registered sources
 * on its object linearly to silence, then destroys each one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof(AudioSource))]
public class AudioSelfDestruct : MonoBehaviour {
	float length;
	void Start()
	{
		// The length is read at Start, so the required AudioSource must already have a clip.
		length = audio.clip.length;
		DontDestroyOnLoad(this);
		StartCoroutine(selfDestruct());
	}
	IEnumerator selfDestruct()
	{
		yield return new WaitForSeconds(length);
		Destroy(gameObject);
	}
}
public class AudioSourceFadeOutAndDestroy : MonoBehaviour {
	Timer time = new Timer();
	Dictionary<AudioSource, float> fade = new Dictionary<AudioSource, float>();
	
	public void Fade(AudioSource src, float duration)
	{
		if (src.volume <= float.Epsilon || duration <= float.Epsilon)
		{
			fade.Remove(src);
			Destroy(src);
		}
		else
		{
			// The rate is chosen so the source reaches silence in duration seconds; volume 0.8
			// over 2 s drains 0.4 per second. Calling again for the same source replaces its rate.
			fade[src] = src.volume / duration;
		}
	}
	
	void Start()
	{
		time.resetTime();
		time.startTime();
	}
	
	void Update()
	{
		time.Update();
		float deltaTime = time.getElapsed();
		
		// Finished sources are collected first because the dictionary cannot be changed while it
		// is being enumerated.
		IList<AudioSource> toRemove = new List<AudioSource>();

		foreach (KeyValuePair<AudioSource, float> src in fade)
		{
			src.Key.volume -= deltaTime * src.Value;

			if (src.Key.volume <= float.Epsilon)
			{
				toRemove.Add(src.Key);
			}
		}
		
		foreach (AudioSource src in toRemove)
		{
			fade.Remove(src);
			Destroy(src);
		}
	}
}
