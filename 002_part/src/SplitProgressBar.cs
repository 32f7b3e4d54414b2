/*
 * A segmented progress bar made of partCount sprites placed 30 units apart along x under this
 * GameObject. Each segment shows either the full or the empty sprite. Init builds all segments as
 * empty. SetDelegate supplies a function returning the filled count, and Update polls it every
 * frame while the bar is visible, rebuilding all segments only when the count changes. Direction
 * Empty counts segments from the full total downward.
 */
using System;
using UnityEngine;

public class SplitProgressBar : MonoBehaviour
{
	public enum Orientation
	{
		Horizontal,
		Vertical
	}

	public enum Direction
	{
		Fill,
		Empty
	}
	
	public string mEmptySpriteName;
	public Vector2 mEmptySpriteOffset;
	public string mFullSpriteName;
	
    /// <summary>
    /// Stored as given in screen coordinates. The transform receives it with y negated.
    /// </summary>
    public Vector2 ScreenPosition;
	/// <summary>
	/// Stored only. The segment layout always runs along x.
	/// </summary>
	public Orientation ProgressBarOrientation;
	public Direction ProgressBarDirection;
	
	// Delegate that is supposed to have a function of
	// int DelegateFunction();
	public delegate int SplitProgressBarDelegate();
	private SplitProgressBarDelegate mSplitProgressBarUpdater;
	
	private Sprite[] mSprite;
	private int mProgressPartCount;
	/// <summary>
	/// The filled count last drawn. It starts at 0, which matches the all-empty segments that Init
	/// builds.
	/// </summary>
	private int mPreviousProgressCount;
	
	private bool mIsVisible = true;
	
	// Update is called once per frame
	public void Update()
	{
		if(mIsVisible)
		{
			// Calls the delegate without a null check, so SetDelegate must run before the first
			// visible Update.
			int val = mSplitProgressBarUpdater();
			if(ProgressBarDirection == Direction.Empty)
			{
				// Example: with 5 parts and the delegate returning 2, Empty direction draws 3 full
				// segments.
				val = mProgressPartCount - val;
			}
			
			if(val != mPreviousProgressCount)
			{
				// Each segment is freed and re-instantiated, because a segment's sprite name
				// cannot be changed in place. Segments below val get the full sprite, and the rest
				// get the empty sprite shifted by mEmptySpriteOffset.
				for(int i = 0; i < mProgressPartCount; i++)
				{
					mSprite[i].FreeSprite();
					Vector2 offset = new Vector2();
					if(i >= val)
					{
						mSprite[i] = SpriteSet.InstanciateSprite(mEmptySpriteName);
						offset = mEmptySpriteOffset;
					}
					else
					{
						mSprite[i] = SpriteSet.InstanciateSprite(mFullSpriteName);
					}
					mSprite[i].clientTransform.parent = gameObject.transform;			
					mSprite[i].SetLocalPosition(new Vector2(30*i, 0) + offset);
		            mSprite[i].SetZ(-720);
					mSprite[i].SetDrawLayer(2);
					mSprite[i].hidden = !mIsVisible;
				}
				mPreviousProgressCount = val;
			}
		}
	}
	
	public void Init(string fullSpriteName, string emptySpriteName, Vector2 emptySpriteOffset, Vector2 screenPos, Orientation barOrientation, Direction barDirection, int partCount)
	{
		mEmptySpriteName = emptySpriteName;
		mEmptySpriteOffset = emptySpriteOffset;
		mFullSpriteName = fullSpriteName;
		
		ScreenPosition = screenPos;
		ProgressBarOrientation = barOrientation;
		ProgressBarDirection = barDirection;
		
		// Negating y converts the screen position to world space, where y points up.
		screenPos.y = -screenPos.y;
        gameObject.transform.position = screenPos;
		
		mProgressPartCount = partCount;
        mSprite = new Sprite[mProgressPartCount];
        for (int i = 0; i < mProgressPartCount; i++)
        {
            mSprite[i] = SpriteSet.InstanciateSprite(mEmptySpriteName);
            mSprite[i].clientTransform.parent = gameObject.transform;
			mSprite[i].SetDrawLayer(2);
			mSprite[i].SetLocalPosition(new Vector2(30*i, 0) + mEmptySpriteOffset);
            mSprite[i].SetZ(-720);
			mSprite[i].hidden = !mIsVisible;
        }
	}
	
	public void SetDelegate(SplitProgressBarDelegate function)
	{
		mSplitProgressBarUpdater = function;
	}
	
	/// <summary>
	/// After this, mSprite is null. SetVisible tolerates that, while Update still indexes the
	/// array.
	/// </summary>
	public void FreeSprite()
	{
		if (mSprite != null)
		{
			for(int i = 0; i < mSprite.Length; i++)
			{
				mSprite[i].FreeSprite();
			}
		}
		mSprite = null;
	}
	
	// Called from parent script
	public void SetVisible(bool isVisible)
	{
		if(mIsVisible == isVisible)
		{
			return;
		}
		
		mIsVisible = isVisible;
		if(mSprite != null)
		{
			for(int i = 0; i < mSprite.Length; i++)
			{
				mSprite[i].hidden = !mIsVisible;
			}
		}
	}
}
