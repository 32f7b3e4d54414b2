/*
 * Sets AudioManager.VolumeMultiplier to zero while this component runs and back to 1 when it is
 * disabled, except during application quit.
 */
using UnityEngine;

public class LevelLoaderTween : MonoBehaviour {

    private bool quitting = false;

	void Start () 
    {
        AudioManager.VolumeMultiplier = 0f;
	}
	
	void OnDisable()
    {
        if (!quitting)
        {
            AudioManager.VolumeMultiplier = 1f;
        }
	}

	void OnApplicationQuit () 
	{
        // Set on quit so the disable that follows shutdown leaves the volume alone.
        quitting = true;
	}
}
