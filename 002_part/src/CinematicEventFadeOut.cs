/*
 * Fade event that starts the mask at 1 and lowers it by one minus elapsed time over FadeDuration.
 * It forces the mask to 0 at its end bound.
 */
using UnityEngine;

public class CinematicEventFadeOut : CinematicEvent
{
	public float FadeDuration;
	private float timer;

	public CinematicEventFadeOut( CinematicLoader Owner )  : base( Owner )
	{
	}

	protected override void TriggerBeginBoundOnEvent()
	{
		mIsActive = true;
		mOwner.SetFadeMask( 1 );
	}

	protected override void TriggerEndBoundOnEvent()
	{
		mIsActive = false;
		mOwner.SetFadeMask( 0 );
	}

	public override void UpdateEvent(float Dt)
	{
		if (mIsActive)
		{
			timer += Dt;
			
			if (timer < FadeDuration)
			{
				mOwner.SetFadeMask(1 - Mathf.Clamp01(timer/FadeDuration));
			}
			else
			{
				// Deactivating once FadeDuration has elapsed lets the loader drop this event from
				// its active list.
				mIsActive = false;
			}
		}
	}
}
