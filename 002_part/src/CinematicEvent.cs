/*
 * Base for timed cinematic events. Createbounds turns a begin and end time into two
 * CinematicEventBound objects. When the loader fires a bound, TriggerEvent passes its type to the
 * begin or end hook. Subclasses override those hooks and UpdateEvent, and set mIsActive to tell
 * the loader whether to keep updating them.
 */
using UnityEngine;

public abstract class CinematicEvent
{
	protected bool mIsActive;
	protected CinematicLoader mOwner;

	public CinematicEvent( CinematicLoader Owner )
	{
		mOwner = Owner;
	}

	public bool IsActive
	{
		get { return mIsActive; }
	}

	#region virtual methods

	public virtual void Createbounds( float BeginTime, float EndTime, out CinematicEventBound BeginBound, out CinematicEventBound EndBound )
	{
		BeginBound = new CinematicEventBound( this, BoundType.Begin, BoundPriority.GenericBegin, BeginTime );
		EndBound = new CinematicEventBound( this, BoundType.End, BoundPriority.GenericEnd, EndTime );
	}

	public void TriggerEvent( BoundType BoundType )
	{
		if( BoundType == BoundType.Begin )
		{
			TriggerBeginBoundOnEvent();
		}
		else
		{
			TriggerEndBoundOnEvent();
		}
	}

	protected virtual void TriggerBeginBoundOnEvent()
	{
	}

	protected virtual void TriggerEndBoundOnEvent()
	{
	}

	public virtual void UpdateEvent( float Dt )
	{
	}

	#endregion
}
