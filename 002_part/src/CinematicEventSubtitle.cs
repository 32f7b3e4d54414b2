/*
 * Subtitle event whose begin shows Content through the loader. Its end hides that content and
 * stops an assigned voice-over source.
 */
using UnityEngine;

public class CinematicEventSubtitle : CinematicEvent
{
	public AudioSource VoiceOverAudioSource;
	public string Content = string.Empty;


	public CinematicEventSubtitle( CinematicLoader Owner ) :
		base( Owner )
	{
		
	}

	public override void Createbounds( float BeginTime, float EndTime, out CinematicEventBound BeginBound, out CinematicEventBound EndBound )
	{
		BeginBound = new CinematicEventBound( this, BoundType.Begin, BoundPriority.GenericBegin, BeginTime );
		// Flagging the begin makes it a stop for the loader's skip-to-next-text search.
		BeginBound.IsSkipToBound = true;
		EndBound = new CinematicEventBound( this, BoundType.End, BoundPriority.GenericEnd, EndTime );
	}

	protected override void TriggerBeginBoundOnEvent()
	{
		// With empty Content the event stays inactive, so the loader drops it after its next
		// update.
		if( Content.Length > 0 )
		{
			mIsActive = true;
			mOwner.DisplaySubtitle( Content );
		}
	}

	protected override void TriggerEndBoundOnEvent()
	{
		mIsActive = false;
		if( Content.Length > 0 )
		{
			mOwner.HideSubtitle( Content );
		}
		if( VoiceOverAudioSource != null )
		{
			AudioManager.StopSFX( VoiceOverAudioSource );
		}
	}
}
