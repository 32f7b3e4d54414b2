/*
 * Shows a scenario dialog box built from top, middle and bottom box sprites and a character
 * portrait, with this object's TextMesh holding the wrapped localized text, plus continue and skip
 * buttons. SetText lays the box out around a fixed centre, and either fades the whole box in
 * (first page) or cross-fades the portrait when the character changes. Update advances the shared
 * fade timer, sets alpha, and reveals the buttons only once no fade is running. CloseDialog frees
 * the sprites and buttons and clears fade state, so the next SetText fades in again.
 */
using UnityEngine;

public class ScenarioDialogDisplay : MonoBehaviour {

	/// <summary>
	/// Seconds a fade lasts; Update compares mFadeTimer against it, so at 0.375 s elapsed alpha is
	/// 0.5.
	/// </summary>
	private const float FadeDuration = 0.75f;
	
	/// <summary>
	/// Shared by both fade kinds: started in SetText, advanced and reset in Update, reset in
	/// CloseDialog.
	/// </summary>
	Timer mFadeTimer = new Timer();

	bool mVisible = false;

	/// <summary>
	/// Incoming portrait during a cross-fade; Update frees the old portrait and moves this one into
	/// mCharacterSprite when the fade completes.
	/// </summary>
	Sprite mCharacterTempSprite = null;
	/// <summary>
	/// A non-null top sprite marks the box as built: SetText skips the fade-in, and Update and
	/// CloseDialog act only while it is set.
	/// </summary>
	Sprite mTopSprite = null;
	Sprite mCharacterSprite = null;
	Sprite mMiddleSprite = null;
	Sprite mBottomSprite = null;
	
	bool mCanClickToContinue;
	
	GameObject mContinueButton;
	GameObject mSkipButton;
	
	bool mDisplayClickToContinue;
	bool mDontDisplaySkip;
	
	bool mCrossFade;
	bool mFadeAll;
	
	/// <summary>
	/// Indexed by (int)DialogCharacter with entry 0 empty; the last two names match, so switching
	/// between those two characters starts no cross-fade.
	/// </summary>
	string[] CharacterSpriteNames = {
		string.Empty,
		"tuto2_dialog_01",
		"tuto2_dialog_02",
		"tuto2_dialog_03",
		"tuto2_dialog_04",
		"tuto2_dialog_04"
	};
	
	/// <summary>
	/// Start forces its alpha to 0 before applying it to the text material.
	/// </summary>
	public Color FontColor = new Color();

	public bool CanClickToContinue()
	{
		return mCanClickToContinue;	
	}
	
	public bool IsVisible()
	{
		return mVisible;	
	}
	
	/// <summary>
	/// Returns true while either the full fade-in or the portrait cross-fade is running.
	/// </summary>
	public bool CanInteract()
	{
		return mFadeAll || mCrossFade;	
	}
	
	public void CloseDialog()
	{
		// Only the top sprite is checked because SetText creates all four box and portrait sprites
		// in the same call.
		if(null != mTopSprite)
		{
			mTopSprite.FreeSprite();
			mMiddleSprite.FreeSprite();
			mBottomSprite.FreeSprite();
			mCharacterSprite.FreeSprite();
			
			mCharacterSprite = null;
			
			mTopSprite = null;
			mMiddleSprite = null;
			mBottomSprite = null;
		}
		
		if(null != mCharacterTempSprite)
		{
			mCharacterTempSprite.FreeSprite();
			mCharacterTempSprite = null;
		}
		
		// The text is hidden by zeroing its material alpha; its content is left as it was.
		TextMesh textMesh = gameObject.GetComponent<TextMesh>();
		Color color = textMesh.renderer.material.color;
		color.a = 0;
		textMesh.renderer.material.color = color;
		
		if(mContinueButton != null)
		{
			mContinueButton.GetComponent<Button>().FreeButton();
			mSkipButton.GetComponent<Button>().FreeButton();
			
			Destroy(mContinueButton);
			Destroy(mSkipButton);
		}
		// With the flags cleared and mTopSprite null, the next SetText takes the fade-in path.
		mFadeTimer.stopTime();
		mFadeTimer.resetTime();
		mCrossFade = false;
		mFadeAll = false;
		mVisible = false;		
	}
	
	/// <summary>
	/// When the localized text is missing, only the flags and mVisible are updated and nothing is
	/// drawn or rebuilt.
	/// </summary>
	public void SetText(DialogCharacter chr, string textID, bool displayClickToContinue, bool dontDisplaySkip)
	{
		ContinueScript.ActionTrigerred = false;
		
		// Fixed centre of the middle box sprite in sprite layout coordinates.
		float x = 512.0f;
		float y = 384.0f;
		
		mDontDisplaySkip = dontDisplaySkip;
		bool changedCharacter = false;
		bool fadeIn = true;
		
		StringSizePair str = LocalizationManager.GetLocalizedText(textID);
		
		mDisplayClickToContinue = displayClickToContinue;
		
		mVisible = true;	
		if(str != null)
		{
			AudioManager.PlayOneShotSFX("013_dialog_change_page");
			
			// A fade-in runs only when the box is not already on screen.
			if(null != mTopSprite)
			{
				fadeIn = false;
			}
			
			// The portrait sprite's name is compared with the requested one; the current portrait
			// is kept and the new one is loaded into mCharacterTempSprite further down.
			if(null != mCharacterSprite && mCharacterSprite.Name != CharacterSpriteNames[(int)chr])
			{
				changedCharacter = true;	
			}
			
			gameObject.transform.localScale = (new Vector3(1.0f, 1.0f, 1.0f)) * str.FontScale();
			
			TextMesh textMesh = gameObject.GetComponent<TextMesh>();
			textMesh.text = str.str;
			textMesh.alignment = TextAlignment.Right;
			
			// Box height is 270 on hi-def and 540 otherwise.
			int platformFactor = PlatformConfig.IsHiDef ? 1 : 2;
			float boxHeight = 270 * platformFactor;
			
			if(null == mTopSprite)
			{
				mTopSprite = SpriteSet.InstanciateSprite("tuto2_dialog_box_top");
			}
			
			if(null == mMiddleSprite)
			{
				mMiddleSprite = SpriteSet.InstanciateSprite("tuto2_dialog_box_center");
			}
			
			if(null == mBottomSprite)
			{
				mBottomSprite = SpriteSet.InstanciateSprite("tuto2_dialog_box_down");
			}
			
			if(null == mCharacterSprite)
			{
				mCharacterSprite = SpriteSet.InstanciateSprite(CharacterSpriteNames[(int)chr]);
			}
			
			// Wrap width leaves room for the portrait, e.g. a 800-wide middle and a 200-wide
			// portrait give 700.
			InsertCarriageReturn(mMiddleSprite.width-(mCharacterSprite.width/2));
			
			// With y = 384 and boxHeight = 270 the middle spans 249 to 519, so the top sprite sits
			// just above 249 and the bottom sprite just below 519.
			mTopSprite.SetCenterPosition(x, y-(boxHeight/2)-(mTopSprite.height/2));
				
			mMiddleSprite.SetSizeXY(mMiddleSprite.width, boxHeight);
			mMiddleSprite.SetCenterPosition(x, y);
			
			mBottomSprite.SetCenterPosition(x, y+(boxHeight/2)+(mBottomSprite.height/2));
				
			// The portrait is anchored on the bottom sprite, shifted by its own reference offset.
			mCharacterSprite.SetCenterPosition(	mBottomSprite.GetPosition().x+mCharacterSprite.ReferencePointOffset.x, 
												mBottomSprite.GetPosition().y+mBottomSprite.height+mCharacterSprite.ReferencePointOffset.y);
			
			// The text's right edge sits 30 units inside the middle sprite's right edge; y is
			// negated relative to the sprite layout coordinates.
			gameObject.transform.position = new Vector3(mMiddleSprite.GetPosition().x+mMiddleSprite.width-(textMesh.renderer.bounds.size.x/2)-30, 
														-y+(boxHeight/2)-(textMesh.renderer.bounds.size.y/2), 
														-730.0f );
			
			// The middle is drawn behind the top and bottom pieces, and the portrait in front of
			// them.
			mTopSprite.SetDrawLayer(0);
			mMiddleSprite.SetDrawLayer(-1);
			mBottomSprite.SetDrawLayer(0);
			mCharacterSprite.SetDrawLayer(1);
			
			mTopSprite.hidden = false;
			mMiddleSprite.hidden = false;
			mBottomSprite.hidden = false;
			mCharacterSprite.hidden = false;
			
			// Sprites at z -725 sit behind the text at -730 and the buttons at -800.
			mTopSprite.SetZ(-725.0f);
			mMiddleSprite.SetZ(-725.0f);
			mBottomSprite.SetZ(-725.0f);
			mCharacterSprite.SetZ(-725.0f);
			
			if(changedCharacter)
			{
				mFadeTimer.startTime();
				mCrossFade = true;		
				mCharacterTempSprite = SpriteSet.InstanciateSprite(CharacterSpriteNames[(int)chr]);
				
				mCharacterTempSprite.SetDrawLayer(1);
				mCharacterTempSprite.SetCenterPosition(	mBottomSprite.GetPosition().x+mCharacterTempSprite.ReferencePointOffset.x, 
														mBottomSprite.GetPosition().y+mBottomSprite.height+mCharacterTempSprite.ReferencePointOffset.y);
				mCharacterTempSprite.SetZ(-725.0f);
				// The new portrait starts fully transparent; Update raises its alpha as the old
				// one falls.
				mCharacterTempSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
				mCharacterTempSprite.hidden = false;
				
			}
			else if(fadeIn)
			{
				mFadeTimer.startTime();
				mFadeAll = true;
				
				// Every box piece starts at alpha 0 so Update can ramp them up together.
				mBottomSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
				mMiddleSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
				mTopSprite.SetColor(new Color(0.0f,0.0f,0.0f,0.0f));
				mCharacterSprite.SetColor(new Color(0.0f,0.0f,0.0f,0.0f));
			}
			
			// Buttons are rebuilt on every page, so the previous pair is freed and destroyed
			// first.
			if(mContinueButton != null)
			{
				mContinueButton.GetComponent<Button>().FreeButton();
				mSkipButton.GetComponent<Button>().FreeButton();
				
				Destroy(mContinueButton);
				Destroy(mSkipButton);
			}
			mContinueButton = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
			mContinueButton.name = "ScenarioDisplay_continue";
			
			ContinueScript continueScript = mContinueButton.AddComponent<ContinueScript>();
			
			Button button = mContinueButton.GetComponent<Button>();
			
			string contText = "CLICK_TO_CONTINUE";
			
			Vector2 buttonPosition = mBottomSprite.GetCenterPosition() + new Vector2(0.0f, (mBottomSprite.height/2.0f));
			button.Init(	"tuto2_button_continue_normal", 
						"tuto2_button_continue_down", 
						"tuto2_button_continue_rollover", 
						"tuto2_button_continue_disable",
						buttonPosition,
						string.Empty,
						0, 
						true, 
						false,
						false,
						string.Empty,
						string.Empty,
						CreateTextLabelForButton(contText));		
			
			// Only the normal, down and rollover sprites are doubled when the normal sprite is
			// narrower than 200; the disabled sprite keeps its size.
			if(button.NormalButtonSprite.width < 200.0f)
			{
				button.NormalButtonSprite.SetSizeXY(button.NormalButtonSprite.width*2,  button.NormalButtonSprite.height*2);
				button.DownButtonSprite.SetSizeXY(button.DownButtonSprite.width*2,  button.DownButtonSprite.height*2);
				button.OverButtonSprite.SetSizeXY(button.OverButtonSprite.width*2,  button.OverButtonSprite.height*2);
			}
					
			// Shifted by half its size, plus 6 in y, relative to the bottom sprite's lower edge.
			button.SetButtonPosition(buttonPosition-new Vector2((button.NormalButtonSprite.width/2), (button.NormalButtonSprite.height/2)+6));
			
			button.SetZ(-800.0f);
			
			// Continue starts hidden during any fade or when not requested; Update shows it once
			// no fade runs and mDisplayClickToContinue is set.
			if(fadeIn || !displayClickToContinue || changedCharacter)
			{
				mCanClickToContinue = false;
				button.SetVisible(false);	
			}
			
			mSkipButton = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
			mSkipButton.name = "ScenarioDisplay_skip";
			
			mSkipButton.AddComponent<SkipScript>();
			
			button = mSkipButton.GetComponent<Button>();
			
			// The skip button is placed at the upper edge of the top sprite.
			buttonPosition = mTopSprite.GetCenterPosition() - new Vector2(0.0f, mTopSprite.height/2.0f);
			button.Init("tuto2_button_skip_normal", 
						"tuto2_button_skip_down", 
						"tuto2_button_skip_rollover", 
						"tuto2_button_skip_disable",
						buttonPosition,
						string.Empty,
						0, 
						true, 
						false,
						false,
						string.Empty,
						string.Empty,
						CreateTextLabelForButton("SKIP"));		
			
			if(button.NormalButtonSprite.width < 150.0f)
			{
				button.NormalButtonSprite.SetSizeXY(button.NormalButtonSprite.width*2,  button.NormalButtonSprite.height*2);
				button.DownButtonSprite.SetSizeXY(button.DownButtonSprite.width*2,  button.DownButtonSprite.height*2);
				button.OverButtonSprite.SetSizeXY(button.OverButtonSprite.width*2,  button.OverButtonSprite.height*2);
			}
					
			button.SetButtonPosition(buttonPosition-new Vector2((button.NormalButtonSprite.width/2), (button.NormalButtonSprite.height/2)-8));
			
			button.SetZ(-800.0f);
			
			// ContinueScript gets the skip button's rectangle, with y negated.
			Vector2 skipButtonPos = button.NormalButtonSprite.GetPosition();
			continueScript.SetSkipButtonBound(
				new Rect(	skipButtonPos.x-(button.NormalButtonSprite.width/2),
							-skipButtonPos.y,
							button.NormalButtonSprite.width,
							button.NormalButtonSprite.height) );
			
			// Skip starts hidden here as well; Update recomputes its visibility every frame.
			if(fadeIn || dontDisplaySkip || changedCharacter)
			{
				button.SetVisible(false);
			}
			
			// One queue above the box sprites' manager so the text renders over the box.
			textMesh.renderer.material.renderQueue = mMiddleSprite.manager.GetRenderQueue()+1;
		}
	}
	
	/// <summary>
	/// Builds a button label from a localized ID with a fixed dark colour, font and pressed
	/// scaling; textFromLocal is false because the text is already localized.
	/// </summary>
	static Button.TextLabel CreateTextLabelForButton(string localeID)
	{
		StringSizePair buttonLabelStr = LocalizationManager.GetLocalizedText(localeID);
		Button.TextLabel newTextLabel = new Button.TextLabel();
		
		newTextLabel.characterSize = buttonLabelStr.fontSize;
		newTextLabel.color = new Color(0.168627441f,0.168627441f,0.149019614f);
		newTextLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
		newTextLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
		newTextLabel.position = new Vector2(0.0f, 0.0f);
		newTextLabel.pressedPositionScale = 0.9f;
		newTextLabel.pressedScale = 0.9f;
		newTextLabel.textFromLocal = false;
		newTextLabel.text = buttonLabelStr.str;
		return newTextLabel;
	}
	
	private void InsertCarriageReturn(float maxWidth)
	{
		TextMesh textMesh = gameObject.GetComponent<TextMesh>();
		
		// Rewraps the TextMesh's current text to fit maxWidth.
		StringUtils.WrapText(textMesh, maxWidth);
	}
	
	// Use this for initialization
	void Start () {
		TextMesh textMesh = gameObject.GetComponent<TextMesh>();
		
		Vector3 pos = gameObject.transform.position;
		// The text is placed at z -730, in front of the box sprites.
		pos.z = -730.0f;
		gameObject.transform.position = pos;
		
		FontColor.a = 0;
		textMesh.renderer.material.color = FontColor;
		
		// Scenario events reach OnScenarioEvent from here on.
		ScenarioManager.RegisterBeginEvent(new ScenarioManager.ScenarioEventDelegate(OnScenarioEvent));
	}
	
	public void OnScenarioEvent(ScenarioManager.ScenarioEvent scenarioEvent)
	{
		ScenarioManager.ScenarioAnimationTarget.Misc target = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Misc;
		// Only Misc targets are handled; all other events are ignored.
		if(target == null)
		{
			return;
		}
		
		if (target.Target == "dialog")
		{
			TutorialAnimation anim = ScenarioManager.TutorialAnimation;
			// Positions the animation relative to mTopSprite, so a dialog must be on screen when a
			// "dialog" event arrives.
			anim.DisplayTutorialAnimation(mTopSprite.GetCenterPosition() + new Vector2(300, 30), scenarioEvent.AnimType);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(null != mTopSprite)
		{
			if(mCrossFade || mFadeAll)
			{
				mFadeTimer.Update();
				// Once 0.75 s has passed the fade is finalised at full alpha.
				if(mFadeTimer.getTime() > FadeDuration)
				{
					mFadeTimer.stopTime();
					mFadeTimer.resetTime();
					
					if(mCrossFade)
					{
						mCrossFade = false;
						
						mCharacterSprite.FreeSprite();
						// The incoming portrait takes over and the temporary slot is cleared so
						// CloseDialog won't free it twice.
						mCharacterSprite = mCharacterTempSprite;
						mCharacterSprite.SetColor(new Color(0.0f,0.0f,0.0f,1.0f));
						mCharacterTempSprite = null;
					}
					else
					{
						mFadeAll = false;
						
						mBottomSprite.SetColor(new Color(0.0f,0.0f,0.0f,1.0f));
						mMiddleSprite.SetColor(new Color(0.0f,0.0f,0.0f,1.0f));
						mTopSprite.SetColor(new Color(0.0f,0.0f,0.0f,1.0f));
						mCharacterSprite.SetColor(new Color(0.0f,0.0f,0.0f,1.0f));
					}
				}
				else
				{
					// alpha = elapsed / 0.75 clamped to 0..1, e.g. 0.3 s gives 0.4.
					float alpha = Mathf.Clamp01(mFadeTimer.getTime()/FadeDuration);
					
					if(mCrossFade)
					{
						// The old portrait fades out while the new one fades in with the
						// complementary alpha.
						mCharacterSprite.SetColor(new Color(0.0f,0.0f,0.0f,1.0f-alpha));
						mCharacterTempSprite.SetColor(new Color(0.0f,0.0f,0.0f,alpha));
					}
					else
					{
						mBottomSprite.SetColor(new Color(0.0f,0.0f,0.0f,alpha));
						mMiddleSprite.SetColor(new Color(0.0f,0.0f,0.0f,alpha));
						mTopSprite.SetColor(new Color(0.0f,0.0f,0.0f,alpha));
						mCharacterSprite.SetColor(new Color(0.0f,0.0f,0.0f,alpha));
					}
				}
			}
			
			// Visibility of continue and skip is re-applied every frame while mTopSprite is set;
			// continue stays hidden until any running fade has finished.
			if(mDisplayClickToContinue && !mCrossFade && !mFadeAll)
			{
				mCanClickToContinue = true;
				mContinueButton.GetComponent<Button>().SetVisible(true);
			}
			
			// Once any fade has finished, skip shows when this level's completion flag is 1 and skip
			// was not suppressed, or whenever tutorial skipping is enabled regardless of that flag.
			if(!mCrossFade && !mFadeAll && ((!mDontDisplaySkip && SaveGameGlobals.Instance.CurrentProfile.Episodes[ProgressManager.DefaultEpisodeProductIdentifier].LevelCompleted[LevelLoader.Instance.GetCurrentLevel()] == 1)
				|| ConfigSwitcher.IsTutoSkipEnabled))
			{
				mSkipButton.GetComponent<Button>().SetVisible(true);
			}
			else
			{
				mSkipButton.GetComponent<Button>().SetVisible(false);
			}
		}
	}
}
