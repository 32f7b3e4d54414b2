using UnityEngine;

/// <summary>
/// Alpha of the material colour of the tween object's renderer (text meshes), tweened to
/// tweenValue.
/// </summary>
public class TweenAlphaObject : BaseTweenObject
{
	public float tweenValue;
	private float mStartValue;

	protected override void ReadStartValue(UnityTween owner)
	{
		mStartValue = owner.renderer.material.color.a;
	}

	protected override void Apply(UnityTween owner, float progress)
	{
		Color c = owner.renderer.material.color;
		owner.renderer.material.color = new Color(c.r, c.g, c.b, mStartValue + (tweenValue - mStartValue) * progress);
	}
}
