using UnityEngine;

/// <summary>
/// My City unlock effect on the scene object "MetaGoalUnlockAnimation": a scarab over a glow with
/// fairy dust, put on the newly unlocked building and faded out by MetaGoalGUI.
/// </summary>
public class MetaGoalAnimation : MonoBehaviour
{
	public string BeetleSpriteName = "icon_popup_scarabe";
	public string GlowSpriteName = "glow_text";
	public float Z = -760f;

	private Sprite mBeetle = null;
	private Sprite mGlow = null;
	private GameObject mFairyDust = null;
	private Vector2 mCenter;
	private Vector2 mGlowSize;

	public void SetCenterPosition(Vector2 center)
	{
		mCenter = center;
	}

	public void SetGlowSize(Vector2 size)
	{
		mGlowSize = size;
	}

	public void StartAnimation()
	{
		FreeAnimation();
		mGlow = CreateSprite(GlowSpriteName, 50);
		mGlow.SetSizeXY(mGlowSize.x, mGlowSize.y);
		mGlow.Transform();
		mBeetle = CreateSprite(BeetleSpriteName, 51);

		// Sprite y runs down, world y up.
		mFairyDust = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ParticulesPlaceHolder")) as GameObject;
		mFairyDust.transform.position = new Vector3(mCenter.x, -mCenter.y, Z - 10f);
		if (mFairyDust.particleEmitter != null)
		{
			mFairyDust.particleEmitter.emit = true;
		}
	}

	private Sprite CreateSprite(string name, int drawLayer)
	{
		Sprite sprite = SpriteSet.InstanciateSprite(name);
		sprite.SetCenterPosition(mCenter);
		sprite.SetZ(Z);
		sprite.SetDrawLayer(drawLayer);
		sprite.SetColor(new Color(1f, 1f, 1f, 1f));
		sprite.hidden = false;
		sprite.Transform();
		return sprite;
	}

	/// <summary>
	/// Used for the final unlock: the glow and dust stay, the scarab goes.
	/// </summary>
	public void HideSprite()
	{
		if (mBeetle != null)
		{
			mBeetle.hidden = true;
		}
	}

	public void SetBeetleAlpha(float alpha)
	{
		foreach (Sprite sprite in new Sprite[] { mBeetle, mGlow })
		{
			if (sprite != null)
			{
				sprite.SetColor(new Color(1f, 1f, 1f, alpha));
			}
		}
	}

	public void StopFairyDustEmission()
	{
		if (mFairyDust != null && mFairyDust.particleEmitter != null)
		{
			mFairyDust.particleEmitter.emit = false;
		}
	}

	public void SkipAnimation()
	{
		StopFairyDustEmission();
		SetBeetleAlpha(0f);
	}

	private void FreeAnimation()
	{
		if (mBeetle != null)
		{
			mBeetle.FreeSprite();
			mBeetle = null;
		}
		if (mGlow != null)
		{
			mGlow.FreeSprite();
			mGlow = null;
		}
		if (mFairyDust != null)
		{
			Destroy(mFairyDust);
			mFairyDust = null;
		}
	}

	private void OnDestroy()
	{
		FreeAnimation();
	}
}
