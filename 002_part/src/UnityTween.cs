using System;
using UnityEngine;

/// <summary>
/// Plays the tween steps of its arrays on its object. Every step's delay counts from Start, so a
/// second step with delay equal to the first one's totalTime follows it directly, and steps with
/// the same delay run together. When every step has ended the tween is completed, or with
/// loopArray it starts over.
/// </summary>
public class UnityTween : MonoBehaviour
{
	public TweenPositionObject[] positions = new TweenPositionObject[0];
	public TweenRotationObject[] rotations = new TweenRotationObject[0];
	public TweenAlphaObject[] alphas = new TweenAlphaObject[0];
	public TweenSpriteAlphaObject[] spriteAlphas = new TweenSpriteAlphaObject[0];
	public TweenScaleObject[] scales = new TweenScaleObject[0];
	public bool loopArray = false;
	public bool mTweenCompleted = false;

	private static readonly TweenType[] TWEEN_TYPES = (TweenType[])Enum.GetValues(typeof(TweenType));

	private float mTime = 0f;
	// Counts restarts, so a step delegate that restarts the tween ends the current pass.
	private int mRun = 0;

	/// <summary>
	/// Starts the steps over from time 0; the engine also calls it before the first Update.
	/// </summary>
	public void Start()
	{
		mTime = 0f;
		mTweenCompleted = false;
		++mRun;
		foreach (TweenType type in TWEEN_TYPES)
		{
			foreach (BaseTweenObject step in GetSteps(type))
			{
				if (step != null)
					step.Rewind();
			}
		}
	}

	public bool IsTweenCompleted()
	{
		return mTweenCompleted;
	}

	private BaseTweenObject[] GetSteps(TweenType type)
	{
		switch (type)
		{
			case TweenType.TweenPosition: return positions;
			case TweenType.TweenRotation: return rotations;
			case TweenType.TweenAlpha: return alphas;
			case TweenType.TweenSpriteAlpha: return spriteAlphas;
			default: return scales;
		}
	}

	void Update()
	{
		if (mTweenCompleted)
			return;

		mTime += Time.deltaTime;
		int run = mRun;
		bool done = true;
		foreach (TweenType type in TWEEN_TYPES)
		{
			foreach (BaseTweenObject step in GetSteps(type))
			{
				if (step != null && !step.Step(this, mTime))
					done = false;
				if (run != mRun)
					return;
			}
		}

		if (done)
		{
			if (loopArray)
				Start();
			else
				mTweenCompleted = true;
		}
	}
}
