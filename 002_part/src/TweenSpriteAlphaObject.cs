using UnityEngine;

/// <summary>
/// Alpha of a sprite's colour, tweened to tweenValue. The sprite need not be on the tween's
/// object, so one tween can fade several sprites.
/// </summary>
public class TweenSpriteAlphaObject : BaseTweenObject
{
	public Sprite sprite;
	public float tweenValue;
	private float mStartValue;

	public TweenSpriteAlphaObject()
	{
	}

	public TweenSpriteAlphaObject(Sprite sprite)
	{
		this.sprite = sprite;
	}

	public float startValue
	{
		set
		{
			mStartValue = value;
			mStartValueSet = true;
		}
	}

	protected override void ReadStartValue(UnityTween owner)
	{
		mStartValue = sprite.color.a;
	}

	protected override void Apply(UnityTween owner, float progress)
	{
		Color c = sprite.color;
		sprite.SetColor(new Color(c.r, c.g, c.b, mStartValue + (tweenValue - mStartValue) * progress));
	}
}
