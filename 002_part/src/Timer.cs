using System.Globalization;
using UnityEngine;

/// <summary>
/// Pausable stopwatch in seconds, advanced by Update with the game's scaled frame time times its
/// own scale factor. startTime resumes from the current value; resetTime sets it back to 0 and
/// leaves it running or stopped.
/// </summary>
public class Timer
{
	private float mTime = 0f;
	private float mElapsed = 0f;
	private float mScaleFactor = 1f;
	private bool mRunning = false;
	private float mLastRealTime = -1f;

	public void startTime()
	{
		mRunning = true;
	}

	public void stopTime()
	{
		mRunning = false;
	}

	public void resetTime()
	{
		mTime = 0f;
		mElapsed = 0f;
	}

	public void Update()
	{
		Advance(Time.deltaTime);
	}

	/// <summary>
	/// Advances by real time since the last ForceUpdate, so it keeps running while the game time
	/// is frozen (time scale 0), as in the level editor forms.
	/// </summary>
	public void ForceUpdate()
	{
		float now = Time.realtimeSinceStartup;
		Advance(mLastRealTime < 0f ? 0f : now - mLastRealTime);
		mLastRealTime = now;
	}

	private void Advance(float delta)
	{
		mElapsed = mRunning ? delta * mScaleFactor : 0f;
		mTime += mElapsed;
	}

	public float getTime()
	{
		return mTime;
	}

	/// <summary>
	/// Time added by the last update, 0 while stopped.
	/// </summary>
	public float getElapsed()
	{
		return mElapsed;
	}

	/// <summary>
	/// Sets the time without changing the running state.
	/// </summary>
	public void forceTime(float time)
	{
		mTime = time;
	}

	public bool IsTimerRunning()
	{
		return mRunning;
	}

	/// <summary>
	/// Multiplies the speed of later updates, e.g. 2 makes the timer run twice as fast.
	/// </summary>
	public void ChangeScaleFactor(float factor)
	{
		mScaleFactor = factor;
	}

	/// <summary>
	/// "time;running;scale" with the invariant culture; holds none of the separators of the saves
	/// that embed it (':', '=', '@', '$', '^', '|').
	/// </summary>
	public string Serialize()
	{
		return mTime.ToString("R", CultureInfo.InvariantCulture) + ";" + mRunning.ToString() + ";" + mScaleFactor.ToString("R", CultureInfo.InvariantCulture);
	}

	public void Deserialize(string s)
	{
		string[] parts = s.Split(';');
		mTime = float.Parse(parts[0], CultureInfo.InvariantCulture);
		mRunning = bool.Parse(parts[1]);
		mScaleFactor = float.Parse(parts[2], CultureInfo.InvariantCulture);
		mElapsed = 0f;
	}
}
