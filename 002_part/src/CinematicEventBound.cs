/*
 * Marks one edge, begin or end, of a cinematic event at a time in seconds. The loader sorts these
 * bounds and fires them in order as its timer passes them, and each bound fires its owner at most
 * once.
 */
using System;

public class CinematicEventBound : IComparable
{
	private float mBoundTime;
	private BoundType mBoundType;
	private bool mIsSkipToBound;
	private BoundPriority mBoundPriority = BoundPriority.GenericBegin;

	private CinematicEvent mOwner;
	private bool mIsTriggered;

	public CinematicEventBound( CinematicEvent Owner, BoundType Type, BoundPriority Priority, float BoundTime )
	{
		mOwner = Owner;
		mBoundType = Type;
		mBoundTime = BoundTime;
		mBoundPriority = Priority;
	}

	public float BoundTime
	{
		get { return mBoundTime; }
	}

	public bool IsSkipToBound
	{
		get { return mIsSkipToBound; }
		set { mIsSkipToBound = value; }
	}

	public BoundPriority Priority
	{
		get { return mBoundPriority; }
	}

	public CinematicEvent Owner
	{
		get { return mOwner; }
	}

	#region IComparable implementation

	/// <summary>
	/// Casts without a check, so comparing with anything other than a bound throws. Time decides
	/// first, for example 2.5 sorts before 3.0.
	/// </summary>
	public int CompareTo( object obj )
	{
		CinematicEventBound ThatBound = (CinematicEventBound)obj;
		int Result = mBoundTime.CompareTo( ThatBound.mBoundTime );
		if( Result == 0 )
		{
			// At equal times the higher priority comes first; equal priorities compare as equal.
			Result = this.Priority > ThatBound.Priority ? -1 : ( this.Priority < ThatBound.Priority ? 1 : 0 );
		}

		return Result;
	}

	#endregion

	public void TriggerEvent()
	{
		// mIsTriggered makes this one-shot, so when the loader rescans a bound it already passed,
		// the owner is not fired twice.
		if( !mIsTriggered )
		{
			mIsTriggered = true;
			mOwner.TriggerEvent( mBoundType );
		}
	}
}
