/*
 * Shows a radio-style button as a normal sprite and a down sprite, with a BoxCollider sized from
 * the normal sprite to take raycast hits. Init runs from Start when InstanciatedFromCode is false;
 * otherwise a caller must use one of the public Init overloads. It creates the sprites, places
 * them, sizes the collider and sets up the label. A hit on a visible, enabled button sends
 * RadioButtonIsSelected upward with the button itself, then shows the down sprite and restarts the
 * hold timer. Any RadioButton whose handler receives a different instance reverts to its normal
 * sprite and sends OnButtonUnselected.
 */
using UnityEngine;

public class RadioButton : MonoBehaviour
{
	private const float BUTTON_INFO_TRIGGER_TIME = 0.5f;

	private Sprite mNormalButtonSprite;

	private Sprite mDownButtonSprite;

	private bool mPushed;

	public Vector2 ScreenPosition = new Vector2(0f, 0f);

	public bool ButtonIsVisible = true;

	public bool ButtonIsEnabled = true;

	public bool InstanciatedFromCode = true;

	public string NormalSpriteName = string.Empty;

	public string DownSpriteName = string.Empty;

	public Vector2 DownSpriteOffset;

	public Button.ColliderResize colliderResize = new Button.ColliderResize();

	private Timer mHoldTimer = new Timer();

	public Button.TextLabel textLabel = new Button.TextLabel();

	public Sprite NormalButtonSprite
	{
		get
		{
			return mNormalButtonSprite;
		}
		set
		{
			mNormalButtonSprite = value;
		}
	}

	public Sprite DownButtonSprite
	{
		get
		{
			return mDownButtonSprite;
		}
		set
		{
			mDownButtonSprite = value;
		}
	}

	/// <summary>
	/// Keeps the down sprite at DownSpriteOffset from the normal sprite's center after that sprite
	/// has moved.
	/// </summary>
	public void ResetDownSpritePosition()
	{
		mDownButtonSprite.SetCenterPosition(mNormalButtonSprite.GetCenterPosition() + DownSpriteOffset);
	}

	private bool Pushed
	{
		get
		{
			return mPushed;
		}
		set
		{
			mPushed = value;
			// The label's pushed state is kept in step with the button's.
			textLabel.Pushed = value;
		}
	}

	public float GetZ()
	{
		return mNormalButtonSprite.GetZ();
	}

	private void Start()
	{
		if (!InstanciatedFromCode)
		{
			Init();
		}
	}

	public void Init(string normalSpriteName, string downSpriteName, Vector2 screenPos, Button.TextLabel text)
	{
		textLabel = text;
		// textLabel is assigned before Init, so Init's textLabel.Init acts on the label that was
		// passed in.
		Init(normalSpriteName, downSpriteName, screenPos);
	}

	public void Init(string normalSpriteName, string downSpriteName, Vector2 screenPos)
	{
		NormalSpriteName = normalSpriteName;
		DownSpriteName = downSpriteName;
		ScreenPosition = screenPos;
		Init();
	}

	private void Init()
	{
		CreateButtonSprites();
		SetSpriteToAppropriateLayer();
		InitButtonSprite();
		SetBoxColliderPosition();
		if (Debug.isDebugBuild)
		{
			textLabel.Init(this, true);
		}
		else
		{
			textLabel.Init(this, false);
		}
		// Runs after the sprites exist, because SetVisible dereferences both of them.
		SetVisible(ButtonIsVisible);
		// DontRequireReceiver means no error is raised when no component handles OnButtonInit.
		SendMessage("OnButtonInit", SendMessageOptions.DontRequireReceiver);
	}

	public void FreeButton()
	{
		mNormalButtonSprite.FreeSprite();
		mDownButtonSprite.FreeSprite();
		mNormalButtonSprite = null;
		mDownButtonSprite = null;
	}

	private void CreateButtonSprites()
	{
		mNormalButtonSprite = SpriteSet.InstanciateSprite(NormalSpriteName);
		// With an empty DownSpriteName the down state uses a second instance of the normal sprite.
		// The name must not be null, since Length is read.
		if (DownSpriteName.Length == 0)
		{
			mDownButtonSprite = SpriteSet.InstanciateSprite(NormalSpriteName);
		}
		else
		{
			mDownButtonSprite = SpriteSet.InstanciateSprite(DownSpriteName);
		}
	}

	private void SetSpriteToAppropriateLayer()
	{
		mNormalButtonSprite.SetDrawLayer(2);
		mDownButtonSprite.SetDrawLayer(2);
	}

	private void InitButtonSprite()
	{
		mNormalButtonSprite.SetCenterPosition(ScreenPosition);
		mDownButtonSprite.SetCenterPosition(ScreenPosition + DownSpriteOffset);
		mNormalButtonSprite.SetZ(-720f);
		mDownButtonSprite.SetZ(-720f);
		// The button starts released, showing only the normal sprite.
		mDownButtonSprite.hidden = true;
	}

	private void SetBoxColliderPosition()
	{
		Vector2 centerPosition = mNormalButtonSprite.GetCenterPosition();
		centerPosition.x = centerPosition.x;
		// The sprite center's y is negated to place this object, and so its collider, in world
		// space.
		centerPosition.y = -centerPosition.y;
		base.gameObject.transform.position = centerPosition;
		UpdateColliderSize();
	}

	public void SetColliderResize(Button.ColliderResize resize)
	{
		colliderResize = resize;
		UpdateColliderSize();
	}

	public void UpdateColliderSize()
	{
		// Reuses an existing collider or adds one. Its size is the sprite size plus the resize
		// offsets: a sprite 100 wide with Size.x 20 gives a width of 120.
		BoxCollider boxCollider = base.gameObject.GetComponent<BoxCollider>();
		if (boxCollider == null)
		{
			boxCollider = base.gameObject.AddComponent<BoxCollider>();
		}
		boxCollider.size = new Vector3(mNormalButtonSprite.width + colliderResize.Size.x, mNormalButtonSprite.height + colliderResize.Size.y, 1f);
		boxCollider.center = new Vector3(colliderResize.Center.x, colliderResize.Center.y, 0f);
	}

	private void Update()
	{
		if (!ButtonIsVisible)
		{
			// A hidden button drops its pushed state, so a later SetVisible(true) shows the normal
			// sprite.
			Pushed = false;
		}
	}

	public void SetVisible(bool val)
	{
		ButtonIsVisible = val;
		// Both sprites are hidden first, then at most one is shown, depending on Pushed.
		mDownButtonSprite.hidden = true;
		mNormalButtonSprite.hidden = true;
		if (ButtonIsVisible)
		{
			if (Pushed)
			{
				mDownButtonSprite.hidden = false;
			}
			else
			{
				mNormalButtonSprite.hidden = false;
			}
		}
		textLabel.Visible = ButtonIsVisible;
	}

	private void OnHitByRayCast()
	{
		if (ButtonIsVisible && ButtonIsEnabled)
		{
			// The selection is broadcast before Click. This button's own handler ignores it
			// because it receives itself, and other receivers release before this one is pushed.
			SendMessageUpwards("RadioButtonIsSelected", this, SendMessageOptions.DontRequireReceiver);
			Click();
		}
	}

	private void Click()
	{
		SendMessage("OnButtonClicked", SendMessageOptions.DontRequireReceiver);
		Pushed = true;
		mNormalButtonSprite.hidden = true;
		mDownButtonSprite.hidden = false;
		// The timer is reset before it starts, so each click counts from zero; OnButtonInfo and
		// deselection stop it again.
		mHoldTimer.resetTime();
		mHoldTimer.startTime();
	}

	private void RadioButtonIsSelected(object obj)
	{
		// A non-RadioButton argument casts to null, which never equals this, so it also releases
		// the button.
		if (obj as RadioButton != this)
		{
			Pushed = false;
			mNormalButtonSprite.hidden = false;
			mDownButtonSprite.hidden = true;
			mHoldTimer.stopTime();
			mHoldTimer.resetTime();
			SendMessage("OnButtonUnselected", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnButtonInfo()
	{
		mHoldTimer.stopTime();
		mHoldTimer.resetTime();
	}

	private bool InputIsOverButton()
	{
		Camera main = Camera.main;
		Vector3 zero = Vector3.zero;
		Vector3 vector = main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, main.nearClipPlane));
		vector.y = 0f - vector.y;
		if (vector.x >= ScreenPosition.x - zero.x - colliderResize.left && vector.x <= ScreenPosition.x + (float)mNormalButtonSprite.width + zero.x + colliderResize.right && vector.y >= ScreenPosition.y - zero.y - colliderResize.top && vector.y <= ScreenPosition.y + (float)mNormalButtonSprite.height + zero.y + colliderResize.bottom)
		{
			return true;
		}
		return false;
	}

	public void UpdateTransform()
	{
		// The null checks let this be called after FreeButton has cleared the sprites.
		if (mNormalButtonSprite != null)
		{
			mNormalButtonSprite.Transform();
		}
		if (mDownButtonSprite != null)
		{
			mDownButtonSprite.Transform();
		}
	}
}
