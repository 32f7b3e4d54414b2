/*
 * Fades a text label in: Init makes it fully transparent, then each frame sets its alpha by an
 * exponential ease-in over ApparitionDuration seconds since Start.
 */
using UnityEngine;

public class FadeInTextLabel : TextLabel
{
	private float mStartedTime;

	public float ApparitionDuration = 2f;

	private void Start()
	{
		mStartedTime = Time.time;
	}

	protected override void Init()
	{
		color = new Color(color.r, color.g, color.b, 0f);
		base.Init();
	}

	private void Update()
	{
		float a = Equations.ChangeFloat(Time.time - mStartedTime, 0f, 1f, ApparitionDuration, Ease.EaseInExpo);
		Color = new Color(color.r, color.g, color.b, a);
	}
}
