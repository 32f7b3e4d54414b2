using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One animation of a sub-sprite: its frames, each shown for its own duration, played once or
/// looped while its sprite manager advances it with the game's time.
/// </summary>
public class UVAnimation
{
	public string name;
	public IList<Spriteoid> frames;
	public bool loop;

	private int mFrame;
	private float mFrameTime;
	private int mLoopCount;
	private bool mPlaying;

	public UVAnimation(SubSprite owner, AnimationInfo info)
	{
		this.owner = owner;
		name = info.Name;
		frames = info.Spriteoids;
	}

	public SubSprite owner { get; private set; }
	public int CurrentFrame { get { return mFrame; } }
	public int LoopCount { get { return mLoopCount; } }
	public bool IsPlaying { get { return mPlaying; } }

	public void Play(bool looping, int startFrame)
	{
		loop = looping;
		mLoopCount = 0;
		mFrameTime = 0f;
		mPlaying = true;
		SetFrame(startFrame);
		owner.manager.StartAnimation(this);
	}

	public void Stop()
	{
		mPlaying = false;
		owner.manager.StopAnimation(this);
	}

	public void StepFrame()
	{
		SetFrame((mFrame + 1) % frames.Count);
	}

	/// <summary>
	/// Elapsed part of one play, 0 to 1.
	/// </summary>
	public float Ratio
	{
		get
		{
			float elapsed = mFrameTime;
			for (int i = 0; i < mFrame; i++)
				elapsed += frames[i].duration;
			return elapsed / TotalDuration;
		}
		set
		{
			float time = Mathf.Clamp01(value) * TotalDuration;
			int frame = 0;
			while (frame < frames.Count - 1 && time >= frames[frame].duration)
				time -= frames[frame++].duration;
			SetFrame(frame);
			mFrameTime = time;
		}
	}

	private float TotalDuration
	{
		get
		{
			float total = 0f;
			foreach (Spriteoid frame in frames)
				total += frame.duration;
			return total;
		}
	}

	/// <summary>
	/// At the end of a play a loop starts over and a single play stops on its last frame; either way
	/// the sprite's complete delegate is called, and it may play another animation.
	/// </summary>
	public void Update(float deltaTime)
	{
		mFrameTime += deltaTime;
		while (mPlaying && mFrameTime >= frames[mFrame].duration)
		{
			if (!loop && mFrame + 1 == frames.Count)
			{
				mFrameTime = frames[mFrame].duration;
				Stop();
				owner.sprite.OnAnimationComplete();
				return;
			}
			mFrameTime -= frames[mFrame].duration;
			if (mFrame + 1 < frames.Count)
			{
				SetFrame(mFrame + 1);
				continue;
			}
			mLoopCount++;
			SetFrame(0);
			owner.sprite.OnAnimationComplete();
		}
	}

	private void SetFrame(int frame)
	{
		mFrame = frame;
		owner.sprite.ShowFrame(owner, frames[frame]);
	}
}
