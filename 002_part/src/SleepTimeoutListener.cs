using UnityEngine;

/// <summary>
/// Made when a cinematic (which keeps the screen awake) ends: the screen stays awake through the
/// load that follows, then gets the system's sleep setting back.
/// </summary>
public class SleepTimeoutListener : MonoBehaviour
{
	public static void Instantiate()
	{
		new GameObject("SleepTimeoutListener").AddComponent<SleepTimeoutListener>();
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private void OnLevelWasLoaded(int level)
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		Destroy(gameObject);
	}
}
