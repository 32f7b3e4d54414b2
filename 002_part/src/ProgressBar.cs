/*
 * Builds a bar from three sprites parented to this object: background, fill and ornament, drawn on
 * layers 20, 21 and 22. Init must run first, and SetDelegate must supply a value function, because
 * Update calls it every visible frame without a null check. Each frame Update reads a fraction
 * from that delegate and either hides the bar or crops the fill to that fraction. It also lets an
 * optional color delegate swap the fill sprite through ChangeColor. Once Update hides the bar it
 * returns early on later frames, so the bar stays hidden until SetVisible(true) is called from
 * outside.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
	public enum BarColor
	{
		red,
		gray,
		blue,
		none,
		EggMature,
		EggLittleMature
	}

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

	public delegate BarColor ProgressBarColorDelegate();

	public delegate float ProgressBarDelegate();

	public string ProgressBarSpriteName;
	public string BackgroundSpriteName;
	public string OrnementSpriteName;
	public Vector2 ScreenPosition;
	public Vector2 BarOffsetPosition;
	public Orientation ProgressBarOrientation;
	public Direction ProgressBarDirection;
	/// <summary>
	/// Starts at none, so a first ChangeColor(none) returns at once and keeps the fill sprite made
	/// in Init.
	/// </summary>
	private BarColor mCurrentBarColor = BarColor.none;

	private ProgressBarColorDelegate mProgressBarColorUpdater;

	private ProgressBarDelegate mProgressBarUpdater;

	private Sprite mProgressBarSprite;

	private Sprite mBackgroundSprite;

	private Sprite mOrnementSprite;

	/// <summary>
	/// Cached once in Init; Update scales from these rather than the current size, so shrinking
	/// does not compound from frame to frame.
	/// </summary>
	private Vector2 mOriginalSpriteUV;

	private Vector2 mOriginalSpriteSize;
	private bool mIsVisible = true;

	public bool IsVisible()
	{
		return mIsVisible;
	}

	public void Update()
	{
		if (!mIsVisible)
		{
			return;
		}
		float num = mProgressBarUpdater();
		// Any value at or below -1 hides the bar, so the delegate can signal "nothing to show"
		// with -1.
		bool flag = num > -1f;
		SetVisible(flag);
		if (flag)
		{
			if (ProgressBarDirection == Direction.Empty)
			{
				// Empty direction inverts the fraction: a value of 0.25 draws a bar 0.75 full.
				num = 1f - num;
			}
			// UV width and drawn width are scaled by the same fraction; with num 0.4 both become
			// 0.4 of the cached originals.
			mProgressBarSprite.uvDimensions = new Vector2(num * mOriginalSpriteUV.x, mOriginalSpriteUV.y);
			mProgressBarSprite.SetSizeXY(num * mOriginalSpriteSize.x, mOriginalSpriteSize.y);
			mProgressBarSprite.SetLocalPosition(BarOffsetPosition, false);
			mBackgroundSprite.SetLocalPosition(BarOffsetPosition, false);
			if (mProgressBarColorUpdater != null)
			{
				ChangeColor(mProgressBarColorUpdater());
			}
			SetZ(-720f);
			mOrnementSprite.Transform();
		}
	}

	public void Init(string backgroundSpriteName, string progressBarSpriteName, string ornementSpriteName, Vector2 screenPos, Vector2 barOffsetPosition, Orientation barOrientation, Direction barDirection)
	{
		BackgroundSpriteName = backgroundSpriteName;
		ProgressBarSpriteName = progressBarSpriteName;
		OrnementSpriteName = ornementSpriteName;
		ScreenPosition = screenPos;
		BarOffsetPosition = barOffsetPosition;
		ProgressBarOrientation = barOrientation;
		ProgressBarDirection = barDirection;
		mBackgroundSprite = SpriteSet.InstanciateSprite(BackgroundSpriteName);
		mBackgroundSprite.clientTransform.parent = base.gameObject.transform;
		mProgressBarSprite = SpriteSet.InstanciateSprite(ProgressBarSpriteName);
		// The fill gets its own clone of the spriteoid, because Update later changes its UV
		// dimensions.
		mProgressBarSprite.CurrentSpriteoid = mProgressBarSprite.CurrentSpriteoid.Clone();
		mProgressBarSprite.clientTransform.parent = base.gameObject.transform;
		mOrnementSprite = SpriteSet.InstanciateSprite(OrnementSpriteName);
		mOrnementSprite.clientTransform.parent = base.gameObject.transform;
		// Higher layers draw on top, so the ornament covers the fill and the fill covers the
		// background.
		mBackgroundSprite.SetDrawLayer(20);
		mProgressBarSprite.SetDrawLayer(21);
		mOrnementSprite.SetDrawLayer(22);
		// The screen y is negated to get this object's world position; SetPosition does the same.
		screenPos.y = 0f - screenPos.y;
		base.gameObject.transform.position = screenPos;
		UpdatePosition();
		mBackgroundSprite.hidden = !mIsVisible;
		mProgressBarSprite.hidden = !mIsVisible;
		mOrnementSprite.hidden = !mIsVisible;
		// Read after the clone, so these are the fill's own starting UV and logical size.
		mOriginalSpriteUV = mProgressBarSprite.CurrentSpriteoid.OriginalSize;
		mOriginalSpriteSize = mProgressBarSprite.CurrentSpriteoid.OriginalLogicalSize;
		if (ProgressBarOrientation == Orientation.Vertical)
		{
			// Vertical bars rotate the whole parent 90 degrees about z, which turns all three
			// sprites together.
			base.transform.eulerAngles = new Vector3(0f, 0f, 90f);
		}
		SetZ(-720f);
		ApplyTransforms();
	}

	public void Destroy()
	{
		// RemoveSprite skips null sprites, so Destroy still runs after FreeSprite has cleared the
		// fields.
		RemoveSprite(mProgressBarSprite);
		mProgressBarSprite = null;
		RemoveSprite(mBackgroundSprite);
		mBackgroundSprite = null;
		RemoveSprite(mOrnementSprite);
		mOrnementSprite = null;
	}

	private static void RemoveSprite(Sprite sp)
	{
		if (sp != null)
		{
			sp.FreeSprite();
		}
	}

	public void SetDelegate(ProgressBarDelegate function)
	{
		mProgressBarUpdater = function;
	}

	public void SetColorDelegate(ProgressBarColorDelegate function)
	{
		mProgressBarColorUpdater = function;
	}

	public void FreeSprite()
	{
		mBackgroundSprite.FreeSprite();
		mProgressBarSprite.FreeSprite();
		mOrnementSprite.FreeSprite();
		mBackgroundSprite = null;
		mProgressBarSprite = null;
		mOrnementSprite = null;
	}

	public void SetPosition(Vector2 screenPos)
	{
		ScreenPosition = screenPos;
		screenPos.y = 0f - screenPos.y;
		base.gameObject.transform.position = screenPos;
		UpdatePosition();
		SetZ(-720f);
	}

	private void UpdatePosition()
	{
		mBackgroundSprite.SetLocalPosition(BarOffsetPosition, false);
		mProgressBarSprite.SetLocalPosition(BarOffsetPosition, false);
		// The ornament sits at the parent's origin and ignores BarOffsetPosition.
		mOrnementSprite.SetLocalPosition(new Vector3(0f, 0f, 0f));
	}

	public void SetVisible(bool isVisible)
	{
		// Sprites are touched only when the state actually changes.
		if (mIsVisible != isVisible)
		{
			mIsVisible = isVisible;
			mBackgroundSprite.hidden = !mIsVisible;
			mProgressBarSprite.hidden = !mIsVisible;
			mOrnementSprite.hidden = !mIsVisible;
		}
	}

	public void SetZ(float zIndex)
	{
		mBackgroundSprite.SetZ(zIndex);
		mProgressBarSprite.SetZ(zIndex);
		mOrnementSprite.SetZ(zIndex);
	}

	public void ChangeColor(BarColor color)
	{
		// The early return lets a color delegate return the same value every frame without
		// recreating the fill sprite.
		if (mCurrentBarColor == color)
		{
			return;
		}
		mCurrentBarColor = color;
		// The old fill's position is saved before it is freed, so its replacement appears in the
		// same place.
		Vector2 position = mProgressBarSprite.GetPosition();
		mProgressBarSprite.hidden = true;
		mProgressBarSprite.FreeSprite();
		if (color == BarColor.none)
		{
			mProgressBarSprite = SpriteSet.InstanciateSprite(ProgressBarSpriteName);
		}
		else if (color == BarColor.EggMature)
		{
			mProgressBarSprite = SpriteSet.InstanciateSprite("time_bar_foodegg_mature");
		}
		else if (color == BarColor.EggLittleMature)
		{
			mProgressBarSprite = SpriteSet.InstanciateSprite("time_bar_little_red_loadingbar");
		}
		else if (color == BarColor.gray)
		{
			mProgressBarSprite = SpriteSet.InstanciateSprite("time_bar_countdown_frozen");
		}
		else if (color == BarColor.red)
		{
			mProgressBarSprite = SpriteSet.InstanciateSprite("time_bar_countdown_warning");
		}
		else if (color == BarColor.blue)
		{
			mProgressBarSprite = SpriteSet.InstanciateSprite("time_bar_countdown_loadingbar");
		}
		else
		{
			mProgressBarSprite = SpriteSet.InstanciateSprite(ProgressBarSpriteName + "_" + color);
		}
		if (mProgressBarSprite == null)
		{
			Debug.LogError("Unknown Sprite : you must have a sprite named " + ProgressBarSpriteName + "_" + color + ".");
			return;
		}
		// The replacement gets the same setup Init gave the original: its own spriteoid clone, the
		// same parent, layer 21 and z.
		mProgressBarSprite.CurrentSpriteoid = mProgressBarSprite.CurrentSpriteoid.Clone();
		mProgressBarSprite.clientTransform.parent = base.gameObject.transform;
		mProgressBarSprite.SetDrawLayer(21);
		mProgressBarSprite.SetPosition(position);
		mProgressBarSprite.SetZ(-720f);
		if (ProgressBarOrientation == Orientation.Vertical)
		{
			// The rotation is also applied to the new sprite's own transform.
			mProgressBarSprite.client.transform.eulerAngles = new Vector3(0f, 0f, 90f);
		}
	}

	/// <summary>
	/// Update only re-transforms the ornament, so this pushes changes to all three sprites.
	/// </summary>
	public void ApplyTransforms()
	{
		mProgressBarSprite.Transform();
		mOrnementSprite.Transform();
		mBackgroundSprite.Transform();
	}

	/// <summary>
	/// Reads the current fill's spriteoid, which after ChangeColor belongs to the replacement
	/// sprite, not to the cached mOriginalSpriteSize.
	/// </summary>
	public Vector2 GetOriginalSize()
	{
		return mProgressBarSprite.CurrentSpriteoid.OriginalLogicalSize;
	}
}
