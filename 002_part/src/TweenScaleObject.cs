using UnityEngine;

/// <summary>
/// Local scale of the tween's object, tweened to tweenValue.
/// </summary>
public class TweenScaleObject : BaseTweenObject
{
	public Vector3 tweenValue;
	private Vector3 mStartValue;

	protected override void ReadStartValue(UnityTween owner)
	{
		mStartValue = owner.transform.localScale;
	}

	protected override void Apply(UnityTween owner, float progress)
	{
		owner.transform.localScale = mStartValue + (tweenValue - mStartValue) * progress;
	}
}
