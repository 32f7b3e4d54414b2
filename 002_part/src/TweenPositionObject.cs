using UnityEngine;

/// <summary>
/// World position of the tween's object, tweened to tweenValue.
/// </summary>
public class TweenPositionObject : BaseTweenObject
{
	public Vector3 tweenValue;
	private Vector3 mStartValue;

	public Vector3 startValue
	{
		set
		{
			mStartValue = value;
			mStartValueSet = true;
		}
	}

	protected override void ReadStartValue(UnityTween owner)
	{
		mStartValue = owner.transform.position;
	}

	protected override void Apply(UnityTween owner, float progress)
	{
		owner.transform.position = mStartValue + (tweenValue - mStartValue) * progress;
	}
}
