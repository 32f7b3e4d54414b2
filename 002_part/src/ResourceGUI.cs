/*
 * Builds and runs the in-game HUD: resource counters, a menu button, a vertical level-time bar
 * with an hourglass icon and two separators, and the level objectives with checkboxes and glow
 * feedback. Init creates every sprite and TextMesh, lays them out through PositionGUI, then builds
 * one row per objective and registers the scenario handlers. Update does nothing until Init has
 * run. After that, each frame it refreshes the counters from ResourceManager, swaps the hourglass
 * and spruce-up icons when their state changes, ticks the objective checkboxes, and drives the
 * time-up sound, the bar color and the hourglass tweens. Per-objective sprites and texts are kept
 * in parallel collections keyed by the same Objective instances.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using PlatformRatio = PlatformConfig.PlatformRatio;



/// <summary>
/// Init is not a Unity message, so it must be called explicitly. Until it runs, Update returns at
/// once and no HUD element exists.
/// </summary>
public class ResourceGUI : MonoBehaviour {
	
	/// <summary>
	/// Ticked-state sprite for each objective. It is created hidden, and Update shows or hides it
	/// to match Objective.IsCompleted.
	/// </summary>
	private Dictionary <Objective, Sprite> mCheckboxes = new Dictionary <Objective, Sprite> ();
	/// <summary>
	/// Empty box drawn under each objective's checkbox. SetVisible toggles it together with the
	/// rest of the HUD.
	/// </summary>
	private Dictionary <Objective, Sprite> mBoxes = new Dictionary <Objective, Sprite> ();


	/// <summary>
	/// Shared depth for HUD sprites and objective texts. Separators and the hourglass use -735 and
	/// -740 instead.
	/// </summary>
	private const float SpriteZ = -730.0f;
	/// <summary>
	/// Depth for the resource counter texts, one unit off SpriteZ.
	/// </summary>
	private const float TextZ = -729.0f;
	
	// Resource Sprites
	private Sprite[] mTimerSeparator = new Sprite[2];

	/// <summary>
	/// The background bar sprites. The objective rows are positioned relative to
	/// mObjectiveBackgroundSprite, so it must be placed before them.
	/// </summary>
	private Sprite mMiddleBackgroundSprite;
	private Sprite mObjectiveBackgroundSprite;
	private Sprite mTimerBackgroundSprite;
	
	private Button mMenuButton;
	
	private Sprite mGoldSprite;
	private Sprite mStoneSprite;
	private Sprite mWorkerSprite;
	private Sprite mPriestSprite;
	private Sprite mJoySprite;

	/// <summary>
	/// Replaced by UpdateHourglassSprite whenever the time-performance tier changes. It stays null
	/// until the first tier is known.
	/// </summary>
	private Sprite mHourglassTimerSprite;
	
	private GameObject mConsumableSprite;
	
	/// <summary>
	/// Looping time-up sound. A non-null value makes Update skip TimeThresholdReached, so the loop
	/// and the pulse tween are not stacked every frame.
	/// </summary>
	private AudioSource mTimerSound;
	private ProgressBar mLevelTimeProgressBar;
	private GameObject mLevelTimeProgressBarObject;
	
	// Resource TextMeshes
	private TextMesh mGoldText;
	private TextMesh mStoneText;
	private TextMesh mPriestText;
	private TextMesh mWorkerText;
	private TextMesh mJoyText;
	private TextMesh mJoyTotalText;
	/// <summary>
	/// Created only when cheats are enabled. Every use is guarded by the same flag or by a null
	/// check.
	/// </summary>
	private TextMesh mLevelTimeText;
	private TextMesh mEggText;
	private Sprite mEggSprite;
	private Sprite mEggBackgroundSprite;
	
	private Dictionary <Objective, TextMesh> mObjectivesText = new Dictionary <Objective, TextMesh> ();
	/// <summary>
	/// Maps each Objective to its glow Sprite. Values come back as object and are cast to Sprite
	/// wherever they are read.
	/// </summary>
	private Hashtable mObjectivesGlowSprite = new Hashtable ();

	private bool mInitialized = false;
	/// <summary>
	/// Set by whichever of TimeOverActions or StartWonWithGoldAnimation runs first, which makes the
	/// other one a no-op.
	/// </summary>
	private bool mBeetleTweenStarted = false;


	/// <summary>
	/// Starts at None to match the default man and woman icons, so CheckSpruceUpAndUpdateIcon only
	/// rebuilds them on a real change.
	/// </summary>
	private SpruceType mCurrentSpruceUpIcon = SpruceType.SpruceType_None;


	/// <summary>
	/// Screen size at the last layout. Update compares it with Screen.width and Screen.height and
	/// re-runs PositionGUI when either differs.
	/// </summary>
	float lastW, lastH;

	#region Public Methods 
	
	/// <summary>
	/// Creates every HUD element, then places them with PositionGUI. The order matters: the
	/// progress bar must exist before CreateTimerSeparator reads its size, and
	/// UpdateHourglassSprite must run before the hourglass draw layer is set.
	/// </summary>
	public void Init()
	{
		// Set first so later per-frame code sees the HUD as built. Update cannot run during this
		// call anyway.
		mInitialized = true;
		
		Vector2 BundleOffset = new Vector2(32.0f, 64.0f);
		
		// First, Create HUD menu button
		GameObject MenuButtonPrefab = AssetLoader.Load<GameObject>("GUI/Button");
		GameObject ButtonGameObject = GameObject.Instantiate(MenuButtonPrefab) as GameObject;
		
		// Clicking the menu button is handled by the QuitToMenu component added here.
		ButtonGameObject.AddComponent <QuitToMenu>();
		mMenuButton = ButtonGameObject.GetComponent <Button> ();
		
		Vector2 MenuButtonPosition = new Vector2(10.0f, 50.0f).Offset3_2(BundleOffset);
		
		Button.TextLabel ButtonTextLabel = new Button.TextLabel();
		ButtonTextLabel.characterSize = 26;
		// Converts byte color components to the 0..1 range that Color expects.
		ButtonTextLabel.color = new Color(((float)(0x7D)) / 255.0f, ((float)(0x5)) / 255.0f, ((float)(0x0)) / 255.0f);
		ButtonTextLabel.font = AssetLoader.Load <Font> ("GUI/LithosPro-Black");
		ButtonTextLabel.material = AssetLoader.Load <Material> ("GUI/RedLithosFontBlack");
		ButtonTextLabel.textFromLocal = true;
		ButtonTextLabel.text = "MENU";
		
		mMenuButton.Init("button_menu", "button_menu_down", "button_menu_rollover", string.Empty, MenuButtonPosition, "quit_to_menu", 0, true, false, false, string.Empty, string.Empty, ButtonTextLabel);
		
		mMenuButton.SetDrawLayer(4);
		
		// Grows the button's hit area by 20 above and below and by 10 on each side, beyond its
		// sprite.
		Button.ColliderResize ResizeCollider = new Button.ColliderResize ();
		ResizeCollider.top = 20;
		ResizeCollider.bottom = 20;
		ResizeCollider.left = 10;
		ResizeCollider.right = 10;
		mMenuButton.SetColliderResize(ResizeCollider);

		mGoldSprite = SpriteSet.InstanciateSprite("top_icon_steak");
		mStoneSprite = SpriteSet.InstanciateSprite("top_icon_rock");

		mWorkerSprite = SpriteSet.InstanciateSprite("top_icon_man");
		mPriestSprite = SpriteSet.InstanciateSprite("top_icon_woman");
		mJoySprite = SpriteSet.InstanciateSprite("top_icon_civilization");

		mMiddleBackgroundSprite = SpriteSet.InstanciateSprite("bar_top_left");
		mObjectiveBackgroundSprite = SpriteSet.InstanciateSprite("bar_top_right");
		mTimerBackgroundSprite = SpriteSet.InstanciateSprite("bar_left_time");


		mLevelTimeProgressBarObject = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/ProgressBar")) as GameObject;
		mLevelTimeProgressBar = mLevelTimeProgressBarObject.GetComponent<ProgressBar>();
		
		// The first call creates mHourglassTimerSprite. The draw-layer setup further down needs it
		// to exist.
		UpdateHourglassSprite ();
		
		Vector2 ProgressBarPosition = new Vector2(19.0f, -328.0f).Offset3_2(BundleOffset);

		mLevelTimeProgressBar.Init("time_bar_countdown_back", "time_bar_countdown_warning", "time_bar_countdown_front", ProgressBarPosition, new Vector2(2f, 5f), ProgressBar.Orientation.Vertical, ProgressBar.Direction.Empty);
		// The bar reads its fill from ResourceManager.GetProgress through this delegate instead of
		// being pushed values.
		mLevelTimeProgressBar.SetDelegate(ResourceManager.Instance().GetProgress);
		
		CreateTimerSeparator();
		
		mMiddleBackgroundSprite.SetDrawLayer(2);
		mObjectiveBackgroundSprite.SetDrawLayer(3);
		mTimerBackgroundSprite.SetDrawLayer(1);


		mGoldSprite.SetDrawLayer(3);
		mStoneSprite.SetDrawLayer(3);
		mWorkerSprite.SetDrawLayer(3);
		mPriestSprite.SetDrawLayer(3);
		mJoySprite.SetDrawLayer(3);
		mHourglassTimerSprite.SetDrawLayer(7);

		// Egg sprites and text exist only under this flag. Every later egg access checks the same
		// flag.
		if (ConfigSwitcher.FeatureFlags.UseEgg)
		{
			mEggSprite = SpriteSet.InstanciateSprite("top_icon_egg");
			mEggBackgroundSprite = SpriteSet.InstanciateSprite("bar_egg");
			
			mEggBackgroundSprite.SetDrawLayer(2);
			mEggSprite.SetDrawLayer(3);
		}

		GameObject GoldTextGameObject = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack")) as GameObject;
		
		mGoldText = GoldTextGameObject.GetComponent <TextMesh> ();
		mGoldText.transform.localScale = new Vector3(0.28f, 0.28f, 1.0f);
		
		GameObject StoneTextGameObject = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack")) as GameObject;
		
		mStoneText = StoneTextGameObject.GetComponent <TextMesh> ();
		mStoneText.transform.localScale = new Vector3(0.28f, 0.28f, 1.0f);
		
		GameObject PriestsTextGameObject = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack")) as GameObject;
		
		mPriestText = PriestsTextGameObject.GetComponent <TextMesh> ();
		mPriestText.transform.localScale = new Vector3(0.28f, 0.28f, 1.0f);
		
		if (ConfigSwitcher.IsCheatEnabled)
		{
			GameObject LevelTimeGameObject = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack")) as GameObject;
			
			mLevelTimeText = LevelTimeGameObject.GetComponent <TextMesh> ();
			mLevelTimeText.transform.localScale = new Vector3(0.28f, 0.28f, 1.0f);
			mLevelTimeText.name = "LEVEL TIME";
		}
		
		GameObject BuildersTextGameObject = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack")) as GameObject;
		
		mWorkerText = BuildersTextGameObject.GetComponent <TextMesh> ();
		mWorkerText.transform.localScale = new Vector3(0.28f, 0.28f, 1.0f);
		
		GameObject JoyTextGameObject = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack")) as GameObject;
		
		mJoyText = JoyTextGameObject.GetComponent <TextMesh> ();
		// Centered anchor so the joy count and the smaller total shown below it line up on the
		// same x.
		mJoyText.anchor = TextAnchor.MiddleCenter;
		mJoyText.transform.localScale = new Vector3(0.28f, 0.28f, 1.0f);
		
		GameObject JoyTotalTextGO = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack")) as GameObject;
		
		mJoyTotalText = JoyTotalTextGO.GetComponent <TextMesh>();
		mJoyTotalText.anchor = TextAnchor.MiddleCenter;
		mJoyTotalText.transform.localScale = new Vector3(0.2f, 0.2f, 1.0f);
		
		if (ConfigSwitcher.FeatureFlags.UseEgg)
		{
			GameObject EggTextGameObject = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack")) as GameObject;
			mEggText = EggTextGameObject.GetComponent<TextMesh>();
			mEggText.transform.localScale = new Vector3(0.28f, 0.28f, 1.0f);
		}
		
		// Sets the total's own color, which sets it apart from the plain joy count.
		mJoyTotalText.renderer.material.color = new Color32(120, 214, 243, 255);

		// Lays out the fixed HUD. No objective row exists yet, so the objective loop inside
		// PositionGUI stops at its first entry.
		PositionGUI();
		
		
		// Criar as caixas de texto de objetivo (e os checkbox e os quadradinhos)
		int offsetY = 0;
		foreach (Objective currentObjective in ObjectiveManager.Objectives)
		{
			// The required value picks both the localization key and the number put into the text.
			// For example, with 3 required, the key becomes Description plus "_PLU" and each "%%"
			// or "@@" becomes "3".
			int requiredValue = currentObjective.FirstRequiredValue;
			
			string localizedText = currentObjective.Description;
			
			if (requiredValue > 1)
				localizedText = currentObjective.Description + "_PLU";
			
			GameObject currentTextGO = LocalizationManager.CreateTextMeshFromLocale(localizedText, "TextLithosBlack");
			
			TextMesh currentText = currentTextGO.GetComponent <TextMesh> ();
			
			currentText.text = currentText.text.Replace ("%%", requiredValue.ToString ());
			currentText.text = currentText.text.Replace ("@@", requiredValue.ToString ());
			currentText.lineSpacing = 0.8f;
			
			// Text transforms use y up while sprite positions use y down, hence the negated
			// background y. Each row is 22 units lower: row 2 sits at -bgY - 20 - 44.
			currentText.transform.position = new Vector3 (mObjectiveBackgroundSprite.GetPosition( ).x + (56.0f), (-mObjectiveBackgroundSprite.GetPosition( ).y) - 20.0f + (offsetY * -22), SpriteZ);


			// The objective keeps a reference to its own TextMesh as well as the entry in
			// mObjectivesText.
			currentObjective.textMesh = currentText;
			
			Sprite box = SpriteSet.InstanciateSprite("icon_objectif_off");
			box.SetDrawLayer(10);
			// Add throws on a duplicate key, so each Objective instance may appear only once in
			// ObjectiveManager.Objectives.
			mBoxes.Add(currentObjective, box);
			
			Sprite checkbox = SpriteSet.InstanciateSprite("icon_objectif_on");
			checkbox.SetDrawLayer(11);
			checkbox.hidden = true;
			mCheckboxes.Add(currentObjective, checkbox);
			
			// In sprite coordinates rows go down by 22, matching the text rows. For example, row
			// 2's box sits at bgY + 26 + 44.
			box.SetPosition(new Vector2( mObjectiveBackgroundSprite.GetPosition().x + 31.0f, mObjectiveBackgroundSprite.GetPosition().y + 26.0f + offsetY * 22));
			checkbox.SetPosition(new Vector2( mObjectiveBackgroundSprite.GetPosition().x + 29.0f, mObjectiveBackgroundSprite.GetPosition().y + 22.0f + offsetY * 22));
			
			box.SetZ(SpriteZ);
			checkbox.SetZ(SpriteZ);
			
			mObjectivesText.Add(currentObjective, currentText);
			// The glow width is derived from the final substituted text, so it must be built after
			// the placeholders are replaced.
			mObjectivesGlowSprite.Add(currentObjective, InitObjectiveFeedback(currentText.text));
			
			offsetY ++;
		}
		
		// Before the joy indicator's unlock level, the joy icon, count and total are hidden.
		// SetVisible keeps them hidden.
		if (LevelLoader.Instance.GetCurrentLevel() < GUIConstant.JOY_INDICATOR_UNLOCKED_LEVEL)
		{
			mJoySprite.hidden = true;
			mJoyText.renderer.enabled = false;
			mJoyTotalText.renderer.enabled = false;
		}
		
		if (ConfigSwitcher.FeatureFlags.UseEgg)
		{
			if (LevelLoader.Instance.GetCurrentLevel() < GUIConstant.EGG_INDICATOR_UNLOCKED_LEVEL)
			{
				mEggSprite.hidden = true;
				mEggText.renderer.enabled = false;
			}
		}
		
		// Registered last, so a scenario event or command can only reach this HUD once all of its
		// elements exist.
		ScenarioManager.RegisterBeginEvent(OnScenarioEvent);
		ScenarioManager.RegisterCommand(OnScenarioCommand);
	}
	
	/// <summary>
	/// Creates two rotated markers on the time bar. Index 0 marks the Best performance time and
	/// index 1 the Middle one.
	/// </summary>
	private void CreateTimerSeparator()
	{
		Vector2 BundleOffsetInfinitPlatform = new Vector2(32.0f, 64.0f);

		for (int i = 0; i < 2; i ++)
		{
			mTimerSeparator[i] = SpriteSet.InstanciateSprite("separateur_time_bar");
			// Turned 90 degrees so the markers lie across the vertical bar.
			mTimerSeparator[i].clientTransform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
			mTimerSeparator[i].SetZ(-735.0f);
			mTimerSeparator[i].SetDrawLayer(25);
		}

		Vector2 TimerPosition = new Vector2(27.0f, 101.0f);
		// Moves down from y 101 by the bar's original x size, scaled by the ratio of the Best
		// performance time to the whole level time. A time at half the level time lands halfway
		// along.
		TimerPosition.y += mLevelTimeProgressBar.GetOriginalSize().x * (ResourceManager.Instance().GetTimePerformance(TypePerformance.Best) / ResourceManager.Instance().GetLevelTime());

		// Uses the same placement as the separator code at the end of PositionGUI. Changing one
		// without the other moves the markers after a resize.
		mTimerSeparator[0].SetPosition(TimerPosition.x, TimerPosition.y, BundleOffsetInfinitPlatform);
		mTimerSeparator[0].SetZ(-735.0f);

		TimerPosition = new Vector2(27.0f, 101.0f);
		TimerPosition.y += mLevelTimeProgressBar.GetOriginalSize().x * (ResourceManager.Instance().GetTimePerformance(TypePerformance.Middle) / ResourceManager.Instance().GetLevelTime());

		mTimerSeparator[1].SetPosition(TimerPosition.x, TimerPosition.y, BundleOffsetInfinitPlatform);
		mTimerSeparator[1].SetZ(-735.0f);
	}
	
	/// <summary>
	/// Shows or hides the HUD. Scenario commands reach it through OnScenarioCommand.
	/// </summary>
	public void SetVisible(bool Value)
	{
		mMiddleBackgroundSprite.hidden = !Value;
		mObjectiveBackgroundSprite.hidden = !Value;
		mTimerBackgroundSprite.hidden = !Value;
		
		mMenuButton.SetVisible(Value);
		
		mGoldSprite.hidden = !Value;
		mStoneSprite.hidden = !Value;
		mWorkerSprite.hidden = !Value;
		mPriestSprite.hidden = !Value;
		mJoySprite.hidden = !Value;
		
		mHourglassTimerSprite.hidden = !Value;
		mLevelTimeProgressBar.SetVisible(Value);
		
		mGoldText.renderer.enabled = Value;
		mStoneText.renderer.enabled = Value;
		mPriestText.renderer.enabled = Value;
		mWorkerText.renderer.enabled = Value;
		
		if (mLevelTimeText != null)
			mLevelTimeText.renderer.enabled = Value;
		
		foreach (Sprite box in mBoxes.Values)
			box.hidden = !Value;
		
		foreach (TextMesh currentObjectiveText in mObjectivesText.Values)
			currentObjectiveText.renderer.enabled = Value;
		
		
		if (ConfigSwitcher.FeatureFlags.UseEgg)
		{
			// The egg icon and count are toggled only from level 9 on, so they stay as Init left
			// them on earlier levels; their bar follows the HUD on every level.
			mEggBackgroundSprite.hidden = !Value;
			if (LevelLoader.Instance.GetCurrentLevel() >= GUIConstant.EGG_INDICATOR_UNLOCKED_LEVEL)
			{
				mEggSprite.hidden = !Value;
				mEggText.renderer.enabled = Value;
			}
		}
		
		// Showing the HUD has just revealed mJoySprite, so on levels before the joy unlock it is
		// hidden again. Hiding needs no extra step.
		if (LevelLoader.Instance.GetCurrentLevel() < GUIConstant.JOY_INDICATOR_UNLOCKED_LEVEL && Value)
		{
			mJoySprite.hidden = true;
			mJoyText.renderer.enabled = false;
			mJoyTotalText.renderer.enabled = false;
		}

	}
	
	/// <summary>
	/// These getters return a sprite's center. After a spruce-up swap, the worker getter reflects
	/// the replacement sprite.
	/// </summary>
	public Vector2 GetGoldPosition()
	{
		return mGoldSprite.GetCenterPosition();
	}
	
	public Vector2 GetStonePosition()
	{
		return mStoneSprite.GetCenterPosition();
	}
	
	public Vector2 GetTimerPosition()
	{
		return mTimerBackgroundSprite.GetCenterPosition();
	}

	public Vector2 GetJoyPosition()
	{
		return mJoySprite.GetCenterPosition();
	}

	public Vector2 GetWorkerPosition()
	{
		return mWorkerSprite.GetCenterPosition();
	}
	
	/// <summary>
	/// Builds a hidden glow sprite sized to the text, 20 units per character: a 12-character
	/// objective gets a 240-wide glow. Its alpha tween stays disabled until
	/// PlayObjectiveCompleteFeedback turns it on.
	/// </summary>
	private static Sprite InitObjectiveFeedback(string text)
	{
		Sprite glowSprite = SpriteSet.InstanciateSprite("glow_text");
		glowSprite.SetSizeXY(text.Length * 20, glowSprite.height);
		glowSprite.hidden = true;
		glowSprite.SetZ(SpriteZ);
		glowSprite.SetDrawLayer(6);
		// Starts fully transparent, so the first tween step fades it in from alpha 0.
		glowSprite.SetColor(new Color(0,0,0,0));
		
		UnityTween twn = glowSprite.GetGameObject().AddComponent<UnityTween>();
		twn.spriteAlphas = new TweenSpriteAlphaObject[2];
		
		TweenSpriteAlphaObject twnObj = new TweenSpriteAlphaObject(glowSprite);
		twnObj.delay = 0.0f;
		twnObj.ease = Ease.EaseOutBounce;
		// Fades in over 2 seconds.
		twnObj.totalTime = 2.0f;
		twnObj.tweenValue = 1.0f;
		
		twn.spriteAlphas[0] = twnObj;
		
		twnObj = new TweenSpriteAlphaObject(glowSprite);
		// The fade-out waits 4 seconds and lasts 2 more.
		twnObj.delay = 4.0f;
		twnObj.ease = Ease.EaseInBounce;
		twnObj.totalTime = 2.0f;
		twnObj.tweenValue = 0.0f;
		
		twn.spriteAlphas[1] = twnObj;
		
		twn.loopArray = false;
		// Disabled so the tween does not play at creation. PlayObjectiveCompleteFeedback enables
		// it and calls Start.
		twn.enabled = false;
		
		return glowSprite;
	}
	
	#endregion
	
	#region Private Methods 
	
	/// <summary>
	/// Stops the looping time-up sound so it does not keep playing while this component is
	/// disabled.
	/// </summary>
	private void OnDisable ()
	{
		if (mTimerSound != null)
			AudioManager.StopSFX(mTimerSound);
	}
	
	/// <summary>
	/// Only Simple commands are handled. Any other command type, or an action matching neither
	/// case, is ignored.
	/// </summary>
	public void OnScenarioCommand(ScenarioManager.ScenarioCommand scenarioCommand)
	{
		ScenarioManager.ScenarioCommand.Simple commandContainer = scenarioCommand as ScenarioManager.ScenarioCommand.Simple;
		if (commandContainer == null)
			return;
		
		switch (commandContainer.Action)
		{
		case "hudinvisible":
			SetVisible(false);
			break;
			
		case "hudivisible":
			SetVisible(true);
			break;
		}
	}

	/// <summary>
	/// Points a tutorial arrow at the HUD element named by a HUD-target scenario event. Other
	/// targets and unknown names do nothing.
	/// </summary>
	public void OnScenarioEvent(ScenarioManager.ScenarioEvent scenarioEvent)
	{
		ScenarioManager.ScenarioAnimationTarget.HUD hudTarget = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.HUD;
		if (hudTarget == null)
			return;

		// Uses a y offset of 128 here, unlike the 64 used to lay out the HUD.
		Vector2 BundleOffset = new Vector2 (32.0f, 128.0f);

		Vector2 FinalPosition = new Vector2 (0.0f, 0.0f);

		switch (hudTarget.Target)
		{
		case "gold":
			TutorialAnimation tutorialAnimationGold = ScenarioManager.TutorialAnimation;
			// The arrow sits at an offset from the counter text's transform position.
			FinalPosition = new Vector2 (mGoldText.transform.position.x + 65.0f, mGoldText.transform.position.y + 85.0f).Offset3_2 (BundleOffset);
			tutorialAnimationGold.DisplayTutorialAnimation(FinalPosition, TutorialAnimationType.arrow_on_top_up_left);
			break;
			
		case "stone":
			TutorialAnimation tutorialAnimationStone = ScenarioManager.TutorialAnimation;
			FinalPosition = new Vector2 (mStoneText.transform.position.x + 50.0f, mStoneText.transform.position.y + 85.0f).Offset3_2 (BundleOffset);
			tutorialAnimationStone.DisplayTutorialAnimation (FinalPosition, TutorialAnimationType.arrow_on_top_up_left);
			break;
			
		case "worker":
			TutorialAnimation tutorialAnimationWorker = ScenarioManager.TutorialAnimation;
			FinalPosition = new Vector2 (mWorkerText.transform.position.x + 50.0f, mWorkerText.transform.position.y + 85.0f).Offset3_2 (BundleOffset);
			tutorialAnimationWorker.DisplayTutorialAnimation (FinalPosition, TutorialAnimationType.arrow_on_top_up_left);
			break;
			
		case "priest":
			TutorialAnimation tutorialAnimationPriest = ScenarioManager.TutorialAnimation;
			FinalPosition = new Vector2 (mPriestText.transform.position.x + 50.0f, mPriestText.transform.position.y + 85.0f).Offset3_2 (BundleOffset);
			tutorialAnimationPriest.DisplayTutorialAnimation (FinalPosition, TutorialAnimationType.arrow_on_top_up_left);
			break;
			
		case "joy":
			TutorialAnimation tutorialAnimationJoy = ScenarioManager.TutorialAnimation;
			FinalPosition = new Vector2 (mJoyText.transform.position.x + 50.0f, mJoyText.transform.position.y + 90.0f).Offset3_2 (BundleOffset);
			tutorialAnimationJoy.DisplayTutorialAnimation (FinalPosition, TutorialAnimationType.arrow_up_left);
			break;

		case "egg":
			// Egg text exists only under this flag. Without it the case does nothing.
			if (ConfigSwitcher.FeatureFlags.UseEgg) {
				TutorialAnimation tutorialAnimationEgg = ScenarioManager.TutorialAnimation;
				FinalPosition = new Vector2 (mEggText.transform.position.x + 65.0f, mEggText.transform.position.y + 210.0f).Offset3_2 (BundleOffset);
				tutorialAnimationEgg.DisplayTutorialAnimation (FinalPosition, TutorialAnimationType.arrow_on_top_up_left);
			}
			break;
			
		case "timebar":
			TutorialAnimation tutorialAnimationTimebar = ScenarioManager.TutorialAnimation;
			Vector3 TimebarPosition = mLevelTimeProgressBar.transform.position;
			// The bar's transform y is up, while the arrow takes a y-down position, so y is
			// negated before the offset is added.
			TimebarPosition.y = -TimebarPosition.y;
			TimebarPosition += new Vector3(10.0f, 30.0f, 0.0f);
			tutorialAnimationTimebar.DisplayTutorialAnimation((Vector2)TimebarPosition, TutorialAnimationType.arrow_up);
			break;
			
		case "timebarbonus":
			TutorialAnimation tutorialAnimationTimebarbonus = ScenarioManager.TutorialAnimation;
			Vector3 TimebarbonusPosition = mLevelTimeProgressBar.transform.position;
			TimebarbonusPosition.y = -TimebarbonusPosition.y;
			TimebarbonusPosition += new Vector3(62.0f, 80.0f, 0.0f);
			tutorialAnimationTimebarbonus.DisplayTutorialAnimation((Vector2)TimebarbonusPosition, TutorialAnimationType.arrow_on_top_up_left);
			break;
			
		case "objectives":
			TutorialAnimation tutorialAnimationObjectives = ScenarioManager.TutorialAnimation;
			// Objectives use the background sprite's center, which is already in sprite
			// coordinates, so no negation is needed.
			tutorialAnimationObjectives.DisplayTutorialAnimation(mObjectiveBackgroundSprite.GetCenterPosition() + new Vector2 (-120.0f, 57.0f), TutorialAnimationType.arrow_on_top_up_right);
			break;
		}
	}
	
	/// <summary>
	/// Per-frame refresh. It relayouts on resize, updates the counters and icons, reacts to
	/// objective completion, and manages the time-up sound and bar color.
	/// </summary>
	void Update ()
	{
		if (!mInitialized)
			return;

		// lastW and lastH are written at the end of PositionGUI, so the relayout runs once per
		// size change.
		if ((Screen.width != lastW || Screen.height != lastH))
			PositionGUI();

		UpdateResourceCount();
		UpdateHourglassSprite ();
		// The hourglass sprite's transform is applied every frame here, so tweens on it show up.
		mHourglassTimerSprite.Transform();

		foreach (Objective currentObjective in ObjectiveManager.Objectives)
		{
			// When IsCompleted equals hidden, the checkbox is out of date. The glow and text
			// feedback play only on the change to completed, and a change back just hides the
			// checkbox again.
			if (currentObjective.IsCompleted() == mCheckboxes[currentObjective].hidden)
			{
				mCheckboxes[currentObjective].hidden = !currentObjective.IsCompleted();

				if (currentObjective.IsCompleted())
					PlayObjectiveCompleteFeedback(mObjectivesText[currentObjective], (Sprite)mObjectivesGlowSprite[currentObjective]);
			}

			// Glow sprites are transformed only while visible. Once shown for a completion, they
			// keep being transformed.
			if (((Sprite)mObjectivesGlowSprite[currentObjective]).hidden == false)
				((Sprite)mObjectivesGlowSprite[currentObjective]).Transform();
		}
		
		// Stop keeps the reference, so the threshold branch below does not start a second loop
		// while a scenario is shown.
		if (ScenarioManager.ScenarioDisplayed && mTimerSound != null)
			mTimerSound.Stop();
		
		// Reaching full progress stops the sound and runs TimeOverActions every frame after that.
		// Its flag keeps the tween and one-shot sound to a single play.
		if (ResourceManager.Instance().GetProgress() >= 1.0f)
		{
			if (mTimerSound != null)
				mTimerSound.Stop();

			TimeOverActions();
		}
		else if (ResourceManager.Instance().IsSoundThresholdReached() && mTimerSound == null)
			TimeThresholdReached();
		else if (!ResourceManager.Instance().IsSoundThresholdReached() && mTimerSound != null)
			AudioManager.StopSFX(mTimerSound);
		
		// Reset every frame: gray while time is stopped, red past the sound threshold, blue
		// otherwise. This overrides the red set in TimeThresholdReached.
		if (ResourceManager.Instance().IsTimeRunning() == false)
			mLevelTimeProgressBar.ChangeColor(ProgressBar.BarColor.gray);
		else if (ResourceManager.Instance().IsSoundThresholdReached())
			mLevelTimeProgressBar.ChangeColor(ProgressBar.BarColor.red);
		else
			mLevelTimeProgressBar.ChangeColor(ProgressBar.BarColor.blue);
		
		if (ObjectiveManager.LevelCompleted && mTimerSound != null)
		{
			mTimerSound.Stop();
		}
		
		if (!ObjectiveManager.LevelCompleted)
		{
			CheckSpruceUpAndUpdateIcon();
		}
		
		if (ConfigSwitcher.IsCheatEnabled)
		{
			// Shown only with cheats. FormatTime turns the rounded elapsed seconds into minutes
			// and seconds.
			mLevelTimeText.text = FormatTime(Mathf.RoundToInt(ResourceManager.Instance().GetElapsedTime()));
		}
	}
	
	/// <summary>
	/// Starts the looping warning sound and attaches a pulse to the hourglass: it grows to 1.1 in
	/// 0.25 s and returns to 1.0 during the next 0.25 s.
	/// </summary>
	private void TimeThresholdReached()
	{
		mTimerSound = AudioManager.PlayLoopingSFX("004_time_up_loop");
		mLevelTimeProgressBar.ChangeColor(ProgressBar.BarColor.red);

		UnityTween twn = mHourglassTimerSprite.GetGameObject().AddComponent<UnityTween>();
		twn.scales = new TweenScaleObject[2];
		
		TweenScaleObject tscObj = new TweenScaleObject();
		tscObj.delay = 0.0f;
		tscObj.ease = Ease.EaseOutSine;
		tscObj.totalTime = 0.25f;
		tscObj.tweenValue = new Vector3(1.1f, 1.1f, 1.1f);
		twn.scales[0] = tscObj;
		
		tscObj = new TweenScaleObject();
		tscObj.delay = 0.25f;
		tscObj.ease = Ease.EaseInSine;
		tscObj.totalTime = 0.25f;
		tscObj.tweenValue = new Vector3(1.0f, 1.0f, 1.0f);
		twn.scales[1] = tscObj;
		
		// loopArray is true here, unlike the one-shot glow tween, so the two-step pulse is set up
		// to repeat.
		twn.loopArray = true;
	}
	
	/// <summary>
	/// Rebuilds the worker and priest icons when the spruce-up type changes. Positions are saved
	/// first because the old sprites are freed before the new ones exist.
	/// </summary>
	private void CheckSpruceUpAndUpdateIcon()
	{
		if (mCurrentSpruceUpIcon != CharacterManager.Instance().GetCurrentSpruceType())
		{
			mCurrentSpruceUpIcon = CharacterManager.Instance().GetCurrentSpruceType();
			
			Vector2 WorkerPosition = mWorkerSprite.GetPosition();
			Vector2 PriestPosition = mPriestSprite.GetPosition();
			
			mWorkerSprite.FreeSprite();
			mPriestSprite.FreeSprite();

			if (mCurrentSpruceUpIcon == SpruceType.SpruceType_None)
			{
				mWorkerSprite = SpriteSet.InstanciateSprite("top_icon_man");
				mPriestSprite = SpriteSet.InstanciateSprite("top_icon_woman");
			}
			else if (mCurrentSpruceUpIcon == SpruceType.SpruceType_FirstSet)
			{
				mWorkerSprite = SpriteSet.InstanciateSprite("top_icon_brown_mamoth");

				// The priest icon changes only under this flag. Otherwise the check after this
				// chain resets it to the default woman icon.
				if (ConfigSwitcher.FeatureFlags.SpruceUpPriest)
				{
					mPriestSprite = SpriteSet.InstanciateSprite("top_icon_white_mamoth");
				}
			}
			else if (mCurrentSpruceUpIcon == SpruceType.SpruceType_SecondSet)
			{
				mWorkerSprite = SpriteSet.InstanciateSprite("top_icon_triceratops");

				if (ConfigSwitcher.FeatureFlags.SpruceUpPriest)
				{
					mPriestSprite = SpriteSet.InstanciateSprite("top_icon_ostrish");
				}
			}

			if (!ConfigSwitcher.FeatureFlags.SpruceUpPriest)
			{
				mPriestSprite = SpriteSet.InstanciateSprite("top_icon_woman");
			}
			
			// New sprites start with default placement, so position, depth and draw layer are
			// reapplied from the saved values.
			mWorkerSprite.SetPosition(WorkerPosition);
			mWorkerSprite.SetZ(SpriteZ);
			mWorkerSprite.SetDrawLayer(3);
			mPriestSprite.SetPosition(PriestPosition);
			mPriestSprite.SetZ(SpriteZ);
			mPriestSprite.SetDrawLayer(3);
		}
	}
	
	/// <summary>
	/// Plays the time-up sound once and shrinks the hourglass to zero scale while fading it out
	/// over 0.75 s.
	/// </summary>
	private void TimeOverActions()
	{
		if (!mBeetleTweenStarted)
		{
			AudioManager.PlayOneShotSFX("003_time_up");
			mBeetleTweenStarted = true;
			
			UnityTween twn = mHourglassTimerSprite.GetGameObject().AddComponent<UnityTween>();
			twn.scales = new TweenScaleObject[1];
			TweenScaleObject tscObj1 = new TweenScaleObject();
			tscObj1.delay = 0.0f;
			tscObj1.ease = Ease.EaseOutSine;
			tscObj1.totalTime = 0.75f;
			tscObj1.tweenValue.x = 0.0f;
			tscObj1.tweenValue.y = 0.0f;
			tscObj1.tweenValue.z = 0.0f;
			twn.scales[0] = tscObj1;
			
			twn.spriteAlphas = new TweenSpriteAlphaObject[1];
			TweenSpriteAlphaObject twnObj = new TweenSpriteAlphaObject(mHourglassTimerSprite);
			twnObj.delay = 0.0f;
			twnObj.ease = Ease.EaseOutSine;
			twnObj.totalTime = 0.75f;
			twnObj.tweenValue = 0.0f;
			twn.spriteAlphas[0] = twnObj;
		}
	}

	/// <summary>
	/// Winning grows the hourglass to 1.5 on x and y while fading it out. The shared flag stops it
	/// if time-over has already animated.
	/// </summary>
	public void StartWonWithGoldAnimation()
	{
		if (!mBeetleTweenStarted)
		{
			mBeetleTweenStarted = true;

			UnityTween twn = mHourglassTimerSprite.GetGameObject().AddComponent<UnityTween>();
			twn.scales = new TweenScaleObject[1];
			TweenScaleObject tscObj1 = new TweenScaleObject();
			tscObj1.delay = 0.0f;
			tscObj1.ease = Ease.EaseOutSine;
			tscObj1.totalTime = 0.75f;
			tscObj1.tweenValue.x = 1.5f;
			tscObj1.tweenValue.y = 1.5f;
			tscObj1.tweenValue.z = 1.0f;
			twn.scales[0] = tscObj1;

			twn.spriteAlphas = new TweenSpriteAlphaObject[1];
			TweenSpriteAlphaObject twnObj = new TweenSpriteAlphaObject(mHourglassTimerSprite);
			twnObj.delay = 0.0f;
			twnObj.ease = Ease.EaseInSine;
			twnObj.totalTime = 0.75f;
			twnObj.tweenValue = 0.0f;
			twn.spriteAlphas[0] = twnObj;
		}
	}
	
	/// <summary>
	/// Places the glow just left of and below the text, using its renderer bounds. For example,
	/// with center (300, -40) and size (200, 20), it goes to (190, 15). The text then bounces up to
	/// 1.1x scale and 2 units higher, and returns 4 s later.
	/// </summary>
	private static void PlayObjectiveCompleteFeedback(TextMesh text, Sprite sprite)
	{
		Vector3 center = text.renderer.bounds.center;
		sprite.SetPosition(new Vector2(center.x - text.renderer.bounds.size.x / 2 - 10, -center.y - text.renderer.bounds.size.y / 2 - 15));
		sprite.SetZ(SpriteZ);
		sprite.hidden = false;
		
		
		// The glow sprite must come from InitObjectiveFeedback, which attached this UnityTween
		// component.
		UnityTween twn = sprite.GetGameObject().GetComponent<UnityTween>();
		twn.enabled = true;
		twn.Start();
		
		UnityTween twn2 = text.gameObject.GetComponent<UnityTween>();
		
		// The text reuses its UnityTween if one exists. The scale and position arrays are replaced
		// each time.
		if (twn2 == null)
		{
			twn2 = text.gameObject.AddComponent<UnityTween>();
		}
		
		twn2.scales = new TweenScaleObject[2];
		
		TweenScaleObject tscObj1 = new TweenScaleObject();
		tscObj1.delay = 0.5f;
		tscObj1.ease = Ease.EaseOutBounce;
		tscObj1.totalTime = 1.0f;
		
		// The current scale is captured when called. The second step uses it as the value to
		// return to.
		tscObj1.tweenValue = new Vector3(text.transform.localScale.x * 1.1f, text.transform.localScale.y * 1.1f, text.transform.localScale.z * 1.1f);
		
		twn2.scales[0] = tscObj1;
		
		tscObj1 = new TweenScaleObject();
		tscObj1.delay = 4.0f;
		tscObj1.ease = Ease.EaseOutBounce;
		tscObj1.totalTime = 1.0f;
		
		tscObj1.tweenValue = text.transform.localScale;
		
		twn2.scales[1] = tscObj1;
		
		
		twn2.positions = new TweenPositionObject[2];
		
		TweenPositionObject tscObj2 = new TweenPositionObject();
		tscObj2.delay = 0.5f;
		tscObj2.ease = Ease.EaseOutBounce;
		tscObj2.totalTime = 1.0f;
		
		tscObj2.tweenValue = new Vector3(text.transform.localPosition.x, text.transform.localPosition.y + 2.0f, text.transform.localPosition.z);
		
		twn2.positions[0] = tscObj2;
		
		tscObj2 = new TweenPositionObject();
		tscObj2.delay = 4.0f;
		tscObj2.ease = Ease.EaseOutBounce;
		tscObj2.totalTime = 1.0f;
		
		tscObj2.tweenValue = text.transform.localPosition;
		
		twn2.positions[1] = tscObj2;
		
	}
	
	#region GUI Update Methods
	
	/// <summary>
	/// Counters for priests and workers read available/total, for example "2/5". The joy total is
	/// shown in parentheses only when it differs from the current joy: joy 40 with total 55 gives
	/// "(55)".
	/// </summary>
	private void UpdateResourceCount()
	{
		mGoldText.text = ResourceManager.Instance().GetGold().ToString();
		mStoneText.text = ResourceManager.Instance().GetStone().ToString();
		mPriestText.text = ResourceManager.Instance().GetAvailablePriests().ToString() + "/" + ResourceManager.Instance().GetPriests().ToString();
		mWorkerText.text = ResourceManager.Instance().GetAvailableBuilders().ToString() + "/" + ResourceManager.Instance().GetBuilders().ToString();
		mJoyText.text = ResourceManager.Instance().GetJoy().ToString();

		if (ResourceManager.Instance().GetJoy() != ResourceManager.Instance().GetTotalJoy())
		{
			mJoyTotalText.text = "(" + ResourceManager.Instance().GetTotalJoy().ToString() + ")";
		}
		else
		{
			mJoyTotalText.text = string.Empty;
		}

		if (ConfigSwitcher.FeatureFlags.UseEgg)
		{
			mEggText.text = ResourceManager.Instance().GetAllEggCount().ToString();
		}
	}
	
	
	/// <summary>
	/// Lays out the HUD using the ratio from PlatformConfig.
	/// </summary>
	public void PositionGUI ()
	{
		PositionGUI (PlatformConfig.RatioEnum);
	}
	
	public void PositionGUI (PlatformRatio ratio)
	{
		// Sprites take this y-down offset. Text and bar transforms take NegativeOffsetY because
		// their y axis points up.
		Vector3 BundleOffset = new Vector3(32.0f, 64.0f);
		Vector3 NegativeOffsetY = new Vector3(BundleOffset.x, -BundleOffset.y, BundleOffset.z);
		
		Vector3 ScaleNum = new Vector3 (-1.0f, 1.0f, 1.0f);

		mMiddleBackgroundSprite.SetPosition(-19.0f, 0.0f, BundleOffset);
		mTimerBackgroundSprite.SetPosition(-20.0f, 100.0f, BundleOffset);
		// Anchored to the right edge of a 1024-wide layout, with the offset's x negated. A
		// 300-wide bar goes to x 742.
		mObjectiveBackgroundSprite.SetPosition(1024.0f - mObjectiveBackgroundSprite.width + 18.0f, -20.0f, Vector3.Scale(BundleOffset, ScaleNum));

		mMenuButton.SetButtonPosition(new Vector3(12.0f, 53.0f, 0.0f).Offset3_2(BundleOffset));
		
		// The bar object's transform is placed directly, since it is not a Sprite.
		mLevelTimeProgressBarObject.transform.position = new Vector3(19.0f, -328.0f, 0.0f).Offset3_2(NegativeOffsetY);
		
		mGoldSprite.SetPosition(5.0f, 3.0f, BundleOffset);
		mGoldText.transform.position = new Vector3(50.0f, -10.0f, TextZ).Offset3_2(NegativeOffsetY);
		
		mStoneSprite.SetPosition(136.0f, 3.0f, BundleOffset);
		mStoneText.transform.position = new Vector3(183.0f, -10.0f, TextZ).Offset3_2(NegativeOffsetY);
		
		mWorkerSprite.SetPosition(264.0f, 0.0f, BundleOffset);
		mWorkerText.transform.position = new Vector3(323.0f, -10.0f, TextZ).Offset3_2(NegativeOffsetY);
		
		mPriestSprite.SetPosition(391.0f, 0.0f, BundleOffset);
		mPriestText.transform.position = new Vector3(450.0f, -10.0f, TextZ).Offset3_2(NegativeOffsetY);
		
		mJoySprite.SetPosition(521.0f , 0.0f, BundleOffset);
		// The joy count and its total share the x just right of the icon. The total sits 20 units
		// lower.
		mJoyText.transform.position = new Vector3(521f + 64f, -17, TextZ).Offset3_2(NegativeOffsetY);
		mJoyTotalText.transform.position = new Vector3(521f + 64f, -37.0f, TextZ).Offset3_2(NegativeOffsetY);

		if (ConfigSwitcher.IsCheatEnabled)
		{
			mLevelTimeText.transform.position = new Vector3(10.0f, -425.0f, TextZ).Offset3_2(NegativeOffsetY);
		}

		if (ConfigSwitcher.FeatureFlags.UseEgg)
		{
			mEggBackgroundSprite.SetPosition(0.0f, 44.0f, BundleOffset);
			mEggSprite.SetPosition(5.0f, 54.0f, BundleOffset);
			mEggText.transform.position = new Vector3(50.0f, -65.0f, TextZ).Offset3_2(NegativeOffsetY);
		}

		if (ConsumablesManager.Instance().UsedBonus != null)
		{
			mJoySprite.SetZ(TextZ);
		}

		mMiddleBackgroundSprite.SetZ(SpriteZ);
		mObjectiveBackgroundSprite.SetZ(SpriteZ);
		mTimerBackgroundSprite.SetZ(SpriteZ);
		
		mGoldSprite.SetZ(SpriteZ);
		mStoneSprite.SetZ(SpriteZ);
		mWorkerSprite.SetZ(SpriteZ);
		mPriestSprite.SetZ(SpriteZ);
		mJoySprite.SetZ(SpriteZ);

		if (ConfigSwitcher.FeatureFlags.UseEgg)
		{
			mEggBackgroundSprite.SetZ(SpriteZ);
			mEggSprite.SetZ(SpriteZ);
		}

		// Hourglass sprite:
		if (mHourglassTimerSprite != null)
		{
			Vector2 hourglassPosition = new Vector2(47.0f, 121.0f);
			mHourglassTimerSprite.SetPosition(hourglassPosition.x, hourglassPosition.y, BundleOffset);
			mHourglassTimerSprite.SetZ(-740.0f);
		}

		// Uses the same placement rule as CreateTimerSeparator, so the markers stay at the Best
		// and Middle times after a relayout.
		Vector2 TimerPosition = new Vector2(27.0f, 101.0f);
		TimerPosition.y += mLevelTimeProgressBar.GetOriginalSize().x * (ResourceManager.Instance().GetTimePerformance(TypePerformance.Best) / ResourceManager.Instance().GetLevelTime());
		
		mTimerSeparator[0].SetPosition(TimerPosition.x, TimerPosition.y, BundleOffset);
		mTimerSeparator[0].SetZ(-735.0f);
		
		TimerPosition = new Vector2(27.0f, 101.0f);
		TimerPosition.y += mLevelTimeProgressBar.GetOriginalSize().x * (ResourceManager.Instance().GetTimePerformance(TypePerformance.Middle) / ResourceManager.Instance().GetLevelTime());
		
		mTimerSeparator[1].SetPosition(TimerPosition.x, TimerPosition.y, BundleOffset);
		mTimerSeparator[1].SetZ(-735.0f);
		
		int offsetY = 0;
		foreach (Objective currentObjective in ObjectiveManager.Objectives)
		{
			// Stops at the first objective without a row, which happens when Init calls this
			// before the objective rows are built.
			if (!mBoxes.ContainsKey(currentObjective))
				break;
			
			Sprite box = mBoxes[currentObjective];
			Sprite checkbox = mCheckboxes[currentObjective];
			TextMesh currentText = mObjectivesText[currentObjective];
			
			box.SetPosition(new Vector2(mObjectiveBackgroundSprite.GetPosition().x + 31.0f, mObjectiveBackgroundSprite.GetPosition().y + 26.0f + offsetY * 22));
			Debug.Log (box.GetCenterPosition());

			box.SetDrawLayer(10);
			box.SetZ(SpriteZ);
			checkbox.SetPosition(new Vector2( mObjectiveBackgroundSprite.GetPosition().x + 29.0f, mObjectiveBackgroundSprite.GetPosition().y + 22.0f + offsetY * 22));
			checkbox.SetDrawLayer(11);
			checkbox.SetZ(SpriteZ);
			
			currentText.transform.position = new Vector3 (mObjectiveBackgroundSprite.GetPosition( ).x + (56.0f), (-mObjectiveBackgroundSprite.GetPosition( ).y) - 20.0f + (offsetY * -22), SpriteZ);

			offsetY ++;
		}

		// Records the size this layout was done for. Update compares against it to detect resizes.
		lastW = Screen.width;
		lastH = Screen.height;
	}
	
	/// <summary>
	/// Zero shows as "--'--". Otherwise seconds become zero-padded minutes and seconds: 125 gives
	/// "02'05".
	/// </summary>
	private string FormatTime(int time)
	{
		if (time == 0)
			return "--'--";
		
		return string.Format("{0:00}'{1:00}", (int)(time / 60), (int)(time - (time / 60) * 60));
	}
	
	/// <summary>
	/// Chooses the hourglass sprite from the performance tier of the elapsed time: Best, Middle or
	/// Bad. Any other tier leaves the current sprite untouched.
	/// </summary>
	private void UpdateHourglassSprite()
	{
		string hourglassSpriteName = string.Empty;
		Vector2 hourglassPosition = new Vector2(47.0f, 121.0f);
		
		if (ResourceManager.Instance().GetLevelTimePerformance(ResourceManager.Instance().GetElapsedTime()) == TypePerformance.Best)
		{
			hourglassSpriteName = "bar_hourglass_1";
		}
		else if (ResourceManager.Instance().GetLevelTimePerformance(ResourceManager.Instance().GetElapsedTime()) == TypePerformance.Middle)
		{
			
			hourglassSpriteName = "bar_hourglass_2";
		}
		else if (ResourceManager.Instance().GetLevelTimePerformance(ResourceManager.Instance().GetElapsedTime()) == TypePerformance.Bad)
		{
			
			hourglassSpriteName = "bar_hourglass_3";
		}
		
		// The first call creates the sprite. Later calls rebuild it only when the chosen name
		// differs from the current one, so calling every frame costs nothing while the tier holds.
		if (mHourglassTimerSprite == null && hourglassSpriteName != string.Empty)
		{
			mHourglassTimerSprite = SpriteSet.InstanciateSprite(hourglassSpriteName);
			Vector3 offsetInfinit = new Vector3(32.0f, 64.0f);
			mHourglassTimerSprite.SetPosition(hourglassPosition.x, hourglassPosition.y, offsetInfinit);
			mHourglassTimerSprite.SetZ(-740.0f);
			mHourglassTimerSprite.SetDrawLayer(2);
		}
		else if (hourglassSpriteName != string.Empty && mHourglassTimerSprite.GetName() != hourglassSpriteName)
		{
			// The old sprite is freed before its replacement is created at the same place and
			// depth.
			mHourglassTimerSprite.FreeSprite();
			mHourglassTimerSprite = SpriteSet.InstanciateSprite(hourglassSpriteName);
			Vector3 offsetInfinit = new Vector3(32.0f, 64.0f);
			mHourglassTimerSprite.SetPosition(hourglassPosition.x, hourglassPosition.y, offsetInfinit);
			mHourglassTimerSprite.SetZ(-740.0f);
			mHourglassTimerSprite.SetDrawLayer(2);
		}
	}
	
	#endregion
	#endregion
}
