/*
 * Runs the pre-level bonus selection screen and applies the bonus the player picks. Static lists
 * hold exactly three offered choices, the active bonus factors and the hidden items; they outlive
 * a single manager and are cleared in OnDestroy. Update opens the menu once per manager when the
 * level is loaded, and TranslateMenu slides it using positions saved by
 * SetStartingPositionForTranslation. The player's pick is stored in SelectedBonus, and UseBonus
 * turns it into a consumable component and charges for it. FreePanel tears the menu down, and
 * scenario callbacks registered in Awake and removed in OnDisable drive the tutorial version of
 * the screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class ConsumablesManager : MonoBehaviour {


	//*******************************************************************************
	//
	//                     INTERNAL ATTRIBUTES AND CLASSES
	//
	//*******************************************************************************
	#region Internal classes

	static ConsumablesManager mInstance = null;

	/// <summary>
	/// Static, so it is shared across managers. GetHiddenBonusValueList returns this same list
	/// rather than a copy, so callers edit it in place; OnDestroy clears it.
	/// </summary>
	public static List<HiddenItem> HiddenBonusValueList = new List<HiddenItem>();



	public class HiddenItem
	{
		public string Type;
		public Vector2 Position;
		public float Value;

		public HiddenItem()
		{}

		public HiddenItem(string type, Vector2 pos, float value)
		{
			Type = type;
			Position = pos;
			Value = value;
		}
	}


	/// <summary>
	/// Type is matched against lowercase keys (UseBonus, GetBonusSpriteName, CreateMenuTexts) but
	/// used raw in the "BONUS_TIP_" locale key. The meaning of Value depends on Type: a quantity
	/// for gold or stone, seconds for time, magnifying or hidden, and a percentage for growth, rent
	/// or speed (150 means x1.5 and is shown as +50%).
	/// </summary>
	public class BonusChoice
	{
		public string Type;
		public float Value;

		public BonusChoice()
		{

		}
		public BonusChoice (string type, float value)
		{
			Type = type;
			Value = value;
		}
	}

	/// <summary>
	/// Keys for mBonusDictionary. The menu path in this class works with the string Type of
	/// BonusChoice, and nothing here converts between the two.
	/// </summary>
	public enum BonusType
	{
		GrowthBoost = 0,
		FoodBoost,
		TimePause,
		RentBonus,
		SpeedBonus,
		MagnifyinGlass,
		HiddenTreasure,
	}

	#endregion
	#region Internal variable

	/// <summary>
	/// The menu needs exactly three entries: Update checks Count == 3, and
	/// ShowConsumableSelectionMenu reads indexes 0 to 2. Entry i costs (i + 1) * BaseBonusCost.
	/// </summary>
	static List<BonusChoice> BonusChoicesList = new List<BonusChoice>();
	/// <summary>
	/// Holds one factor per active bonus type; presence of a key is what IsBonusActive tests.
	/// </summary>
	static Dictionary<BonusType, float> mBonusDictionary = new Dictionary<BonusType,float>();
	#endregion
	//*******************************************************************************
	//
	//                     PUBLIC ATTRIBUTES AND METHODS
	//
	//*******************************************************************************
	#region Public variables

	public int SelectedBonus
	{
		// -1 means nothing is selected; any other value indexes BonusChoicesList.
		get { return mIndex; }
		set { mIndex = value; }
	}
	/// <summary>
	/// True from ShowConsumableSelectionMenu until FreePanel. It is static, so other code can query
	/// it without an instance.
	/// </summary>
	public static bool IsVisible { get; private set; }
	/// <summary>
	/// Set by Update on TutorialLevel and cleared when the scenario unlocks Bonus.
	/// </summary>
	public bool IsInTutorial { get; private set; }

	/// <summary>
	/// The component created by the most recent UseBonus.
	/// </summary>
	public BaseConsumable UsedBonus
	{
		get { return mUsedBonus; }
		set { mUsedBonus = value; }
	}

	#endregion
	#region Public method



	/// <summary>
	/// Returns the live static dictionary, so any change a caller makes is seen by IsBonusActive
	/// and GetBonusFactor.
	/// </summary>
	public static Dictionary<BonusType, float> GetBonusDictionary()
	{
		return mBonusDictionary;
	}

	public static List<BonusChoice> GetBonusChoicesList()
	{
		return BonusChoicesList;
	}

	public static List<HiddenItem> GetHiddenBonusValueList()
	{
		return HiddenBonusValueList;
	}

	/// <summary>
	/// Tests only whether the key exists, not what factor is stored.
	/// </summary>
	public bool IsBonusActive(BonusType bonus)
	{
		return mBonusDictionary.ContainsKey (bonus);
	}

	public static string GetSelectedBonusType()
	{
		// Precondition: a bonus must be selected. With SelectedBonus at -1 the List indexer
		// throws. Going through Instance() may also instantiate the manager prefab.
		return BonusChoicesList [Instance ().SelectedBonus].Type.ToLower ();
	}

	/// <summary>
	/// The first value wins. A second call for the same type returns false and keeps the value
	/// already stored.
	/// </summary>
	public bool AddBonus(BonusType bonus, float value)
	{
		if (!mBonusDictionary.ContainsKey(bonus))
		{
			mBonusDictionary.Add (bonus, value);
			return true;
		}
		return false;
	}

	public float GetBonusFactor(BonusType bonus)
	{
		// Throws KeyNotFoundException for an inactive bonus, so callers should check IsBonusActive
		// first.
		return mBonusDictionary [bonus];
	}

	public static ConsumablesManager Instance()
	{
		// Lazily creates the manager from its prefab. Instantiate runs Awake, which already sets
		// mInstance, so the assignment stores the same component.
		if (mInstance == null)
		{
			mInstance = (UnityEngine.Object.Instantiate (AssetLoader.Load<GameObject> ("Prefabs/ConsumableManager")) as GameObject).GetComponent<ConsumablesManager> ();
		}
		return mInstance;
	}

	public static bool IsScenarioStarting()
	{
		// Reads mInstance directly so that asking never creates a manager. The -1 check also keeps
		// GetSelectedBonusType from indexing with -1.
		if(mInstance == null || mInstance.SelectedBonus == -1)
		{
			return false;
		}

		// A selected time bonus does not count, so OnScenarioLock will not apply it through
		// UseBonus.
		if(GetSelectedBonusType() == "time")
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Precondition: mIndex must index BonusChoicesList. A type with no matching case adds no
	/// component and leaves mUsedBonus unchanged, yet the achievement, charge and metrics steps
	/// below still run.
	/// </summary>
	public void UseBonus()
	{
		string Type = BonusChoicesList [mIndex].Type;
		float Value = BonusChoicesList [mIndex].Value;

		GameObject holder = new GameObject();
		switch (Type.ToLower()) {
		case "gold":
		{
			holder.AddComponent<AddGoldConsumable>().Quantity = (int)Value;
			mUsedBonus = holder.GetComponent<AddGoldConsumable>();
		}break;

		case "stone":
		{
			holder.AddComponent<AddStoneConsumable>().Quantity = (int)Value;
			mUsedBonus = holder.GetComponent<AddStoneConsumable>();
		}break;

		case "time":
		{
			holder.AddComponent<TimePauseConsumable>().Duration = Value;
			mUsedBonus = holder.GetComponent<TimePauseConsumable>();
		}break;

		case "growth":
		{
			// Converts a percentage into a factor, for example 150 becomes 1.5.
			holder.AddComponent<GrowthConsumable>().Factor = Value / 100;
			mUsedBonus = holder.GetComponent<GrowthConsumable>();
		}break;

		case "rent":
		{
			holder.AddComponent<RentConsumable>().Factor = Value / 100;
			mUsedBonus = holder.GetComponent<RentConsumable>();
		}break;

		case "speed":
		{
			holder.AddComponent<RunningSpeedConsumable>().Factor = Value / 100;
			mUsedBonus = holder.GetComponent<RunningSpeedConsumable>();
		}break;

		case "magnifying":
		{
			holder.AddComponent<MagnifyingGlassBonus>().Duration = Value;
			mUsedBonus = holder.GetComponent<MagnifyingGlassBonus>();
		}break;

		case "random":
		{
			holder.AddComponent<RandomBonus>();
			mUsedBonus = holder.GetComponent<RandomBonus>();
		}break;

		case "hidden":
		{
			holder.AddComponent<ShowHiddenBonus>().Duration = Value;
			mUsedBonus = holder.GetComponent<ShowHiddenBonus>();
		}break;
		}

		AchievementManager.Instance.Get<SingleTrigger>("FirstBonusUsed").Trigger();
		AchievementManager.Instance.Get<CountAchievement> ("BonusUsed").AddToCount (1);

		//Decrease Money
		SaveGameGlobals.Instance.CurrentProfile.InGameMoney -= (mIndex + 1) * BaseBonusCost;
		SaveGameGlobals.Instance.CurrentProfile.Save ();

		InGameMetrics.Instance ().EventOnUsedBonus (mIndex);

		// Clearing the selection makes IsScenarioStarting return false and disables the OK button
		// if the menu is still open.
		mIndex = -1;
	}


	#endregion
	//*******************************************************************************
	//
	//                        UNITY CALLS
	//
	//*******************************************************************************
	#region Unity Calls

	void Awake()
	{
		// Replaces the "(Clone)" name that Instantiate gives a prefab copy.
		name = "ConsumableManager";
		// The base cost is read once, here; ShowConsumableSelectionMenu and UseBonus both use this
		// cached value.
		BaseBonusCost = GlobalConfig.GetOrCreate ().GetIntValue ("SOFTCASH_BASE_BONUS_COST");
		// A manager placed in a scene also becomes the singleton, not only one made by Instance().
		mInstance = this;


		// These three registrations are undone in OnDisable.
		ScenarioManager.RegisterLock (OnScenarioLock);
		ScenarioManager.RegisterCommand (OnScenarioCommand);
		ScenarioManager.RegisterBeginEvent (OnScenarioEvent);
	}

	void Update () 
	{
		HandleCheats();

		// The menu opens at most once per manager because of mAlreadyShown, and only when exactly
		// three choices exist.
		if (LevelLoader.IsLoaded && 
		    !IsVisible && 
		    !mAlreadyShown && 
		    BonusChoicesList.Count == 3 &&
			!ConfigSwitcher.IsBonusDisabled)
		{
			// Returns without setting mAlreadyShown, so this check repeats every frame; on the
			// tutorial level the menu is opened by the "showbonus" scenario command instead.
			if (LevelLoader.Instance.GetCurrentLevel() == TutorialLevel)
			{
				IsInTutorial = true;
				return;
			}
			else if (LoadLevelHelper.ParamObject.mContinueGame || !ShowOnLoad)
			{
				mAlreadyShown = true;
				return;
			}
			else
			{
				ShowConsumableSelectionMenu();
				mAlreadyShown = true;
				// The menu is built with its background centred at (512, 1024). Here direction
				// becomes (512, 384) - (512, 1024) = (0, -640).
				SetStartingPositionForTranslation(new Vector2(512f,384f));
			}
		}

		if(IsVisible)
		{
			if (mMarketButton != null)
			{
				mMarketButton.NormalButtonSprite.Transform();
			}
			// Reapplies render queue 4200 to the filter each frame if something has changed it.
			// The null check allows for AdjustForTutorial, which removes the filter.
			if(mMenuFilter != null && mMenuFilter.manager.renderer.material.renderQueue != 4200)
			{
				mMenuFilter.manager.renderer.material.renderQueue = 4200;
			}

			UpdateDescriptionText();

			// buttonList[0] is the OK button, because CreateOKbutton runs before CreateSkipButton.
			if(SelectedBonus != -1)
			{
				buttonList[0].SetEnabled (true);
			}
			else
			{
				buttonList[0].SetEnabled (false);
			}

			// Measures slide progress since tweenStartedTime, with 0.75 passed as the duration;
			// any value of 1 or more ends the slide.
			float tweenValue = Equations.ChangeFloat (Time.time - tweenStartedTime, 0, 1, 0.75f, Ease.EaseOutExpo);

			// Once a slide finishes while ButtonClicked is set, the panel is freed. FreePanel
			// clears IsVisible, which is why TranslateMenu is guarded again below.
			if(tweenValue >= 1 && ButtonClicked)
			{
				tweenValue = 1;
				FreePanel();
			}
			else if(tweenValue >=1)
			{
				tweenValue = 1;
				return;
			}

			// The arrival sound plays once, at 15% of the slide; FreePanel resets mSoundPlayed for
			// the next time the menu opens.
			if(tweenValue >= 0.15f && mSoundPlayed == false && !ButtonClicked)
			{
				mSoundPlayed = true;
				AudioManager.PlayOneShotSFX("100_score_arrive_Option1");
			}
			if(IsVisible)
			{
				TranslateMenu(tweenValue);
			}
		}
	}

	/// <summary>
	/// Rebuilds the text under the icons only when the selection differs from the one seen last
	/// frame. pastIndex starts at -1, so the default "BONUS_CHOICE" prompt is created on the first
	/// visible frame.
	/// </summary>
	void UpdateDescriptionText()
	{
		if(pastIndex == -1 && DescriptionText == null)
		{
			DescriptionText = CreateTextFromLocal("BONUS_CHOICE", new Vector2(
				mMenuBackground.GetCenterPosition().x,-mMenuBackground.GetPosition().y - mMenuBackground.height * 0.755f)
				,GUIConstant.DARK_GRAY);
		}
		if(pastIndex != SelectedBonus)
		{
			Destroy(DescriptionText);
			if(SelectedBonus != -1)
			{
				DescriptionText = CreateTextFromLocal("BONUS_TIP_" + BonusChoicesList[SelectedBonus].Type,new Vector2(
					mMenuBackground.GetCenterPosition().x,-mMenuBackground.GetPosition().y - mMenuBackground.height * 0.755f)
					,GUIConstant.DARK_GRAY);
			}
			else
			{
				DescriptionText = CreateTextFromLocal("BONUS_CHOICE", new Vector2(
					mMenuBackground.GetCenterPosition().x,-mMenuBackground.GetPosition().y - mMenuBackground.height * 0.755f)
					,GUIConstant.DARK_GRAY);
			}
		}
		pastIndex = SelectedBonus;
	}

	/// <summary>
	/// Active only when the cheat switch is on. Each keypad key spawns a consumable directly,
	/// bypassing the menu, the price and the achievements.
	/// </summary>
	void HandleCheats ()
	{
		if (ConfigSwitcher.IsCheatEnabled)
		{
			if (Input.GetKeyDown (KeyCode.Keypad0))
			{
				ShowConsumableSelectionMenu ();
				mAlreadyShown = true;
				SetStartingPositionForTranslation(new Vector2(512f,384f));
			}

			if(Input.GetKeyDown(KeyCode.Keypad1))
			{
				GameObject holder = new GameObject();
				holder.AddComponent<AddStoneConsumable>().Quantity = 1000;
			}

			if(Input.GetKeyDown(KeyCode.Keypad2))
			{
				GameObject holder = new GameObject();
				holder.AddComponent<TimePauseConsumable>().Duration = 15; 
			}

			if(Input.GetKeyDown(KeyCode.Keypad3))
			{
				GameObject holder = new GameObject();
				holder.AddComponent<GrowthConsumable>().Factor = 2;
			}

			if(Input.GetKeyDown(KeyCode.Keypad4))
			{
				GameObject holder = new GameObject();
				holder.AddComponent<RentConsumable>().Factor = 2;
			}

			if(Input.GetKeyDown(KeyCode.Keypad5))
			{
				GameObject holder = new GameObject();
				holder.AddComponent<RunningSpeedConsumable>().Factor = 2;
			}
			if(Input.GetKeyDown(KeyCode.Keypad6))
			{
				GameObject holder = new GameObject();
				holder.AddComponent<MagnifyingGlassBonus>().Duration = 10;
			}
			if(Input.GetKeyDown(KeyCode.Keypad7))
			{
				GameObject holder = new GameObject();
				holder.AddComponent<RandomBonus>();
			}
			if(Input.GetKeyDown(KeyCode.Keypad8))
			{
				GameObject holder = new GameObject();
				holder.AddComponent<ShowHiddenBonus>();
			}
			if(Input.GetKeyDown(KeyCode.Keypad9))
			{
				// Adds 25 money and saves straight away so the change persists.
				SaveGameGlobals.Instance.CurrentProfile.InGameMoney += 25;
				SaveGameGlobals.Instance.CurrentProfile.Save();
			}
		}
	}

	/// <summary>
	/// Resets the static state so the next manager starts with empty lists and a hidden menu.
	/// </summary>
	void OnDestroy()
	{
		FreePanel ();

		BonusChoicesList.Clear ();
		mBonusDictionary.Clear ();
		HiddenBonusValueList.Clear ();
		IsVisible = false;
		buttonList.Clear ();
		buttonPositionList.Clear ();
		BackgroundStartingPosition = new Vector2 (512f, 1024f);
	}
	#endregion
	//*******************************************************************************
	//
	//                        INTERNALS
	//
	//*******************************************************************************
	#region Internal

	int mIndex = -1;

	/// <summary>
	/// Snapshots taken by SetStartingPositionForTranslation; TranslateMenu offsets every element
	/// from these starting positions.
	/// </summary>
	Vector3 MenuStartingPosition = Vector3.zero;
	Vector2 BackgroundStartingPosition = new Vector2 (512f, 1024f);
	Vector2 direction = Vector2.zero;
	List<Button> buttonList = new List<Button> ();
	/// <summary>
	/// Centre positions that run parallel to buttonList, index for index.
	/// </summary>
	List<Vector2> buttonPositionList = new List<Vector2> ();
	/// <summary>
	/// The selection UpdateDescriptionText saw on the previous frame.
	/// </summary>
	int pastIndex = -1;

	#endregion
	#region Internal variable

	bool mAlreadyShown = false;

	Sprite mTutoScreenSprite;
	Sprite mTutoIconSprite;
	Sprite mTutoBackgroundIconSprite;

	Sprite mTutoMarketSprite;
	/// <summary>
	/// Centre of the tutorial overlay. OnScenarioEvent also uses it as the anchor for the "total"
	/// and "bonus1" arrows.
	/// </summary>
	Vector2 mTutoScreenCenterPosition = new Vector2(650.0f, 380.0f);

	Sprite mMenuBackground;
	Sprite mMenuFilter;
	Sprite mMoneyLabel;
	Sprite mMoneyLabelEnd;
	Button mMarketButton;
	GameObject mButton;
	GameObject ConsumableMenu;
	GameObject DescriptionText;
	bool mSoundPlayed = false;

	/// <summary>
	/// Setting this to false lets a level skip the automatic menu; Update then only marks it as
	/// shown.
	/// </summary>
	public bool ShowOnLoad = true;
	float tweenStartedTime = 0;
	/// <summary>
	/// When set, Update frees the panel as soon as the current slide reaches its end.
	/// </summary>
	public bool ButtonClicked = false;
	public List<HiddenBonus> ressourceList = new List<HiddenBonus>();
	/// <summary>
	/// The level number on which Update does not open the menu automatically.
	/// </summary>
	public const int TutorialLevel = 4;

	Transform mTransform;
	BaseConsumable mUsedBonus;
	public ConsumableIconSplash BonusIcon;

	int BaseBonusCost;
	#endregion
	#region Internal method

	/// <summary>
	/// Builds every element under one "ConsumableMenu" root, so FreePanel can destroy them together
	/// and IsConsumableMenuContains can recognise them. Callers follow this with
	/// SetStartingPositionForTranslation, which needs mTransform and mMenuBackground set here.
	/// </summary>
	public void ShowConsumableSelectionMenu()
	{
		IsVisible = true;
		ConsumableMenu = new GameObject ("ConsumableMenu");
		mTransform = ConsumableMenu.transform;

		DisplayBackground ();

		// Bonus levels show a localized id; other levels show their level number.
		if(ProgressManager.IsBonusLevel(LevelLoader.Instance.GetCurrentLevel()))
		{
			CreateText (LocalizationManager.GetLocalizedText
			            ("BONUS_LEVEL_NUMBER").str + " " + LocalizationManager.GetLocalizedText
			            ("BONUS_LEVEL_ID").str,
			            new Vector2(mMenuBackground.GetCenterPosition().x,
			            -mMenuBackground.GetPosition().y - mMenuBackground.height * 0.07f),
			            5f,
			            GUIConstant.DARK_GRAY);
		}
		else
		{
			CreateText (LocalizationManager.GetLocalizedText
			            ("BONUS_LEVEL_NUMBER").str + " " + LevelLoader.Instance.GetCurrentLevel(),
			            new Vector2(mMenuBackground.GetCenterPosition().x,
			            -mMenuBackground.GetPosition().y - mMenuBackground.height * 0.07f),
			            5f,
			            GUIConstant.DARK_GRAY);			
		}
		CreateTextFromLocal ("BONUS_LEVEL_TITLE_" + LevelLoader.Instance.GetCurrentLevel(),
		                     new Vector2(mMenuBackground.GetCenterPosition().x,
		            -mMenuBackground.GetPosition().y - mMenuBackground.height * 0.12f),
		                     GUIConstant.DARK_GRAY);

		string money = SaveGameGlobals.Instance.CurrentProfile.InGameMoney.ToString ();
		CreateText (money,
		            new Vector2(mMenuBackground.GetPosition().x + mMenuBackground.width * 0.48f,
		            -mMenuBackground.GetPosition().y - mMenuBackground.height * 0.27f),
		            5f,
		            GUIConstant.RED_CONTINUE);
		mMoneyLabel = SpriteSet.InstanciateSprite ("gui_bonus_label");
		// The money label widens with the number of digits (see ScaleLabelWithMoney).
		mMoneyLabel.SetSizeXY (ScaleLabelWithMoney (money), mMoneyLabel.height);

		mMoneyLabelEnd = SpriteSet.InstanciateSprite ("gui_bonus_label_end");

		int lackingMoney = 0;
		// Icons sit 166 units apart. A choice the player cannot afford is disabled; for example,
		// with money 25 and a base cost of 10, only slot 2 (cost 30) is disabled and lackingMoney
		// ends at 1.
		for (int i = 0; i < 3; i++)
		{
			//Icon
			GameObject Icon = new GameObject ();
			ConsumableChoiceIcon item = Icon.AddComponent<ConsumableChoiceIcon> ();
			Icon.transform.position = new Vector3 (mMenuBackground.GetPosition().x + 155.5f + (i * 166), -mMenuBackground.GetCenterPosition().y - 10f ,-810.0f);
			item.index = i;
			item.SpriteName = GetBonusSpriteName (BonusChoicesList [i].Type);
			Icon.transform.parent = mTransform;
			if ((i + 1) * BaseBonusCost > SaveGameGlobals.Instance.CurrentProfile.InGameMoney)
			{
				lackingMoney ++;
 				item.Disabled = true;
			}

			CreateMenuTexts (i, Icon);
		}
		// The order matters: OK becomes buttonList[0] and skip becomes buttonList[1], which Update
		// and SetCloseButtonEnable rely on.
		CreateOKbutton ();
		CreateSkipButton ();
		InGameMetrics.Instance ().EventOnBonusScreenAppeared (lackingMoney);
	}

	int ScaleLabelWithMoney(string money)
	{
		// Twenty units per character plus 100, so "1250" gives 4 * 20 + 100 = 180.
		char[] chars = money.ToCharArray();
		return chars.Length * 20 + 100;
	}

	/// <summary>
	/// Two scale steps of 0.5 seconds each: up to 1.05, then back to 1.0 after a 0.5 second delay.
	/// loopArray repeats them.
	/// </summary>
	static void AddPulsingTween(Sprite sprite)
	{
		UnityTween tween = sprite.GetGameObject ().AddComponent<UnityTween> ();
		tween.scales = new TweenScaleObject[2];
		TweenScaleObject temp = new TweenScaleObject ();
		temp.delay = 0.0f;
		temp.ease = Ease.EaseOutSine;
		temp.totalTime = 0.5f;
		temp.tweenValue.x = 1.05f;
		temp.tweenValue.y = 1.05f;
		temp.tweenValue.z = 0.0f;
		tween.scales [0] = temp;
		temp = new TweenScaleObject ();
		temp.delay = 0.5f;
		temp.ease = Ease.EaseOutSine;
		temp.totalTime = 0.5f;
		temp.tweenValue.x = 1.0f;
		temp.tweenValue.y = 1.0f;
		temp.tweenValue.z = 0.0f;
		tween.scales [1] = temp;
		tween.loopArray = true;
		tween.Start ();
	}

	/// <summary>
	/// Places the price above icon i, the localized name below it, and a value line formatted by
	/// type. Types without a case, such as "random", get no value line.
	/// </summary>
	void CreateMenuTexts(int i, GameObject Icon)
	{
		//cost
		CreateText (((i + 1) * BaseBonusCost).ToString(), new Vector2(Icon.transform.position.x - 10f, Icon.transform.position.y + 60f),
		            5f, GUIConstant.RED_CONTINUE);

		//Bonus Name
		string type = LocalizationManager.GetLocalizedText("BONUS_" + BonusChoicesList [i].Type.ToUpper()).str;
		CreateText (type, new Vector2(Icon.transform.position.x, Icon.transform.position.y - 49f),
		            3.5f, GUIConstant.GOLD);
		//Bonus Value
		switch(BonusChoicesList [i].Type.ToLower ())
		{
		case "gold":
		case "stone":
		{
			CreateText ("+" + BonusChoicesList[i].Value, new Vector2(Icon.transform.position.x, Icon.transform.position.y - 68f),
			            4f, GUIConstant.RED_CONTINUE);
		}break;

		case "time":
		case "magnifying":
		case "hidden":
		{
			CreateText (BonusChoicesList[i].Value + "s", new Vector2(Icon.transform.position.x, Icon.transform.position.y - 68f),
			            4f, GUIConstant.RED_CONTINUE);
		}break;
		case "speed":
		case "growth":
		case "rent":
		{
			// Shows the gain over 100%, so a Value of 150 is displayed as "+50%".
			CreateText ("+" + (BonusChoicesList[i].Value - 100f) + "%", new Vector2(Icon.transform.position.x, Icon.transform.position.y - 68f),
			            4f, GUIConstant.RED_CONTINUE);
		}break;
		}
	}

	void CreateSkipButton()
	{
		mButton = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
		mButton.AddComponent<SkipBonusSelectionButton>(); 
		Button mBut = mButton.GetComponent<Button>();
		mBut.Init("gui_close", 
		          "gui_close_down", 
		          "gui_bonus_button_rollove", 
		          "missing_asset", 
		          Vector2.zero,
		          string.Empty,
		          0, 
		          true, 
		          false, 
		          false,
		          string.Empty,
		          string.Empty);
		// SetButtonPosition is given a corner rather than a centre here (half the button height is
		// subtracted), whereas buttonPositionList stores centres.
		mBut.SetButtonPosition (new Vector2((mMenuBackground.GetPosition().x + mMenuBackground.width * 0.84f) , mMenuBackground.GetPosition().y + mMenuBackground.height *0.09f - mBut.NormalButtonSprite.height / 2));
		mBut.SetZ (-810.0f);
		mButton.transform.parent = mTransform;

		buttonList.Add ((Button)mBut);
		buttonPositionList.Add (mBut.GetCenterPosition ());
	}

	void CreateOKbutton()
	{
		mButton = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
		mButton.AddComponent<ButtonAcceptConsumable>(); 
		Button mBut = mButton.GetComponent<Button>();
		mBut.Init("gui_continue", 
		          "gui_continue_down", 
		          "gui_continue_rollover", 
		          "gui_continue_disabel", 
		          Vector2.zero,
		          string.Empty,
		          0, 
		          true, 
		          false, 
		          false,
		          string.Empty,
		          string.Empty);
		// Centres the button horizontally by subtracting half its width from the background's
		// midpoint.
		mBut.SetButtonPosition (new Vector2((mMenuBackground.GetPosition().x + mMenuBackground.width * 0.5f) - mBut.NormalButtonSprite.width/2 , 
		                                    mMenuBackground.GetPosition().y + mMenuBackground.height * 0.835f ));
		mBut.SetZ (-810.0f);
		mButton.transform.parent = mTransform;
		buttonList.Add ((Button)mBut);
		buttonPositionList.Add (mBut.GetCenterPosition ());
	}
		
	GameObject CreateText(string Text, Vector2 Position, float CharacterSize, Color color)
	{
		GameObject textObject = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/TextMesh")) as GameObject;
		
		textObject.GetComponent<TextMesh>().characterSize = CharacterSize;
		textObject.GetComponent<TextMesh>().text = Text;
		textObject.transform.position = new Vector3 (Position.x, Position.y, -815.0f);
		// One queue above the background's manager, so the text draws over the background; the z
		// of -815 also places it in front of the background at -800.
		textObject.renderer.material.renderQueue = mMenuBackground.manager.GetRenderQueue() + 1;
		textObject.transform.parent = mTransform;
		textObject.renderer.material.color = color;
		return textObject;
	}

	/// <summary>
	/// Unlike CreateText, the text comes from a locale key, is anchored at its middle and is placed
	/// at the background's z.
	/// </summary>
	GameObject CreateTextFromLocal(string Text, Vector2 Position, Color color)
	{
		GameObject textObject = LocalizationManager.CreateTextMeshFromLocale (Text, "TextLithosBlack");
		textObject.transform.position = new Vector3 (Position.x, Position.y, -800.0f);
		textObject.renderer.material.renderQueue = mMenuBackground.manager.GetRenderQueue() + 1;
		textObject.renderer.material.color = color;
		textObject.GetComponent<TextMesh> ().anchor = TextAnchor.MiddleCenter;

		textObject.transform.parent = mTransform;
		return textObject;
	}
	
	/// <summary>
	/// Builds a button label from a locale entry, using the entry's font size and a fixed dark
	/// colour.
	/// </summary>
	static Button.TextLabel CreateTextLabelForButton(string localeID)
	{
		StringSizePair CloseButtonText = LocalizationManager.GetLocalizedText(localeID);
		Button.TextLabel closeButtonTextLabel = new Button.TextLabel();
		closeButtonTextLabel.characterSize = CloseButtonText.fontSize;
		closeButtonTextLabel.color = new Color(0.16862746f,0.16862746f,0.14901961f);
		closeButtonTextLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
		closeButtonTextLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
		closeButtonTextLabel.position = new Vector2(0f, 0f);
		closeButtonTextLabel.pressedPositionScale = 0.9f;
		closeButtonTextLabel.pressedScale = 0.9f;
		closeButtonTextLabel.textFromLocal = false;
		closeButtonTextLabel.text = CloseButtonText.str;
		return closeButtonTextLabel;
	}
	
	/// <summary>
	/// The background starts centred at (512, 1024), which is the starting point for the slide
	/// towards (512, 384). The 2048-square filter, centred at (512, 512), dims everything behind
	/// the menu.
	/// </summary>
	void DisplayBackground()
	{
		mMenuBackground = SpriteSet.InstanciateSprite ("bonus_background");
		mMenuBackground.SetCenterPosition (512f, 1024f);
		mMenuBackground.SetZ (-800.0f);
		mMenuBackground.SetDrawLayer (-1);
		
		mMenuFilter = SpriteSet.InstanciateSprite ("filter_pause");
		mMenuFilter.SetSizeXY (2048.0f, 2048.0f);
		mMenuFilter.SetCenterPosition (512.0f, 512.0f);
		mMenuFilter.SetZ (-799.0f);
		mMenuFilter.SetColor (new Color (1.0f, 1.0f, 1.0f, 0.36078432f));
		mMenuFilter.manager.SetRenderQueue (4200);
	}
	
	public void FreePanel()
	{
		// IsVisible is cleared before the early return, so the flag resets even when no menu was
		// ever built.
		IsVisible = false;
		if (ConsumableMenu == null)
		{
			return;
		}

		mMenuBackground.FreeSprite ();
		if (mMenuFilter != null)
		{
			mMenuFilter.FreeSprite ();
		}
		if (mMoneyLabel != null)
		{
			mMoneyLabel.FreeSprite ();
			mMoneyLabel = null;
		}
		if (mMoneyLabelEnd != null)
		{
			mMoneyLabelEnd.FreeSprite ();
			mMoneyLabelEnd = null;
		}
		// Destroy is deferred until the end of the frame, so the child indexes stay valid while
		// this loop runs.
		for (int i = 0; i < ConsumableMenu.transform.GetChildCount(); i++)
		{
			Transform GO = mTransform.GetChild (i);
			Button button = GO.GetComponent<Button>();
			if(button)
			{
				button.FreeButton();
			}
			Destroy(GO.gameObject);
		}
		mSoundPlayed = false;
		Destroy(ConsumableMenu);

		InGameMetrics.Instance ().EventOnBonusScreenClosed ();
		// Restores the configured time scale and tells the scenario that the bonus screen has
		// closed.
		Time.timeScale = ConfigSwitcher.TimeScale;
		
		ScenarioManager.SendTrigger (new ScenarioManager.ScenarioTrigger.BonusClosed ());
	}
	
	/// <summary>
	/// Restarts the slide clock and snapshots the current positions; direction is the offset that
	/// takes the background's centre to TargetPosition.
	/// </summary>
	public void SetStartingPositionForTranslation(Vector2 TargetPosition)
	{
		tweenStartedTime = Time.time;
		
		MenuStartingPosition = mTransform.position;
		BackgroundStartingPosition = mMenuBackground.GetCenterPosition();
		buttonPositionList.Clear();
		for (int i = 0; i < buttonList.Count; i++)
		{
			buttonPositionList.Add(buttonList[i].GetCenterPosition());
		}
		direction = TargetPosition - mMenuBackground.GetCenterPosition();
	}
	
	public void TranslateMenu(float tweenValue)
	{
		// The root transform moves by the negative offset while the sprites and buttons move by
		// the positive one. For example, with direction (0, -640) at tweenValue 0.5, the
		// background centre goes from (512, 1024) to (512, 704).
		mTransform.position = MenuStartingPosition - new Vector3 (direction.x * tweenValue, direction.y * tweenValue, 0.0f);
		
		mMenuBackground.SetCenterPosition(BackgroundStartingPosition + direction * tweenValue);
		mMenuBackground.SetZ (-800.0f);
		mMoneyLabel.SetCenterPosition (new Vector2(mMenuBackground.GetPosition().x + mMenuBackground.width * 0.48f, mMenuBackground.GetPosition().y + mMenuBackground.height * 0.27f));
		mMoneyLabel.SetZ(mMenuBackground.GetZ() - 10f);
		mMoneyLabelEnd.SetCenterPosition (new Vector2(mMenuBackground.GetPosition().x + mMenuBackground.width * 0.48f + mMoneyLabel.width / 2.0f, mMenuBackground.GetPosition().y + mMenuBackground.height * 0.27f));
		mMoneyLabelEnd.SetZ(mMenuBackground.GetZ() - 10f);
		mMoneyLabelEnd.SetDrawLayer (2);
		for (int i = 0; i < buttonList.Count; i++)
		{
			// Converts each stored centre into the corner that SetButtonPosition takes, then adds
			// the same offset given to the background.
			buttonList[i].SetButtonPosition(new Vector2(buttonPositionList[i].x - buttonList[i].NormalButtonSprite.width / 2, buttonPositionList[i].y - buttonList[i].NormalButtonSprite.height / 2) + (direction * tweenValue));
			buttonList[i].SetZ (-810.0f);
			
		}
	}

	/// <summary>
	/// Matches the type case-insensitively. Growth maps to the fertilizer sprite, and any unknown
	/// type returns "Undefined_Type".
	/// </summary>
	static string GetBonusSpriteName(string Type)
	{

		switch (Type.ToLower()) {
		case "gold":
		{
			return "gui_bonus_gold";
		}

		case "stone":
		{
			return "gui_bonus_stone";
		}

		case "time":
		{
			return "gui_bonus_time";
		}

		case "growth":
		{
			return "gui_bonus_fertilizer";
		}

		case "rent":
		{
			return "gui_bonus_rent";
		}

		case "speed":
		{
			return "gui_bonus_speed";
		}

		case "magnifying":
		{
			return "gui_bonus_magnifying";
		}

		case "random":
		{
			return "gui_bonus_random";
		}

		case "hidden":
		{
			return "gui_bonus_hidden";
		}


		default:
		{
			return "Undefined_Type";
		}
		}
	}

	public static string GetBonusIconSpashSpriteName()
	{
		// Uses the same mapping with "icon_" names for the selected choice; a selection is
		// required, as in GetSelectedBonusType.
		switch (BonusChoicesList [Instance ().SelectedBonus].Type.ToLower()) {
		case "gold":
		{
			return "icon_bonus_gold";
		}

		case "stone":
		{
			return "icon_bonus_stone";
		}

		case "time":
		{
			return "icon_bonus_time";
		}

		case "growth":
		{
			return "icon_bonus_fertilizer";
		}

		case "rent":
		{
			return "icon_bonus_rent";
		}

		case "speed":
		{
			return "icon_bonus_speed";
		}

		case "magnifying":
		{
			return "icon_bonus_magnifying";
		}

		case "random":
		{
			return "icon_bonus_random";
		}

		case "hidden":
		{
			return "icon_bonus_hidden";
		}

		default:
		{
			return "Undefined_Type";
		}
		}
	}

	public static bool IsConsumableMenuContains(GameObject go)
	{
		// Checks only the direct parent's name, so deeper descendants of the menu, or children of
		// any other object named "ConsumableMenu", are judged by that name alone.
		if (go.transform.parent != null &&
		    go.transform.parent.name == "ConsumableMenu")
		{
			return true;
		}
		return false;
	}

	#endregion


	void OnDisable()
	{
		ScenarioManager.UnregisterLock (OnScenarioLock);
		ScenarioManager.UnregisterCommand (OnScenarioCommand);
		ScenarioManager.UnregisterBeginEvent (OnScenarioEvent);
	}
	
	
	public void OnScenarioLock (ScenarioManager.ScenarioUnlocked unlock)
	{
		// Once everything is unlocked, a selected bonus other than time is applied.
		if (unlock is ScenarioManager.ScenarioUnlocked.Everything && IsScenarioStarting ())
		{
			UseBonus();
		}
		
		// A Bonus unlock re-enables the skip button that AdjustForTutorial disables, and ends the
		// tutorial state.
		if (unlock is ScenarioManager.ScenarioUnlocked.Bonus)
		{
			SetCloseButtonEnable(true);
			IsInTutorial = false;
		}
	}
	
	public void OnScenarioCommand (ScenarioManager.ScenarioCommand command)
	{
		// Only Simple commands are handled; any other command kind is ignored.
		ScenarioManager.ScenarioCommand.Simple simpleCommand = command as ScenarioManager.ScenarioCommand.Simple;
		if (simpleCommand == null)
		{
			return;
		}
		switch (simpleCommand.Action)
		{
		case "givereward":
			// Only displays the starting boost amount; the money itself is added by GiveMoneyBoost
			// in "showbonus".
			ModalScreen.CreateRewardScreen ("REWARD_STARTING_BOOST", GetMoneyBoost());
			break;
			
		case "showscreen":
			if (LocalizationManager.Language == "French")
			{
				mTutoScreenSprite = SpriteSet.InstanciateSprite("tuto1_bonus_screen_fr");
			}
			else
			{
				mTutoScreenSprite = SpriteSet.InstanciateSprite("tuto1_bonus_screen");
			}
			
			mTutoScreenSprite.SetCenterPosition (mTutoScreenCenterPosition);
			mTutoScreenSprite.SetZ(-770.0f);
			break;
			
		case "clearscreen":
			if (mTutoScreenSprite != null)
			{
				mTutoScreenSprite.FreeSprite();
				mTutoScreenSprite = null;
			}
			
			if (mTutoBackgroundIconSprite != null)
			{
				mTutoBackgroundIconSprite.FreeSprite();
				mTutoBackgroundIconSprite = null;
			}
			
			if (mTutoIconSprite != null)
			{
				mTutoIconSprite.FreeSprite();
				mTutoIconSprite = null;
			}
			if (mTutoMarketSprite != null)
			{
				mTutoMarketSprite.FreeSprite();
				mTutoMarketSprite = null;
			}
			break;
			
		case "showbonusicon":
			Vector2 marketButtonSize = new Vector2(32.0f, 64.0f);
			
			mTutoBackgroundIconSprite = SpriteSet.InstanciateSprite("bar_bonus");
			mTutoBackgroundIconSprite.SetPosition(-2.0f, 345.0f, marketButtonSize);
			mTutoBackgroundIconSprite.SetZ(-714.0f);
			
			mTutoIconSprite = SpriteSet.InstanciateSprite("icon_bonus_speed_small");
			mTutoIconSprite.SetCenterPosition (mTutoBackgroundIconSprite.GetCenterPosition());
			mTutoIconSprite.SetZ(-714.0f);
			break;
			
		case "showbonus":
			// The persisted flag makes the boost a one-time gift per profile.
			if (SaveGameGlobals.Instance.CurrentProfile.HasReceiveBoost != 1)
			{
				GiveMoneyBoost();
			}

			// Opens the menu the same way Update's automatic path does.
			ShowConsumableSelectionMenu ();
			mAlreadyShown = true;
			SetStartingPositionForTranslation(new Vector2(512f,384f));
			break;
		}
	}

	static void GiveMoneyBoost()
	{
		// Saving straight away persists both the money and the flag that stops a second boost.
		SaveGameGlobals.Instance.CurrentProfile.InGameMoney += GetMoneyBoost();
		SaveGameGlobals.Instance.CurrentProfile.HasReceiveBoost = 1;
		SaveGameGlobals.Instance.CurrentProfile.Save ();

	}

	static int GetMoneyBoost ()
	{
		return GlobalConfig.GetOrCreate ().GetIntValue ("SOFTCASH_STARTING_BONUS");
	}
	
	/// <summary>
	/// Only events aimed at a Bonus target are handled. The "bonus2" and "bonus3" arrows are placed
	/// relative to mMenuBackground, so they need the menu to be open.
	/// </summary>
	public void OnScenarioEvent (ScenarioManager.ScenarioEvent scenarioEvent)
	{
		ScenarioManager.ScenarioAnimationTarget.Bonus bonusTarget =
			scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Bonus;
		
		if (bonusTarget == null)
		{
			return;
		}

		Vector2 marketTopLeftCorner = new Vector2(32.0f, 64.0f);
		
		Vector2 animationPosition = Vector2.zero;
		switch (bonusTarget.Target)
		{
		case "total":
			TutorialAnimation tutorialAnimation = ScenarioManager.TutorialAnimation;
			animationPosition = mTutoScreenCenterPosition + new Vector2(75f, -50f);
			
			tutorialAnimation.DisplayTutorialAnimation(animationPosition, TutorialAnimationType.arrow_on_top_up_left);
			break;
			
		case "bonus1":
			TutorialAnimation tutorialAnimation1 = ScenarioManager.TutorialAnimation;
			animationPosition = mTutoScreenCenterPosition + new Vector2(-110f, -95f);
			tutorialAnimation1.DisplayTutorialAnimation(animationPosition, TutorialAnimationType.arrow_on_top_down);
			break;
			
		case "bonus2":
			TutorialAnimation tutorialAnimation2 = ScenarioManager.TutorialAnimation;
			animationPosition = new Vector2(mMenuBackground.GetPosition().x + 325f, mMenuBackground.GetCenterPosition().y - 100f);
			tutorialAnimation2.DisplayTutorialAnimation(animationPosition, TutorialAnimationType.arrow_on_top_down);
			break;
			
		case "bonus3":
			TutorialAnimation tutorialAnimation3 = ScenarioManager.TutorialAnimation;
			animationPosition = new Vector2(mMenuBackground.GetPosition().x + 500f, mMenuBackground.GetCenterPosition().y - 100f);
			tutorialAnimation3.DisplayTutorialAnimation(animationPosition, TutorialAnimationType.arrow_on_top_down);
			break;
			
		case "bonusicon":
			TutorialAnimation tutorialAnimation4 = ScenarioManager.TutorialAnimation;
			animationPosition = new Vector2(75f, 425f).Offset3_2(marketTopLeftCorner);
			tutorialAnimation4.DisplayTutorialAnimation(animationPosition, TutorialAnimationType.arrow_on_top_up_left);
			break;
		}
	}
	
	/// <summary>
	/// Removes the dimming filter and disables the skip button; Update's null check on mMenuFilter
	/// allows for the missing filter.
	/// </summary>
	void AdjustForTutorial()
	{
		mMenuFilter.FreeSprite();
		mMenuFilter = null;
		SetCloseButtonEnable(false);
	}
	
	private void SetCloseButtonEnable(bool value)
	{
		// Index 1 is the skip button, given the creation order in ShowConsumableSelectionMenu. The
		// menu must already be built, or the indexer throws.
		Button closeButton = buttonList[1];
		closeButton.ButtonIsEnable = value;
	}
}
