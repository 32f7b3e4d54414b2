/*
 * Displays a scenario dialog box built from three stacked sprites (top, middle, bottom) around
 * this object's TextMesh, and fades it in with the attached UnityTween. SetText localizes and
 * wraps the text, stretches the middle sprite to the text height, places the three pieces, picks a
 * fade and rebuilds the continue and skip buttons. When the speaker changes while a box is up,
 * only a new top sprite fades in over the old one. Update re-transforms the sprites each frame
 * and, once the tween completes, swaps in the new top sprite and reveals the buttons. CloseDialog
 * frees the sprites and buttons and hides the text, and a later SetText rebuilds them.
 */
using UnityEngine;

public class ScenarioDisplay : MonoBehaviour
{
	public Color FontColor = new Color();
	/// <summary>
	/// GetWidth returns this fixed value, while the layout in SetText uses the middle sprite's own
	/// width.
	/// </summary>
	const int BOX_WIDTH = 302;
	
	/// <summary>
	/// Fetched from this GameObject in SetText. It stays null until the first SetText, so
	/// CanInteract returns true before then.
	/// </summary>
	UnityTween mTween = null;
	bool mVisible = false;

	/// <summary>
	/// Top sprite for a new speaker, faded in over the current one. Update promotes it to
	/// mTopSprite once the tween completes.
	/// </summary>
	Sprite mTempTopSprite = null;
	/// <summary>
	/// The three box pieces are created together in SetText and freed together in CloseDialog, so a
	/// null check on mTopSprite alone stands for all three.
	/// </summary>
	Sprite mTopSprite = null;
	Sprite mMiddleSprite = null;
	Sprite mBottomSprite = null;
	
	bool mCanClickToContinue = false;
	GameObject mContinueButton = null;
	GameObject mSkipButton = null;
	/// <summary>
	/// Copy of the SetText argument. Update reads it to decide whether to reveal the continue
	/// button after the fade.
	/// </summary>
	bool mDisplayClickToContinue;
	public bool mResized = false;
	bool dontDisplaySkip;
	
	/// <summary>
	/// Indexed by the DialogCharacter value cast to int, so the entry order has to match that enum.
	/// </summary>
	string[] mTopSpriteNames = new string[]{
			"", 
			"tuto2_top_touti",
			"tuto2_top_hattie",
			"tuto2_top_senmout",
			"tuto2_top_hapou",
			"tuto2_top_kanak",
			"tuto2_top_nomade"};
	
	public bool CanClickToContinue()
	{
		return mCanClickToContinue;
	}
	
	public bool IsVisible()
	{
		return mVisible;
	}

    /// <summary>
    /// Reads mBottomSprite, so it fails while no box exists, for example after CloseDialog.
    /// </summary>
    public Vector2 ArrowStart
    {
        get { return mBottomSprite.GetCenterPosition(); }
    }

    /// <summary>
    /// Returns false only while a fade-in is still running.
    /// </summary>
    public bool CanInteract()
    {
        if(mTween != null)
        {
            return mTween.IsTweenCompleted();
        }
        return true;
    }

    /// <summary>
    /// The remaining duration of every alpha and sprite-alpha entry is cut to zero before the
    /// sprites those entries point at are freed.
    /// </summary>
    public void CloseDialog()
	{
		if (mTween != null)
		{
			for (int i = 0; i < mTween.alphas.Length; ++i)
			{
				mTween.alphas[i].totalTime = 0f;
			}
			for (int i = 0; i < mTween.spriteAlphas.Length; ++i)
			{
				mTween.spriteAlphas[i].totalTime = 0f;
			}
		}
		
		if (mTopSprite != null)
		{
			mTopSprite.FreeSprite();
			mMiddleSprite.FreeSprite();
			mBottomSprite.FreeSprite();
			mTopSprite = null;
			mMiddleSprite = null;
			mBottomSprite = null;
		}
		if (mTempTopSprite != null)
		{
			mTempTopSprite.FreeSprite();
			mTempTopSprite = null;
		}
		
		// The text is hidden by zeroing its material alpha. Its content is left in place.
		TextMesh meshText = gameObject.GetComponent<TextMesh>();
		Color color = meshText.renderer.material.color;
		color.a = 0f;
		meshText.renderer.material.color = color;
		
		// The skip button is created in the same SetText call as the continue button, so one check
		// covers both.
		if (mContinueButton != null)
		{
			mContinueButton.GetComponent<Button>().FreeButton();
			mSkipButton.GetComponent<Button>().FreeButton();
			Destroy(mContinueButton);
			Destroy(mSkipButton);
		}
		mVisible = false;
	}

	public void SetText(DialogCharacter chr, string textID, bool displayClickToContinue, bool dontDisplaySkip, Vector2 offset)
	{
		ContinueScript.ActionTrigerred = false;
		// Default anchor. A non-zero offset replaces both values, with y negated: an offset of
		// (100, 50) gives x = 100 and y = -50.
		float xValue = 230;
		float yValue = -230;
		
		if (offset != Vector2.zero)
		{
			xValue = offset.x;
			yValue = -offset.y;
		}
		
		// On WorldMap levels, x is shifted by the camera's left edge in world space, plus 500 for
		// any scenario level other than 102. For example, with the edge at -400 and level 5, x =
		// 230 - 400 + 500 = 330.
		if (LoadLevelHelper.LoadedLevelName.StartsWith("WorldMap"))
		{
			int scenarioLevel = GameObject.Find("WorldMapGui").GetComponent<WorldMapGUI>().scenarioLevel;
			
			Camera cam = GameObject.Find("AutoAdjustingCamera_menu").camera;
			
			Vector3 CamLowerLimit = cam.ViewportToWorldPoint(new Vector3(0, 0, 0));
			if (scenarioLevel == 102)
				xValue += CamLowerLimit.x;
			else
				xValue += CamLowerLimit.x + 500;
				
		}
		this.dontDisplaySkip = dontDisplaySkip;
		
		// showDisplayBox is set when a box is already up but for another speaker, which selects
		// the top-sprite cross-fade. noPreviousDisplayBox is set when no box exists, which selects
		// the full fade-in.
		bool showDisplayBox = false;
		bool noPreviousDisplayBox = true;

		StringSizePair str = LocalizationManager.GetLocalizedText (textID);
		// Every "%%" in the localized text is replaced with the current profile name.
		str.str = str.str.Replace("%%", SaveGameGlobals.Instance.CurrentProfile.ProfileName);
		mDisplayClickToContinue = displayClickToContinue;
		mVisible = true;
		if (str != null)
		{
			AudioManager.PlayOneShotSFX("013_dialog_change_page");
			if (mTopSprite != null)
			{
				noPreviousDisplayBox = false;
			}
			if (mTopSprite != null && mTopSprite.Name != mTopSpriteNames[(int) chr])
			{
			    showDisplayBox = true;
			}
			
			gameObject.transform.localScale = new Vector3(1f, 1f, 1f) * str.FontScale();

            TextMesh meshText = gameObject.GetComponent<TextMesh>();
			meshText.text = str.str;
			
			// Existing sprites are reused, so on a speaker change mTopSprite still shows the
			// previous speaker until Update swaps it.
			if (mTopSprite == null)
			{
				mTopSprite = SpriteSet.InstanciateSprite( mTopSpriteNames[(int) chr] );
			}
			if (mMiddleSprite == null)
			{
				mMiddleSprite = SpriteSet.InstanciateSprite("tuto2_middle");
			}
			if (mBottomSprite == null)
			{
				mBottomSprite = SpriteSet.InstanciateSprite("tuto2_bottom");
			}
			// Text is wrapped to the middle sprite's width less a 50-unit margin.
			InsertCarriageReturn(mMiddleSprite.width - 50);
								
			// calculate resolution
			int resolution = PlatformConfig.IsHiDef ? 1 : 2;
			MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
			// The half-height is rounded up to a multiple of resolution. For example, extents.y =
			// 37.2 with resolution 2 gives ceil(18.6) * 2 = 38.
			int referencePositionY = Mathf.CeilToInt(meshRenderer.bounds.extents.y / resolution) * resolution;
			// calculate compatible text height
			int dialogHeight = Mathf.CeilToInt((meshRenderer.bounds.size.y + -10) / (resolution * 2)) * resolution * 2;
			// assign new position to gameobject
			gameObject.transform.position = new Vector3(xValue, yValue - (float)referencePositionY, -730f);

			// Sprite y grows downward, the negation of world y. posY centres the middle sprite on
			// the text, the top piece sits its own height above it and the bottom piece sits
			// dialogHeight below. For example, size.y = 74.4 with resolution 2 gives dialogHeight
			// = ceil(64.4 / 4) * 4 = 68.
			float posX = xValue - mMiddleSprite.width * 0.5f;
			float posY = referencePositionY - yValue - dialogHeight * 0.5f;
			mMiddleSprite.SetSizeXY(mMiddleSprite.width, dialogHeight);
			mTopSprite.SetPosition(posX, posY - mTopSprite.height);
			mMiddleSprite.SetPosition(posX, posY);
			mBottomSprite.SetPosition(posX, posY + dialogHeight);
			// The middle piece goes on layer 0 and the caps on layer -1.
			mTopSprite.SetDrawLayer(-1);
			mMiddleSprite.SetDrawLayer(0);
			mBottomSprite.SetDrawLayer(-1);
			mTopSprite.SetZ(-725);
			mMiddleSprite.SetZ(-725);
			mBottomSprite.SetZ(-725);
			// A fresh box starts fully transparent so the tween below can fade it from 0 to 1.
			if (noPreviousDisplayBox)
			{
				mTopSprite.SetColor(new Color(0, 0, 0, 0));
				mMiddleSprite.SetColor(new Color(0, 0, 0, 0));
				mBottomSprite.SetColor(new Color(0, 0, 0, 0));
			}
			mTopSprite.Transform();
			mMiddleSprite.Transform();
			mBottomSprite.Transform();
			
			mTween = gameObject.GetComponent<UnityTween>();
			
			TweenSpriteAlphaObject spriteAlpha = null;
			// Speaker change: the new top sprite is parented here, placed at z -730 in front of
			// the -725 pieces, and faded in alone while the middle and bottom pieces stay as they
			// are.
			if (showDisplayBox == true)
			{
				mTempTopSprite = SpriteSet.InstanciateSprite(mTopSpriteNames[(int) chr]);
				mTempTopSprite.SetDrawLayer(0);
				mTempTopSprite.clientTransform.parent = gameObject.transform;
				mTempTopSprite.SetPosition(posX, posY - mTempTopSprite.height);
				mTempTopSprite.SetZ(-730);
				mTempTopSprite.SetColor(new Color(0, 0, 0, 0));
				mTempTopSprite.hidden = false;
			    mTempTopSprite.Transform();
				mTween.spriteAlphas = new TweenSpriteAlphaObject[1];

				spriteAlpha = new TweenSpriteAlphaObject(mTempTopSprite);
				spriteAlpha.ease = Ease.Linear;
			    spriteAlpha.startValue = 0;
    		    spriteAlpha.tweenValue = 1;
    		    spriteAlpha.totalTime = 0.75f;
				mTween.spriteAlphas[0] = spriteAlpha;
				mTween.Start();
			}			
			else if (noPreviousDisplayBox == true)
			{
				mTween.spriteAlphas = new TweenSpriteAlphaObject[3];

				spriteAlpha = new TweenSpriteAlphaObject(mTopSprite);
				spriteAlpha.ease = Ease.Linear;
			    spriteAlpha.startValue = 0;
    		    spriteAlpha.tweenValue = 1;
    		    spriteAlpha.totalTime = 0.75f;
				mTween.spriteAlphas[0] = spriteAlpha;

				spriteAlpha = new TweenSpriteAlphaObject(mMiddleSprite);
				spriteAlpha.ease = Ease.Linear;
			    spriteAlpha.startValue = 0;
    		    spriteAlpha.tweenValue = 1;
    		    spriteAlpha.totalTime = 0.75f;
				mTween.spriteAlphas[1] = spriteAlpha;

				spriteAlpha = new TweenSpriteAlphaObject(mBottomSprite);
				spriteAlpha.ease = Ease.Linear;
			    spriteAlpha.startValue = 0;
    		    spriteAlpha.tweenValue = 1;
    		    spriteAlpha.totalTime = 0.75f;
				mTween.spriteAlphas[2] = spriteAlpha;

				mTween.Start();
			}
			
			// Buttons are rebuilt on every call, so the previous pair is freed and destroyed
			// first.
			if (mContinueButton != null)
			{
				mContinueButton.GetComponent<Button>().FreeButton();
				mSkipButton.GetComponent<Button>().FreeButton();
				Destroy(mContinueButton);
				Destroy(mSkipButton);
			}
			
			// Continue button creation
			mContinueButton = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
			mContinueButton.name = "ScenarioDisplay_continue";
			ContinueScript script = mContinueButton.AddComponent<ContinueScript>();
			
			Button continueButton = mContinueButton.GetComponent<Button>();
			Vector2 position = mBottomSprite.GetPosition() + (new Vector2(26, 10));
			string continueKey = "CLICK_TO_CONTINUE";
			
			continueButton.Init("tuto2_button_continue_normal", "tuto2_button_continue_down",
			                    "tuto2_button_continue_rollover", "tuto2_button_continue_disable",
			                   position, string.Empty, 0, true, false, false, 
			                   string.Empty, string.Empty, CreateTextLabelForButton(continueKey));

			// The continue button stays hidden during a fade, and for good when
			// displayClickToContinue is false. Otherwise Update reveals it once the tween
			// completes.
			if (noPreviousDisplayBox || !displayClickToContinue || showDisplayBox)
			{
				mCanClickToContinue = false;
				continueButton.SetVisible(false);
			}

			Button.ColliderResize resize = new Button.ColliderResize();
			
			// The click area is enlarged by 10 units on each side.
			resize.top = resize.bottom = resize.left = resize.right = 10;
			continueButton.SetColliderResize(resize);
			
			// Skip button creation
			mSkipButton = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
			mSkipButton.name = "ScenarioDisplay_skip";
			mSkipButton.AddComponent<SkipScript>();
							
			Button skipButton = mSkipButton.GetComponent<Button>();
			position = mTopSprite.GetPosition() + (new Vector2(56, 84));
			skipButton.Init("tuto2_button_skip_normal", "tuto2_button_skip_down",
			                "tuto2_button_skip_rollover", "tuto2_button_skip_disable",
			                position, string.Empty, 0, true, false, false, string.Empty, string.Empty, CreateTextLabelForButton("SKIP"));

			// Set rectangle boundary of SKIP button to prevent dialog skip when SKIP button is clicked
			Vector2 pos = skipButton.NormalButtonSprite.GetPosition();
			// The y value is negated to turn the sprite's downward y into the rectangle's
			// coordinates.
			script.SetSkipButtonBound(new Rect(pos.x, -pos.y, skipButton.NormalButtonSprite.width, skipButton.NormalButtonSprite.height));

			if (noPreviousDisplayBox || dontDisplaySkip || showDisplayBox)
			{
				skipButton.SetVisible(false);
			}
            // One queue step above the box sprites' manager, so the text renders over the box.
            meshText.renderer.material.renderQueue = mMiddleSprite.manager.GetRenderQueue() + 1;
        }
	}
    public Vector3 GetPostion()
    {
        return gameObject.transform.position;
	}

	public int GetWidth()
	{
		return BOX_WIDTH;
	}
	
	/// <summary>
	/// Applies the same linear 0-to-1, 0.75 s settings that SetText writes out inline.
	/// </summary>
	TweenSpriteAlphaObject SetTween(TweenSpriteAlphaObject spriteAlpha)
	{
		spriteAlpha.ease = Ease.Linear;
		spriteAlpha.startValue = 0;
		spriteAlpha.tweenValue = 1;
		spriteAlpha.totalTime = 0.75f;
		
		return spriteAlpha;
	}
	
	/// <summary>
	/// Picks one of four offsets from mBottomSprite. The second branch is reached only when
	/// mResized is true and ResizeNeeded is false, and the last only when mResized is false and
	/// ResizeNeeded is true.
	/// </summary>
	Vector2 SetContinueButtonPosition(bool ResizeNeeded)
	{
		Vector2 position;
		
		if (mResized == false && ResizeNeeded == false)
		{		
			position = mBottomSprite.GetPosition() + (new Vector2(26, 10));
		}
		else if (ResizeNeeded == false)
		{
			position = mBottomSprite.GetPosition() + (new Vector2(89, 17));
		}
		else if (mResized == true && ResizeNeeded == true)
		{
			position = mBottomSprite.GetPosition() + (new Vector2(14, 15));
		}
		else
		{
			position = mBottomSprite.GetPosition() + (new Vector2(-50, 8));
		}
		return position;
	}
	
	/// <summary>
	/// The incoming pos is overwritten in every branch, so only the two flags and mTopSprite's
	/// position decide the result.
	/// </summary>
	Vector2 SetSkipButtonPosition(bool ResizeNeeded, Vector2 pos)
	{
		if (mResized == false && ResizeNeeded == false)
		{
			pos = mTopSprite.GetPosition() + (new Vector2(56, 82));
		}
		else if (mResized == true && ResizeNeeded == false)
		{
			pos = mTopSprite.GetPosition() + (new Vector2(105, 90));
		}
		else if (mResized == true && ResizeNeeded == true)
		{
			pos = mTopSprite.GetPosition() + (new Vector2(27, 41));
		}
		else
		{
			pos = mTopSprite.GetPosition() + (new Vector2(-22, 34));
		}
		return pos;
	}
	
	/// <summary>
	/// Halves the normal, down and over sprites. The disable sprite keeps its size.
	/// </summary>
	static void ScaleDownButtonSprite(Button button)
	{
		button.NormalButtonSprite.SetSizeXY(button.NormalButtonSprite.width / 2, button.NormalButtonSprite.height / 2);
		button.DownButtonSprite.SetSizeXY(button.DownButtonSprite.width / 2, button.DownButtonSprite.height / 2);
		button.OverButtonSprite.SetSizeXY(button.OverButtonSprite.width / 2, button.OverButtonSprite.height / 2);
	}
	
	static void ScaleUpButtonSprite(Button button)
	{
		button.NormalButtonSprite.SetSizeXY(button.NormalButtonSprite.width * 2, button.NormalButtonSprite.height * 2);
		button.DownButtonSprite.SetSizeXY(button.DownButtonSprite.width * 2, button.DownButtonSprite.height * 2);
		button.OverButtonSprite.SetSizeXY(button.OverButtonSprite.width * 2, button.OverButtonSprite.height * 2);
	}
	
	/// <summary>
	/// Font size and text both come from the localized entry, so textFromLocal is false to keep the
	/// label from localizing the text a second time.
	/// </summary>
	private static Button.TextLabel CreateTextLabelForButton(string localeID)
	{
		StringSizePair text = LocalizationManager.GetLocalizedText(localeID);
		Button.TextLabel textLabel = new Button.TextLabel();
		textLabel.characterSize = text.fontSize;
		textLabel.color = new Color(43f / 255f, 43f / 255f, 38f / 255f);
		textLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
		textLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
		textLabel.position = new Vector2(0, 0);
		textLabel.pressedPositionScale = 0.9f;
		textLabel.pressedScale = 0.9f;
		textLabel.textFromLocal = false;
		textLabel.text = text.str;
		
		return textLabel;
	}
	
	/// <summary>
	/// StringUtils.WrapText edits the TextMesh in place, and SetText measures the renderer bounds
	/// after it.
	/// </summary>
	void InsertCarriageReturn(float maxWidth)
	{
		TextMesh meshText = gameObject.GetComponent<TextMesh>();
		
		StringUtils.WrapText(meshText, maxWidth);
	}
	
	//----------------------
	// Load
	//----------------------
	void Start ()
	{
		// Sets z to -730, the same depth SetText uses, and starts the text with FontColor at zero
		// alpha.
		TextMesh meshText = gameObject.GetComponent<TextMesh>();
        Vector3 position = gameObject.transform.position;
        position.z = -730f;
        gameObject.transform.position = position;

        FontColor.a = 0f;
 		meshText.renderer.material.color = FontColor;
		
        ScenarioManager.RegisterBeginEvent(new ScenarioManager.ScenarioEventDelegate(OnScenarioEvent));
    }

    public void OnScenarioEvent(ScenarioManager.ScenarioEvent scenarioEvent)
    {
        // Only Misc targets are handled. Other events are ignored.
        ScenarioManager.ScenarioAnimationTarget.Misc scenarioEventMisc = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Misc;
		
		if (scenarioEventMisc == null)
		{
			return;
		}
        // display tutorial
        if (scenarioEventMisc.Target == "dialog")
        {
			TutorialAnimation ta = ScenarioManager.TutorialAnimation;
			// Needs a box on screen, since it reads mTopSprite. The animation is placed at the top
			// sprite's centre offset by (300, 30).
			ta.DisplayTutorialAnimation(mTopSprite.GetCenterPosition() + new Vector2(300,30), scenarioEvent.AnimType);
        }
    }
	
	//----------------------
	// Update
	//----------------------
	void Update()
	{
        if (mTopSprite != null)
        {	
		    mTopSprite.Transform();
		    mMiddleSprite.Transform();
		    mBottomSprite.Transform();
        
		    // Once the fade completes, the old top sprite is freed and the incoming one takes over
		    // on layer -1 at z -725.
		    if (mTween.IsTweenCompleted())
		    {
			    if (mTempTopSprite != null)
			    {
				    mTopSprite.FreeSprite();
				    mTopSprite = mTempTopSprite;
				    mTopSprite.SetDrawLayer(-1);
				    mTopSprite.SetZ(-725);
				    mTempTopSprite = null;
			    }
			    if (mDisplayClickToContinue == true)
			    {
				    mCanClickToContinue = true;
				    mContinueButton.GetComponent<Button>().SetVisible(true);
			    }
			    // The skip button is shown here unless the dontDisplaySkip argument given
			    // to SetText asked to keep it hidden.
			    if (!dontDisplaySkip)
			    {
				    mSkipButton.GetComponent<Button>().SetVisible(true);
			    }
		    }
        }
		
		// The incoming top sprite is not one of the three pieces above, so it is transformed
		// separately.
		if (mTempTopSprite != null)
		{
	        mTempTopSprite.Transform();
		}
	}
	
	private static bool IsWorldMapTutorial
	{
		// Reads Application.loadedLevelName, whereas SetText checks
		// LoadLevelHelper.LoadedLevelName.
		get { return (Application.loadedLevelName.StartsWith( "WorldMap")); }
	}
}
