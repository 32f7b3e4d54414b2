/*
 * Fade event that starts the mask at 0 and raises it by elapsed time over FadeDuration. It forces
 * the mask to 1 at its end bound.
 */
using UnityEngine;

public class CinematicEventFadeIn : CinematicEvent
{
	public float FadeDuration;
	private float timer;

	public CinematicEventFadeIn( CinematicLoader Owner )  : base( Owner )
	{
	}

	protected override void TriggerBeginBoundOnEvent()
	{
		mIsActive = true;
		mOwner.SetFadeMask( 0 );
	}

	protected override void TriggerEndBoundOnEvent()
	{
		mIsActive = false;
		mOwner.SetFadeMask( 1 );
	}

	public override void UpdateEvent(float Dt)
	{
		if (mIsActive)
		{
			timer += Dt;
			
			if (timer < FadeDuration)
			{
				mOwner.SetFadeMask(Mathf.Clamp01(timer/FadeDuration));
			}
		}
	}
}
