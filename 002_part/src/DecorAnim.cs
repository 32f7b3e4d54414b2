using UnityEngine;

/// <summary>
/// Animated decor of a level. A looping decor plays its animation all the time; another plays it
/// once (with its action sound) every minFrequency to maxFrequency seconds and when clicked. The
/// loop sound plays while the decor exists and the random sound every randomSoundMinFrequency to
/// randomSoundMaxFrequency seconds. In game a decor with a speed walks from position to
/// destination and starts over; the level editor keeps it where it was placed.
/// </summary>
public class DecorAnim : MonoBehaviour
{
	private DecorAnimInfo mAnimInfo;
	private Sprite mSprite;
	private AudioSource mLoopSound;
	private BoxCollider mCollider;
	private Timer mActionTimer = new Timer();
	private Timer mRandomSoundTimer = new Timer();
	private float mActionDelay;
	private float mRandomSoundDelay;
	private Vector2 mPosition;

	public void SetAnimInfo(DecorAnimInfo info)
	{
		mAnimInfo = info;
		mPosition = info.position;

		mSprite = SpriteSet.InstanciateAnimatedSprite(info.spriteName);
		mSprite.SetDrawLayerAsZOrder(true);
		mSprite.SetDrawLayer(info.layer);
		mSprite.SetPosition(mPosition);
		if (info.loop)
			mSprite.PlayAnim(info.animName, true);

		if (!string.IsNullOrEmpty(info.loopSoundName))
			mLoopSound = AudioManager.PlayLoopingSFX(info.loopSoundName);

		// Clicks reach the decor through the ray caster, so it gets a collider over its sprite.
		if (!ConfigSwitcher.IsLevelEditor)
		{
			mCollider = gameObject.AddComponent<BoxCollider>();
			mCollider.size = new Vector3(mSprite.width, mSprite.height, 1f);
		}

		mActionDelay = RandomDelay(info.minFrequency, info.maxFrequency);
		mRandomSoundDelay = RandomDelay(info.randomSoundMinFrequency, info.randomSoundMaxFrequency);
		mActionTimer.startTime();
		mRandomSoundTimer.startTime();
	}

	public DecorAnimInfo GetAnimInfo()
	{
		return mAnimInfo;
	}

	public Sprite GetSprite()
	{
		return mSprite;
	}

	/// <summary>
	/// A delay in [min, max] seconds, or never when max is not positive.
	/// </summary>
	private static float RandomDelay(int min, int max)
	{
		return max > 0 ? Random.Range((float)min, (float)max) : float.MaxValue;
	}

	private void PlayAction()
	{
		if (!mAnimInfo.loop)
			mSprite.PlayAnim(mAnimInfo.animName, false);
		if (!string.IsNullOrEmpty(mAnimInfo.actionSoundName))
			AudioManager.PlayOneShotSFX(mAnimInfo.actionSoundName);
	}

	public void OnHitByRayCast(int nbHits)
	{
		PlayAction();
	}

	void Update()
	{
		if (mSprite == null)
			return;

		mActionTimer.Update();
		if (mActionTimer.getTime() >= mActionDelay)
		{
			mActionTimer.resetTime();
			mActionDelay = RandomDelay(mAnimInfo.minFrequency, mAnimInfo.maxFrequency);
			PlayAction();
		}

		mRandomSoundTimer.Update();
		if (mRandomSoundTimer.getTime() >= mRandomSoundDelay)
		{
			mRandomSoundTimer.resetTime();
			mRandomSoundDelay = RandomDelay(mAnimInfo.randomSoundMinFrequency, mAnimInfo.randomSoundMaxFrequency);
			if (!string.IsNullOrEmpty(mAnimInfo.randomSoundName))
				AudioManager.PlayOneShotSFX(mAnimInfo.randomSoundName);
		}

		if (ConfigSwitcher.IsLevelEditor)
			return;

		if (mAnimInfo.speedVariation > 0f)
		{
			Vector2 toGo = mAnimInfo.destination - mPosition;
			float step = mAnimInfo.speedVariation * Time.deltaTime;
			mPosition = (toGo.magnitude <= step) ? mAnimInfo.position : mPosition + toGo * (step / toGo.magnitude);
			mSprite.SetPosition(mPosition);
			mSprite.Transform();
		}

		Vector2 center = mSprite.GetCenterPosition();
		mCollider.center = new Vector3(center.x, -center.y, mSprite.GetGameObject().transform.position.z);
	}

	void OnDestroy()
	{
		AudioManager.StopSFX(mLoopSound);
	}
}
