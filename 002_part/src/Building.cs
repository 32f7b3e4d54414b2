/*
 * Building is the MonoBehaviour for one building placed on the grid. It holds the building's
 * tagged fields, its screen positions derived from grid cells, the sprites and progress bars it
 * owns, the payload it carries and its route location. CreateBuilding sets one up in a fixed
 * order: instantiate the prefab, attach the functionality, compute positions, apply the
 * BuildingInfo, register with BuildingManager, create progress bars, then switch to the Idle state
 * family. That order matters because positions need the functionality's default sprite, and sprite
 * and collider placement read the fix positions. CleanSprites releases everything the building
 * owns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static RouteEngine;
using CharacterAction = Character.ActionType.CharacterAction;

public partial class Building : MonoBehaviour
{
	/// <summary>
	/// The fields from here to mOverrideBuildingInfoText carry attribute tags ([Simple], [Vector2],
	/// [SingleReference], [Complex]) that class them by kind; the fields declared after them carry
	/// none.
	/// </summary>
	[Simple] private float mCurrentSpriteZ = 0.0f;
	[Simple] private float mConstructingSpriteZ = 0.0f;
	[Simple] private bool mSerializeAccessible;
	/// <summary>
	/// Starts as EmptyPayload.Instance, and the Payload setter swaps null for that instance, so
	/// reads never see null.
	/// </summary>
	[SingleReference(typeof(EmptyPayload))] private IPayload mPayload = EmptyPayload.Instance;
	[Simple] private bool mScenario_InputLocked = false;
	[Simple] private bool mScenario_RentLocked = false;
	[Simple] private bool mScenario_RentLockedAt85 = false;
	[Simple] private bool mScenario_RentAvailable = true;
	[Simple] private bool mScenario_DisplayClickAnimOnRent = false;
	[Simple] private bool mScenario_IsTutorialAnim = false;
	[Simple] private TutorialAnimationType mScenario_AnimTypeOnRent = TutorialAnimationType.none;
	[Simple] private bool mScenario_EaterPaused = false;
	[Vector2] private Vector2 mBuildingFixPosition;
	[Vector2] private Vector2 mSerializeCenterPos = Vector2.zero;
	[Vector2] private Vector2 mBuildingFixCenterPosition;
	[Vector2] private Vector2 mSerializeConstructingSpriteCenterPos = Vector2.zero;
	[Simple] private int mRentModifierMaxJoy;
	[Simple] private float mRentModifier;
	[Simple] private int mUniqueID = 0;
	[SingleReference] private BuildingInfo mBuildingInfo;
	[Simple] private int mDispatchedCharacter = 0;
	[Simple] private int mGridPosX = 0;
	[Simple] private int mGridPosY = 0;
	[ComplexAttribute] private Building.BaseBuildingState mCurrentState;
	[Simple] private bool mIsDirty;
	[Simple] private bool mHandleInput = true;
	[Simple] private bool mShowIcon = true;
	[Complex] public Building.BaseFunctionnality BuildingFunctionnality { get; private set; }
	[Simple] private string mOverrideBuildingInfoText = String.Empty;

	public bool myBuildingIsUnderDebug = false;
	public string myFunctionnalityName = String.Empty;
	public string myBuildingName = String.Empty;
	public string myCurrentStateName = String.Empty;
	private bool mUnselectRequested = false;
	private bool mSelectRequested = false;
	private bool mSelected = false;
	private Sprite mSelectedSprite = null;
	private Sprite mEffectsSprite = null;
	private string mEffectsSpriteAnimName = String.Empty;
	private Sprite mCurrentSprite = null;
	private Sprite mConstructingSprite = null;
	private Sprite mSmoke = null;
	private Sprite mMagnifyingGlass = null;
	private Sprite[] mBuildingUpgradeLevel = new Sprite [3];
	private Sprite mBuildingUpgradeLevelGround = null;
	private GameObject mProgressBarGlow = null;
	private Sprite mHourglass = null;
	private Sprite mIconSprite = null;
	private bool mIsAccessible;
	private string mOverrideBuildingIcon = String.Empty;
	private string mOverrideBuildingDisplayName = String.Empty;
	private TextMesh mIconTextMesh;
	private GameObject mIconTextObject;
	private ProgressBar mProgressBar;
	private ProgressBar mCollectProgressBar;
	private Sprite mProgressBarChip = null;
	protected GameObject SmokeScreen = null;
	private List<int> mCelebratingCharactersID = new List<int>();
	private float mTransitionTimeEffect = 0.5f;
	/// <summary>
	/// Unity's integer Random.Range leaves out the upper bound, so each instance gets 0, 1 or 2,
	/// fixed when the component is constructed.
	/// </summary>
	private int mMaxCelebrate = UnityEngine.Random.Range(0, 3);
	/// <summary>
	/// The offset last added to mLocation.Position, in unsheared grid terms, kept so
	/// UpdateConnectionEntryLengthByAction can undo it before it applies a new one.
	/// </summary>
	private Vector2 mCurrentEntryVec = new Vector2();

	private Location mLocation;

	public IPayload Payload
	{
		get { return mPayload; }
		// A charged, undelivered payload still gets replaced here; the setter only logs a warning
		// about it.
		set
		{
			if (mPayload != null && !mPayload.IsDelivered && mPayload.IsCharged)
			{
				Debug.LogWarning("Payload was dropped while not delivered!");
			}

			if (value == null)
			{
				mPayload = EmptyPayload.Instance;
			}
			else
			{
				mPayload = value;
			}
		}
	}

	public Vector2 BuildingFixPosition { get { return mBuildingFixPosition; } }
	public Vector2 BuildingFixCenterPosition { get { return mBuildingFixCenterPosition; } }
	public int GridPosX { get { return mGridPosX; } }
	public int GridPosY { get { return mGridPosY; } }
	public Vector2 GridPos { get { return new Vector2(mGridPosX, mGridPosY); } }
	public Building.BaseBuildingState CurrentState { get { return mCurrentState; } private set { mCurrentState = value; } }
	public Sprite MagnifyingGlass { get { return mMagnifyingGlass; } set { mMagnifyingGlass = value; } }
	public int MaxCelebrate { get { return mMaxCelebrate; } }

	/// <summary>
	/// Moves the building's route entry point away from the building by an offset that depends on
	/// the character's action, then writes the location back to RouteEngine. The main building's
	/// entry is never shifted.
	/// </summary>
	public void UpdateConnectionEntryLengthByAction(Character.ActionType.CharacterAction Action)
	{
		Vector2 pos = mLocation.Position;

		if (mBuildingInfo.buildingTypeID == BuildingTypeID.MainBuilding)
		{
			return;
		}

		if (myBuildingIsUnderDebug)
		{
			Debug.Log("UpdateConnectionEntryLengthByAction : " + Action);
		}

		// Cancel the previous entry vec
		pos -= Grid.UnshearCoordinate(mCurrentEntryVec);

		// The old offset was taken off above, so offsets don't pile up over repeated calls. The
		// default direction is straight down. Priest-trade and port actions use (-0.5,-0.5), whose
		// length is about 0.707, so a length of 20 gives a diagonal offset of (-10,-10), about
		// 14.1 units long.
		Vector2 v = -Vector2.up;
		switch (Action)
		{
		case CharacterAction.PriestTrade_Level1:
		case CharacterAction.PriestTrade_Level2:
		case CharacterAction.PriestTrade_Level3:
		case CharacterAction.Activate_Port:
		case CharacterAction.Exchange_Port:
			v = new Vector2(-0.5f, -0.5f);
			break;

		default:
			break;
		}

		// Recompute entry vector, this time with length
		float length = GetEntryOffsetLength(Action);
		// Example: Collect gives (0,-1)*25 = (0,-25). A later Activate_Port first removes that,
		// then applies (-10,-10). Actions with length 0 put the entry back on the bare location.
		mCurrentEntryVec = v * length;
		mLocation.Position = pos + Grid.UnshearCoordinate(mCurrentEntryVec);
		// The route key is "B_" plus the GameObject name, which SetUniqueID sets to the unique ID.
		RouteEngine.ModifyLocation("B_" + this.name, ref mLocation);
	}

	/// <summary>
	/// Distance table for the entry offset. Demolish gives 25 only for non-embellish buildings and
	/// 0 for embellishments. Any action not listed gives 0.
	/// </summary>
	public float GetEntryOffsetLength(Character.ActionType.CharacterAction Action)
	{
		float length = 0.0f;

		switch (Action)
		{
		case CharacterAction.Demolish:
			if (false == mBuildingInfo.IsEmbellish)
			{
				length = 25;
			}
			break;

		case CharacterAction.PriestTrade_Level1:
		case CharacterAction.PriestTrade_Level2:
		case CharacterAction.PriestTrade_Level3:
			length = 20;
			break; // PriestCharacter

		case CharacterAction.Activate_Port:
		case CharacterAction.Exchange_Port:
			length = 20;
			break;

		case CharacterAction.Build_Food_Egg:
		case CharacterAction.Build_Stone_Egg:
		case CharacterAction.Build_Fast_Egg:
		case CharacterAction.Build_Slow_Egg:
			length = 45;
			break;

		case CharacterAction.Harvest_Egg:
			length = 25;
			break;

		case CharacterAction.Collect:
		case CharacterAction.Collect_Smoker:
			length = 25;
			break;

		case CharacterAction.WorkerTrade_Level1:
		case CharacterAction.WorkerTrade_Level2:
		case CharacterAction.WorkerTrade_Level3:
			length = 15;
			break;

		default:
			length = 0;
			break;
		}

		return length;
	}

	public Location Location
	{
		get
		{
			return mLocation;
		}
		set
		{
			mLocation = value;
		}
	}

	/// <summary>
	/// Resolution order: explicit override, then the current state's pending BuildingInfo (the
	/// building being turned into), then the loader's entry for this type ID for houses in the
	/// Upgrade family, then this building's own info.
	/// </summary>
	public string DisplayName
	{
		get
		{
			if (!string.IsNullOrEmpty(mOverrideBuildingDisplayName))
			{
				return mOverrideBuildingDisplayName;
			}
			else
			{
				if (CurrentState.GetPendingBuildingInfo() != null)
				{
					return CurrentState.GetPendingBuildingInfo().DisplayName;
				}
				else if(CurrentState.BuildingStateFamilyID == BuildingStateFamilyID.Upgrade && mBuildingInfo.IsHouse)
				{
					//returns name of equivalent higher lvl house, in upgrades
					return BuildingsInfoLoader.GetBuildingInfo(mBuildingInfo.buildingTypeID).DisplayName;
				}
				else
				{
					return mBuildingInfo.DisplayName;
				}
			}
		}
	}

	/// <summary>
	/// The checks run in priority order. Houses show their own text during upgrades, while the
	/// magnifying glass bonus is active, or while waiting for a worker or house priest. These
	/// checks come before the port and Wait_Priest blanking below, so that blanking never hides
	/// them.
	/// </summary>
	public string InfoText
	{
		get
		{
			if (mBuildingInfo.IsHouse)
			{
				if((CurrentState.BuildingStateFamilyID == BuildingStateFamilyID.Upgrade || ConsumablesManager.Instance().IsBonusActive(ConsumablesManager.BonusType.MagnifyinGlass)))
				{
					return mBuildingInfo.InfoText;
				}
				else if(CurrentState.BuildingStateID == BuildingStateID.Wait_Worker || CurrentState.BuildingStateID == BuildingStateID.Wait_HousePriest)
				{
					return mBuildingInfo.InfoText;
				}
			}

			// A market that is not accessible shows no info text.
			if(mBuildingInfo.buildingTypeID == BuildingTypeID.Market && !IsAccessible())
			{
				return string.Empty; 
			}

			if(CurrentState.BuildingStateID == BuildingStateID.Activate_Port || CurrentState.BuildingStateID == BuildingStateID.Idle_PortNotActivated || CurrentState.BuildingStateID == BuildingStateID.Wait_Priest)
			{
				return string.Empty;
			}

			
			// The override text only applies once none of the blanking cases above has matched.
			if (!string.IsNullOrEmpty(mOverrideBuildingInfoText))
			{
				return mOverrideBuildingInfoText;
			}
			else
			{
				if (CurrentState.GetPendingBuildingInfo() != null)
				{
					if (CurrentState.GetPendingBuildingInfo().buildingTypeID == BuildingTypeID.Market)
					{
						// A pending market stays blank while it is under default construction or
						// waiting for a priest, so its text only shows once past those states.
						if (CurrentState.BuildingStateID == BuildingStateID.Construction_Default || CurrentState.BuildingStateID == BuildingStateID.Wait_Priest)
						{
							return string.Empty;
						}
					}

					return CurrentState.GetPendingBuildingInfo().InfoText;
				}
				else
				{
					return mBuildingInfo.InfoText;
				}
			}
		}
	}

	/// <summary>
	/// Needs mCurrentSprite, since its size is read to offset the top-left corner from the centre.
	/// The upgrade-level sprites are removed and then rebuilt so they follow the new cell.
	/// </summary>
	public void SetPositionsAndSpriteForLevelDesigner(int GridXPos, int GridYPos)
	{
		// Building fix center Position		
		mBuildingFixCenterPosition = Grid.Instance().GetScreenCenterPosition(GridXPos, GridYPos);

		// Building fix Position		
		mBuildingFixPosition = mBuildingFixCenterPosition - new Vector2(mCurrentSprite.width / 2.0f, mCurrentSprite.height / 2.0f);

		mGridPosX = GridXPos;
		mGridPosY = GridYPos;

		SetSpriteCenterPosition(ref mCurrentSprite);

		// Building upgrade
		RemoveBuildingUpgradeLevel();
		SetBuildingUpgradeLevel();
	}

	/// <summary>
	/// Needs BuildingFunctionnality already set, because the default sprite comes from it. That
	/// sprite is only used for its size and is freed at the end. Example: a 64x48 sprite centred at
	/// (100,200) gives a fix position of (68,176).
	/// </summary>
	public void InitAllPositions(int GridXPos, int GridYPos, BuildingInfo InitialBuildingInfos)
	{
		// Building fix center Position
		Vector2 Offset = Vector2.zero;
		// Rock obstacles sit 5 units up the screen's y axis from their cell centre; nothing else
		// is affected.
		if (InitialBuildingInfos.buildingTypeID == BuildingTypeID.Rock_Obstacle)
		{
			// Purely visual offset for the rock obstacle
			Offset = new Vector2(0,-5);
		}

		Sprite SPriteForPosition = BuildingFunctionnality.GetBuildingInfoDefaultSprite(InitialBuildingInfos);
		mBuildingFixCenterPosition = Grid.Instance().GetScreenCenterPosition(GridXPos, GridYPos)+Offset;

		// Building fix Position	
		mBuildingFixPosition = mBuildingFixCenterPosition - new Vector2(SPriteForPosition.width / 2.0f, SPriteForPosition.height / 2.0f);
		
		mGridPosX = GridXPos;
		mGridPosY = GridYPos;
		SPriteForPosition.FreeSprite();
	}

	public void SetSpritePosition(ref Sprite Sprite)
	{
		SetSpritePosition(ref Sprite, Vector2.zero);
	}

	public void SetSpriteCenterPosition(ref Sprite Sprite)
	{
		SetSpriteCenterPosition(ref Sprite, Vector2.zero);
	}

	/// <summary>
	/// The Z is read before the move and restored after it, so repositioning keeps the sprite's
	/// depth.
	/// </summary>
	public void SetSpritePosition(ref Sprite Sprite, Vector2 Offset)
	{
		if (Sprite != null)
		{
			float zeed = Sprite.GetZ();
			Sprite.SetPosition(mBuildingFixPosition + Sprite.ReferencePointOffset + Offset);
			Sprite.SetZ(zeed);
		}
	}

	/// <summary>
	/// Same as SetSpritePosition, but anchors the sprite's centre on mBuildingFixCenterPosition.
	/// </summary>
	public void SetSpriteCenterPosition(ref Sprite Sprite, Vector2 Offset)
	{
		if (Sprite != null)
		{
			float zeed = Sprite.GetZ();
			Sprite.SetCenterPosition(mBuildingFixCenterPosition + Sprite.ReferencePointOffset + Offset);
			Sprite.SetZ(zeed);
		}
	}

	// ---------------------------
	public static Building CreateBuilding(Dictionary<string, Node> Element)
	{
		string BuildingInfoName = ((StringNode)Element["BUILDINGTYPE"]).stringValue;
		BuildingInfo BldInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingInfoName);

		Building Bld = null;
		if (BldInfo != null)
		{
			// Find the Container and instantiate a Building
			GameObject BuildingContainer = GameObject.Find("BuildingContainer");
			GameObject NewGameObject = (GameObject)MonoBehaviour.Instantiate(AssetLoader.Load<GameObject>("Prefabs/Building"));
			NewGameObject.transform.parent = BuildingContainer.transform;

			Bld = NewGameObject.GetComponent<Building>();
			Bld.SetCorrespondingFunctionnality(BldInfo.buildingTypeID, Element);

            // Runs after the functionality is attached and before SetBuildingInfo, which places
            // the sprite and collider from the positions computed here.
            Bld.InitAllPositions(Extensions.GetIntNodeSafe(Element, "POSX").intValue, Extensions.GetIntNodeSafe(Element, "POSY").intValue, BldInfo);

			Bld.SetBuildingInfo(BldInfo, false);

			BuildingManager.Instance().AddBuilding(Bld);

			// Init creates the progress bars, whose position depends on the fix position and the
			// BuildingInfo set above.
			Bld.Init();
			Building.BuildingStateMachine.SwitchState(Building.BuildingStateFamilyID.Idle, Bld, null);
		}
		else
		{
			Debug.LogError("Unable to create this building type [" + BuildingInfoName + "] in function CreateBuilding()!");
		}

		return Bld;
	}
	// ---------------------------
	public static Building CreateBuildingFromSerial(string BuildingName)
	{
		// Find the Container and instantiate a Building
		GameObject BuildingContainer = GameObject.Find("BuildingContainer");
		GameObject NewGameObject = (GameObject)MonoBehaviour.Instantiate(AssetLoader.Load<GameObject>("Prefabs/Building"));
		NewGameObject.transform.parent = BuildingContainer.transform;

		Building Bld = NewGameObject.GetComponent<Building>();
		BuildingInfo BldInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingName);
		Bld.SetCorrespondingFunctionnality(BldInfo.buildingTypeID,null);
		Bld.CurrentState = new Building.BaseBuildingState(Bld);

		return Bld;
	}

	/// <summary>
	/// variation is added to the dispatched count as given. A negative value also removes the
	/// character's EaterID from the celebrating list. For banks, the icon is removed on any change
	/// caused by a character that is neither a thief nor a priest.
	/// </summary>
	public void SetDispatchedCelebratingCharacter(Character c, int variation)
	{
		mDispatchedCharacter += variation;
		if (variation < 0)
		{
			mCelebratingCharactersID.Remove(c.EaterID);
		}

		if (mBuildingInfo.buildingTypeID == BuildingTypeID.Bank
			&& !(c is ThiefCharacter) && !(c is PriestCharacter)
			)
		{
			RemoveIcon();
		}
	}

	private void Init()
	{
		CreateProgressBar();
	}

	/// <summary>
	/// Both bars share one screen position: the info's progress bar offset plus the fix position
	/// plus (9.5,-45.5), passed through CalculatetIPhonePosition. Each bar is made only if it is
	/// missing, so calling again leaves existing bars alone. Both read GetProgress; the collect bar
	/// also takes its colour from GetRentColor.
	/// </summary>
	private void CreateProgressBar()
	{
		Vector2 pos = new Vector2(mBuildingInfo.ProgressbarOffsetX, mBuildingInfo.ProgressbarOffsetY) + mBuildingFixPosition + new Vector2(9.5f, -45.5f);
		pos = CalculatetIPhonePosition(pos, 36, 47);

		if(mProgressBar == null)
		{
			GameObject BarGameObject = (GameObject)MonoBehaviour.Instantiate(AssetLoader.Load<GameObject>("GUI/ProgressBar"));
			mProgressBar = BarGameObject.GetComponent<ProgressBar>();
			mProgressBar.SetDelegate(new ProgressBar.ProgressBarDelegate(this.GetProgress));
			mProgressBar.Init("time_bar_little_green_back", "time_bar_little_green_loadingbar", "time_bar_little_green_front", pos, new Vector2(3, 3), ProgressBar.Orientation.Horizontal, ProgressBar.Direction.Fill);
			mProgressBar.SetZ(-718);
		}

		if(mCollectProgressBar == null)
		{
			GameObject Bar2GameObject = (GameObject)MonoBehaviour.Instantiate(AssetLoader.Load<GameObject>("GUI/ProgressBar"));
			mCollectProgressBar = Bar2GameObject.GetComponent<ProgressBar>();
			mCollectProgressBar.SetDelegate(new ProgressBar.ProgressBarDelegate(this.GetProgress));
			mCollectProgressBar.SetColorDelegate(new ProgressBar.ProgressBarColorDelegate(this.GetRentColor));
			mCollectProgressBar.Init("time_bar_little_yellow_back", "time_bar_little_yellow_loadingbar", "time_bar_little_yellow_front", pos, new Vector2(1, 3), ProgressBar.Orientation.Horizontal, ProgressBar.Direction.Fill);
			mCollectProgressBar.SetZ(-718);
		}
	}
	
	/// <summary>
	/// Recreates missing bars first, then sets visibility, and recomputes the position on every
	/// call so the bars follow the building's current fix position.
	/// </summary>
	public void SetProgressBars(bool IsCollectProgressBarVisible, bool IsProgressBarVisible)
	{
		if(mProgressBar == null || mCollectProgressBar == null)
		{
			CreateProgressBar();
		}

		mProgressBar.SetVisible(IsProgressBarVisible);
		mCollectProgressBar.SetVisible(IsCollectProgressBarVisible);

		Vector2 pos = new Vector2(mBuildingInfo.ProgressbarOffsetX, mBuildingInfo.ProgressbarOffsetY) + mBuildingFixPosition + new Vector2(9.5f, -45.5f);
		pos = CalculatetIPhonePosition(pos, 36, 47);
		mCollectProgressBar.SetPosition(pos);
		mProgressBar.SetPosition(pos);
	}

	/// <summary>
	/// Frees any previous chip before making a new one, so at most one chip sprite is held.
	/// Placement reads mProgressBar, so the progress bar must already exist.
	/// </summary>
	public void SetProgressBarChip(string ActionSpriteName, bool IsVisible)
	{
		if(mProgressBarChip != null)
		{
			mProgressBarChip.FreeSprite();
		}

		mProgressBarChip = SpriteSet.InstanciateSprite(ActionSpriteName);
		mProgressBarChip.hidden = !IsVisible;

		UpdateProgressBarChipPosition();
	}

	private void UpdateProgressBarChipPosition()
	{
		// The chip sits 12 units left of and 12 units below the progress bar's screen position,
		// then is shifted by its own reference-point offset.
		Vector2 v = new Vector2(mProgressBar.ScreenPosition.x - 12, mProgressBar.ScreenPosition.y + 12);
		v += new Vector2 (mProgressBarChip.ReferencePointOffset.x, mProgressBarChip.ReferencePointOffset.y);
		mProgressBarChip.SetCenterPosition(v);
		mProgressBarChip.SetDrawLayer(30);
		mProgressBarChip.SetZ(-723);
	}

	/// <summary>
	/// If the building is selected, it is deselected first and the bottom menu is cleared. The
	/// state and the functionality then release their own sprites, and each sprite held here is
	/// released and set to null, so a second call finds nothing left to free.
	/// </summary>
	public void CleanSprites()
	{
		if (mSelected)
		{
			mSelected = false;
			BottomMenuGUI BottomMenu = (BottomMenuGUI)GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();
			BottomMenu.SetCurrentMenu(null);
		}

		mCurrentState.CleanSprites();
		BuildingFunctionnality.CleanSprites();
		
		// Clean remaining sprites
		RemoveSprite(mCurrentSprite);
		mCurrentSprite = null;
		RemoveSprite(mSelectedSprite);
		mSelectedSprite = null;
		RemoveSprite(mConstructingSprite);
		mConstructingSprite = null;
		RemoveSprite(mSmoke);
		mSmoke = null;
		RemoveIcon();
		RemoveBuildingUpgradeLevel();
		RemoveSprite(mProgressBarChip);
		mProgressBarChip = null;

		if(mCollectProgressBar != null)
		{
			// The bar's own Destroy runs before the component itself is destroyed, and the field
			// is then set to null so SetProgressBars would build a fresh one.
			mCollectProgressBar.Destroy();
			MonoBehaviour.Destroy(mCollectProgressBar);
			mCollectProgressBar = null;
		}

		if(mProgressBar != null)
		{
			mProgressBar.Destroy();
			MonoBehaviour.Destroy(mProgressBar);
			mProgressBar = null;
		}
	}

	public void Destroy()
	{
		CleanSprites();
		UnityEngine.Object.Destroy(this.gameObject);
	}

	/// <summary>
	/// Null is ignored. In the level editor, the sprite is also unregistered from SpriteUpdater
	/// after being freed.
	/// </summary>
	private static void RemoveSprite(Sprite sp)
	{
		if (sp != null)
		{
			sp.FreeSprite();
			if (ConfigSwitcher.IsLevelEditor)
			{
				SpriteUpdater.Instance().RemoveSprite(sp);
			}
		}
	}

	/// <summary>
	/// Needs mBuildingInfo to be set. Renaming the GameObject to the ID also changes the
	/// RouteEngine key used in UpdateConnectionEntryLengthByAction.
	/// </summary>
	public void SetUniqueID(int ID)
	{
		mUniqueID = ID;
		this.gameObject.name = mUniqueID.ToString();
		myBuildingName = mBuildingInfo.buildingType;
	}

	/// <summary>
	/// Unlike the getters below, this reads mCurrentSprite without a null check, so it needs a
	/// current sprite.
	/// </summary>
	public Vector3 GetCenterPositionWithOffset3()
	{
		return mBuildingFixCenterPosition + mCurrentSprite.ReferencePointOffset;
	}

	public Vector2 GetPositionWithOffset2()
	{
		return (mCurrentSprite != null) ? mBuildingFixPosition + mCurrentSprite.ReferencePointOffset : mBuildingFixPosition;
	}
	
	public Vector3 GetPositionWithOffset3()
	{
		return (mCurrentSprite != null) ? mBuildingFixPosition + mCurrentSprite.ReferencePointOffset : mBuildingFixPosition;
	}
	
	public Vector2 GetCenterPositionWithOffset2()
	{
		return (mCurrentSprite != null) ? mBuildingFixCenterPosition + mCurrentSprite.ReferencePointOffset : mBuildingFixCenterPosition;
	}

	public float GetZ()
	{
		return mCurrentSprite.GetZ();
	}

	public int GetUniqueID()
	{
		return this.mUniqueID;
	}

	public BuildingInfo GetBuildingInfo()
	{
		return mBuildingInfo;
	}

	/// <summary>
	/// Replaces the info and current sprite, then sizes the collider to the sprite scaled by the
	/// info. Example: a 100x80 sprite with scales 0.8 and 0.5 gives an 80x40 box.
	/// </summary>
	public void SetBuildingInfo(BuildingInfo info, bool savegame)
	{
		mBuildingInfo = info;
		InstanciateCurrentSprite(mBuildingInfo);
		SetSpritePosition(ref mCurrentSprite);

		// Update the Collider Box
		BoxCollider Box = this.gameObject.GetComponent<BoxCollider>();
		Box.size = new Vector3(mCurrentSprite.width * mBuildingInfo.ColliderScaleX, mCurrentSprite.height * mBuildingInfo.ColliderScaleY, 1.0f);
		// The collider centre uses the sprite centre with y negated, plus the info offsets. The
		// transform is reset to zero so this centre is taken directly in world space.
		Box.center = new Vector3(this.GetCenterPositionWithOffset2().x + mBuildingInfo.ColliderOffsetX, -this.GetCenterPositionWithOffset2().y + mBuildingInfo.ColliderOffsetY, 1.0f);
		this.gameObject.transform.position = Vector3.zero;


		// Money Icon Bank
		if (info.buildingTypeID == BuildingTypeID.Bank)
		{
			// Banks start with a steak-count icon showing "0".
			SetIconInfo("icon_count_steak", "0", Vector2.zero, new Vector3(0.22f, 0.22f, 0.22f), new Color(255, 255, 255));
		}

		SetBuildingUpgradeLevel();

		 if(mBuildingInfo.buildingTypeID == BuildingTypeID.Port_Deco)
		{
			mHandleInput = false;
			mShowIcon = false;
		}
		 // Obstacles and every kind of treasure keep input handling but show no icon.
		 if(mBuildingInfo.IsObstacle || mBuildingInfo.isHiddenTreasure || mBuildingInfo.isTreasure || mBuildingInfo.isTreasureUncovered)
		{
			mShowIcon = false;
		}

		GlobalConfig globalConfig = GlobalConfig.GetOrCreate();
		// These tuning values are read again from GlobalConfig on each call.
		mTransitionTimeEffect = globalConfig.GetFloatValue("TRANSITION_TIME");
		mRentModifierMaxJoy = globalConfig.GetIntValue("RENT_MODIFIER_MAX_JOY");
		mRentModifier = globalConfig.GetFloatValue("RENT_MODIFIER");

		// Register events
		ScenarioManager.RegisterLock(new ScenarioManager.ScenarioUnlockDelegate(OnScenarioLock));
		// The building subscribes its lock, command and begin/end event handlers with
		// ScenarioManager.
		ScenarioManager.RegisterCommand(new ScenarioManager.ScenarioCommandDelegate(OnScenarioCommand));
		ScenarioManager.RegisterBeginEvent(new ScenarioManager.ScenarioEventDelegate(OnScenarioEvent));
		ScenarioManager.RegisterEndEvent(new ScenarioManager.ScenarioEventDelegate(OnScenarioEndEvent));

		BuildingAnimation animation = this.gameObject.AddComponent<BuildingAnimation>();
		animation.SetAnimationInfo(info, mCurrentSprite);
	}

	/// <summary>
	/// Draws the collider outline as a closed loop: the fifth vertex repeats the first. It is drawn
	/// at z -650 and parented under the given object.
	/// </summary>
	public void DrawColliderBox(GameObject parent)
	{
		BoxCollider Box = this.gameObject.GetComponent<BoxCollider>();
		GameObject LightRoadGO = (GameObject)MonoBehaviour.Instantiate(AssetLoader.Load<GameObject>("Debug/RoadRenderer"));
		LightRoadGO.name = "Collider Box / " + mCurrentSprite.Name;

		LineRenderer LR = LightRoadGO.GetComponent<LineRenderer>();
		LR.SetVertexCount(5);
		LR.SetPosition(0, new Vector3(Box.center.x - Box.extents.x, Box.center.y - Box.extents.y, -650));
		LR.SetPosition(1, new Vector3(Box.center.x - Box.extents.x, Box.center.y + Box.extents.y, -650));
		LR.SetPosition(2, new Vector3(Box.center.x + Box.extents.x, Box.center.y + Box.extents.y, -650));
		LR.SetPosition(3, new Vector3(Box.center.x + Box.extents.x, Box.center.y - Box.extents.y, -650));
		LR.SetPosition(4, new Vector3(Box.center.x - Box.extents.x, Box.center.y - Box.extents.y, -650));

		LightRoadGO.transform.parent = parent.transform;
	}

	/// <summary>
	/// Egg buildings pick their sprite through EggFunctionnality from the current state ID, so
	/// CurrentState must be set for them. Every other building takes the functionality's default
	/// sprite for the info. Either way, the sprite is then centred on the building and put on draw
	/// layer 0.
	/// </summary>
	public void InstanciateCurrentSprite(BuildingInfo info)
	{
		// Instanciate the current sprite
		if (mCurrentSprite != null)
		{
			mCurrentSprite.FreeSprite();
		}

		EggFunctionnality eggFunctionnality = null;
		if (BaseFunctionnality.GetThisFunctionnality<EggFunctionnality>(BuildingFunctionnality, out eggFunctionnality))
		{
			eggFunctionnality.SetEggCurrentSprite(CurrentState.BuildingStateID);
		}
		else
		{
			mCurrentSprite = BuildingFunctionnality.GetBuildingInfoDefaultSprite(info);
		}

		SetSpriteCenterPosition(ref mCurrentSprite);
		mCurrentSprite.SetDrawLayer(0);
	}

	/// <summary>
	/// Frees the current sprite and loads the named one instead. Embellishments get an animated
	/// sprite, everything else a static one. It is then centred and put on draw layer 0.
	/// </summary>
	public void OverrideCurrentSprite(string SpriteName)
	{
		if (mCurrentSprite != null)
		{
			mCurrentSprite.FreeSprite();
		}

		mCurrentSprite = null;
		if (mBuildingInfo.IsEmbellish)
		{
			mCurrentSprite = SpriteSet.InstanciateAnimatedSprite(SpriteName, true);
		}
		else
		{
			mCurrentSprite = SpriteSet.InstanciateSprite(SpriteName, true);
		}
		SetSpriteCenterPosition(ref mCurrentSprite);
		mCurrentSprite.SetDrawLayer(0);
	}
}
