/*
 * Drives a clickable sprite button with normal, down, hover and disabled images, up to two overlay
 * image sets, a main text label and two number labels. An Init overload, or Start for scene-built
 * buttons, creates the sprites through SpriteSet, layers and places them, fits a BoxCollider and
 * builds the label meshes. A press begins in OnHitByRayCast; each Update then swaps the normal and
 * down images as the pointer moves. On mouse release over the button it sends OnButtonClicked and
 * raises the event. Update also shows the hover image and sends OnButtonInfo or OnButtonQuit.
 * Visual state lives only in the sprites' hidden flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Button : MonoBehaviour
{
	/// <summary>
	/// Extra margins around the normal sprite, in the same units as its width and height.
	/// InputIsOverButton adds them to its hit rectangle, and UpdateColliderSize applies Size and
	/// Center to the BoxCollider.
	/// </summary>
	[Serializable]
	public class ColliderResize
	{
		public int top, bottom, left, right;

		/// <summary>
		/// Shifts the collider centre so the box grows by each margin on its own side. x moves by
		/// half of right minus left, and y by half of top minus bottom because world y points up.
		/// Example: left 10, right 20 gives x 5.
		/// </summary>
		public Vector2 Center
		{
			get
			{
				return new Vector2((right - left) * 0.5f, (top - bottom) * 0.5f);
			}
		}

		/// <summary>
		/// Total growth on each axis is the sum of the opposite margins: left 10 and right 20 widen
		/// the box by 30.
		/// </summary>
		public Vector2 Size
		{
			get
			{
				return new Vector2((right + left), (bottom + top));
			}
		}
	}


	/// <summary>
	/// Text shown on a button as a TextMesh child of the button's transform. Init must run before
	/// Text, Pushed, Visible or SetDirty are used, because those use the mesh, its GameObject and
	/// the parent Z delegate that Init creates.
	/// </summary>
	[Serializable]
	public class TextLabel
	{
		GameObject buttonText;
		TextMesh textMesh;
		/// <summary>
		/// Localized string and size last applied by SetLocale; LocalizationSize reads its font
		/// scale when textFromLocal is set.
		/// </summary>
		StringSizePair local;
		bool pushed;

		public bool textFromLocal = false;
		public string text = string.Empty;
		public int characterSize = 28;
		public Material material;
		public Font font;
		public Vector2 position = new Vector2(0, 0);
		public string textMeshPrefab = "Prefabs/ButtonText";
		public float pressedScale = 0.9f;
		public float pressedPositionScale = 0.9f;
		public Color color = new Color(1f, 1f, 1f, 1f);
		public Vector2 scale = new Vector2(1f, 1f);

		delegate float GetZDelegate();
		/// <summary>
		/// Bound to the owning button's GetZ in Init, so each relayout places the text at the
		/// parent's current Z minus 10.
		/// </summary>
		GetZDelegate GetParentZ;

		/// <summary>
		/// Scale factor for the mesh. It is the localized pair's FontScale when textFromLocal is
		/// set, and otherwise characterSize divided by 100, so the default 28 gives 0.28.
		/// </summary>
		float LocalizationSize()
		{
			if (textFromLocal)
			{
				return local.FontScale();
			}
			else
			{
				return characterSize / 100f;
			}
		}

		public void SetDirty()
		{
			RepositionAndResize();
		}

		/// <summary>
		/// Writes local scale and position from the current settings. Unpressed, characterSize 28
		/// and scale (1,1) give scale (0.28, 0.28). Pressed, pressedScale 0.9 makes that 0.252 and
		/// position (0, 22) becomes (0, 19.8). Z is always the parent's Z minus 10, so the text
		/// follows SetZ through SetDirty.
		/// </summary>
		void RepositionAndResize()
		{
			float localizedScale = LocalizationSize();
			if (!pushed)
			{
				buttonText.transform.localScale = new Vector3(localizedScale * scale.x, localizedScale * scale.y, 1f);
				buttonText.transform.localPosition = new Vector3(position.x, position.y, GetParentZ() - 10f);
			}
			else
			{
				buttonText.transform.localScale = new Vector3(pressedScale * localizedScale * scale.x, pressedScale * localizedScale * scale.y, 1f);
				buttonText.transform.localPosition = new Vector3(position.x * pressedPositionScale, position.y * pressedPositionScale, GetParentZ() - 10f);
			}
		}

		/// <summary>
		/// Shows the pair's string, copies its font size into characterSize and rescales at once.
		/// </summary>
		public void SetLocale(StringSizePair locale)
		{
			this.local = locale;
			textMesh.text = this.local.str;
			characterSize = this.local.fontSize;
			RepositionAndResize();
		}

		public string Text
		{
			get { return textMesh.text; }
			// With textFromLocal set, the value goes to LocalizationManager.GetLocalizedText and
			// the result is applied through SetLocale, which also rescales. The plain path only
			// changes the string, so a changed characterSize needs SetDirty afterwards.
			set 
			{ 
				if (textFromLocal)
				{
					SetLocale(LocalizationManager.GetLocalizedText(value)); 
				}
				else
				{
					textMesh.text = value; 
				}
			}
		}

		public bool TextFromLocal
		{
			get { return textFromLocal; }
			set { textFromLocal = value; }
		}

		public bool Pushed
		{
			get { return pushed; }
			// Relayouts immediately, so Init must already have run.
			set 
			{ 
				pushed = value;
				RepositionAndResize();
			}
		}

		public bool Disabled
		{
			set
			{
				// The null check lets the Enabled setter run before Init has created the mesh.
				if (textMesh != null)
				{
					if (value)
					{
						// Gray is the colour's channels weighted 0.3, 0.59 and 0.11 and summed,
						// with alpha kept. White stays 1.0; pure red becomes 0.3 gray.
						Vector3 start = new Vector3(color.r, color.g, color.b);
						Vector3 BW = new Vector3(0.3f, 0.59f, 0.11f);
						float newColor = Vector3.Dot(start, BW);
						textMesh.renderer.material.color = new Color(newColor, newColor, newColor, color.a);
					}
					else
					{
						textMesh.renderer.material.color = color;
					}
				}
			}
		}

		public bool Visible
		{
			set
			{
				// Shows or hides the whole text GameObject through the legacy active flag.
				textMesh.gameObject.active = value;
			}
		}

		public TextMesh Textmesh
		{ get { return textMesh; } }

		/// <summary>
		/// Creates the mesh from textMeshPrefab and parents it to the button. The button's normal
		/// sprite must already exist, because the render queue is set one above its sprite
		/// manager's queue and GetParentZ reads that sprite's Z. Each call makes a new mesh;
		/// Button.Init destroys an earlier one that is its child before calling this.
		/// </summary>
		public void Init(Button button)
		{
			buttonText = (GameObject)GameObject.Instantiate(AssetLoader.Load<GameObject>(textMeshPrefab));
			textMesh = buttonText.GetComponent<TextMesh>();
			textMesh.renderer.material = material;
			textMesh.renderer.material.color = color;
			textMesh.renderer.material.renderQueue = button.NormalButtonSprite.manager.GetRenderQueue() + 1;
			textMesh.font = font;
			buttonText.transform.parent = button.transform;
			GetParentZ = new GetZDelegate(button.GetZ);
			// Goes through the Text setter, so textFromLocal decides whether text is shown
			// literally or passed to localization.
			Text = text;
			RepositionAndResize();
		}

		/// <summary>
		/// Same setup for a RadioButton. When textVisible is false the initial text is not applied,
		/// and the mesh keeps whatever text the prefab carries.
		/// </summary>
		public void Init(RadioButton button, bool textVisible)
		{
			buttonText = (GameObject)GameObject.Instantiate(AssetLoader.Load<GameObject>(textMeshPrefab));
			textMesh = buttonText.GetComponent<TextMesh>();
			textMesh.renderer.material = material;
			textMesh.renderer.material.color = color;
			textMesh.renderer.material.renderQueue = button.NormalButtonSprite.manager.GetRenderQueue() + 1;
			textMesh.font = font;
			buttonText.transform.parent = button.transform;
			GetParentZ = new GetZDelegate(button.GetZ);

			if (textVisible)
			{
				Text = text;
			}

			RepositionAndResize();
		}
	}

	public int mSubMenuID;
	/// <summary>
	/// The two popup flags are read by OnButtonInfo to decide whether hovering enters info mode.
	/// </summary>
	public bool mHasResourcePopup = false;
	public bool mHasTextPopup = false;

	private const int IPOD_OFFSET_X = 32;
	private const int IPOD_OFFSET_Y = 64;
	private const float BUTTON_INFO_TRIGGER_TIME = 0.3f;
	/// <summary>
	/// Position the normal sprite is placed at. SetBoxColliderPosition and InputIsOverButton treat
	/// it as the sprite's top-left corner in a space where y grows downward.
	/// </summary>
	public Vector2 ScreenPosition = new Vector2(0,0);
	public bool RepositionWithPlateform = true;
	/// <summary>
	/// Logical enabled flag read by input handling. SetEnabled changes it together with the sprites
	/// through the Enabled setter.
	/// </summary>
	public bool ButtonIsEnable = true;
	public bool ButtonIsVisible = true;
	/// <summary>
	/// When false, Start initializes the button itself; otherwise a public Init overload must be
	/// called.
	/// </summary>
	public bool InstanciatedFromCode = true;
	/// <summary>
	/// An empty down, over or disabled name falls back to the normal sprite in CreateButtonSprites.
	/// These names must not be null, because their Length is read.
	/// </summary>
	public string NormalSpriteName = string.Empty;
	public string DownSpriteName = string.Empty;
	public string OverSpriteName = string.Empty;
	public string DisabledSpriteName = string.Empty;
	/// <summary>
	/// An empty overlay name leaves that sprite unset. The rest of the class touches all four
	/// sprites of a set whenever its normal sprite exists, so a set is expected to have all four
	/// names.
	/// </summary>
	public string NormalOverlaySpriteName = string.Empty;
	public string DownOverlaySpriteName = string.Empty;
	public string OverOverlaySpriteName = string.Empty;
	public string DisabledOverlaySpriteName = string.Empty;
	public string SecondNormalOverlaySpriteName = string.Empty;
	public string SecondDownOverlaySpriteName = string.Empty;
	public string SecondOverOverlaySpriteName = string.Empty;
	public string SecondDisabledOverlaySpriteName = string.Empty;
	/// <summary>
	/// Offset from ScreenPosition to each overlay. InitButtonSprite replaces both offsets when a
	/// second overlay exists.
	/// </summary>
	public Vector2 OverlayOffset = new Vector2();
	public Vector2 SecondOverlayOffset = new Vector2();
	public string mAssociatedAction = string.Empty;
	public string mTooltipTitleID = string.Empty;
	public string mTooltipTextID = string.Empty;
	/// <summary>
	/// Margins shared by the collider and InputIsOverButton; SetColliderResize changes them and
	/// resizes the collider too.
	/// </summary>
	public ColliderResize colliderResize = new ColliderResize();
	/// <summary>
	/// When false, hovering never shows the over image.
	/// </summary>
	public bool OverEnabled = true;
	public float extraScaling = 0.5f;

	private bool mPushed = false;
	/// <summary>
	/// Set while the hover image is shown, so leaving hides it again and SetVisible can restore it.
	/// </summary>
	private bool mOver = false;
	private bool mIsInfoMode = false;
	/// <summary>
	/// Records that OnButtonInfo was sent, so OnButtonQuit is sent exactly once when the pointer
	/// leaves.
	/// </summary>
	private bool mIsInfoModePC = false;
	/// <summary>
	/// Lets a press on a disabled button run the hold timer until release.
	/// </summary>
	private bool mClickOnDisabled = false;
	private Timer mHoldTimer = new Timer();
	/// <summary>
	/// Set by the cheat toggle; while true, SetEnabled ignores every call.
	/// </summary>
	private bool mForceDisable = false;

	public delegate void ButtonEmptyDelegate(Button button);
	/// <summary>
	/// Raised after the OnButtonClicked message when a press is released with the pointer still
	/// over the button.
	/// </summary>
	public event ButtonEmptyDelegate OnButtonClicked;

	public TextLabel textLabel = new TextLabel();
	/// <summary>
	/// The side labels are replaced by every Init with CreateTextLabel defaults, and show the
	/// numbers set by SetTradeLabelValues.
	/// </summary>
	TextLabel labelTradeLeft = new TextLabel();
	TextLabel labelTradeRight = new TextLabel();

	public Sprite NormalButtonSprite
	{
		get { return mNormalButtonSprite;}
		set { mNormalButtonSprite=value; }
	}

	public Sprite OverButtonSprite
	{
		get { return mOverButtonSprite; }
		set { mOverButtonSprite = value; }
	}

	public Sprite DownButtonSprite
	{
		get { return mDownButtonSprite; }
		set { mDownButtonSprite = value; }
	}

	/// <summary>
	/// Passes the pressed state to all three labels so they shrink with the down image; callers
	/// swap the sprites separately.
	/// </summary>
	public bool Pushed
	{
		get { return mPushed; }
		set 
		{ 
			mPushed = value;
			textLabel.Pushed = value;
			labelTradeLeft.Pushed = value;
			labelTradeRight.Pushed = value;
		}
	}

	public bool Enabled
	{
		get { return enabled; }
		// The getter reports the MonoBehaviour's enabled flag, not ButtonIsEnable. The setter
		// grays the labels even when the button is invisible, but changes sprite flags only while
		// visible, so hidden buttons stay hidden. It then shows the normal or disabled image,
		// always hides the down image, and switches an overlay set only when that set's normal
		// sprite exists.
		private set 
		{
			textLabel.Disabled = !value;
			labelTradeLeft.Disabled = !value;
			labelTradeRight.Disabled = !value;

			if(!ButtonIsVisible)
			{
				return;
			}
			mNormalButtonSprite.hidden = !value;
			if(mDownButtonSprite != null)
			{
				mDownButtonSprite.hidden = true;
			}
			mDisabledButtonSprite.hidden = value;
			if(mNormalOverlayButtonSprite != null)
			{
				mNormalOverlayButtonSprite.hidden = !value;
				mDisabledOverlayButtonSprite.hidden = value;
			}

			if(mSecondNormalOverlayButtonSprite != null)
			{
				mSecondNormalOverlayButtonSprite.hidden = !value;
				mSecondDisabledOverlayButtonSprite.hidden = value;
			}
		}
	}

	private Sprite mNormalButtonSprite;
	private Sprite mDownButtonSprite;
	private Sprite mOverButtonSprite;
	private Sprite mDisabledButtonSprite;
	private Sprite mNormalOverlayButtonSprite;
	private Sprite mDownOverlayButtonSprite;
	private Sprite mOverOverlayButtonSprite;
	private Sprite mDisabledOverlayButtonSprite;
	private Sprite mSecondNormalOverlayButtonSprite;
	private Sprite mSecondDownOverlayButtonSprite;
	private Sprite mSecondOverOverlayButtonSprite;
	private Sprite mSecondDisabledOverlayButtonSprite;

	/// <summary>
	/// When true, Update casts its own ray on left mouse down and sends OnHitByRayCast to itself if
	/// its collider is hit.
	/// </summary>
	public bool DoesItsOwnRaycasting = false;
	/// <summary>
	/// When null, InputIsOverButton uses the main camera and the own-raycast path looks up a camera
	/// GameObject by name.
	/// </summary>
	public Camera cameraOverride = null;

	public int UID
	{
		get;
		set;
	}

	#region UTILITIES
	public Vector2 GetCenterPosition()
	{
		return mNormalButtonSprite.GetCenterPosition();
	}

	/// <summary>
	/// Depth of the normal sprite, which the labels use as their reference.
	/// </summary>
	public float GetZ()
	{
		return mNormalButtonSprite.GetZ();
	}

	/// <summary>
	/// Moves each existing state sprite, but not the overlays, and relayouts the main label, whose
	/// Z follows GetZ. The next UpdatePosition sets every sprite back to -800.
	/// </summary>
	public void SetZ(float z)
	{
		if (mNormalButtonSprite != null)
			mNormalButtonSprite.SetZ(z);

		if (mDownButtonSprite != null)
			mDownButtonSprite.SetZ(z);

		if (mDisabledButtonSprite != null)
			mDisabledButtonSprite.SetZ(z);

		if (mOverButtonSprite != null)
			mOverButtonSprite.SetZ(z);

		if (textLabel != null)
			textLabel.SetDirty();

	}
	#endregion

	// Use this for initialization
	void Start () 
	{
		// Only buttons not built from code initialize here; code-built ones call a public Init,
		// which would otherwise run twice.
		if(!InstanciatedFromCode)
		{
			Init();
		}
	}
	
	/// <summary>
	/// Replaces the first overlay set. Old sprites are freed before new ones are created, then
	/// layers, positions, offsets and the enabled look are reapplied through InitButtonSprite.
	/// </summary>
	public void AddOverlay(string normalOverlaySpriteName,string downOverlaySpriteName,string overOverlaySpriteName,string disableOverlaySpriteName,Vector2 overlayOffset)
	{
		NormalOverlaySpriteName = normalOverlaySpriteName;
		DownOverlaySpriteName = downOverlaySpriteName;
		OverOverlaySpriteName = overOverlaySpriteName;
		DisabledOverlaySpriteName = disableOverlaySpriteName;
		OverlayOffset = overlayOffset;

		ClearSpriteOverlay();
		CreateOverlay();
		SetSpriteToAppropriateLayer();
		InitButtonSprite();
	}

	/// <summary>
	/// Same as above, but keeps the current OverlayOffset.
	/// </summary>
	public void AddOverlay(string normalOverlaySpriteName,string downOverlaySpriteName,string overOverlaySpriteName,string disableOverlaySpriteName)
	{
		NormalOverlaySpriteName = normalOverlaySpriteName;
		DownOverlaySpriteName = downOverlaySpriteName;
		OverOverlaySpriteName = overOverlaySpriteName;
		DisabledOverlaySpriteName = disableOverlaySpriteName;

		ClearSpriteOverlay();
		CreateOverlay();
		SetSpriteToAppropriateLayer();
		InitButtonSprite();
	}

	/// <summary>
	/// Replaces the second overlay set the same way. Once it exists, InitButtonSprite recomputes
	/// both offsets, so the offset passed here is overwritten.
	/// </summary>
	public void AddSecondOverlay(string normalOverlaySpriteName,string downOverlaySpriteName,string overOverlaySpriteName,string disableOverlaySpriteName,Vector2 overlayOffset)
	{
		SecondNormalOverlaySpriteName = normalOverlaySpriteName;
		SecondDownOverlaySpriteName = downOverlaySpriteName;
		SecondOverOverlaySpriteName = overOverlaySpriteName;
		SecondDisabledOverlaySpriteName = disableOverlaySpriteName;
		SecondOverlayOffset = overlayOffset;

		ClearSecondSpriteOverlay();
		CreateSecondOverlay();
		SetSpriteToAppropriateLayer();
		InitButtonSprite();
	}

	/// <summary>
	/// Offsets come from InitButtonSprite's recomputation.
	/// </summary>
	public void AddSecondOverlay(string normalOverlaySpriteName,string downOverlaySpriteName,string overOverlaySpriteName,string disableOverlaySpriteName)
	{
		SecondNormalOverlaySpriteName = normalOverlaySpriteName;
		SecondDownOverlaySpriteName = downOverlaySpriteName;
		SecondOverOverlaySpriteName = overOverlaySpriteName;
		SecondDisabledOverlaySpriteName = disableOverlaySpriteName;

		ClearSecondSpriteOverlay();
		CreateSecondOverlay();
		SetSpriteToAppropriateLayer();
		InitButtonSprite();
	}

	/// <summary>
	/// Places the two number labels a quarter of the normal sprite's width either side of the label
	/// origin, at height 22; a width of 200 puts them at x -50 and 50. SetDirty at the end applies
	/// the new characterSize, which is set after Text.
	/// </summary>
	public void SetTradeLabelValues(int left, int right, int charSize)
	{
		float y_Pos = 22f;
		
		labelTradeLeft.Text = left.ToString();
		labelTradeLeft.characterSize = charSize;
		Vector2 pos = new Vector2(-(NormalButtonSprite.width / 4.0f), y_Pos);
		labelTradeLeft.position = pos;
		
		labelTradeRight.Text = right.ToString();
		labelTradeRight.characterSize = charSize;
		Vector2 pos2 = new Vector2(NormalButtonSprite.width / 4.0f, y_Pos);
		labelTradeRight.position = pos2;
		
		labelTradeLeft.SetDirty();
		labelTradeRight.SetDirty();
	}

	/// <summary>
	/// Frees and clears each first-overlay sprite that exists, so CreateOverlay starts from an
	/// empty set.
	/// </summary>
	private void ClearSpriteOverlay()
	{

		if(mNormalOverlayButtonSprite != null)
		{
			mNormalOverlayButtonSprite.FreeSprite();
			mNormalOverlayButtonSprite = null;
		}
		if(mDownOverlayButtonSprite != null)
		{
			mDownOverlayButtonSprite.FreeSprite();
			mDownOverlayButtonSprite = null;
		}	
		if(mOverOverlayButtonSprite != null)
		{
			mOverOverlayButtonSprite.FreeSprite();
			mOverOverlayButtonSprite = null;
		}
		if(mDisabledOverlayButtonSprite != null)
		{
			mDisabledOverlayButtonSprite.FreeSprite();
			mDisabledOverlayButtonSprite = null;
		}
	}

	/// <summary>
	/// Same as ClearSpriteOverlay, for the second overlay set.
	/// </summary>
	private void ClearSecondSpriteOverlay()
	{
		if(mSecondNormalOverlayButtonSprite != null)
		{
			mSecondNormalOverlayButtonSprite.FreeSprite();
			mSecondNormalOverlayButtonSprite = null;
		}
		if(mSecondDownOverlayButtonSprite != null)
		{
			mSecondDownOverlayButtonSprite.FreeSprite();
			mSecondDownOverlayButtonSprite = null;
		}	
		if(mSecondOverOverlayButtonSprite != null)
		{
			mSecondOverOverlayButtonSprite.FreeSprite();
			mSecondOverOverlayButtonSprite = null;
		}
		if(mSecondDisabledOverlayButtonSprite != null)
		{
			mSecondDisabledOverlayButtonSprite.FreeSprite();
			mSecondDisabledOverlayButtonSprite = null;
		}
	}

	/// <summary>
	/// Creates only the overlays whose names are non-empty. The Add methods clear the set first so
	/// old sprites are not left behind.
	/// </summary>
	private void CreateOverlay()
	{
		if(!string.IsNullOrEmpty(NormalOverlaySpriteName))
		{
			mNormalOverlayButtonSprite = SpriteSet.InstanciateSprite(NormalOverlaySpriteName);
		}

		if(!string.IsNullOrEmpty(DownOverlaySpriteName))
		{
			mDownOverlayButtonSprite = SpriteSet.InstanciateSprite(DownOverlaySpriteName);
		}

		if(!string.IsNullOrEmpty(OverOverlaySpriteName))
		{
			mOverOverlayButtonSprite = SpriteSet.InstanciateSprite(OverOverlaySpriteName);
		}

		if(!string.IsNullOrEmpty(DisabledOverlaySpriteName))
		{
			mDisabledOverlayButtonSprite = SpriteSet.InstanciateSprite(DisabledOverlaySpriteName);
		}
	}

	private void CreateSecondOverlay()
	{
		if(!string.IsNullOrEmpty(SecondNormalOverlaySpriteName))
		{
			mSecondNormalOverlayButtonSprite = SpriteSet.InstanciateSprite(SecondNormalOverlaySpriteName);
		}
		
		if(!string.IsNullOrEmpty(SecondDownOverlaySpriteName))
		{
			mSecondDownOverlayButtonSprite = SpriteSet.InstanciateSprite(SecondDownOverlaySpriteName);
		}
		
		if(!string.IsNullOrEmpty(SecondOverOverlaySpriteName))
		{
			mSecondOverOverlayButtonSprite = SpriteSet.InstanciateSprite(SecondOverOverlaySpriteName);
		}
		
		if(!string.IsNullOrEmpty(SecondDisabledOverlaySpriteName))
		{
			mSecondDisabledOverlayButtonSprite = SpriteSet.InstanciateSprite(SecondDisabledOverlaySpriteName);
		}
	}

	/// <summary>
	/// Copies another button's sprite names, action and tooltip settings, and takes its TextLabel
	/// object by reference. Init then binds that shared label to a new mesh on this button, while
	/// the old mesh stays under the source button.
	/// </summary>
	public void Init(Button button, Vector2 screenPos)
	{
		textLabel = button.textLabel;
		Init(button.NormalSpriteName, button.DownSpriteName, button.OverSpriteName, button.DisabledSpriteName, screenPos, button.mAssociatedAction,
			button.mSubMenuID, button.ButtonIsEnable, button.mHasResourcePopup, button.mHasTextPopup, button.mTooltipTitleID, button.mTooltipTextID);
	}

	public void Init(string normalSpriteName, string downSpriteName, string overSpriteName, string disableSpriteName,
		Vector2 screenPos, string associatedAction, int submenuID, bool isEnable, bool hasResourcePopup, bool hasTextPopup, string tooltipTextID, string tooltipTitleID, TextLabel text)
	{
		// Sets the label object to use before the full Init builds its mesh.
		textLabel = text;
		Init(normalSpriteName, downSpriteName, overSpriteName, disableSpriteName, screenPos, associatedAction, submenuID, isEnable, hasResourcePopup, hasTextPopup, tooltipTitleID, tooltipTextID);
	}

	/// <summary>
	/// Stores every setting and runs the private Init, which builds the sprites, collider and
	/// labels.
	/// </summary>
	public void Init(string normalSpriteName, string downSpriteName, string overSpriteName, string disableSpriteName, Vector2 screenPos, string associatedAction,int submenuID, bool isEnable, bool hasResourcePopup, bool hasTextPopup,string tooltipTitleID,string tooltipTextID)
    {

		this.NormalSpriteName = normalSpriteName;
		this.DownSpriteName = downSpriteName;
		this.OverSpriteName = overSpriteName;
		this.DisabledSpriteName = disableSpriteName;
		this.ScreenPosition = screenPos;
		this.mAssociatedAction = associatedAction;
		this.mSubMenuID = submenuID;
		this.ButtonIsEnable = isEnable;
		this.mHasResourcePopup = hasResourcePopup;
		this.mHasTextPopup = hasTextPopup;
		this.mTooltipTitleID = tooltipTitleID;
		this.mTooltipTextID = tooltipTextID;
		Init();
    }

	/// <summary>
	/// Order matters here. The sprites must exist before they are layered and positioned, and the
	/// collider is placed from the positioned normal sprite. The labels need the normal sprite's
	/// manager and Z.
	/// </summary>
	private void Init()
	{
		CreateButtonSprites();
		SetSpriteToAppropriateLayer();

		InitButtonSprite();

		SetBoxColliderPosition();

		// Meshes left under this transform by an earlier Init, such as one run through
		// UpdateSprite, are destroyed so labels are not duplicated.
		if (textLabel.Textmesh != null && textLabel.Textmesh.transform.parent == transform)
			Destroy(textLabel.Textmesh.gameObject);
		textLabel.Init(this);

		if (labelTradeLeft.Textmesh != null && labelTradeLeft.Textmesh.transform.parent == transform)
			Destroy(labelTradeLeft.Textmesh.gameObject);
		if (labelTradeRight.Textmesh != null && labelTradeRight.Textmesh.transform.parent == transform)
			Destroy(labelTradeRight.Textmesh.gameObject);
		// The side labels are always replaced with fresh defaults, which drops any values from
		// SetTradeLabelValues.
		labelTradeLeft = CreateTextLabel();
		labelTradeRight = CreateTextLabel();
		labelTradeLeft.Init(this);
		labelTradeRight.Init(this);

		// The enabled look is applied first, then SetVisible settles which single image of each
		// set is shown.
		Enabled = ButtonIsEnable;
		SetVisible(ButtonIsVisible);

		// Tells other components on this GameObject that the button is built; no receiver is
		// required.
		SendMessage("OnButtonInit", SendMessageOptions.DontRequireReceiver);

	}

	/// <summary>
	/// Defaults for the side labels: size 28, a dark red colour, a font and material loaded from
	/// fixed asset paths, placed 22 units up, 0.9 pressed shrink, and literal text.
	/// </summary>
	private TextLabel CreateTextLabel()
	{
		TextLabel textLabel = new TextLabel();
		textLabel.characterSize = 28;
		textLabel.color = new Color(145f / 255f, 16f / 255f, 16f / 255f);
		textLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
		textLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
		textLabel.position = new Vector2(0, 22f);
		textLabel.pressedPositionScale = 0.9f;
		textLabel.pressedScale = 0.9f;
		textLabel.textFromLocal = false;

		return textLabel;
	}

	/// <summary>
	/// UpdatePosition recentres the over sprite on the normal one, so this offset lasts only until
	/// the next reposition.
	/// </summary>
	public void ApplyOffsetToOverSprite(Vector2 v)
	{
		mOverButtonSprite.SetPosition(mOverButtonSprite.GetPosition() + v);
	}

	/// <summary>
	/// Same as ApplyOffsetToOverSprite, for the down sprite.
	/// </summary>
	public void ApplyOffsetToDownSprite(Vector2 v)
	{
		mDownButtonSprite.SetPosition(mDownButtonSprite.GetPosition() + v);
	}

	/// <summary>
	/// Frees all four state sprites and clears their references, so UpdatePosition then does
	/// nothing. An overlay set is freed as a whole when its normal sprite exists. Labels, collider
	/// and GameObject stay in place.
	/// </summary>
	public void FreeButton()
	{
		ButtonIsEnable = false;
		mNormalButtonSprite.FreeSprite();
		mDownButtonSprite.FreeSprite();
		mOverButtonSprite.FreeSprite();
		mDisabledButtonSprite.FreeSprite();

		mNormalButtonSprite = null;
		mDownButtonSprite = null;
		mOverButtonSprite = null;
		mDisabledButtonSprite = null;

		if(mNormalOverlayButtonSprite != null)
		{
			mNormalOverlayButtonSprite.FreeSprite();
			mDownOverlayButtonSprite.FreeSprite();
			mOverOverlayButtonSprite.FreeSprite();
			mDisabledOverlayButtonSprite.FreeSprite();

			mNormalOverlayButtonSprite = null;
			mDownOverlayButtonSprite = null;	
			mOverOverlayButtonSprite = null;
			mDisabledOverlayButtonSprite = null;
		}

		if(mSecondNormalOverlayButtonSprite != null)
		{
			mSecondNormalOverlayButtonSprite.FreeSprite();
			mSecondDownOverlayButtonSprite.FreeSprite();
			mSecondOverOverlayButtonSprite.FreeSprite();
			mSecondDisabledOverlayButtonSprite.FreeSprite();
			
			mSecondNormalOverlayButtonSprite = null;
			mSecondDownOverlayButtonSprite = null;	
			mSecondOverOverlayButtonSprite = null;
			mSecondDisabledOverlayButtonSprite = null;
		}
	}

	#region SPRITE CREATION
	/// <summary>
	/// Creates one sprite per state. A state with an empty name gets its own instance of the normal
	/// image, so every state sprite is non-null afterwards.
	/// </summary>
	private void CreateButtonSprites()
	{
		mNormalButtonSprite = SpriteSet.InstanciateSprite(NormalSpriteName);

		if (DownSpriteName.Length == 0)
		{
			mDownButtonSprite = SpriteSet.InstanciateSprite(NormalSpriteName);
		}
		else
		{
			mDownButtonSprite = SpriteSet.InstanciateSprite(DownSpriteName);
		}

		if (OverSpriteName.Length == 0)
		{
			mOverButtonSprite = SpriteSet.InstanciateSprite(NormalSpriteName);
		}
		else
		{
			mOverButtonSprite = SpriteSet.InstanciateSprite(OverSpriteName);
		}

		if (DisabledSpriteName.Length == 0)
		{
			mDisabledButtonSprite = SpriteSet.InstanciateSprite(NormalSpriteName);
		}
		else
		{
			mDisabledButtonSprite = SpriteSet.InstanciateSprite(DisabledSpriteName);
		}
	}

	/// <summary>
	/// Base state sprites go on layer 2, overlays on 3 and the over sprite on 4. SetDrawLayer
	/// likewise keeps the over sprite two layers above the others.
	/// </summary>
	private void SetSpriteToAppropriateLayer()
	{
		mNormalButtonSprite.SetDrawLayer(2);
		mDownButtonSprite.SetDrawLayer(2);
		mOverButtonSprite.SetDrawLayer(4);
		mDisabledButtonSprite.SetDrawLayer(2);
		
		if(mNormalOverlayButtonSprite != null)
		{
			mNormalOverlayButtonSprite.SetDrawLayer(3);
			mDownOverlayButtonSprite.SetDrawLayer(3);
			mOverOverlayButtonSprite.SetDrawLayer(3);
			mDisabledOverlayButtonSprite.SetDrawLayer(3);
		}

		if(mSecondNormalOverlayButtonSprite != null)
		{
			mSecondNormalOverlayButtonSprite.SetDrawLayer(3);
			mSecondDownOverlayButtonSprite.SetDrawLayer(3);
			mSecondOverOverlayButtonSprite.SetDrawLayer(3);
			mSecondDisabledOverlayButtonSprite.SetDrawLayer(3);
		}
	}
	#endregion

	/// <summary>
	/// Moves the whole button, including overlays and collider.
	/// </summary>
	public void SetButtonPosition(Vector2 NewPosition)
	{
		ScreenPosition = NewPosition;
		UpdatePosition();
	}

	private void InitButtonSprite()
	{
		mNormalButtonSprite.SetPosition(ScreenPosition);
		// With two overlays, each is centred on a quarter point of the normal sprite, 30 units
		// down. Width 200 and overlay width 40 give x offsets 30 and 130. This needs the first
		// overlay to exist whenever the second does.
		if(mSecondNormalOverlayButtonSprite != null)
		{
			// Recalculating overlayOffset for normal button
			OverlayOffset = new Vector2(mNormalButtonSprite.width / 4.0f - mNormalOverlayButtonSprite.width / 2.0f, 30f);
			
			// Recalculating secondOverlayOffset for normal button
			SecondOverlayOffset = new Vector2(mNormalButtonSprite.width / 4.0f * 3f - mSecondNormalOverlayButtonSprite.width / 2.0f, 30f);
		}
		
		// Applies the enabled or disabled images, then hides the down and over images so the
		// button starts in its resting look.
		Enabled = ButtonIsEnable;
		mDownButtonSprite.hidden = true;
		mOverButtonSprite.hidden = true;

		if(mNormalOverlayButtonSprite != null)
		{
			mDownOverlayButtonSprite.hidden = true;
			mOverOverlayButtonSprite.hidden = true;
		}

		if(mSecondNormalOverlayButtonSprite != null)
		{
			mSecondDownOverlayButtonSprite.hidden = true;
			mSecondOverOverlayButtonSprite.hidden = true;
		}

		UpdatePosition();
	}

	/// <summary>
	/// Centres the GameObject, and with it the collider, on the normal sprite, negating y into
	/// world space. A sprite at (100, 50) sized 80 by 40 gives (140, -70).
	/// </summary>
	void SetBoxColliderPosition()
	{
		Vector2 spritePos = mNormalButtonSprite.GetPosition();
		
		spritePos.x += mNormalButtonSprite.width / 2;
		spritePos.y = -spritePos.y - mNormalButtonSprite.height / 2;
		gameObject.transform.position = spritePos;
		UpdateColliderSize();
	}

	public void SetColliderResize(ColliderResize resize)
	{
		colliderResize = resize;
		UpdateColliderSize();
	}

	/// <summary>
	/// Adds a BoxCollider if missing, sized to the normal sprite plus the ColliderResize growth and
	/// shifted by its Center. For 100 by 50 with left 10, right 20 and no vertical margin, size is
	/// (130, 50, 1) and centre (5, 0, 0).
	/// </summary>
	public void UpdateColliderSize()
	{
		BoxCollider bCollider = gameObject.GetComponent<BoxCollider>();

		if(bCollider == null)
			bCollider = gameObject.AddComponent<BoxCollider>();

		bCollider.size = new Vector3(mNormalButtonSprite.width + colliderResize.Size.x, mNormalButtonSprite.height + colliderResize.Size.y, 1);
		bCollider.center = new Vector3(colliderResize.Center.x, colliderResize.Center.y, 0);
	}

	private void Update()
	{

		// Uses cameraOverride or a camera found by name, and sends OnHitByRayCast to itself for
		// each ray hit on its own GameObject.
		if((DoesItsOwnRaycasting) && (Input.GetMouseButtonDown(0)))
		{
			RaycastHit[] hits;

			Camera camera = cameraOverride;
            if (camera == null)
            {
                GameObject go = GameObject.Find("AutoAdjustingCamera");
                if (go == null)
                    go = GameObject.Find("AutoAdjustingCamera_2");
				camera = go.GetComponent<Camera>();
            }

			Ray ray = camera.ScreenPointToRay(Input.mousePosition);
			hits= (Physics.RaycastAll (ray));

			foreach(RaycastHit hit in hits)
			{
				GameObject goToTest = hit.collider.gameObject;
	            if (goToTest == gameObject)
	            {
					goToTest.SendMessage("OnHitByRayCast", hits.Length, SendMessageOptions.DontRequireReceiver);
	            }
			}

		}

		// A disabled or hidden button cannot stay pressed.
		if(!ButtonIsEnable || !ButtonIsVisible)
			Pushed = false;

		if(ButtonIsVisible)
		{
			// Hovering outside pause sends OnButtonInfo every frame. The over image appears only
			// when the button is enabled, OverEnabled is set and the normal image is visible, so
			// it stays off while the down or disabled image shows.
			if (InputIsOverButton() && !PauseManager.Instance().IsPauseActivated())
			{
				this.SendMessage("OnButtonInfo", SendMessageOptions.DontRequireReceiver);
				mIsInfoModePC = true;
				if (ButtonIsEnable && !mNormalButtonSprite.hidden && OverEnabled)
				{
					mOver = true;
					mOverButtonSprite.hidden = false;
				}
			}
			else if (mIsInfoModePC)
			{
				// Leaving after a hover sends OnButtonQuit once and hides the over image.
				this.SendMessage("OnButtonQuit", SendMessageOptions.DontRequireReceiver);
				mIsInfoModePC = false;
				if (mOver && OverEnabled)
				{
					mOver = false;
					mOverButtonSprite.hidden = true;
				}
			}
		}

		mIsInfoMode = false;
		
		if (Pushed)
		{
			
			// While pressed, the hover image stays hidden and the hold timer runs.
			mOverButtonSprite.hidden = true;
			mHoldTimer.Update();
			// On release it sends OnButtonQuit first, then a click only if the pointer is still
			// over the button, then ReleaseButton. The early return skips the cheat keys for this
			// frame.
			if (Input.GetMouseButtonUp(0))
			{
				this.SendMessage("OnButtonQuit", SendMessageOptions.DontRequireReceiver);
				if (InputIsOverButton() && !mIsInfoMode)
				{
					this.SendMessage("OnButtonClicked", SendMessageOptions.DontRequireReceiver);
					if(OnButtonClicked != null)
					{
						OnButtonClicked(this);
					}
				}
				ReleaseButton();
				return;
			}
			else
			{
				// Checks if it's pressed or hovered
				if (InputIsOverButton())
				{
					mNormalButtonSprite.hidden = true;
					mDownButtonSprite.hidden = false;
					textLabel.Pushed = true;
					labelTradeRight.Pushed = true;
					labelTradeLeft.Pushed = true;
					if(mNormalOverlayButtonSprite != null)
					{
						mNormalOverlayButtonSprite.hidden = true;
						mDownOverlayButtonSprite.hidden = false;
					}
					if(mSecondNormalOverlayButtonSprite != null)
					{
						mSecondNormalOverlayButtonSprite.hidden = true;
						mSecondDownOverlayButtonSprite.hidden = false;
					}
				}
				else
				{
					mNormalButtonSprite.hidden = false;
					mDownButtonSprite.hidden = true;
					textLabel.Pushed = false;
					labelTradeLeft.Pushed = false;
					labelTradeRight.Pushed = false;
					if(mNormalOverlayButtonSprite != null)
					{
						mNormalOverlayButtonSprite.hidden = false;
						mDownOverlayButtonSprite.hidden = true;
					}
					if(mSecondNormalOverlayButtonSprite != null)
					{
						mSecondNormalOverlayButtonSprite.hidden = false;
						mSecondDownOverlayButtonSprite.hidden = true;
					}
				}
			}
		}
		else
		{
			if (mClickOnDisabled)
				mHoldTimer.Update();
		}
		if (ConfigSwitcher.IsCheatEnabled)
		{
			// do the disable button
			if ((Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6)) && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
			{
				if (ButtonIsEnable)
				{
					SetEnabled(false);
					mForceDisable = true;
				}
				else
				{
					mForceDisable = false;
					SetEnabled(true);
				}
			}

			// do the switch between states
			else if ((Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7)) && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
			{
				// Ctrl+7 swaps the visibility of the normal and down images.
				mNormalButtonSprite.hidden = !(mNormalButtonSprite.hidden);
				mDownButtonSprite.hidden = !(mDownButtonSprite.hidden);
			}
		}
	
	}

	/// <summary>
	/// Hides every sprite, then shows one image per set for the current state. It shows down when
	/// pressed with the pointer over the button, over on top of normal while hovering, normal
	/// otherwise, or disabled when ButtonIsEnable is false. The labels follow the visibility flag
	/// only.
	/// </summary>
	public void SetVisible(bool val)
	{
		ButtonIsVisible = val;

		mDownButtonSprite.hidden = true;
		mOverButtonSprite.hidden = true;
		mNormalButtonSprite.hidden = true;
		mDisabledButtonSprite.hidden = true;

		if(mNormalOverlayButtonSprite != null)
		{
			mDownOverlayButtonSprite.hidden = true;
			mOverOverlayButtonSprite.hidden = true;
			mNormalOverlayButtonSprite.hidden = true;
			mDisabledOverlayButtonSprite.hidden = true;
		}

		if(mSecondNormalOverlayButtonSprite != null)
		{
			mSecondDownOverlayButtonSprite.hidden = true;
			mSecondOverOverlayButtonSprite.hidden = true;
			mSecondNormalOverlayButtonSprite.hidden = true;
			mSecondDisabledOverlayButtonSprite.hidden = true;
		}

		if(ButtonIsVisible)
		{
			if(ButtonIsEnable)
		    {
				if(Pushed && InputIsOverButton())
			    {
					mDownButtonSprite.hidden = false;
					if(mNormalOverlayButtonSprite != null)
					{
						mDownOverlayButtonSprite.hidden = false;
					}

					if(mSecondNormalOverlayButtonSprite != null)
					{
						mSecondDownOverlayButtonSprite.hidden = false;
					}
			    }
			    else if (mOver && OverEnabled)
			    {
					mOverButtonSprite.hidden = false;
					mNormalButtonSprite.hidden = false;

					if(mNormalOverlayButtonSprite != null)
					{
						mOverOverlayButtonSprite.hidden = false;
					}

					if(mSecondNormalOverlayButtonSprite != null)
					{
						mSecondOverOverlayButtonSprite.hidden = false;
					}


					if(mNormalOverlayButtonSprite != null)
					{
						mNormalOverlayButtonSprite.hidden = false;
					}

					if(mSecondNormalOverlayButtonSprite != null)
					{
						mSecondNormalOverlayButtonSprite.hidden = false;
					}
			    }
				else
				{
					mNormalButtonSprite.hidden = false;
					if(mNormalOverlayButtonSprite != null)
					{
						mNormalOverlayButtonSprite.hidden = false;
					}

					if(mSecondNormalOverlayButtonSprite != null)
					{
						mSecondNormalOverlayButtonSprite.hidden = false;
					}
				}
		    }
			else
			{
				mDisabledButtonSprite.hidden = false;
				if(mNormalOverlayButtonSprite != null)
				{
					mDisabledOverlayButtonSprite.hidden = false;
				}

				if(mSecondNormalOverlayButtonSprite != null)
				{
					mSecondDisabledOverlayButtonSprite.hidden = false;
				}
			}
		}

		textLabel.Visible = this.ButtonIsVisible;
		labelTradeRight.Visible = this.ButtonIsVisible;
		labelTradeLeft.Visible = this.ButtonIsVisible;
	}

	public void SetEnabled(bool val)
	{
		// Does nothing while force-disabled or when the value is unchanged; otherwise updates the
		// flag and the sprites together.
		if (!mForceDisable)
		{
			if (ButtonIsEnable == val)
				return;

			ButtonIsEnable = val;
			Enabled = ButtonIsEnable;
		}
	}

	public void UpdateSprite(string normalSpriteName, string downSpriteName, string overSpriteName, string disableSpriteName)
	{
		// Skips the rebuild when all four names match. Otherwise it frees the four state sprites
		// and reruns Init, which recreates them and the label meshes; overlays are kept and
		// repositioned.
		if (normalSpriteName == NormalSpriteName && downSpriteName == DownSpriteName && overSpriteName == OverSpriteName && disableSpriteName == DisabledSpriteName)
			return;

		NormalSpriteName = normalSpriteName;
		DownSpriteName = downSpriteName;
		OverSpriteName = overSpriteName;
		DisabledSpriteName = disableSpriteName;
		
		mNormalButtonSprite.FreeSprite();
		mDownButtonSprite.FreeSprite();
		mOverButtonSprite.FreeSprite();
		mDisabledButtonSprite.FreeSprite();

		mNormalButtonSprite = null;
		mDownButtonSprite = null;
		mOverButtonSprite = null;
		mDisabledButtonSprite = null;

		Init();
	}

	private void OnHitByRayCast()
	{
		// Starts a press: an enabled, visible button shows its down images and restarts the hold
		// timer. A disabled one only flags the click and restarts the timer, which Update then
		// advances while unpressed.
		if(ButtonIsEnable)
		{
			if (ButtonIsVisible)
			{
				this.Pushed = true;
				mNormalButtonSprite.hidden = true;
				mDownButtonSprite.hidden = false;
				if (mNormalOverlayButtonSprite != null)
				{
					mNormalOverlayButtonSprite.hidden = true;
					mDownOverlayButtonSprite.hidden = false;
				}

				if (mSecondNormalOverlayButtonSprite != null)
				{
					mSecondNormalOverlayButtonSprite.hidden = true;
					mSecondDownOverlayButtonSprite.hidden = false;
				}
				mHoldTimer.resetTime();
				mHoldTimer.startTime();
			}
		}
		else
		{
			this.mClickOnDisabled = true;
			mHoldTimer.resetTime();
			mHoldTimer.startTime();
		}
	}

	private void ReleaseButton()
	{
		// Only an enabled button restores its resting images. The timer and the info and
		// disabled-click flags are always reset.
		if(ButtonIsEnable)
		{	
			this.Pushed = false;
			if(mNormalButtonSprite != null)
			{
				mNormalButtonSprite.hidden = false;
			}
			if(mDownButtonSprite != null)
			{
				mDownButtonSprite.hidden = true;
			}

			if(mNormalOverlayButtonSprite != null)
			{
				mNormalOverlayButtonSprite.hidden = false;
				mDownOverlayButtonSprite.hidden = true;
			}

			if(mSecondNormalOverlayButtonSprite != null)
			{
				mSecondNormalOverlayButtonSprite.hidden = false;
				mSecondDownOverlayButtonSprite.hidden = true;
			}
		}

		mHoldTimer.stopTime ();
		mHoldTimer.resetTime ();

		mIsInfoMode = false;
		mClickOnDisabled = false;
	}

	private void OnButtonInfo()
	{
		// Runs on the OnButtonInfo message that Update sends while hovering. It stops and resets
		// the hold timer, and enters info mode when the button has a popup.
		mHoldTimer.stopTime();
		mHoldTimer.resetTime();
		if (mHasResourcePopup || mHasTextPopup)
		{
			mIsInfoMode = true;
		}
	}

	public bool InputIsOverButton()
	{
		// Converts the mouse to world space at the near plane, negates y into the sprite's
		// downward-y space and measures from ScreenPosition. The point must lie within -left to
		// width + right and -top to height + bottom, edges included; width 100 with left 10 and
		// right 5 accepts x from -10 to 105.
		Camera cam = cameraOverride;
		if (cam == null)
			cam = Camera.mainCamera;

		Vector3 adjustSpritePos = Vector3.zero;

		Vector3 temp = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, cam.nearClipPlane));
		temp.y = -temp.y;
		Vector2 pointFlipped = temp - new Vector3(ScreenPosition.x, ScreenPosition.y, 0);

		float minX = -adjustSpritePos.x - colliderResize.left;
		float maxX = adjustSpritePos.x + colliderResize.right + mNormalButtonSprite.width;
		float minY = -adjustSpritePos.y - colliderResize.top;
		float maxY = adjustSpritePos.y + colliderResize.bottom + mNormalButtonSprite.height;

		if (pointFlipped.x < minX || pointFlipped.x > maxX)
			return false;

		if (pointFlipped.y < minY || pointFlipped.y > maxY)
			return false;

		return true;
	}

	/// <summary>
	/// Sets the state sprites' layers, with the over sprite two above; overlays are unchanged.
	/// </summary>
	public void SetDrawLayer(int layer)
	{
		if(this.mNormalButtonSprite != null)
		{
			this.mNormalButtonSprite.SetDrawLayer(layer);
		}
		if(this.mDownButtonSprite != null)
		{
			this.mDownButtonSprite.SetDrawLayer(layer);
		}
		if(this.mOverButtonSprite != null)
		{
			this.mOverButtonSprite.SetDrawLayer(layer + 2);
		}
		if(this.mDisabledButtonSprite != null)
		{
			this.mDisabledButtonSprite.SetDrawLayer(layer);
		}
	}

    void OnApplicationFocus(bool focus)
    {
        //Fixing a bug with unity not sending OnButtonQuit when some system pop up appears, thus preventing the flow for opening system popups twice
        if (focus)
        {
            if (ButtonIsEnable)
            {
                // Clears ButtonIsEnable until the end of the frame, so an Update in between resets
                // Pushed and a press held across the focus change is dropped.
                StartCoroutine(delayAction());
            }
        }
    }

    private IEnumerator delayAction()
    {
        ButtonIsEnable = false;
        yield return new WaitForEndOfFrame();
        ButtonIsEnable = true;
    }

	public void UpdatePosition()
	{
		// Places the normal sprite at ScreenPosition and centres the down, over and disabled
		// sprites on it, so images of different sizes share one centre. Every sprite gets Z -800,
		// overlays sit at ScreenPosition plus their offsets, and the collider follows. Nothing
		// happens once FreeButton has cleared the normal sprite.
		if(mNormalButtonSprite != null)
		{
			mNormalButtonSprite.SetPosition (ScreenPosition);
			mDownButtonSprite.SetCenterPosition(mNormalButtonSprite.GetCenterPosition());
			mOverButtonSprite.SetCenterPosition(mNormalButtonSprite.GetCenterPosition());
			mDisabledButtonSprite.SetCenterPosition(mNormalButtonSprite.GetCenterPosition());
            mNormalButtonSprite.SetZ(-800f);
            mDownButtonSprite.SetZ(-800f);
            mOverButtonSprite.SetZ(-800f);
            mDisabledButtonSprite.SetZ(-800f);

			if (mNormalOverlayButtonSprite != null)
			{
				mNormalOverlayButtonSprite.SetPosition (ScreenPosition + OverlayOffset);
				mDownOverlayButtonSprite.SetPosition (ScreenPosition + OverlayOffset);
				mOverOverlayButtonSprite.SetPosition (ScreenPosition + OverlayOffset);
				mDisabledOverlayButtonSprite.SetPosition (ScreenPosition + OverlayOffset);
                mNormalOverlayButtonSprite.SetZ(-800f);
                mDownOverlayButtonSprite.SetZ(-800f);
                mOverOverlayButtonSprite.SetZ(-800f);
                mDisabledOverlayButtonSprite.SetZ(-800f);
			}
			if (mSecondNormalOverlayButtonSprite != null)
			{
				mSecondNormalOverlayButtonSprite.SetPosition (ScreenPosition + SecondOverlayOffset);
				mSecondDownOverlayButtonSprite.SetPosition (ScreenPosition + SecondOverlayOffset);
				mSecondOverOverlayButtonSprite.SetPosition (ScreenPosition + SecondOverlayOffset);
				mSecondDisabledOverlayButtonSprite.SetPosition (ScreenPosition + SecondOverlayOffset);
                mSecondNormalOverlayButtonSprite.SetZ(-800f);
                mSecondDownOverlayButtonSprite.SetZ(-800f);
                mSecondOverOverlayButtonSprite.SetZ(-800f);
                mSecondDisabledOverlayButtonSprite.SetZ(-800f);
			}
			SetBoxColliderPosition();
		}
	}
}
