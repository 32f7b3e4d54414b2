using UnityEngine;

/// <summary>
/// One step of a UnityTween: delay seconds after the tween's Start it moves a value from its start
/// to tweenValue over totalTime seconds along ease. The start is read when the step begins unless
/// the caller set startValue, so the steps of one array chain from each other.
/// </summary>
public abstract class BaseTweenObject
{
	public delegate void TweenCompleteDelegate();
	public delegate void TweenUpdateDelegate();

	public float delay;
	public float totalTime;
	public Ease ease = Ease.Linear;
	public TweenCompleteDelegate tweenCompleteDelegate;
	public TweenUpdateDelegate tweenUpdateDelegate;

	protected bool mStartValueSet = false;
	private bool mStarted = false;
	private bool mCompleted = false;

	public void SetTweenCompleteDelegate(TweenCompleteDelegate del)
	{
		tweenCompleteDelegate = del;
	}

	internal void Rewind()
	{
		mStarted = false;
		mCompleted = false;
	}

	/// <summary>
	/// Applies the value for the tween's time; true once the step has ended. The last call sets
	/// tweenValue exactly, then the complete delegate runs.
	/// </summary>
	internal bool Step(UnityTween owner, float time)
	{
		if (mCompleted)
			return true;
		if (time < delay)
			return false;
		if (!mStarted)
		{
			mStarted = true;
			if (!mStartValueSet)
				ReadStartValue(owner);
		}
		float elapsed = time - delay;
		mCompleted = elapsed >= totalTime;
		Apply(owner, mCompleted ? 1f : Equations.ChangeFloat(elapsed, 0f, 1f, totalTime, ease));
		if (tweenUpdateDelegate != null)
			tweenUpdateDelegate();
		if (mCompleted && tweenCompleteDelegate != null)
			tweenCompleteDelegate();
		return mCompleted;
	}

	protected abstract void ReadStartValue(UnityTween owner);

	/// <summary>
	/// progress is the eased fraction from start (0) to tweenValue (1); it may overshoot.
	/// </summary>
	protected abstract void Apply(UnityTween owner, float progress);
}
