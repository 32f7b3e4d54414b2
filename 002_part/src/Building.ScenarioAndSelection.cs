/*
 * Connects one building to the tutorial scenario system and to player selection. Scenario
 * commands, lock changes and animation events arrive through the OnScenario methods and set the
 * mScenario_ flags; those flags then gate rent availability, input handling and where tutorial
 * arrows are drawn. Selection starts from OnHitByRayCast: it may first dispatch a priest to
 * collect rent, then deselects other buildings, selects this one and points the bottom menu at it.
 * The remaining helpers manage sprites attached to the building (the house level rack, the
 * selection pulse, the waiting hourglass) and forward actions or new BuildingInfo to the current
 * state and functionality objects.
 */
using LitJson;
using System;
using UnityEngine;

public partial class Building : MonoBehaviour
{
	/// <summary>
	/// Only Simple commands are handled; any other command type returns at once and never reaches
	/// the functionality's handler in the default branch.
	/// </summary>
	public void OnScenarioCommand(ScenarioManager.ScenarioCommand command)
	{
		ScenarioManager.ScenarioCommand.Simple simpleCommand = command as ScenarioManager.ScenarioCommand.Simple;
		if (simpleCommand == null)
			return;

		switch (simpleCommand.Action)
		{
			case "rentavailable":
				// Rent becomes collectable only when this flag is set and the lock flag is clear;
				// see IsRentAvailable.
				mScenario_RentAvailable = true;
				break;
			// Sets a separate flag and places the rent timer at 85% of the collection interval.
			// For an interval of 100 seconds, progress is set to 85. IsRentAvailable does not read
			// this flag; "unlockrentprogress" clears it.
			case "lockrentat85":
				mScenario_RentLockedAt85 = true;
				mCurrentState.SetRentProgress(mBuildingInfo.TimeBetweenCollectionInSeconds * 0.85f);
				break;
			case "lockrent":
				mScenario_RentLocked = true;
				break;
			case "trail_big_cavern_gold":
				// Each trail case plays only on buildings of the matching type and only while the
				// scenario is not skipping. The trail runs from the building's centre to the
				// matching counter on the ResourceGUI.
				if (mBuildingInfo.buildingTypeID == BuildingTypeID.MainBuilding && !ScenarioManager.IsSkipping)
				{
					ResourceGUI resourceGUI = GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>();
					TrailEffect trail = new TrailEffect();
					trail.Init(100 * 2, -800, GetCenterPositionWithOffset2(), resourceGUI.GetGoldPosition(), TrailEffect.Type.Default);
				}
				break;
			case "trail_big_cavern_worker":
				if (mBuildingInfo.buildingTypeID == BuildingTypeID.MainBuilding && !ScenarioManager.IsSkipping)
				{
					ResourceGUI resourceGUI = GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>();
					TrailEffect trail = new TrailEffect();
					trail.Init(100 * 2, -800, GetCenterPositionWithOffset2(), resourceGUI.GetWorkerPosition(), TrailEffect.Type.Default);
				}
				break;
			case "trail_big_cavern_stone":
				if (mBuildingInfo.buildingTypeID == BuildingTypeID.MainBuilding && !ScenarioManager.IsSkipping)
				{
					ResourceGUI resourceGUI = GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>();
					TrailEffect trail = new TrailEffect();
					trail.Init(100 * 2, -800, GetCenterPositionWithOffset2(), resourceGUI.GetStonePosition(), TrailEffect.Type.Default);
				}
				break;
			case "trail_embellish_joy":
				// This case matches by numeric type ID, covering IDs 1022 through 1027 inclusive,
				// rather than by named enum values.
				if ((int)mBuildingInfo.buildingTypeID >= 1022 && (int)mBuildingInfo.buildingTypeID <= 1027 && !ScenarioManager.IsSkipping)
				{
					ResourceGUI resourceGUI = GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>();
					TrailEffect trail = new TrailEffect();
					trail.Init(100 * 2, -800, GetCenterPositionWithOffset2(), resourceGUI.GetJoyPosition(), TrailEffect.Type.Default);
				}
				break;
			case "trail_market_gold":
				if (mBuildingInfo.buildingTypeID == BuildingTypeID.Market && !ScenarioManager.IsSkipping)
				{
					ResourceGUI resourceGUI = GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>();
					TrailEffect trail = new TrailEffect();
					trail.Init(100 * 2, -800, GetCenterPositionWithOffset2(), resourceGUI.GetGoldPosition(), TrailEffect.Type.Default);
				}
				break;
			case "unlockrentprogress":
				mScenario_RentLocked = false;
				mScenario_RentLockedAt85 = false;
				break;
			case "freeze_egg":
				// Egg commands apply only to the four egg building types and do nothing while the
				// scenario is skipping.
				if (mBuildingInfo.buildingTypeID == BuildingTypeID.StoneEgg || mBuildingInfo.buildingTypeID == BuildingTypeID.FoodEgg || mBuildingInfo.buildingTypeID == BuildingTypeID.FastEgg || mBuildingInfo.buildingTypeID == BuildingTypeID.SlowEgg)
				{
					if (!ScenarioManager.IsSkipping)
					{
						mCurrentState.FreezeProgress();
					}
				}
				break;
			case "unfreeze_egg_until_mature":
				if (mBuildingInfo.buildingTypeID == BuildingTypeID.StoneEgg || mBuildingInfo.buildingTypeID == BuildingTypeID.FoodEgg || mBuildingInfo.buildingTypeID == BuildingTypeID.FastEgg || mBuildingInfo.buildingTypeID == BuildingTypeID.SlowEgg)
				{
					if (!ScenarioManager.IsSkipping)
					{
						// Only these three egg states can be unfrozen. If the building is in any
						// other state, the command has no effect.
						if ((mCurrentState as EggIdleStartUpState) != null)
						{
							((EggIdleStartUpState)mCurrentState).UnfreezeProgressUntilMature();
						}
						else if ((mCurrentState as EggWaitGrowthState) != null)
						{
							((EggWaitGrowthState)mCurrentState).UnfreezeProgressUntilMature();
						}
						else if ((mCurrentState as EggWaitMatureState) != null)
						{
							((EggWaitMatureState)mCurrentState).UnfreezeProgressUntilMature();
						}
					}
				}
				break;
			case "unfreeze_egg":
				if (mBuildingInfo.buildingTypeID == BuildingTypeID.StoneEgg || mBuildingInfo.buildingTypeID == BuildingTypeID.FoodEgg || mBuildingInfo.buildingTypeID == BuildingTypeID.FastEgg || mBuildingInfo.buildingTypeID == BuildingTypeID.SlowEgg)
				{
					if (!ScenarioManager.IsSkipping)
					{
						if ((mCurrentState as EggIdleStartUpState) != null)
						{
							((EggIdleStartUpState)mCurrentState).UnfreezeEgg();
						}
						else if ((mCurrentState as EggWaitGrowthState) != null)
						{
							((EggWaitGrowthState)mCurrentState).UnfreezeEgg();
						}
						else if ((mCurrentState as EggWaitMatureState) != null)
						{
							((EggWaitMatureState)mCurrentState).UnfreezeEgg();
						}
					}
				}
				break;
			default:
				// Simple actions that none of the cases above match go to the building's
				// functionality object.
				BuildingFunctionnality.OnScenarioCommand(command);
				break;
		}
	}

	/// <summary>
	/// Several unlock kinds are tested one after another, and the last matching test decides the
	/// final value of mScenario_InputLocked. A Menu unlock always leaves input locked.
	/// </summary>
	public void OnScenarioLock(ScenarioManager.ScenarioUnlocked unlock)
	{
		if (unlock as ScenarioManager.ScenarioUnlocked.Everything != null)
		{
			if (mBuildingInfo.IsThiefHideout)
			{
				// A full unlock resets a thief hideout's progress to zero before input is
				// released.
				mCurrentState.SetProgressValue(0.0f);
			}

			mScenario_InputLocked = false;
		}
		if (unlock as ScenarioManager.ScenarioUnlocked.None != null)
		{
			mScenario_InputLocked = true;
		}

		if (unlock as ScenarioManager.ScenarioUnlocked.Other != null)
		{
			mScenario_RentLocked = false;
		}

		var unlockedBuilding = unlock as ScenarioManager.ScenarioUnlocked.Building;
		// A building-specific unlock applies only when its type name equals this building's
		// generic type and the building is accessible.
		if (unlockedBuilding != null && unlockedBuilding.TypeName == mBuildingInfo.GenericBuildingType && IsAccessible())
		{
			// Input is released only when the building is more than 350 to the right and
			// OnScenarioEvent has already shown a tutorial animation on it. Without that earlier
			// event, the unlock does nothing.
			if((GetPositionWithOffset2().x > 350) && mScenario_IsTutorialAnim)
				{
					if(mBuildingInfo.buildingTypeID == BuildingTypeID.Nomad_Obstacle)
					{
						ObstacleFunctionnality obf;
						if(BaseFunctionnality.GetThisFunctionnality<ObstacleFunctionnality>(BuildingFunctionnality,out obf))
						{
							// Input is released only if the player can pay for the nomad obstacle.
							// For example, with 50 gold and a cost of 40 the building unlocks;
							// with 30 gold it stays locked.
							if(ResourceManager.Instance().GetGold() >= obf.NomadGoldCost)
							{
								mScenario_InputLocked = false;
							}
						}
					}
					else if(mBuildingInfo.buildingTypeID == BuildingTypeID.Dealer_Obstacle)
					{
						DealerFunctionnality df;
						if(BaseFunctionnality.GetThisFunctionnality<DealerFunctionnality>(BuildingFunctionnality,out df))
						{
							// For a dealer, having enough gold or enough stone is sufficient; both
							// are not required.
							if(ResourceManager.Instance().GetGold() >= df.GoldCost 
							|| ResourceManager.Instance().GetStone() >= df.StoneCost)
							{
								mScenario_InputLocked = false;
							}
						}
					}
					else
					{
						mScenario_InputLocked = false;
					}
				}
		}

		if (unlock as ScenarioManager.ScenarioUnlocked.Menu != null)
		{
			mScenario_InputLocked = true;
		}
	}

	/// <summary>
	/// Clears the rent click animation flag whatever event has ended.
	/// </summary>
	public void OnScenarioEndEvent(ScenarioManager.ScenarioEvent scenarioEvent)
	{
		mScenario_DisplayClickAnimOnRent = false;
	}

	/// <summary>
	/// Places a tutorial animation on this building, or marks the rent icon for one. The event
	/// target can be a HUD, Building or Misc target, and each kind is handled separately.
	/// </summary>
	public void OnScenarioEvent(ScenarioManager.ScenarioEvent scenarioEvent)
	{
		var buildingTarget = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Building;
		var hudTarget = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.HUD;
		var miscTarget = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Misc;

		// A HUD "rent" target only sets the rent flag and returns before any building matching.
		if (hudTarget != null && hudTarget.Target == "rent")
		{
			mScenario_DisplayClickAnimOnRent = true;
			return;
		}

		if (buildingTarget == null && miscTarget == null)
			return;

		// The offset is computed only for building targets; for a misc target it stays at zero.
		Vector3 offset = Vector3.zero;
		if (buildingTarget != null)
		{
			// Animation types 0 through 10 take a base offset for the arrow style, and some
			// building types add a correction. For example, arrow_on_top_right on an Embelish_Site
			// gives (-60,-25,0) + (-10,25,0) = (-70,0,0).
			if(((int)scenarioEvent.AnimType >= 0 && (int)scenarioEvent.AnimType <= 10))
			{
				if(scenarioEvent.AnimType == TutorialAnimationType.arrow_on_top_right)
				{
					offset = new Vector3(-60,-25,0);
				}
				else if(scenarioEvent.AnimType == TutorialAnimationType.arrow_upgrade_indicator)
				{
					offset = new Vector3(-30,45,0);
				}
				else
				{
					offset = new Vector3(0,-50,0);
				}

				if(mBuildingInfo.buildingTypeID == BuildingTypeID.Embelish_Site)
				{
					offset = offset + new Vector3(-10,25,0);
				}
				if(mBuildingInfo.buildingTypeID == BuildingTypeID.Bridge_Obstacle)
				{
					offset = offset + new Vector3(0,-20,0);
				}
				if(mBuildingInfo.buildingTypeID == BuildingTypeID.Crocodile_Obstacle)
				{
					offset = offset + new Vector3(0,-10,0);
				}
			}
			else if (mBuildingInfo.buildingTypeID == BuildingTypeID.Nomad_Obstacle)
			{
				offset = new Vector3(-5,-70,0);
			}
			else if (mBuildingInfo.buildingTypeID == BuildingTypeID.Dealer_Obstacle)
			{
				offset = new Vector3(-5,-85,0);
			}
			else
			{
				offset = new Vector3(0,-70,0);
			}

			

		}
		
		// An arrow_down_click animation needs the building to be accessible; other animation types
		// only need the target to match.
		if (buildingTarget != null && buildingTarget.Match(mBuildingInfo) && (IsAccessible() ||
			scenarioEvent.AnimType != TutorialAnimationType.arrow_down_click))
		{
			// No animation is drawn when the building's x lies strictly between the left and right
			// edges of the scenario box.
			if (GetPositionWithOffset2().x > ScenarioManager.GetBoxLeftPosition() && GetPositionWithOffset2().x < ScenarioManager.GetBoxRightPosition())
				return;

			TutorialAnimation tutorialAnimation = ScenarioManager.TutorialAnimation;

			// Types 14 through 20 ignore the computed offset and use the centre from
			// GetCenterPositionWithOffset2 shifted by (-15,-30).
			if((int)scenarioEvent.AnimType >= 14 && (int)scenarioEvent.AnimType <= 20)
			{
				if(buildingTarget.Match(mBuildingInfo))
				{
					// The return value of DisplayTutorialAnimation is stored in
					// mScenario_IsTutorialAnim, which OnScenarioLock later requires before
					// releasing input.
					mScenario_IsTutorialAnim = tutorialAnimation.DisplayTutorialAnimation(GetCenterPositionWithOffset2() + new Vector2(-15,-30), scenarioEvent.AnimType);
				}
			}
			else if(mBuildingInfo.buildingTypeID == BuildingTypeID.Nomad_Obstacle && scenarioEvent.AnimType != TutorialAnimationType.arrow_on_top_down)
			{
				ObstacleFunctionnality obf;
				if(BaseFunctionnality.GetThisFunctionnality<ObstacleFunctionnality>(BuildingFunctionnality,out obf))
				{
					if(ResourceManager.Instance().GetGold() >= obf.NomadGoldCost)
					{
						mScenario_IsTutorialAnim = tutorialAnimation.DisplayTutorialAnimation(GetCenterPositionWithOffset3() + offset, scenarioEvent.AnimType);
					}
				}
			}
			else if(mBuildingInfo.buildingTypeID == BuildingTypeID.Dealer_Obstacle)
			{
				DealerFunctionnality df;
				if(BaseFunctionnality.GetThisFunctionnality<DealerFunctionnality>(BuildingFunctionnality,out df))
				{
					if(ResourceManager.Instance().GetGold() >= df.GoldCost 
					|| ResourceManager.Instance().GetStone() >= df.StoneCost)
					{
						mScenario_IsTutorialAnim = tutorialAnimation.DisplayTutorialAnimation(GetCenterPositionWithOffset3() + offset, scenarioEvent.AnimType);
					}
				}
			}
			else
			{
				mScenario_IsTutorialAnim = tutorialAnimation.DisplayTutorialAnimation(GetCenterPositionWithOffset3() + offset, scenarioEvent.AnimType);
			}
		}
		else if (miscTarget != null && miscTarget.Target == "rent")
		{
			mScenario_DisplayClickAnimOnRent = true;
			mScenario_AnimTypeOnRent = scenarioEvent.AnimType;

			if (CurrentState as WaitRentState != null)
				((CurrentState as WaitRentState)).InitScenarioAnimation();
		}
	}
	
	/// <summary>
	/// Both flags are needed: "rentavailable" must have been received and "lockrent" must not be
	/// active.
	/// </summary>
	public bool IsRentAvailable()
	{
		return mScenario_RentAvailable && !mScenario_RentLocked;
	}
	/// <summary>
	/// Frees the ground rack and all three level sprites and nulls the references, so that
	/// SetBuildingUpgradeLevel can create them again.
	/// </summary>
	private void RemoveBuildingUpgradeLevel()
	{
		if (mBuildingUpgradeLevelGround != null)
		{
			mBuildingUpgradeLevelGround.FreeSprite();
			mBuildingUpgradeLevelGround = null;
		}
		for (int i = 0; i < 3; i++)
		{
			if (mBuildingUpgradeLevel[i] != null)
			{
				mBuildingUpgradeLevel[i].FreeSprite();
				mBuildingUpgradeLevel[i] = null;
			}
		}
	}
	
	/// <summary>
	/// Houses get a rack sprite, created once, plus one indicator for each level above State1.
	/// State2 gives 1, State3 gives 2 and State4 gives 3. State1 houses show the rack only.
	/// Non-house types lose all of these sprites.
	/// </summary>
	private void SetBuildingUpgradeLevel()
	{
		if (mBuildingInfo.IsHouse == true)
		{
			if (mBuildingUpgradeLevelGround == null)
			{
				Vector2 Offset = Vector2.zero;
				// The rack is placed 40 units below the building centre, and House04 types get an
				// extra (10,10). Its Z comes from the building's fixed centre y, moved 0.5 so the
				// rack sorts in front of the building.
				mBuildingUpgradeLevelGround = SpriteSet.InstanciateSprite("icon_chickenleg_rack");
				if (mBuildingInfo.buildingTypeID == BuildingTypeID.House04_State1
				    || mBuildingInfo.buildingTypeID == BuildingTypeID.House04_State2
				    || mBuildingInfo.buildingTypeID == BuildingTypeID.House04_State3
				    || mBuildingInfo.buildingTypeID == BuildingTypeID.House04_State4)
				{
					Offset = new Vector2(10, 10);
				}
				mBuildingUpgradeLevelGround.SetPosition(GetCenterPositionWithOffset2() + new Vector2(0, 40) + Offset);
				mBuildingUpgradeLevelGround.SetZ(-mBuildingFixCenterPosition.y - 0.5f);
				mBuildingUpgradeLevelGround.SetDrawLayer(4);
			}
			
			
			// These checks only add missing indicators; for a house they never remove any that
			// already exist.
			if (mBuildingInfo.buildingTypeID == BuildingTypeID.House01_State2
			    || mBuildingInfo.buildingTypeID == BuildingTypeID.House02_State2
			    || mBuildingInfo.buildingTypeID == BuildingTypeID.House03_State2
			    || mBuildingInfo.buildingTypeID == BuildingTypeID.House04_State2)
			{
				AddHouseLevelIndicator(1);
			}
			
			if (mBuildingInfo.buildingTypeID == BuildingTypeID.House01_State3
			    || mBuildingInfo.buildingTypeID == BuildingTypeID.House02_State3
			    || mBuildingInfo.buildingTypeID == BuildingTypeID.House03_State3
			    || mBuildingInfo.buildingTypeID == BuildingTypeID.House04_State3)
			{
				AddHouseLevelIndicator(2);
			}
			if (mBuildingInfo.buildingTypeID == BuildingTypeID.House01_State4
			    || mBuildingInfo.buildingTypeID == BuildingTypeID.House02_State4
			    || mBuildingInfo.buildingTypeID == BuildingTypeID.House03_State4
			    || mBuildingInfo.buildingTypeID == BuildingTypeID.House04_State4)
			{
				AddHouseLevelIndicator(3);
			}
		}
		else
		{
			RemoveBuildingUpgradeLevel();
		}
	}
	
	/// <summary>
	/// Requires mBuildingUpgradeLevelGround to exist, since positions and Z are taken from it. nb
	/// must not exceed 3, the number of slots that RemoveBuildingUpgradeLevel frees.
	/// </summary>
	private void AddHouseLevelIndicator(int nb)
	{
		for (int i = 0; i < nb; i++)
		{
			
			// Slots that already hold a sprite are skipped, so only newly gained levels pop in.
			if (mBuildingUpgradeLevel[i] == null)
			{
				
				mBuildingUpgradeLevel[i] = SpriteSet.InstanciateSprite("icon_chickenleg_upgrade");
				// Each indicator is offset from the rack by (7 + 9i, -20 + 2i): (7,-20), (16,-18)
				// and (25,-16). Z steps back by 0.5 per index.
				mBuildingUpgradeLevel[i].SetPosition(mBuildingUpgradeLevelGround.GetPosition() + new Vector2(7 + i * 9, -20 + i * 2));
				// Starts at zero scale and a one-shot tween grows it to 1 over 0.3 seconds.
				mBuildingUpgradeLevel[i].clientTransform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
				mBuildingUpgradeLevel[i].SetDrawLayer(5);
				mBuildingUpgradeLevel[i].SetZ(mBuildingUpgradeLevelGround.GetZ() - i / 2.0f);
				mBuildingUpgradeLevel[i].Transform();
				UnityTween tween = mBuildingUpgradeLevel[i].GetGameObject().AddComponent<UnityTween>();
				tween.scales = new TweenScaleObject[1];
				TweenScaleObject scaleTween = new TweenScaleObject();
				scaleTween.delay = 0.0f;
				scaleTween.ease = Ease.EaseOutSine;
				scaleTween.totalTime = 0.3f;
				scaleTween.tweenValue.x = 1.0f;
				scaleTween.tweenValue.y = 1.0f;
				scaleTween.tweenValue.z = 0.0f;
				tween.scales[0] = scaleTween;
				tween.loopArray = false;
			}
		}
	}
	
	public bool IsSelected()
	{
		return mSelected;
	}
	
	/// <summary>
	/// A zero amount shows nothing. Otherwise the amount is displayed, and if addToSmoker is true,
	/// half of it is passed to the smokers using integer division: 5 gives 2, and 1 gives 0.
	/// </summary>
	public void FoodChanged(int onBoardGold, bool addToSmoker)
	{
		if (onBoardGold == 0)
			return;
		ResourceAddedFeedback.CreateFeedback(GetCenterPositionWithOffset2(), "icon_count_steak", "+" + onBoardGold);
		AudioManager.PlayOneShotSFX("018_money_gained");
		if (addToSmoker)
		{
			BuildingManager.Instance().AddGoldToSmokers(onBoardGold / 2);
		}
	}
	
	public void StoneChanged(int onBoardStone)
	{
		if (onBoardStone == 0)
			return;
		ResourceAddedFeedback.CreateFeedback(GetCenterPositionWithOffset2(), "icon_count_rock", "+" + onBoardStone);
		AudioManager.PlayOneShotSFX("019_stone_gained");
	}
	
	/// <summary>
	/// Any egg type other than None shows a fixed "+1".
	/// </summary>
	public void EggChanged(EggType EggOnBoard)
	{
		if (EggOnBoard == EggType.None)
			return;
		ResourceAddedFeedback.CreateFeedback(GetCenterPositionWithOffset2(), "icon_count_egg", "+1");
		AudioManager.PlayOneShotSFX("092_egg_gained");
	}
	
	/// <summary>
	/// The selection sprite is created only once per selection. Calling Select again does not
	/// rebuild it, but it does notify the state and send the BuildingClicked trigger each time.
	/// </summary>
	public void Select()
	{
		mSelected = true;
		mCurrentState.BuildingActionWhenSelected();
		if (mSelectedSprite == null)
		{
			BuildingInfo building = mBuildingInfo;
			mSelectedSprite = SpriteSet.InstanciateSprite("tuto1_selection_big");
			// The sprite begins at SelectionScaleMin, less 0.3 on x and 0.4 on y. With a minimum
			// of 1.0, the starting scale is (0.7,0.6).
			mSelectedSprite.clientTransform.localScale = new Vector3(building.SelectionScaleMin - 0.3f, building.SelectionScaleMin - 0.4f, 1.0f);
			AudioManager.PlayOneShotSFX("010_lot_selection");
			
			// This looping two-step tween grows the sprite to the max scale, with the same x/y
			// reductions, over 0.5 seconds. The second step is delayed 0.5 seconds, the length of
			// the first step, and shrinks it back to the min scale.
			UnityTween tween = mSelectedSprite.GetGameObject().AddComponent<UnityTween>();
			tween.scales = new TweenScaleObject[2];
			TweenScaleObject scaleTween = new TweenScaleObject();
			scaleTween.delay = 0.0f;
			scaleTween.ease = Ease.EaseOutSine;
			scaleTween.totalTime = 0.5f;
			scaleTween.tweenValue.x = building.SelectionScaleMax - 0.3f;
			scaleTween.tweenValue.y = building.SelectionScaleMax - 0.4f;
			scaleTween.tweenValue.z = 0.0f;
			tween.scales[0] = scaleTween;
			scaleTween = new TweenScaleObject();
			scaleTween.delay = 0.5f;
			scaleTween.ease = Ease.EaseOutSine;
			scaleTween.totalTime = 0.5f;
			scaleTween.tweenValue.x = building.SelectionScaleMin - 0.3f;
			scaleTween.tweenValue.y = building.SelectionScaleMin - 0.4f;
			scaleTween.tweenValue.z = 0.0f;
			tween.scales[1] = scaleTween;
			tween.loopArray = true;
			
			mSelectedSprite.SetCenterPosition(GetCenterPositionWithOffset2() + new Vector2(mBuildingInfo.SelectionOffsetX, mBuildingInfo.SelectionOffsetY));
			
			// Z follows the building centre's y, so the sprite sorts by screen height like the
			// building.
			mSelectedSprite.SetZ(-GetCenterPositionWithOffset2().y);
		}
		ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.BuildingClicked(this));
	}

	/// <summary>
	/// Clears the selection flag, frees the pulse sprite and clears the bottom menu.
	/// </summary>
	public void UnSelect()
	{
		mSelected = false;
		if (mSelectedSprite != null)
		{
			mSelectedSprite.FreeSprite();
			mSelectedSprite = null;
		}
		BottomMenuGUI BMGUI = GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();
		if (BMGUI != null)
		{
			BMGUI.SetCurrentMenu(null);
		}
	}
	
	/// <summary>
	/// Input is ignored when handling is off or the scenario has locked it. Only a hit count of
	/// exactly 2 acts.
	/// </summary>
	public void OnHitByRayCast(int nbHits)
	{
        if (!mHandleInput || mScenario_InputLocked)
            return;

		if (nbHits == 2)
		{
			// When rent is waiting, the priest is dispatched and the rent trigger is sent before
			// this building is selected.
			if (CurrentState as WaitRentState != null)
			{
				// Dispatch the character
				DispatchPriest();

				ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.RentClicked());
			}
			
			// Other buildings are unselected, with this building's ID passed to the manager,
			// before Select. UpdateMenuInfo must come after Select because it depends on
			// mSelected.
			BuildingManager.Instance().UnSelectBuildings(mUniqueID);
			Select();
			UpdateMenuInfo();
		}
	}
	
	protected void UpdateMenuInfo()
	{
		if (mSelected)
		{
			BottomMenuGUI BMGUI = GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();
			BMGUI.SetCurrentMenu(this);
		}
	}
	
	public int GetDispatchedCharacter()
	{
		return mDispatchedCharacter;
	}
	
	/// <summary>
	/// Does nothing unless the building is waiting for rent. If no priest can be dispatched now,
	/// the request is queued and an hourglass is shown. On success, the collect action is recorded
	/// on the state and the icon is removed.
	/// </summary>
	public void DispatchPriest()
	{
		if (CurrentState as WaitRentState != null)
		{
			AudioManager.PlayOneShotSFX("016_rent_click");
			Character.ActionType CollectRent = new PriestCharacter.CharacterAction_Collect();
			if (!CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, CollectRent, 1, mUniqueID))
			{
				CharacterManager.Instance().EnqueueCharacter(CharacterType.CharacterType_Priest, CollectRent, 1, mUniqueID);
				AddRotatingHourglass();
			}
			else
			{
				SetCharacterActionOnBuilding(CollectRent);
				RemoveIcon();
			}
		}
	}
	
	/// <summary>
	/// Only one hourglass exists at a time. It is placed 4 units beyond the right edge of
	/// mIconSprite, so mIconSprite must exist. ObjectRotator spins it around the z axis.
	/// </summary>
	private void AddRotatingHourglass()
	{
		if (mHourglass == null)
		{
			mHourglass = SpriteSet.InstanciateSprite("icon_hourglass");
			mHourglass.SetCenterPosition(mIconSprite.GetCenterPosition() + new Vector2(mIconSprite.width / 2.0f, 0) + new Vector2(4, -mIconSprite.ReferencePointOffset.y));
			mHourglass.clientTransform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
			mHourglass.SetZ(-720);
			mHourglass.Transform();
			mHourglass.SetDrawLayer(10);
			ObjectRotator rotator = mHourglass.GetGameObject().AddComponent<ObjectRotator>();
			rotator.xAxis = 0.0f;
			rotator.yAxis = 0.0f;
			rotator.zAxis = -250.0f;
		}
	}
	
	private void RemoveRotatingHourglass()
	{
		if (mHourglass != null)
		{
			mHourglass.FreeSprite();
			mHourglass = null;
		}
	}

    /// <summary>
    /// The Bridge check runs first. Next, any type whose enum name contains the lowercase text
    /// "extractor" shares 1031 with the special buildings. The switch covers specific types, and
    /// every other type uses its own enum value as the menu ID.
    /// </summary>
    public int GetMenuID()
    {
        int MenuId;
		if(mBuildingInfo.buildingTypeID == BuildingTypeID.Bridge_Obstacle)
		{
			MenuId = 6001;
		}
        else if (mBuildingInfo.buildingTypeID.ToString().Contains("extractor"))
        {
            MenuId = 1031;
        }
        else
        {
            switch (mBuildingInfo.buildingTypeID)
            {
                case BuildingTypeID.special_buildings01_state1:
                case BuildingTypeID.special_buildings01_state2:
                case BuildingTypeID.special_buildings01_state3:
                case BuildingTypeID.special_buildings02_state1:
                case BuildingTypeID.special_buildings02_state2:
                case BuildingTypeID.special_buildings02_state3:
                case BuildingTypeID.special_buildings03_state1:
                case BuildingTypeID.special_buildings03_state2:
                case BuildingTypeID.special_buildings03_state3:
                case BuildingTypeID.special_buildings04_state1:
                case BuildingTypeID.special_buildings04_state2:
                case BuildingTypeID.special_buildings04_state3:
                case BuildingTypeID.special_buildings05_state1:
                case BuildingTypeID.special_buildings05_state2:
                case BuildingTypeID.special_buildings05_state3:
                case BuildingTypeID.special_buildings06_state1:
                case BuildingTypeID.special_buildings06_state2:
                case BuildingTypeID.special_buildings06_state3:
                case BuildingTypeID.special_buildings07_state1:
                case BuildingTypeID.special_buildings07_state2:
                case BuildingTypeID.special_buildings07_state3:
                case BuildingTypeID.special_buildings08_state1:
                case BuildingTypeID.special_buildings08_state2:
                case BuildingTypeID.special_buildings08_state3:
                case BuildingTypeID.special_buildings08_state4:
                case BuildingTypeID.special_buildings09_state1:
                case BuildingTypeID.special_buildings09_state2:
                case BuildingTypeID.special_buildings09_state3:
                case BuildingTypeID.special_buildings10_state1:
                case BuildingTypeID.special_buildings10_state2:
                case BuildingTypeID.special_buildings10_state3:
                case BuildingTypeID.special_buildings11_state1:
                case BuildingTypeID.special_buildings11_state2:
                case BuildingTypeID.special_buildings11_state3:
                case BuildingTypeID.special_buildings11_state4:
                case BuildingTypeID.special_buildings11_state5:
                    MenuId = 1031;
                    break;
                case BuildingTypeID.House01_State4:
                    MenuId = 1001;
                    break;
                case BuildingTypeID.House02_State4:
                    MenuId = 1005;
                    break;
                case BuildingTypeID.House03_State4:
                    MenuId = 1009;
                    break;
                case BuildingTypeID.House04_State4:
                    MenuId = 10013;
                    break;
                // Embelish02 through Embelish06 all share the menu ID 1022.
                case BuildingTypeID.Embelish02:
                case BuildingTypeID.Embelish03:
                case BuildingTypeID.Embelish04:
                case BuildingTypeID.Embelish05:
                case BuildingTypeID.Embelish06:
                    MenuId = 1022;
                    break;
                default:
                    MenuId = (int)mBuildingInfo.buildingTypeID;
                    break;
            }
        }

        return MenuId;
    }
	
	/// <summary>
	/// Returns the info the current state reports as pending, falling back to the building's
	/// current info when the state reports none.
	/// </summary>
	public BuildingInfo GetPendingBuildingInfo()
	{
		if (mCurrentState.GetPendingBuildingInfo() != null)
		{
			return mCurrentState.GetPendingBuildingInfo();
		}
		return mBuildingInfo;
	}
	public void StartAction(Building.BuildingAction Action)
	{

		if(myBuildingIsUnderDebug)
		{
			Debug.Log("StartAction: " + Action);
		}
		mCurrentState.StartAction(Action);
	}

	public void SetCharacterActionOnBuilding(Character.ActionType Action)
	{
		if(myBuildingIsUnderDebug)
		{
			Debug.Log("SetCharacterActionOnBuilding: " + Action);
		}
		// The action's Type is cast to the CharacterAction enum before it is passed to the state.
		mCurrentState.SetCharacterActionOnBuilding((Character.ActionType.CharacterAction)Action.Type);
	}
	public void ChangeBuildingInfos(BuildingInfo NewInfos)
	{

		if(myBuildingIsUnderDebug)
		{
			Debug.Log("ChangeBuildingInfos : " + NewInfos.buildingType);
		}
		// The info must be assigned before RefreshBuildingFunctionnality runs, because that method
		// reads the new type ID.
		mBuildingInfo = NewInfos;
		RefreshBuildingFunctionnality();

		BuildingAnimation mBuildingAnimation = gameObject.GetComponent<BuildingAnimation>();
		// Animation info is updated only while no animation is running; a running animation keeps
		// its previous info.
		if (mBuildingAnimation.IsAnimationRunning == false)
		{
			mBuildingAnimation.SetAnimationInfo(mBuildingInfo, mConstructingSprite);
		}
	}

	public void ResetBuildingAnimation()
	{
		BuildingAnimation mBuildingAnimation = gameObject.GetComponent<BuildingAnimation>();
		if (mBuildingAnimation.IsAnimationRunning == true)
		{
			((BuildingAnimation)mBuildingAnimation).ResetAnimation();
		}
	}

	/// <summary>
	/// Replaces the functionality for the current type, then reapplies this building's existing
	/// unique ID after the replacement.
	/// </summary>
	private void RefreshBuildingFunctionnality()
	{
		SetCorrespondingFunctionnality(mBuildingInfo.buildingTypeID);
		SetUniqueID(mUniqueID);
	}
}
