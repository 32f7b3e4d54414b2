using UnityEngine;

/// <summary>
/// Euler angles of the tween's object, tweened to tweenValue.
/// </summary>
public class TweenRotationObject : BaseTweenObject
{
	public Vector3 tweenValue;
	private Vector3 mStartValue;

	protected override void ReadStartValue(UnityTween owner)
	{
		mStartValue = owner.transform.eulerAngles;
	}

	protected override void Apply(UnityTween owner, float progress)
	{
		owner.transform.eulerAngles = mStartValue + (tweenValue - mStartValue) * progress;
	}
}
