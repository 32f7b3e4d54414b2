/*
 * Keeps its object across scene loads and initialises the audio manager on wake.
 */
using UnityEngine;

public class PermanentObject : MonoBehaviour
{
	public PermanentObject(){}
	
	void Awake()
    {
        DontDestroyOnLoad(gameObject);
		AudioManager.Init();
    }
}
