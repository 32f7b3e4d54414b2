/*
 * Transition around a whole cinematic. The begin bound starts the music and fades the mask from 1
 * down to 0 over three seconds. The end bound fades the music out and ramps the mask from 0 back
 * to 1, so the closing transition finishes at the scripted end time.
 */
using UnityEngine;

public class CinematicEventWrapper : CinematicEvent
{
	public string MusicName = string.Empty;
	float mTimer;
	const float TransitionDuration = 3f;
	private bool mTransitionIn = true;

	public CinematicEventWrapper( CinematicLoader Owner ) :
		base( Owner )
	{
	}

	public override void Createbounds( float BeginTime, float EndTime, out CinematicEventBound BeginBound, out CinematicEventBound EndBound )
	{
		BeginBound = new CinematicEventBound( this, BoundType.Begin, BoundPriority.WrapperBegin, BeginTime );
		// Shifted by TransitionDuration: an end time of 60 gives a bound at 57, which leaves room
		// for the three-second closing ramp.
		EndBound = new CinematicEventBound( this, BoundType.End, BoundPriority.WrapperEnd, EndTime - TransitionDuration );
	}

	protected override void TriggerBeginBoundOnEvent()
	{
		mIsActive = true;
		mTransitionIn = false;
		mOwner.SetFadeMask( 1 );

		if (MusicName.Length > 0)
		{
			AudioManager.PlayBGM(MusicName);
			AudioManager.FadeInBGM(AudioManager.MusicVolume,TransitionDuration);
		}
	}

	protected override void TriggerEndBoundOnEvent()
	{
		mIsActive = true;
		// Resetting the timer restarts UpdateEvent's ramp; for example, 1.5 seconds in, the mask
		// is 0.5.
		mTimer = 0;
		mTransitionIn = true;
		mOwner.SetFadeMask( 0 );

		AudioManager.FadeOutAndDestroyBGM(TransitionDuration);
	}

	public override void UpdateEvent( float Dt )
	{
		if( mIsActive )
		{
			mTimer += Dt;

			if( mTimer < TransitionDuration )
			{
				if( mTransitionIn )
				{
					mOwner.SetFadeMask( Mathf.Clamp01( mTimer / TransitionDuration ) );
				}
				else
				{
					mOwner.SetFadeMask( 1 - Mathf.Clamp01( mTimer / TransitionDuration ) );
				}
			}
			else
			{
				mIsActive = false;

				if( mTransitionIn )
				{
					mOwner.SetFadeMask( 1 );
				}
				else
				{
					mOwner.SetFadeMask( 0 );
				}
			}
		}
	}
}
