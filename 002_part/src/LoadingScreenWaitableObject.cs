using UnityEngine;

/// <summary>
/// Something the loading screen waits on, with a progress of 0 to 100. A loader (AdditiveLoader)
/// reports through SetProgress and SetDoneLoaded. With a Duration, as on the "LoadingTimer" of the
/// loading scene, it counts that many real seconds by itself, so a tip stays up that long.
/// </summary>
public class LoadingScreenWaitableObject : MonoBehaviour
{
	public float Duration = 0f;

	private float mProgress = 0f;
	private bool mIsDoneLoading = false;
	private float mStartTime;

	private void Start()
	{
		// Real time, as the time scale may still be 0 from a paused level.
		mStartTime = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		if (Duration > 0f && !mIsDoneLoading)
		{
			SetProgress((Time.realtimeSinceStartup - mStartTime) * 100f / Duration);
			if (mProgress >= 100f)
			{
				SetDoneLoaded(true);
			}
		}
	}

	public void SetProgress(float progress)
	{
		mProgress = Mathf.Clamp(progress, 0f, 100f);
	}

	public void SetDoneLoaded(bool done)
	{
		mIsDoneLoading = done;
		if (done)
		{
			mProgress = 100f;
		}
	}

	public bool IsDoneLoading()
	{
		return mIsDoneLoading;
	}

	public float GetProgress()
	{
		return mProgress;
	}
}
