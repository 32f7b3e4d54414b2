/*
 * Plays an extra animated sprite over or under a building sprite in one of three modes, chosen by
 * SetAnimationInfo from BuildingInfo flags: a continuous loop, a random cycle, or none. In the
 * random cycle, Update waits a random delay on mRandomTimer, then spawns the sprite and plays its
 * intro. IntroFinished, LoopCompleted and OutroFinished are chained as completion callbacks: the
 * loop plays a set number of times, then the outro plays, then the sprite is freed and the timer
 * rearmed. Each frame, Update keeps the sprite on the building and one Z step away from it.
 */
using UnityEngine;

public class BuildingAnimation : MonoBehaviour
{
    private Timer mRandomTimer = new Timer();

    private BuildingInfo mAnimInfo;
    private int mLoopCompleted = 0;
    private Sprite mBuildingSprite = null;
    private Sprite mAnimSprite = null;

    private int mZOffset = 0;

    private float mTimeToWait = 0;

    private bool mIsAnimRunning = true;
    public bool IsAnimationRunning { get { return mIsAnimRunning; } }

    /// <summary>
    /// Frees any sprite left by a previous call before choosing the new mode; in loop mode no
    /// completion callback is set, unlike the random cycle.
    /// </summary>
    public void SetAnimationInfo(BuildingInfo info, Sprite buildingSprite)
    {
        mIsAnimRunning = true;

        mAnimInfo = info;
        mBuildingSprite = buildingSprite;

        if (mAnimSprite != null)
        {
            mAnimSprite.FreeSprite();
            mAnimSprite = null;
        }

        if (mAnimInfo.AnimLoop)
        {
            mAnimSprite = SpriteSet.InstanciateAnimatedSprite(buildingSprite.Name);
            mAnimSprite.PlayAnim("loop", true);
        }

        else if (mAnimInfo.AnimRandom)
        {
            ResetRandomTimer();
        }
        else
        {
            mIsAnimRunning = false;
        }

        // AnimFront puts the sprite one Z unit below the building's Z, otherwise one unit above
        // it.
        if (mAnimInfo.AnimFront)
        {
            mZOffset = -1;
        }
        else
        {
            mZOffset = +1;
        }

        if (mAnimSprite == null)
        {
            return;
        }

        mAnimSprite.SetPosition(buildingSprite.GetPosition());
        mAnimSprite.SetZ(mBuildingSprite.GetZ() + mZOffset);
    }

    public void ResetAnimation()
    {
        mRandomTimer.stopTime();

        // Clearing mIsAnimRunning blocks the random trigger in Update until SetAnimationInfo is
        // called again.
        mIsAnimRunning = false;
        if (mAnimSprite != null)
        {
            mAnimSprite.StopAnim();
            mAnimSprite.SetAnimCompleteDelegate(null);
            mAnimSprite.FreeSprite();
            mAnimSprite = null;
        }
    }

    private void ResetRandomTimer()
    {
        // The float overload of Random.Range includes both ends, so the wait lies in
        // [AnimRandomMinDelay, AnimRandomMaxDelay].
        mTimeToWait = Random.Range(mAnimInfo.AnimRandomMinDelay, mAnimInfo.AnimRandomMaxDelay);
        mRandomTimer.resetTime();
        mRandomTimer.startTime();
    }

    public void IntroFinished()
    {
        mAnimSprite.PlayAnim("loop", true);
        mAnimSprite.SetAnimCompleteDelegate(LoopCompleted);
    }

    public void LoopCompleted()
    {
        ++mLoopCompleted;
        // Example: with AnimRandomLoopRepetition 3, the third loop completion starts the outro;
        // the counter is reset when a cycle spawns and in OutroFinished.
        if (mLoopCompleted >= mAnimInfo.AnimRandomLoopRepetition)
        {
            mAnimSprite.PlayAnim("outro", true);
            mAnimSprite.SetAnimCompleteDelegate(OutroFinished);
        }
    }

    public void OutroFinished()
    {
        mLoopCompleted = 0;
        mAnimSprite.StopAnim();
        mAnimSprite.SetAnimCompleteDelegate(null);
        mAnimSprite.FreeSprite();

        mAnimSprite = null;

        if (mAnimInfo.AnimRandom)
        {
            ResetRandomTimer();
        }
    }

    /// <summary>
    /// SetAnimationInfo must have run first, because mAnimInfo is read on every frame.
    /// </summary>
    private void Update()
    {
        mRandomTimer.Update();

        // Check for random
        if (mAnimInfo.AnimRandom &&
            mRandomTimer.IsTimerRunning() && mRandomTimer.getTime() > mTimeToWait
            && mIsAnimRunning
            )
        {
            if (mAnimSprite != null)
            {
                mAnimSprite.FreeSprite();
                mAnimSprite = null;
            }

            mAnimSprite = SpriteSet.InstanciateAnimatedSprite(mBuildingSprite.Name);
            mLoopCompleted = 0;
            mAnimSprite.PlayAnim("intro", false);
            mAnimSprite.SetAnimCompleteDelegate(IntroFinished);

            // Stopping the timer keeps the check above from respawning the sprite mid-cycle;
            // OutroFinished rearms it.
            mRandomTimer.stopTime();
        }

        if (mAnimSprite != null)
        {
            mAnimSprite.SetCenterPosition(mBuildingSprite.GetCenterPosition());
            mAnimSprite.SetZ(mBuildingSprite.GetZ() + mZOffset);
        }
    }
}
