/*
 * Builds and drives the bottom HUD bar of a level. It shows the selected building's icon, name and
 * info lines, and below them an action area of buttons, progress bars and texts. Menu layouts are
 * parsed once from a config text into MenuInfoTable, keyed by menu ID. SetCurrentMenu and
 * UpdateInfoSection free the current elements in mMenuElements and rebuild them from the entry for
 * mCurrentMenu. Update re-evaluates the selected building's state every frame and switches
 * mCurrentMenu as that state changes. Scenario callbacks registered in Start lock or unlock menu
 * UIDs, hide or show the HUD, and point tutorial arrows at buttons.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BottomMenuGUI : MonoBehaviour , IDisposable
{
	/// <summary>
	/// Menu IDs compared against Building.GetMenuID() and against the MENUID/BUTTONUID numbers read
	/// from the config, so each value must match the number used there.
	/// </summary>
	public enum MenuUniqueID
	{
		None = 0,
		
		// HOUSES
		MenuHouse1 = 1001,
		MenuHouse2 = 1005,
		MenuHouse3 = 1009,
		
		// EMPTY SPECIAL BUILDING.
		MenuBigCavern = 1013,
		
		// BUILD SITE
		MenuBuildSite = 1014,
		
		// SPECIAL BUILDINGS
		MenuQuarry = 1015,		// Warning, this one is synchronised in the .txt files
		MenuQuarryOption_100 = 2015,
		
		MenuMarket = 1016,
		MenuPyramid1 = 1017,
		MenuSmoker = 1020,
		
		MenuEmbellishSite = 1021,
		MenuFountain = 1022, 
		MenuStatue = 1023,
		MenuObelisk = 1024,
		MenuTree = 1025,
		MenuIncenseOffering = 1026,
		MenuRaeEye = 1027,
		MenuBeartrap = 2001,
		
		MenuNomad = 3001,
		
		MenuRockObstacle = 1030,
		
		MenuTreasure = 2003,
		MenuTreasureHidden = 2004,
		
		MenuFireCamp = 7888,
		
		// SUBMENUS
		SubmenuHouse = 2101,
		SubmenuSpecial = 2102,

		// PROGRESS BAR
		ProgressBar = 2103,
		
		// INNACCESSIBLE MENU
		InnaccessibleText = 2106,
		
		// HIRE WORKER
		HireWorkerMenu = 2011,
	}
	/// <summary>
	/// Starts false and is only read through IsTutoTooltip.
	/// </summary>
	bool mScenario_IsTutoTooltip = false;
	/// <summary>
	/// True after a scenario "None" unlock and false after "Everything"; tells callers whether the
	/// unlocked-UID set below applies.
	/// </summary>
	bool mScenario_IsMenuControlled = false;
	/// <summary>
	/// Set of unlocked menu/button UIDs, stored with key equal to value; a UID is locked exactly
	/// when it is absent.
	/// </summary>
	Hashtable mScenario_UnlockedMenu = new Hashtable();
	
	/// <summary>
	/// Owns every GUI object of the current action area; each entry must go through
	/// FreeMenuElements before a rebuild, or the old objects stay on screen.
	/// </summary>
	IList<UnityEngine.Object> mMenuElements = new List<UnityEngine.Object>();

	public readonly string DEV_LOADING_PATH = "http://dev.studio.example/pyramid/";

	WWW www = null;
	
	Sprite mBgSpriteLeftPart;
	Sprite mBgSpriteRightPart;
	
	/// <summary>
	/// Menu ID to MenuInfo, filled by ParseConfig and emptied again whenever a level loads.
	/// </summary>
	Hashtable MenuInfoTable = new Hashtable();
	
	/**	INFORMATION SECTION **/
	Building mCurrentBuilding = null;
	/// <summary>
	/// Menu ID of the action area; 0 means no menu, which UpdateInfoSection sets when nothing is
	/// selected.
	/// </summary>
	int mCurrentMenu = 0;

	Sprite mCurrentSelectionIcon = null;

	TextMesh mSelectionName;
	TextMesh mSelectionDescription;
	TextMesh mSelectionDescriptionSecondLine;
	TextMesh mSelectionTitle;
	TextMesh mSelectionText;
	TextMesh mLevelID;

	public ResourcePopup mResourcePopup;
	public TextPopup mTextPopup;

	/// <summary>
	/// Screen size at the last layout, compared in Update to detect a resize.
	/// </summary>
	private float lastW, lastH;
	/// <summary>
	/// Shared layout offset: (32, -62) plus (-16, 0) gives (16, -62).
	/// </summary>
	private static Vector2 Offset3_2{ get{ return new Vector2(32.0f, -62.0f) + Vector2.right * -16.0f; } }
	/// <summary>
	/// Same offset for text meshes with y flipped, giving (16, 62, 0), since their layout y values
	/// are passed negated.
	/// </summary>
	private static Vector3 Offset3_2_Txt { get{ return new Vector3(Offset3_2.x, -Offset3_2.y, 0.0f); } }
	
	/// <summary>
	/// Clears parsed menus so Start can parse the config for the new level without adding a menu ID
	/// twice.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		MenuInfoTable = new Hashtable();
	}
	
	public void PositionGUI()
	{
		PositionGUI(PlatformConfig.RatioEnum);
	}

	/// <summary>
	/// Lays the bar out on a 1024x768 reference: background halves anchored to the bottom corners,
	/// text meshes at fixed spots at z -730. Must run after Start has created these sprites and
	/// meshes.
	/// </summary>
	public void PositionGUI(PlatformConfig.PlatformRatio ratio)
	{
		mBgSpriteLeftPart.SetPosition(-17.0f, 768.0f - mBgSpriteLeftPart.height + 2.0f, Offset3_2);
		mBgSpriteRightPart.SetPosition(1024.0f - mBgSpriteRightPart.width + 10.0f, 768.0f - mBgSpriteRightPart.height + 10.0f, Offset3_2);
		
		mSelectionDescription.transform.position = new Vector3(120, -709, -730).Offset3_2( Offset3_2_Txt);
		mSelectionDescriptionSecondLine.transform.position = new Vector3(120, -729, -730).Offset3_2(Offset3_2_Txt);
		mSelectionName.transform.position = new Vector3(32, -678, -730).Offset3_2(Offset3_2_Txt);
		mLevelID.transform.position = new Vector3(160, -705, -730).Offset3_2(Offset3_2_Txt);
		
		mBgSpriteLeftPart.SetZ(-730);
		mBgSpriteRightPart.SetZ(-730);

		// Remembering the size lets Update call this again only when the screen changes.
		lastW = Screen.width;
		lastH = Screen.height;
	}
	
	/// <summary>
	/// Order matters: sprites and text meshes must exist before PositionGUI places them, and menus
	/// must be parsed before any menu can be built.
	/// </summary>
	void Start()
	{
		/// Loading Background Sprite
		mBgSpriteLeftPart = SpriteSet.InstanciateSprite("bar_bottom_left");
		mBgSpriteRightPart = SpriteSet.InstanciateSprite("bar_bottom_right");
		// The left half is given draw layer 1 and the right half layer 0.
		mBgSpriteLeftPart.SetDrawLayer(1);
		mBgSpriteRightPart.SetDrawLayer(0);

		/// Loading Text Meshes
		GameObject SelectionDescriptionGO = LocalizationManager.CreateTextMeshFromLocale("HOUSE_TAX", "TextLithosBlack");
		mSelectionDescription = SelectionDescriptionGO.GetComponent<TextMesh>();
		GameObject SelectionDescriptionSecondLineGO= LocalizationManager.CreateTextMeshFromLocale("HOUSE_TAX", "TextLithosBlack");
		mSelectionDescriptionSecondLine = SelectionDescriptionSecondLineGO.GetComponent<TextMesh>();
		mSelectionDescriptionSecondLine.text = string.Empty;

		// Fills the "%%" placeholder with the house's collected gold only when a house is already
		// selected; otherwise the line stays blank.
		if (mCurrentBuilding && mCurrentBuilding.GetBuildingInfo().IsHouse)
		{
			mSelectionDescription.text = mSelectionDescription.text.Replace("%%", mCurrentBuilding.GetBuildingInfo().CollectedGold.ToString());
		}
		else
		{
			mSelectionDescription.text = string.Empty;
		}
		
		GameObject selectionNameGO = LocalizationManager.CreateEmptyTextMesh("TextLithosBlack", 0.28f);
		mSelectionName = selectionNameGO.GetComponent<TextMesh>();
		mSelectionName.text = string.Empty;
		
		GameObject LevelIDGO = LocalizationManager.CreateTextMeshFromLocale("LEVEL_ID", "TextLithosBlackCentered");
		mLevelID = LevelIDGO.GetComponent<TextMesh>();
		
		// Bonus levels show a localized label in place of a number, while the level editor always
		// shows the episode-adjusted level number.
		if (!ConfigSwitcher.IsLevelEditor && ProgressManager.IsBonusLevel(LoadLevelHelper.ParamObject.mLevelToLoad))
		{
			mLevelID.text = mLevelID.text.Replace("%%", LocalizationManager.GetLocalizedText("BONUS_LEVEL_ID").str);
		}
		else
		{
			mLevelID.text = mLevelID.text.Replace("%%", EpisodesManager.AdjustLevelWithEpisodes(LoadLevelHelper.ParamObject.mLevelToLoad).ToString());
		}

		PositionGUI();

		LoadMenuFromConfig();
		
		CreateTextLabelForButton();

		// Popups are created here, so HidePopup null-checks them for calls made before Start.
		GameObject resourcePopup = (GameObject) GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/ResourcePopup"));
		mResourcePopup = resourcePopup.GetComponent<ResourcePopup>();
		mResourcePopup.Init();
		
		GameObject textPopup = (GameObject) GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/TextPopup"));
		mTextPopup = textPopup.GetComponent<TextPopup>();
		mTextPopup.Init();


		// From here on, scenario locks, events and commands arrive through the three handlers
		// below.
		ScenarioManager.RegisterLock(OnScenarioLock);
		ScenarioManager.RegisterBeginEvent(OnScenarioEvent);
		ScenarioManager.RegisterCommand(OnScenarioCommand);
	}

	/// <summary>
	/// Shows or hides the whole bar; the title and text meshes only exist when the current menu
	/// created them, hence their null checks.
	/// </summary>
	public void SetVisible(bool Value)
	{
		mBgSpriteLeftPart.hidden = ! Value;
		mBgSpriteRightPart.hidden = ! Value;
		mSelectionDescription.renderer.enabled = Value;
		mSelectionName.renderer.enabled = Value;
		mSelectionName.renderer.enabled = Value;
		mSelectionDescription.renderer.enabled = Value;
		mSelectionDescriptionSecondLine.renderer.enabled = Value;
		mLevelID.renderer.enabled = Value;

		if (mCurrentSelectionIcon != null) {
			mCurrentSelectionIcon.hidden = ! Value;
		}
		if(mSelectionTitle != null)
			mSelectionTitle.renderer.enabled = Value;
		if(mSelectionText != null)
			mSelectionText.renderer.enabled = Value;

	}
	/// <summary>
	/// Only Simple commands are handled; their action string selects hiding or showing the HUD, and
	/// any other action is ignored.
	/// </summary>
	public void OnScenarioCommand(ScenarioManager.ScenarioCommand scenarioCommand)
	{
		ScenarioManager.ScenarioCommand.Simple simple = scenarioCommand as ScenarioManager.ScenarioCommand.Simple;
		if(simple == null)
			return;

		switch(simple.Action)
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
	/// Points a tutorial animation at HUD items; an event whose target is not a button, button
	/// range, misc or HUD target is ignored.
	/// </summary>
	public void OnScenarioEvent(ScenarioManager.ScenarioEvent scenarioEvent)
	{
		ScenarioManager.ScenarioAnimationTarget.Misc misc = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Misc;
		ScenarioManager.ScenarioAnimationTarget.Button btn = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Button;
		ScenarioManager.ScenarioAnimationTarget.ButtonRange btnrange = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.ButtonRange;
		ScenarioManager.ScenarioAnimationTarget.HUD hud = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.HUD;
		
		if(btn == null && btnrange == null && misc == null && hud == null)
			return;
		
		TutorialAnimation anim = ScenarioManager.TutorialAnimation;
		// Arrow animation types are drawn at -94 rather than -80, so the arrow sits 14 units
		// further from the button centre.
		Vector2 animOffset = new Vector2(0, -80);
		if(scenarioEvent.AnimType >= TutorialAnimationType.arrow_min && scenarioEvent.AnimType <= TutorialAnimationType.arrow_max)
		{
			animOffset = new Vector2(0, -94);
		}

		foreach(UnityEngine.Object uoButton in mMenuElements)
		{
			Button button = uoButton as Button;
			if (button == null) {
				continue;
			}
			
			// A single-button target matches by UID when SubMenu is negative, otherwise by the
			// button's submenu ID; a range target matches UIDs from Min to Max inclusive.
			if((btn != null && ((btn.SubMenu < 0 && button.UID == btn.ID) || (btn.SubMenu >= 0 && button.mSubMenuID == btn.SubMenu))) || 
			   (btnrange != null && button.UID >= btnrange.Min && button.UID <= btnrange.Max))
			{
				anim.DisplayTutorialAnimation(button.GetCenterPosition() + animOffset, scenarioEvent.AnimType, (btnrange != null));
				// A single-button target stops at its first match, while a range marks every
				// matching button and passes true for the range flag.
				if(btnrange == null)
					break;
			}
		}

		if(misc != null)
		{
			switch(misc.Target)
			{
			case "hammer":
				// Fixed screen spots for targets that are not menu buttons, placed with the same
				// layout offset as the bar.
				anim.DisplayTutorialAnimation(new Vector2(680, 650).Offset3_2( Offset3_2), TutorialAnimationType.arrow_on_top_down);
				break;
			}
		}

		if(hud != null)
		{
			switch(hud.Target)
			{
			    case "egg_progress":
					anim.DisplayTutorialAnimation(new Vector2(200, 683).Offset3_2( Offset3_2), TutorialAnimationType.arrow_on_top_down);
					break;
				case "big_progress":
					anim.DisplayTutorialAnimation(new Vector2(570, 626).Offset3_2( Offset3_2), TutorialAnimationType.arrow_on_top_down);
					break;
				case "small_progress":
					anim.DisplayTutorialAnimation(new Vector2(150, 663).Offset3_2( Offset3_2), TutorialAnimationType.arrow_on_top_down);
					break;
			}
		}
	}
	public bool IsMenuControlled()
	{
		return mScenario_IsMenuControlled;
	}
	/// <summary>
	/// After an "Everything" unlock the set is empty, so every UID reports locked here;
	/// IsMenuControlled is false in that case, which tells the two states apart.
	/// </summary>
	public bool IsMenuItemLocked(int UID)
	{
		return !mScenario_UnlockedMenu.Contains(UID);
		
	}
	/// <summary>
	/// Everything and None both reset the set and differ only in the controlled flag; Menu and
	/// MenuRange add UIDs to whatever is already unlocked.
	/// </summary>
	public void OnScenarioLock(ScenarioManager.ScenarioUnlocked unlock)
	{
		if(unlock is ScenarioManager.ScenarioUnlocked.Everything)
		{
			mScenario_IsMenuControlled = false;
			mScenario_UnlockedMenu.Clear();
		}
		if(unlock is ScenarioManager.ScenarioUnlocked.None)
		{
			mScenario_IsMenuControlled = true;
			mScenario_UnlockedMenu.Clear();
		}
		ScenarioManager.ScenarioUnlocked.Menu menuLock = unlock as ScenarioManager.ScenarioUnlocked.Menu;
		if(menuLock != null)
		{
			mScenario_UnlockedMenu[menuLock.UID] = menuLock.UID;
		}
		ScenarioManager.ScenarioUnlocked.MenuRange menuRangeLock = unlock as ScenarioManager.ScenarioUnlocked.MenuRange;
		if(menuRangeLock != null)
		{
			// Inclusive range: Min 1001 and Max 1003 unlock 1001, 1002 and 1003.
			for (Int32 i = menuRangeLock.Min; i <= menuRangeLock.Max; i++)
			{
				mScenario_UnlockedMenu[i] = i;
			}
		}
	}

	public bool IsTutoTooltip()
	{
		return mScenario_IsTutoTooltip;
	}

	/// <summary>
	/// Returns the same result as IsMenuItemLocked.
	/// </summary>
	public bool IsItemLocked(int menuID)
	{
		if(mScenario_UnlockedMenu.Contains(menuID))
			return false;
		return true;
	}


	/// <summary>
	/// Builds one GUI object per item of the current menu, in config order; an unknown menu ID
	/// builds nothing.
	/// </summary>
	private void CreateMenuElements()
	{
		MenuInfo curMenuInfo = GetMenuInfo(mCurrentMenu);
		
		if (curMenuInfo != null) {
			// Reset because CreateText only reassigns them when the new menu contains the matching
			// text items.
			mSelectionTitle = null;
			mSelectionText = null;
			foreach (MenuItemInfo item in curMenuInfo.menuItems) {
				if (item.type == "button") {
					mMenuElements.Add(CreateButton(item, curMenuInfo.script));
				} else if (item.type == "progress_bar") {
					mMenuElements.Add(CreateProgressBar(item, curMenuInfo.script));
				} else if (item.type == "split_progress_bar") {
					mMenuElements.Add(CreateSplitProgressBar(item, curMenuInfo.script));
				} else if (item.type == "text") {
					mMenuElements.Add(CreateText(item, curMenuInfo.script));
				} else {
					// Items of an unknown type are logged and skipped, so they never enter
					// mMenuElements.
					Debug.LogError("BottomMenuGUI.cs -> UNKNOWN MENU TYPE");
				}
			}
		}
	}
	
	/// <summary>
	/// Each element frees its sprites before its GameObject is destroyed; text meshes only need the
	/// GameObject destroyed.
	/// </summary>
	public void FreeMenuElements()
	{
		foreach (UnityEngine.Object mMenuElement in mMenuElements) {
			if (mMenuElement is Button) {
				((Button) mMenuElement).FreeButton();
				Destroy(((Button) mMenuElement).gameObject);
			} else if (mMenuElement is ProgressBar) {
				((ProgressBar) mMenuElement).FreeSprite();
				Destroy(((ProgressBar) mMenuElement).gameObject);
			} else if (mMenuElement is SplitProgressBar) {
				((SplitProgressBar) mMenuElement).FreeSprite();
				Destroy(((SplitProgressBar) mMenuElement).gameObject);
			} else if (mMenuElement is TextMesh) {
				Destroy(((TextMesh) mMenuElement).gameObject);
			}
		}
		
		mMenuElements.Clear();
	}

	public static Vector2 GetButtonPositionWithNeededOffset(Vector2 OriginalPosition)
	{
		// 1024 - (1024 - x) gives back x, so x = 300 stays 300; the offset is the shared one
		// shifted 32 left, (-16, -62).
		return new Vector2(1024 - (1024 - OriginalPosition.x), OriginalPosition.y).Offset3_2(Offset3_2 + Vector2.right * -32.0f);
	}

	/// <summary>
	/// Builds a button from a config item and tags it with the item's UID so scenario locks and
	/// tutorial arrows can find it.
	/// </summary>
	private Button CreateButton(MenuItemInfo menuItem, string script)
	{
		// Create Button Object		
		GameObject buttonGameObject = (GameObject) GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/Button"));
		
		Button button = buttonGameObject.GetComponent<Button>();
		
		Vector2 buttonPosition = GetButtonPositionWithNeededOffset(new Vector2(menuItem.positionX, menuItem.positionY));
		
		/// IF THE BUTTON IS LOCKED
		int requiredLevel = ProgressManager.GetLevelRequiredForBonus(LevelLoader.Instance.GetCurrentLevel());
		// Locked when the item unlocks after the current level, or when a bonus level requires a
		// level below the item's unlock level; a required level of 0 disables the second test.
		// Example: current level 5, unlockedLevel 7 gives the locked button.
		if (menuItem.unlockedLevel > LevelLoader.Instance.GetCurrentLevel() || (requiredLevel != 0 && menuItem.unlockedLevel > requiredLevel)) {
			// A locked button gets only the locked sprite, no action, no submenu and no script,
			// and is not interactive.
			button.Init ("button_locked", "button_locked", "button_locked", "button_locked", buttonPosition,
			             string.Empty, 0, false, false, false, string.Empty, string.Empty, CreateTextLabelForButton());
		} else {
			// The menu's script is attached by type name, so the name in the config must resolve
			// to a component type.
			buttonGameObject.AddComponent(script);
			
			bool isInteractif = false;
			
			// Needs a selected building; the button only reacts when that building is accessible.
			if (mCurrentBuilding.IsAccessible()) isInteractif = true;
			
			// Market-style buttons use the market rollover sprite; the others use the simple
			// rollover, shifted 2 units left.
			if (menuItem.itemName == "custom_exchange_button" || menuItem.itemName == "exchange_button" || menuItem.itemName =="button_market") {
				button.Init (menuItem.itemName + "_normal", menuItem.itemName + "_down", 
				             "button_market_rollover", menuItem.itemName + "_disable", buttonPosition,
				             menuItem.action, menuItem.submenuID, isInteractif, 
				             menuItem.hasResourcePopup, menuItem.hasTextPopup, menuItem.tooltipTextID, menuItem.tooltipTitleID, CreateTextLabelForButton()); 
			} else {
				button.Init (menuItem.itemName +"_normal", menuItem.itemName + "_down", 
				             "button_simple_rollover", menuItem.itemName + "_disable", buttonPosition,
				             menuItem.action, menuItem.submenuID, isInteractif, 
				             menuItem.hasResourcePopup, menuItem.hasTextPopup, menuItem.tooltipTextID, menuItem.tooltipTitleID, CreateTextLabelForButton());
				
				button.ApplyOffsetToOverSprite(new Vector2(-2, 0));
			}			
			
			// Sets the bottom edge of the button's collider resize to 30.
			Button.ColliderResize skewColliderPiramid = new Button.ColliderResize();
			skewColliderPiramid.bottom = 30;
			
			button.SetColliderResize(skewColliderPiramid);
		}	
		
		// Set for locked and unlocked buttons alike, so a locked button is still found by UID.
		button.UID = menuItem.buttonUID;
		
		return button as Button;	
	}

	/// <summary>
	/// Returns a new label each call so buttons don't share one instance. Its colour is (145, 16,
	/// 16) out of 255, about (0.57, 0.06, 0.06).
	/// </summary>
	private static Button.TextLabel CreateTextLabelForButton()
	{
		Button.TextLabel textLabel = new Button.TextLabel();
		textLabel.characterSize = 28;
		textLabel.color = new Color(145.0f/255, 16.0f/255, 16.0f/255);
		textLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
		textLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
		textLabel.position = new Vector2(0.0f, 22.0f);
		textLabel.pressedPositionScale = 0.9f;
		textLabel.pressedScale = 0.9f;
		textLabel.textFromLocal = false;
		return textLabel;
	}

	/// <summary>
	/// Picks a sprite family and a value delegate from the item name and the building; Init then
	/// appends "_back", "_loadingbar" and "_front", so "time_bar_large" uses "time_bar_large_back"
	/// and so on.
	/// </summary>
	private ProgressBar CreateProgressBar(MenuItemInfo menuItem, string script)
	{
		GameObject progressBarGameObject = (GameObject) GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/ProgressBar"));
		ProgressBar progressBar = progressBarGameObject.GetComponent<ProgressBar>();
		// Create ProgressBar Object
		Vector2 progressBarPosition;
		
		string progressBarName = menuItem.itemName;
		
		Vector2 indentation = new Vector2(5, 4);
		
		if (menuItem.itemName == "rent_progress" || menuItem.itemName == "egg_progress") {
			
			if (menuItem.itemName == "egg_progress") {
				// Egg bars take their colour from the building at run time in addition to their
				// value.
				progressBar.SetColorDelegate(mCurrentBuilding.GetProgressBarColor);
				
				if (mCurrentBuilding.CurrentState.BuildingStateID != Building.BuildingStateID.Wait_Egg_Mature) {
					// Egg types not listed here keep the item name as the sprite family.
					switch(mCurrentBuilding.GetBuildingInfo().buildingTypeID) {
						case BuildingTypeID.FoodEgg :
						case BuildingTypeID.StoneEgg :
							progressBarName = "time_bar_foodegg";
							break;
						case BuildingTypeID.FastEgg :
							progressBarName = "time_bar_fastegg";
							break;
						case BuildingTypeID.SlowEgg :
							progressBarName = "time_bar_slowegg";
							break;
					}
				} else {
					progressBarName = "time_bar_medium_yellow";
				}
			} else {
				// An embellishment under an active growth boost gets the green bar; every other
				// case gets the yellow one.
				if (mCurrentBuilding.GetBuildingInfo().IsEmbellish && ConsumablesManager.Instance().IsBonusActive(ConsumablesManager.BonusType.GrowthBoost))
				{
					progressBarName = "time_bar_medium_green";
				}
				else
				{
					progressBarName = "time_bar_medium_yellow";
				}

			}
			
			// The value source follows the building type: trade availability for markets and
			// ports, general progress for special buildings, rent progress otherwise.
			if (mCurrentBuilding.GetBuildingInfo().buildingTypeID == BuildingTypeID.Market
			    || mCurrentBuilding.GetBuildingInfo().IsPort)
			{
				progressBar.SetDelegate(mCurrentBuilding.GetTradeAvailableProgress);
			}
			else if (mCurrentBuilding.GetBuildingInfo().IsSpecial)
			{
				progressBar.SetDelegate(mCurrentBuilding.GetProgress);
			}
			else
			{
				progressBar.SetDelegate(mCurrentBuilding.GetRentProgress);
			}
			
			progressBarPosition = new Vector2(menuItem.positionX, menuItem.positionY).Offset3_2( Offset3_2);
		} 
		else if (menuItem.itemName == "temple_progress") {
			Building.BankingFunctionnality bf = null;
			// Without a banking functionality the bar keeps "temple_progress" as its sprite family
			// and gets no delegate.
			if (Building.BaseFunctionnality.GetThisFunctionnality<Building.BankingFunctionnality>(mCurrentBuilding.BuildingFunctionnality, out bf))
			{
				progressBar.SetDelegate(bf.GetSmokerProgress);
				progressBarName = "time_bar_large";
			}
			
			progressBarPosition = new Vector2(1024 - (1024 - menuItem.positionX), menuItem.positionY).Offset3_2( Offset3_2);
		} 
		else {
			progressBarName = "time_bar_large";
			indentation = new Vector2(3, 4);
			progressBar.SetDelegate(mCurrentBuilding.GetProgress);
			
			progressBarPosition = new Vector2(1024 - (1024 - menuItem.positionX), menuItem.positionY).Offset3_2( Offset3_2);
		}
		
		progressBar.Init(progressBarName + "_back", 
							progressBarName + "_loadingbar",
							progressBarName + "_front",
			         		progressBarPosition, 
			                indentation,
			                ProgressBar.Orientation.Horizontal, 
			                ProgressBar.Direction.Fill);
		
		// Called once now so the bar shows the current value before its next frame update.
		progressBar.Update();
		
		return progressBar;
	}

	/// <summary>
	/// Segment bar whose count is the building's WorkersCost and whose filled segments come from
	/// the eater's character count when the building has an eater functionality.
	/// </summary>
	private SplitProgressBar CreateSplitProgressBar(MenuItemInfo menuItem, string script)
	{
		GameObject splitProgressBarGameObject = (GameObject) GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/SplitProgressBar"));
		SplitProgressBar splitProgressBar = splitProgressBarGameObject.GetComponent<SplitProgressBar>();
		// Create ProgressBar Object
		Building.EaterFunctionnality eater = null;
		if (Building.BaseFunctionnality.GetThisFunctionnality<Building.EaterFunctionnality>(mCurrentBuilding.BuildingFunctionnality, out eater))
		{
			splitProgressBar.SetDelegate(eater.GetEaterCharacterCount);
		}

		Vector2 steelspriteposition = new Vector2(1024 - (1024 - menuItem.positionX), menuItem.positionY).Offset3_2( Offset3_2);
		
		splitProgressBar.Init(menuItem.itemName + "_on", 
			                  menuItem.itemName + "_off",
			                  new Vector2(-3, -1),
					 		  steelspriteposition, 
			                  SplitProgressBar.Orientation.Horizontal, 
			             	  SplitProgressBar.Direction.Fill,
							  mCurrentBuilding.GetBuildingInfo().WorkersCost);
		
		
		splitProgressBar.Update();

		return splitProgressBar;
	}
	
	/// <summary>
	/// Text items with UID 2055 and 2056 become the title and text lines that SetSelectionText
	/// fills for bear traps.
	/// </summary>
	private TextMesh CreateText(MenuItemInfo menuItem, string script)
	{
		GameObject textMeshGameObject = LocalizationManager.CreateTextMeshFromLocale(menuItem.textID, menuItem.font);
		TextMesh textMesh = textMeshGameObject.GetComponent<TextMesh>();

		if (menuItem.buttonUID == 2055)
			mSelectionTitle = textMesh;
		else if (menuItem.buttonUID == 2056)
			mSelectionText = textMesh;
		
		// The config gives y downward, so it is negated, and z -730 puts the text on the same
		// depth as the bar.
		Vector3 textPosition = new Vector3(1024 - (1024 - menuItem.positionX), -menuItem.positionY, -730.0f).Offset3_2(Offset3_2_Txt);
		textMesh.transform.position = textPosition;

		return textMesh;
	}

	/// <summary>
	/// Coroutine that waits for the request in www and parses its downloaded text the same way as a
	/// local config.
	/// </summary>
	IEnumerator getConfig()
	{
		yield return www;

		string configstring = www.text;

		List<Node> config_array = new List<Node>();
		config_array = ConfigManager.getConfig(configstring);
		
		ParseConfig(config_array);
	}
	
	/// <summary>
	/// Reads a flat stream of section markers and values. Values go into the table of the section
	/// last opened; closing MENU_ITEM turns its table into an item; closing MENU collects the items
	/// gathered so far into a MenuInfo. Items therefore have to close before their menu closes.
	/// </summary>
	private void ParseConfig(List<Node> config_array)
	{
		Hashtable menuTemp = new Hashtable();
		Hashtable menuItemTemp = new Hashtable();
		List<MenuItemInfo> menuItemArray = new List<MenuItemInfo>();
		
		string activeSection = string.Empty;
		
		foreach (Node node in config_array)
		{			
			if (node is BeginSectionNode) {
				if (node.name == "MENU") {
					// A new table per section, so a key missing from one section never inherits
					// the value of the section before.
					menuTemp = new Hashtable();
				} else if (node.name == "MENU_ITEM") {
					menuItemTemp = new Hashtable();
				}
				
				activeSection = node.name;

				continue;
			}
			
			if (node is EndSectionNode) {
				if (node.name == "MENU") {
					MenuInfo menuInfo = new MenuInfo();
					menuInfo.menuID = Convert.ToInt32(menuTemp["MENUID"]);
					menuInfo.script = (string) menuTemp["SCRIPT"];
					
					// A new list per menu, because menuItemArray is cleared and reused for the
					// next menu.
					menuInfo.menuItems = new List<MenuItemInfo>();
					
					foreach (MenuItemInfo item in menuItemArray) {
						MenuItemInfo menuItem = new MenuItemInfo();
						
						menuItem.itemName = item.itemName;
						menuItem.textID = item.textID;
						menuItem.buttonUID = item.buttonUID;
						menuItem.type = item.type;
						menuItem.unlockedLevel = item.unlockedLevel;
						menuItem.submenuID = item.submenuID;
						menuItem.action = item.action;
						menuItem.positionX = item.positionX;
						menuItem.positionY = item.positionY;
						menuItem.hasResourcePopup = item.hasResourcePopup;
						menuItem.hasTextPopup = item.hasTextPopup;
						menuItem.tooltipTitleID = item.tooltipTitleID;
						menuItem.tooltipTextID = item.tooltipTextID;
						menuItem.font = item.font;
						
						menuInfo.menuItems.Add(menuItem);
					}
					
					// Hashtable.Add throws if two menus share a MENUID.
					MenuInfoTable.Add(Convert.ToInt32(menuTemp["MENUID"]), menuInfo);
					
					menuItemArray.Clear();
					
					continue;
				} else if (node.name == "MENU_ITEM") {
					MenuItemInfo item = new MenuItemInfo();
					
					// Convert turns a missing key's null into 0 or false, and the string casts
					// give null, so absent fields get default values instead of failing.
					item.buttonUID = Convert.ToInt32(menuItemTemp["BUTTONUID"]);
					item.itemName = (string) menuItemTemp["ITEMNAME"];
					item.textID = (string) menuItemTemp["TEXTID"];
					item.type = (string) menuItemTemp["TYPE"];
					item.submenuID = Convert.ToInt32(menuItemTemp["SUBMENUID"]);
					item.unlockedLevel = Convert.ToInt32(menuItemTemp["UNLOCKEDLEVEL"]);
					item.action = (string) menuItemTemp["ACTION"];
					item.positionX = Convert.ToInt32(menuItemTemp["POSITIONX"]);
					item.positionY = Convert.ToInt32(menuItemTemp["POSITIONY"]);
					item.hasResourcePopup = Convert.ToBoolean(menuItemTemp["HASRESOURCEPOPUP"]);
					item.hasTextPopup = Convert.ToBoolean(menuItemTemp["HASTEXTPOPUP"]);
					item.tooltipTitleID = (string) menuItemTemp["TOOLTIP_TITLE_ID"];
					item.tooltipTextID = (string) menuItemTemp["TOOLTIP_TEXT_ID"];
					item.font = (string) menuItemTemp["FONT"];
					
					menuItemArray.Add(item);
					
					continue;
				}
			}
			
			// Values that arrive outside any section are ignored.
			if (activeSection == "MENU") {
				menuTemp[node.name] = (node as ValueNode).value;
			} else if (activeSection == "MENU_ITEM") {
				menuItemTemp[node.name] = (node as ValueNode).value;
			}
		}
	}
	
	private void LoadMenuFromConfig()
	{
		// Switches between a working-copy file on disk and a bundled text asset.
		if (ConfigSwitcher.IsLoadFromSVN) {
			List<Node> config_array = ConfigManager.getConfig(File.ReadAllText("SVN/Configs/Menu.txt"));
			ParseConfig(config_array);
		}
		else {
			TextAsset configAsset = AssetLoader.Load<TextAsset>("Configs/Menu");
			List<Node> config_array = new List<Node>();
			
			// A missing asset parses as an empty list, leaving no menus, so every GetMenuInfo
			// lookup returns null.
			if (configAsset != null) {
				config_array = ConfigManager.getConfig(configAsset);
			}
			
			ParseConfig(config_array);
		}
	}


	#region Public API
	
	/// <summary>
	/// Hashtable returns null for a missing key, so an unknown ID gives null; the catch only covers
	/// a stored value that can't be cast.
	/// </summary>
	public MenuInfo GetMenuInfo(int menuID)
	{
		try
		{
			return (MenuInfo) MenuInfoTable[menuID];
		}
		catch
		{
			Debug.LogWarning("Unknown Menu");
			return null;
		}
	}

	/// <summary>
	/// A resize re-lays the bar and rebuilds the info section; the interaction check runs every
	/// frame, so state changes switch menus without any extra call.
	/// </summary>
	void Update() {
		if (Screen.width != lastW || Screen.height != lastH) {
			PositionGUI();
			UpdateInfoSection();
		}

		UpdateInteractionSection();
	}
	/// <summary>
	/// Returns 0 when nothing is selected.
	/// </summary>
	public int GetCurrentBuildingID()
	{
		if(mCurrentBuilding == null)
		{
			Debug.LogWarning("Crash ɸvit Ù GetCurrentBuildingID");
			return 0;
		}
		return mCurrentBuilding.GetUniqueID();
	}
	
	/// <summary>
	/// SetCurrentMenu hides the level ID first, so it is shown again afterwards.
	/// </summary>
	public void CloseMenu()
	{
		SetCurrentMenu(null);
		mLevelID.renderer.enabled = true;
	}
	
	/// <summary>
	/// Selects a building, or clears the selection when given null, and rebuilds both sections;
	/// popups close only when the selection clears or its menu changes.
	/// </summary>
	public void SetCurrentMenu(Building building)
	{
		if (building == null || mCurrentMenu != building.GetMenuID()) HidePopup();
		
		mLevelID.renderer.enabled = false;

		Building oldBuilding = mCurrentBuilding;
		mCurrentBuilding = building;

		FreeMenuElements();
		if(mCurrentBuilding)
		{
			if (mCurrentBuilding.GetMenuID() == (int) MenuUniqueID.MenuBuildSite)
			{
				// Because && binds before ||, a build site keeps an open house or special submenu
				// only when it is the same building. Example: SubmenuHouse (2101) is open and the
				// same build site is selected again, so mCurrentMenu stays 2101.
				if (mCurrentMenu != (int) MenuUniqueID.SubmenuHouse && mCurrentMenu != (int) MenuUniqueID.SubmenuSpecial || mCurrentBuilding != oldBuilding)
				{
					mCurrentMenu = mCurrentBuilding.GetMenuID();
				}
			}
			else
			{
				mCurrentMenu = mCurrentBuilding.GetMenuID();
			}
		}
		
		UpdateInfoSection();
		UpdateInteractionSection();
	}
	
	/// <summary>
	/// Switches the action area without changing the selected building. Setting mCurrentMenu before
	/// the nested UpdateInteractionSection means a second request for the same menu is skipped,
	/// which ends the recursion.
	/// </summary>
	public void SetCurrentMenu(int menuID)
	{
		if (mCurrentMenu != menuID) HidePopup();
		
		mCurrentMenu = menuID;
		
		FreeMenuElements();
		CreateMenuElements();
		UpdateInteractionSection();
	}

	public void UpdateMenu()
	{
		UpdateInfoSection();
		UpdateInteractionSection();
	}
	
	/// <summary>
	/// Rebuilds the icon, name and description and the action elements. With no building it clears
	/// them, resets the menu to 0 and shows the level ID again.
	/// </summary>
	private void UpdateInfoSection()
	{
		if (mCurrentSelectionIcon != null) {
			// The previous icon is freed first, because a new sprite is created on every call.
			mCurrentSelectionIcon.FreeSprite();
			mCurrentSelectionIcon = null;
		}
		
		if (mCurrentBuilding == null) {
			mSelectionDescription.text = string.Empty;
			mSelectionDescriptionSecondLine.text = string.Empty;
			mSelectionName.text = string.Empty;
			mCurrentSelectionIcon = null;
			
			mCurrentMenu = 0;
			
			mLevelID.renderer.enabled = true;
		} else {
			mCurrentSelectionIcon = SpriteSet.InstanciateSprite(mCurrentBuilding.GetIconName());
			mCurrentSelectionIcon.SetDrawLayer(2);
			mCurrentSelectionIcon.hidden = false;


			
			// Houses under an active rent bonus draw their description in the rent-bonus material.
			if (mCurrentBuilding.GetBuildingInfo().IsHouse && ConsumablesManager.Instance().IsBonusActive(ConsumablesManager.BonusType.RentBonus))
			{				
				mSelectionDescription.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontRentBonus");
			}
			else
			{
				mSelectionDescription.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
			}
			mSelectionDescription.text = mCurrentBuilding.InfoText;
			mSelectionName.text = mCurrentBuilding.DisplayName;

			mCurrentSelectionIcon.SetPosition(28, 700, Offset3_2);
			mCurrentSelectionIcon.SetZ(-720);
		}
		FreeMenuElements();
		CreateMenuElements();
	}
	
	/// <summary>
	/// Runs every frame. Inaccessible buildings show the inaccessible-text menu, unless an active
	/// magnifying glass affects them. A deselected building with a menu still set gets cleared.
	/// </summary>
	private void UpdateInteractionSection()
	{
		/// handling the specific cases
		if (mCurrentBuilding) {
			if (mCurrentBuilding.IsAccessible() == false)
			{
				if (ConsumablesManager.Instance().IsBonusActive(ConsumablesManager.BonusType.MagnifyinGlass) && mCurrentBuilding.GetBuildingInfo().IsAffectedByMagnifyingGlass) {

					SetSelectionText();

				} else if (mCurrentMenu != (int) MenuUniqueID.InnaccessibleText) {
					SetCurrentMenu((int) MenuUniqueID.InnaccessibleText);
				}
			} else {
				SetSelectionText();
			}

			if (mCurrentBuilding.GetBuildingInfo().IsSpecial) {
				Building.EaterFunctionnality eater = null;

				if (Building.BaseFunctionnality.GetThisFunctionnality<Building.EaterFunctionnality>(mCurrentBuilding.BuildingFunctionnality, out eater))
				{
					// For special buildings with an eater this replaces the description set above
					// with a hint text whose key is the upper-case display name plus "_HINT".
					mSelectionDescription.text = LocalizationManager.GetLocalizedText  (mCurrentBuilding.GetBuildingInfo().displayName.ToUpper() + "_HINT").str as string;
				}
			}
		} else if (mCurrentMenu != 0) {
			// mCurrentBuilding is null here, so this takes the Building overload and clears the
			// bar.
			SetCurrentMenu(mCurrentBuilding);
		}

	}

	/// <summary>
	/// Busy states switch to the progress-bar menu. Any other state restores the building's own
	/// menu and fills the extractor or bear-trap texts.
	/// </summary>
	private void SetSelectionText()
	{
		mSelectionDescription.text = mCurrentBuilding.InfoText;
		
		switch (mCurrentBuilding.CurrentState.BuildingStateID) {
			case Building.BuildingStateID.Construction_Default :
			case Building.BuildingStateID.Collect_Default :
			case Building.BuildingStateID.Collect_Bank :
			case Building.BuildingStateID.Upgrade_Default :
			case Building.BuildingStateID.Upgrade_DigBeartrap :
			case Building.BuildingStateID.Upgrade_DigTreasure :
			case Building.BuildingStateID.Destroy_Default :
			case Building.BuildingStateID.Destroy_EmbellishCivillization :
			case Building.BuildingStateID.Destroy_Croco :
			case Building.BuildingStateID.Destroy_Obstacle :
			case Building.BuildingStateID.Destroy_Bridge :
			case Building.BuildingStateID.Destroy_Nomad :
			case Building.BuildingStateID.Destroy_Dealer :
			case Building.BuildingStateID.Destroy_FireCamp :
			case Building.BuildingStateID.Trading_Port :
			case Building.BuildingStateID.Trading_Market :
			case Building.BuildingStateID.DoAction_CivillizationEmbellish :
			case Building.BuildingStateID.DoAction_TreeEmbellish :
			case Building.BuildingStateID.Activate_Port :
			case Building.BuildingStateID.SpruceUp :
			case Building.BuildingStateID.Training :
			case Building.BuildingStateID.DigStone :
			case Building.BuildingStateID.HarvestEgg :
			case Building.BuildingStateID.Wait_Worker :
			case Building.BuildingStateID.Wait_Priest :
					if (mCurrentMenu != (int) MenuUniqueID.ProgressBar) {
						SetCurrentMenu((int) MenuUniqueID.ProgressBar);
					}
					break;
			default :
				// Leaves the progress-bar menu once the building is idle again.
				if (mCurrentMenu == (int) MenuUniqueID.ProgressBar) {
					SetCurrentMenu(mCurrentBuilding.GetMenuID());
				}

				if (mCurrentBuilding.GetBuildingInfo().isStoneExtractor || mCurrentBuilding.GetBuildingInfo().isGoldExtractor) {
					Building.EaterFunctionnality eater = null;
					
					if (Building.BaseFunctionnality.GetThisFunctionnality<Building.EaterFunctionnality>(mCurrentBuilding.BuildingFunctionnality, out eater))
					{
						mSelectionDescription.text = LocalizationManager.GetLocalizedText("EXTRACTOR_DESCRIPTION_TITLE").str as string;
						// The second line shows what is still needed for the final upgrade: cost
						// 500 with 320 already eaten shows 180.
						if(mCurrentBuilding.GetBuildingInfo().isStoneExtractor)
							mSelectionDescriptionSecondLine.text = (mCurrentBuilding.GetBuildingInfo().FinalSpecialBuildingUpgrade.StoneCost - eater.TotalEatedStone).ToString();
						else
							mSelectionDescriptionSecondLine.text = (mCurrentBuilding.GetBuildingInfo().FinalSpecialBuildingUpgrade.GoldCost - eater.TotalEatenGold).ToString();
					}
				}

				// Relies on the current menu having created the 2055 and 2056 text items, since
				// only CreateText sets these two fields.
				if (mCurrentBuilding.GetBuildingInfo().isBeartrap || mCurrentBuilding.GetBuildingInfo().IsBeartrapUncovered) {
					if (mCurrentBuilding.CurrentState.BuildingStateID == Building.BuildingStateID.Idle_Beartrap) {
						Building.BeartrapFunctionnality beartrap = null;
						
						if (Building.BaseFunctionnality.GetThisFunctionnality<Building.BeartrapFunctionnality>(mCurrentBuilding.BuildingFunctionnality, out beartrap)) 
						{
							if (beartrap.IsCurrentlyHarvestable()) {
								mSelectionTitle.renderer.enabled = true;
								mSelectionText.renderer.enabled = true;
								mSelectionTitle.text = LocalizationManager.GetLocalizedText("PLANT_PREGNANT_TITLE").str as string;
								mSelectionText.text = LocalizationManager.GetLocalizedText("PLANT_PREGNANT_TEXT").str as string;
							} else {
								mSelectionTitle.renderer.enabled = true;
								mSelectionText.renderer.enabled = true;
								mSelectionTitle.text = LocalizationManager.GetLocalizedText("PLANT_DEAD_TITLE").str as string;
								mSelectionText.text = LocalizationManager.GetLocalizedText("PLANT_DEAD_TEXT").str as string;
							}
						}
						else
						{
							mSelectionTitle.renderer.enabled = false;
							mSelectionText.renderer.enabled = false;
						}
					} else {
						mSelectionTitle.renderer.enabled = false;
						mSelectionText.renderer.enabled = false;
					}
				}
				break;
		}
	}

	/// <summary>
	/// Needs a selected building; after cancelling, the bar returns to that building's own menu.
	/// </summary>
	public void CancelAction()
	{
		mCurrentBuilding.CancelAction();
		SetCurrentMenu(mCurrentBuilding.GetMenuID());
	}
	
	private void HidePopup()
	{
		if (mTextPopup != null) mTextPopup.ShowPopup(false);
		if (mResourcePopup != null) mResourcePopup.ShowPopup(false);
	}
	
	#endregion
	
	#region Accessors

	public int GetCurrentMenu()
	{
		return mCurrentMenu;
	}

	/// <summary>
	/// The finalizer passes false, so it releases nothing; only an explicit Dispose frees the
	/// request.
	/// </summary>
	~BottomMenuGUI()
	{
		Dispose(false);
	}
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	/// <summary>
	/// Releases the web request and nulls it, so a second Dispose does nothing.
	/// </summary>
	private void Dispose(bool disposing)
	{
		if(disposing && www != null)
		{
			www.Dispose();
			www = null;
		}
	}
	#endregion
}
