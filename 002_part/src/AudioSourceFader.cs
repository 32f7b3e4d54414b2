using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class AudioSourceFader : MonoBehaviour {
	
	Timer time = new Timer();
	float volumeVariationPerSecond;
	float targetVolume = 1.0f;
	bool isDestroyedWhenDone;
	
	/// <summary>
	/// With zero duration or equal volumes the target volume is applied at once and the fader, or the
	/// whole object, is destroyed without fading; Destroy only takes effect at frame end.
	/// </summary>
	public void InitFade(float fromVolume, float targetVolume, float duration, bool destroyWhenDone)
	{
		isDestroyedWhenDone = destroyWhenDone;
		
		if (duration <= float.Epsilon || fromVolume == targetVolume)
		{
			if (destroyWhenDone)
				Destroy(gameObject);
			else
				Destroy(this);
			audio.volume = targetVolume;
			return;
		}

		this.targetVolume = targetVolume;
		audio.volume = fromVolume;
		// Signed rate: from 1.0 to 0.0 over 0.5 s gives -2 per second.
		volumeVariationPerSecond = (targetVolume - fromVolume) / duration;
	}
	
	public void InitFade(float targetVolume, float duration, bool destroyWhenDone)
	{
		InitFade(audio.volume, targetVolume, duration, destroyWhenDone);
	}
	
	void Start()
	{
		time.resetTime();
		time.startTime();
	}

	void Update () {

		time.Update();
		float deltaTime = time.getElapsed();
		audio.volume += deltaTime * volumeVariationPerSecond;

		// The sign of the rate picks the stop test, and the volume is snapped so overshoot never
		// leaves it past the target.
		if((audio.volume >= targetVolume) && (volumeVariationPerSecond > 0))
		{
			audio.volume = targetVolume;
			if (isDestroyedWhenDone)
				Destroy(gameObject);
			else
				Destroy(this);
		}
		else if((audio.volume <= targetVolume) && (volumeVariationPerSecond < 0))
		{
			audio.volume = targetVolume;
			if (isDestroyedWhenDone)
				Destroy(gameObject);
			else
				Destroy(this);
		}
	}
}
