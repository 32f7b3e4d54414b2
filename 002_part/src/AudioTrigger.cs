/*
 * Exposes a public method that plays the named sound once through AudioManager.
 */
using UnityEngine;

public class AudioTrigger : MonoBehaviour 
{
    public void PlaySound(string soundName)
    {
        AudioManager.PlayOneShotSFX(soundName);
    }
}
