/*
 * Runs a building's per-frame behaviour and the visuals around its actions.
 * SetCorrespondingFunctionnality chooses a functionality object from the building type, and Update
 * calls that object and then the current state every frame. Training and spruce-up requests go to
 * the active state. Sprite changes are handled in two ways: a tweened cross-fade that ends in
 * transitionCompleted, and a construction-smoke sequence whose animation-complete callbacks run
 * intro, loop, outro and then an optional completion effect. The icon above the building, with its
 * optional text, is rebuilt on demand and kept inside iPhone screen margins. Accessibility, cached
 * route location and serialization snapshots are also kept here.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Building : MonoBehaviour
{
	/// <summary>
	/// Type IDs whose name contains "extractor" are tested before the switch, so they always get
	/// EaterFunctionnality whatever case they might match. The obstacle-like cases keep an existing
	/// functionality of the same class instead of replacing it, so a switch within one family
	/// (Beartrap to Beartrap_Uncovered, for example) keeps the same object. After the switch,
	/// SetInstanceValues receives Element, which may be null by default, and only then does
	/// InitFunctionnality run.
	/// </summary>
	void SetCorrespondingFunctionnality(BuildingTypeID TypeID, Dictionary<string, Node> Element = null)
	{		
		
		if(TypeID.ToString().Contains("extractor"))
		{
			BuildingFunctionnality = new EaterFunctionnality(this);	
			
		}
		else switch (TypeID)
		{
			case BuildingTypeID.Market:
				BuildingFunctionnality = new TradingMarketFunctionnality(this);
				break;
			case BuildingTypeID.Port:
				BuildingFunctionnality = new TradingPortFunctionnality(this);
				break;
			case BuildingTypeID.MainBuilding:
				BuildingFunctionnality = new MainBuildingFunctionnality(this);
				break;
			case BuildingTypeID.Quarry:
				BuildingFunctionnality = new QuarryFunctionnality(this);
				break;
			case BuildingTypeID.FoodEgg:
			case BuildingTypeID.StoneEgg:	
			case BuildingTypeID.FastEgg:
			case BuildingTypeID.SlowEgg:
			{
				BuildingFunctionnality = new EggFunctionnality(this);
				// All four egg types share one class, so this inner switch sets the EggType from
				// the building ID. FastEgg and SlowEgg map to the unknown egg variants.
				EggFunctionnality ba = BuildingFunctionnality as EggFunctionnality;
				switch (TypeID)
				{
					case BuildingTypeID.FoodEgg:
						ba.EggType = EggType.FoodEgg;
					break;		
					case BuildingTypeID.StoneEgg:
						ba.EggType = EggType.StoneEgg;
					break;		
					case BuildingTypeID.FastEgg:
						ba.EggType = EggType.FastUnknownEgg;
					break;		
					case BuildingTypeID.SlowEgg:
						ba.EggType = EggType.SlowUnknownEgg;
					break;	
				}
			}
			break;		
			case BuildingTypeID.Bridge_Repaired:
			case BuildingTypeID.Rock_Obstacle:			
			case BuildingTypeID.Nomad_Obstacle:
			case BuildingTypeID.Bridge_Obstacle:
			case BuildingTypeID.Crocodile_Obstacle:
				// The as/is pair is true only when the current functionality is already an
				// ObstacleFunctionnality, because "as" yields null otherwise. A new instance is
				// therefore created only when the class differs. The cases below use the same
				// pattern.
				if(!((BuildingFunctionnality as ObstacleFunctionnality) is ObstacleFunctionnality))
				{
					BuildingFunctionnality = new ObstacleFunctionnality(this);
				}


				break;	
			case BuildingTypeID.Fire_Camp:

				if(!((BuildingFunctionnality as FireCampFunctionnality) is FireCampFunctionnality))
				{
					BuildingFunctionnality = new FireCampFunctionnality(this);
				}

					break;	
			case BuildingTypeID.Dealer_Obstacle:
				if(!((BuildingFunctionnality as DealerFunctionnality) is DealerFunctionnality))
				{
					BuildingFunctionnality = new DealerFunctionnality(this);
				}
				break;
			case BuildingTypeID.Beartrap_Uncovered:
			case BuildingTypeID.Beartrap:
				if(!((BuildingFunctionnality as BeartrapFunctionnality) is BeartrapFunctionnality))
				{
					BuildingFunctionnality = new BeartrapFunctionnality(this);
				}
				break;	
			case BuildingTypeID.Treasure:
			case BuildingTypeID.Treasure_Uncovered:
			case BuildingTypeID.Treasure_Hidden:
			case BuildingTypeID.Treasure_Hidden_Uncovered:
			case BuildingTypeID.Treasure_Water_Close:
			case BuildingTypeID.Treasure_Water_Open:
				if(!((BuildingFunctionnality as TreasureFunctionnality) is TreasureFunctionnality))
				{
					BuildingFunctionnality = new TreasureFunctionnality(this);
				}

				break;	
			case BuildingTypeID.Object_Building:
			case BuildingTypeID.Object_Building_Collected:		
				if(!((BuildingFunctionnality as ObjectBuildingFunctionnality) is ObjectBuildingFunctionnality))
				{
					BuildingFunctionnality = new ObjectBuildingFunctionnality(this);
				}
				break;
			case BuildingTypeID.special_buildings01_state1:
			case BuildingTypeID.special_buildings01_state2:
			case BuildingTypeID.special_buildings01_state3:
			case BuildingTypeID.special_buildings01_state4:
			case BuildingTypeID.special_buildings02_state1:
			case BuildingTypeID.special_buildings02_state2:
			case BuildingTypeID.special_buildings02_state3:
			case BuildingTypeID.special_buildings02_state4:
			case BuildingTypeID.special_buildings03_state1:
			case BuildingTypeID.special_buildings03_state2:
			case BuildingTypeID.special_buildings03_state3:
			case BuildingTypeID.special_buildings03_state4:
			case BuildingTypeID.special_buildings04_state1:
			case BuildingTypeID.special_buildings04_state2:
			case BuildingTypeID.special_buildings04_state3:
			case BuildingTypeID.special_buildings04_state4:
			case BuildingTypeID.special_buildings05_state1:
			case BuildingTypeID.special_buildings05_state2:
			case BuildingTypeID.special_buildings05_state3:
			case BuildingTypeID.special_buildings05_state4:
			case BuildingTypeID.special_buildings06_state1:
			case BuildingTypeID.special_buildings06_state2:
			case BuildingTypeID.special_buildings06_state3:
			case BuildingTypeID.special_buildings06_state4:
			case BuildingTypeID.special_buildings07_state1:
			case BuildingTypeID.special_buildings07_state2:
			case BuildingTypeID.special_buildings07_state3:
			case BuildingTypeID.special_buildings07_state4:
			case BuildingTypeID.special_buildings08_state1:
			case BuildingTypeID.special_buildings08_state2:
			case BuildingTypeID.special_buildings08_state3:
			case BuildingTypeID.special_buildings08_state4:
			case BuildingTypeID.special_buildings08_state5:
			case BuildingTypeID.special_buildings09_state1:
			case BuildingTypeID.special_buildings09_state2:
			case BuildingTypeID.special_buildings09_state3:
			case BuildingTypeID.special_buildings09_state4:
			case BuildingTypeID.special_buildings09_state5:
			case BuildingTypeID.special_buildings09_state6:
			case BuildingTypeID.special_buildings09_state7:
			case BuildingTypeID.special_buildings10_state1:
			case BuildingTypeID.special_buildings10_state2:
			case BuildingTypeID.special_buildings10_state3:
			case BuildingTypeID.special_buildings10_state4:
			case BuildingTypeID.special_buildings10_state5:
			case BuildingTypeID.special_buildings10_state6:
			case BuildingTypeID.special_buildings10_state7:
			case BuildingTypeID.special_buildings11_state1:
			case BuildingTypeID.special_buildings11_state2:
			case BuildingTypeID.special_buildings11_state3:
			case BuildingTypeID.special_buildings11_state4:
			case BuildingTypeID.special_buildings11_state5:
			case BuildingTypeID.special_buildings11_state6:
			case BuildingTypeID.special_buildings11_state7:
					// Every listed special-building state shares EaterFunctionnality, the same
					// class as the extractor types.
					BuildingFunctionnality = new EaterFunctionnality(this);	
				break;
			case	BuildingTypeID.Bank:
				BuildingFunctionnality = new BankingFunctionnality(this);	
				break;
			case	BuildingTypeID.Thief_Hideout_Urn:
			case	BuildingTypeID.Thief_Hideout_Monolith:
			case    BuildingTypeID.Thief_Hideout_Underwater:
				BuildingFunctionnality = new ThiefSpawnerFunctionnality(this);	
				break;
			
            case BuildingTypeID.Embelish01:
            case BuildingTypeID.Embelish02:
            case BuildingTypeID.Embelish03:
            case BuildingTypeID.Embelish04:
            case BuildingTypeID.Embelish05:
            case BuildingTypeID.Embelish06:
                // This global flag also picks the sprite kind in InstantiateConstructingSprite, so
                // the class chosen here and the sprite chosen there stay consistent.
                if (ConfigSwitcher.FeatureFlags.EmbellishFlag == ConfigSwitcher.EmbellishFeatureFlag.Civilization)
                {
                    BuildingFunctionnality = new EmbellishCivilizationFunctionnality(this);
                }
                else
                {
                    BuildingFunctionnality = new EmbellishTreeFunctionnality(this);
                }
                break;

			default:
				BuildingFunctionnality = new BaseFunctionnality(this);	
				break;
		}
		myFunctionnalityName = BuildingFunctionnality.ToString();
		BuildingFunctionnality.SetInstanceValues(Element);
		BuildingFunctionnality.InitFunctionnality();
	}

	/// <summary>
	/// Under MainBuildingIdleState training starts normally, and under BurglaryState the stealing
	/// variant is used. In any other state the request is ignored.
	/// </summary>
	public void StartTraining(CharacterType Type)
	{
		if (mCurrentState is MainBuildingIdleState)
		{
			MainBuildingIdleState currentState = mCurrentState as MainBuildingIdleState;
			currentState.StartTraining(Type);
		}
		else if (mCurrentState is BurglaryState)
		{
			BurglaryState currentState = mCurrentState as BurglaryState;
			currentState.StartTrainingDuringStealing(Type);
		}
    }

	/// <summary>
	/// Cross-fades between two sprites over the same duration: the new sprite's alpha goes from 0
	/// to 1 while the current sprite's goes to 0. Only the fade-in tween has a completion delegate,
	/// so transitionCompleted runs once, when the incoming sprite is fully shown.
	/// </summary>
	public void StartTransition(string SpriteName, float transitionTime)
	{
		mConstructingSprite = SpriteSet.InstanciateSprite(SpriteName, true);
		SetSpriteCenterPosition(ref mConstructingSprite);
		mConstructingSprite.SetColor(new Color(0,0,0,0));
		
		UnityTween tween = mConstructingSprite.GetGameObject().AddComponent<UnityTween>();
		tween.spriteAlphas = new TweenSpriteAlphaObject[1];
		TweenSpriteAlphaObject spriteAlphaTween = new TweenSpriteAlphaObject(mConstructingSprite);
		spriteAlphaTween.delay = 0;
		spriteAlphaTween.ease = Ease.Linear;
		spriteAlphaTween.totalTime = transitionTime;
		spriteAlphaTween.tweenValue = 1;
		spriteAlphaTween.tweenCompleteDelegate = new BaseTweenObject.TweenCompleteDelegate(transitionCompleted);
		tween.spriteAlphas[0] = spriteAlphaTween;
		tween.loopArray = false;		
		

		tween = mCurrentSprite.GetGameObject().AddComponent<UnityTween>();
		tween.spriteAlphas = new TweenSpriteAlphaObject[1];
		spriteAlphaTween = new TweenSpriteAlphaObject(mCurrentSprite);
		spriteAlphaTween.delay = 0;
		spriteAlphaTween.ease = Ease.Linear;
		spriteAlphaTween.totalTime = transitionTime;
		spriteAlphaTween.tweenValue = 0;

		tween.spriteAlphas[0] = spriteAlphaTween;
		tween.loopArray = false;		
	}	
	
	/// <summary>
	/// Frees the faded-out sprite and promotes the constructing sprite to current, re-centred with
	/// alpha forced to 1. Clearing mConstructingSprite keeps later code from freeing the same
	/// sprite again through that field. The functionality is notified last, after the swap is
	/// complete.
	/// </summary>
	public void transitionCompleted()
	{
		mCurrentSprite.FreeSprite();
		mCurrentSprite = mConstructingSprite;
		SetSpriteCenterPosition(ref mCurrentSprite);
		mCurrentSprite.SetColor(new Color(0,0,0,1));
		mConstructingSprite = null;
		BuildingFunctionnality.TransitionCompleted();
	}

	/// <summary>
	/// Routed the same way as StartTraining: idle main building or burglary variant, and otherwise
	/// ignored.
	/// </summary>
	public void StartSpruceUp(SpruceType Type)
	{
		if (mCurrentState is MainBuildingIdleState)
		{
			MainBuildingIdleState currentState = mCurrentState as MainBuildingIdleState;
			currentState.StartSpruceUp(Type);
		}
		else if (mCurrentState is BurglaryState)
		{
			BurglaryState currentState = mCurrentState as BurglaryState;
			currentState.StartSpruceUpDuringStealing(Type);
		}
	}	
	
	/// <summary>
	/// Any earlier constructing sprite is freed first, so repeated calls leave only one.
	/// Embellishments use an animated sprite under the Civilization flag and otherwise the static
	/// "_state1" sprite. Four obstacle types use fixed animated sprite names, and all other types
	/// use the static sprite named by buildingType. mCurrentSprite must exist, because its Z is
	/// copied.
	/// </summary>
	public void InstantiateConstructingSprite(bool showSmoke, BuildingInfo NewBuildingInfo)
	{
		if (mConstructingSprite != null)
		{
			mConstructingSprite.FreeSprite();
			mConstructingSprite = null;
		}		
		if (NewBuildingInfo.IsEmbellish)
		{
			if (ConfigSwitcher.FeatureFlags.EmbellishFlag == ConfigSwitcher.EmbellishFeatureFlag.Civilization)
			{
				mConstructingSprite = SpriteSet.InstanciateAnimatedSprite(NewBuildingInfo.buildingType, false);
			}
			else
			{
                mConstructingSprite = SpriteSet.InstanciateSprite(NewBuildingInfo.buildingType + "_state1", false);
			}
		}
		else if (NewBuildingInfo.buildingTypeID == BuildingTypeID.Rock_Obstacle)
		{
			mConstructingSprite = SpriteSet.InstanciateAnimatedSprite("fallencomet", false);	
		}
		else if (NewBuildingInfo.buildingTypeID == BuildingTypeID.Crocodile_Obstacle)
		{
			mConstructingSprite = SpriteSet.InstanciateAnimatedSprite("crocodile", false);	
		}		
		else if (NewBuildingInfo.buildingTypeID == BuildingTypeID.Nomad_Obstacle)
		{
			mConstructingSprite = SpriteSet.InstanciateAnimatedSprite("nomad", false);	
		}
		else if (NewBuildingInfo.buildingTypeID == BuildingTypeID.Dealer_Obstacle)
		{
			mConstructingSprite = SpriteSet.InstanciateAnimatedSprite("shopkeeper", false);	
		}
		else
		{
			mConstructingSprite = SpriteSet.InstanciateSprite(NewBuildingInfo.buildingType, false);
		}
		// The sprite starts with alpha 0 and is placed on draw layer 1 at the current sprite's
		// depth.
		mConstructingSprite.SetColor(new Color(0,0,0,0));
		SetSpriteCenterPosition(ref mConstructingSprite);
        mConstructingSprite.SetDrawLayer(1);
		mConstructingSprite.SetZ(mCurrentSprite.GetZ());
        
		if ( showSmoke )
		{
			Vector2 Position = mConstructingSprite.GetCenterPosition();
			StartSmoke(Position);			
		}
	}
	
	/// <summary>
	/// Any existing smoke sprite is replaced. "intro" plays once, and IntroFinished then switches
	/// it to a loop. Worked Z: centre y 300 and ReferencePointOffset.y 40 give -300 + 40 - 2 =
	/// -262, and an offsetZ of 20 (as in BridgeDestroyState) gives -242.
	/// </summary>
	public void StartSmoke(Vector2 CenterPosition, float offsetZ)
	{
		if (mSmoke != null)
		{
			mSmoke.FreeSprite();
			mSmoke = null;
		}
		mSmoke = SpriteSet.InstanciateAnimatedSprite("construction_smoke");
		mSmoke.SetCenterPosition(CenterPosition);
		mSmoke.PlayAnim("intro",false);
		mSmoke.SetZ((mCurrentSprite.GetCenterPosition().y * -1) + mCurrentSprite.ReferencePointOffset.y - 2 + offsetZ);
		mSmoke.SetAnimCompleteDelegate(IntroFinished);
	}	
	
	/// <summary>
	/// Same as the two-argument overload with a Z offset of 0.
	/// </summary>
	public void StartSmoke(Vector2 CenterPosition)
	{
		StartSmoke(CenterPosition, 0f);
	}	
	
	/// <summary>
	/// Does nothing when there is no smoke. Otherwise the outro plays, and OutroFinished frees the
	/// smoke and may start a completion effect.
	/// </summary>
	public void StopSmoke()
	{
		if (mSmoke != null)
		{
			mSmoke.PlayAnim("outro",false);
			mSmoke.SetAnimCompleteDelegate(OutroFinished);
		}
	}

	/// <summary>
	/// Payload must be set here, because Revert is called on it before it is cleared. The state
	/// receives Cancel after the icon is gone, and character actions tied to this building's unique
	/// ID are cancelled last.
	/// </summary>
	public void CancelAction()
	{
		Payload.Revert();
		Payload = null;
		RemoveIcon();
		mCurrentState.StartAction(BuildingAction.Cancel);
        CharacterManager.Instance().CancelAnyAction(mUniqueID);
    }
	
	/// <summary>
	/// Overlay sprites are transformed first, then the functionality and the state advance.
	/// Selection requests act only when they would change mSelected: a set unselect request applies
	/// only if the building is selected, and otherwise a select request applies if it is not. Both
	/// flags are cleared every frame, so a request lasts for one frame only.
	/// </summary>
	public void Update()
    {	
		if (mMagnifyingGlass != null)
		{		
			mMagnifyingGlass.Transform();
		}
		if (mHourglass != null)
		{		
			mHourglass.Transform();
		}
		
		if (mSelected)
		{			
			mSelectedSprite.Transform();
		}		
		
		for (int i = 0; i < mBuildingUpgradeLevel.Length; i++)
		{
			if (mBuildingUpgradeLevel[i] != null)
			{
				mBuildingUpgradeLevel[i].Transform();
			}
		}

		UpdateState();

		if (mUnselectRequested && mSelected == true)
		{
			UnSelect();						
		}
		else if (mSelectRequested && mSelected == false)
		{
			Select();						
		}
		mUnselectRequested	= false;
		mSelectRequested	= false;
	}
	
	/// <summary>
	/// The functionality updates every frame, even after the level is complete. Once
	/// ObjectiveManager reports completion, the smoke goes to its outro, the constructing sprite
	/// reference is cleared and the state machine is no longer ticked.
	/// </summary>
	void UpdateState()
	{
		BuildingFunctionnality.UpdateFunctionnality();
		
		if (ObjectiveManager.LevelCompleted)
		{
			StopSmoke();
			mConstructingSprite = null;
			return;
		}
	
		if (mCurrentState != null)
			mCurrentState.UpdateState();
	}

    /// <summary>
    /// Clearing the delegate keeps the looping animation from calling this again at the end of each
    /// cycle.
    /// </summary>
    public void IntroFinished()
	{
		mSmoke.PlayAnim("loop",true);	
		mSmoke.SetAnimCompleteDelegate(null);
	}
	
	/// <summary>
	/// After the smoke is freed, a pending effect name chooses the sprite set: "_default" uses
	/// "add_meat", and "particles" or "upgrade" use "construction_complete". The animation played
	/// is the effect name itself. An unknown name logs a warning and returns, leaving
	/// mEffectsSprite null and the name still set.
	/// </summary>
	public void OutroFinished()
	{
		if (mSmoke != null)
		{
			mSmoke.FreeSprite();
			mSmoke = null;
		}
		
		if (!string.IsNullOrEmpty(mEffectsSpriteAnimName))
		{
			if (mEffectsSprite != null)
			{
				mEffectsSprite.FreeSprite();
			}
			mEffectsSprite = null;
			if (this.mEffectsSpriteAnimName == "_default")
			{
				mEffectsSprite = SpriteSet.InstanciateAnimatedSprite("add_meat");
			}
			else if (this.mEffectsSpriteAnimName == "particles" || 
				     this.mEffectsSpriteAnimName == "upgrade")
			{
				mEffectsSprite = SpriteSet.InstanciateAnimatedSprite("construction_complete");
			}
			else
			{
				Debug.LogWarning("Building.OutroFinished() : mEffectsSpriteAnimName [" + mEffectsSpriteAnimName + "] unknown!");
				return;
			}
			mEffectsSprite.PlayAnim(this.mEffectsSpriteAnimName, false);
			mEffectsSprite.hidden = false;
			SetSpriteCenterPosition(ref mEffectsSprite);
			
			// The effect is drawn 20 units lower in y than the building centre, with a Z one less
			// than the building sprite.
			mEffectsSprite.SetCenterPosition(mEffectsSprite.GetCenterPosition() - new Vector2(0,20));
			mEffectsSprite.SetZ(mCurrentSprite.GetZ() - 1);
			
			mEffectsSprite.SetAnimCompleteDelegate(EffectsFinished);
		}
	}
	
	/// <summary>
	/// The effect sprite is hidden and stopped rather than freed. Clearing the name stops
	/// OutroFinished from replaying it.
	/// </summary>
	public void EffectsFinished()
	{
		mEffectsSprite.hidden = true;
		mEffectsSprite.StopAnim();
		mEffectsSpriteAnimName = string.Empty;
	}

	/// <summary>
	/// RemoveIcon runs first, so only one icon exists at a time, and nothing is created in the
	/// level editor. Only "icon_rent" and "icon_rent_bonus" get a BoxCollider sized to the sprite.
	/// The position is the building centre plus the BuildingInfo icon offsets, passed through the
	/// iPhone clamp, and Z is fixed at -718.
	/// </summary>
	private void SetIcon(string name, string text, Vector2 textOffset)
	{
		
		RemoveIcon();
		
		if(ConfigSwitcher.IsLevelEditor == false)
		{
	
		
			mIconSprite = SpriteSet.InstanciateSprite(name);
			
			BuildingIconClicked iconOnClick = mIconSprite.GetGameObject().AddComponent<BuildingIconClicked>();
			iconOnClick.SetBuilding(this);
			
			if(name == "icon_rent" || name == "icon_rent_bonus")
			{
				BoxCollider box = mIconSprite.GetGameObject().AddComponent<BoxCollider>();
				box.size = new Vector3(mIconSprite.width, mIconSprite.height, 1);
			}

		    
			Vector3 iconPos = GetCenterPositionWithOffset2() + new Vector2(mBuildingInfo.IconOffsetX, mBuildingInfo.IconOffsetY);
			iconPos = CalculatetIPhonePosition(iconPos, mIconSprite.height, mIconSprite.width);
			
			mIconSprite.SetCenterPosition(iconPos);
			
			mIconSprite.SetZ(-718f);
			mIconSprite.hidden = false;
		
		
			if (!string.IsNullOrEmpty(text))
			{
				
				
				// The text is parented to the icon, so it moves with it. Its local position is the
				// reference point with x negated, plus textOffset, at local Z -5. Scale 0.28 and
				// white are defaults that SetIconInfo can override.
				mIconTextObject = Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlackCentered")) as GameObject;
				mIconTextObject.name = "ResourceText";
				mIconTextObject.tag = "InGameText";
				
				mIconTextMesh = mIconTextObject.GetComponent<TextMesh>();
				mIconTextMesh.text = text;
				mIconTextMesh.renderer.material = (AssetLoader.Load<Material>("GUI/RedLithosFontBlackInGame"));
				mIconTextMesh.renderer.material.color = new Color(1,1,1);
				
				mIconTextMesh.transform.parent = mIconSprite.GetGameObject().transform;
				mIconTextMesh.transform.localPosition = new Vector3(-mIconSprite.ReferencePointOffset.x, mIconSprite.ReferencePointOffset.y, 0) + new Vector3(textOffset.x, textOffset.y, -5);
				mIconTextMesh.transform.localScale = new Vector3(.28f, .28f, 1);
				
				mIconTextMesh.anchor = TextAnchor.MiddleCenter; 
			}
	}
	}
	/// <summary>
	/// Repeats SetIcon's position and Z formula so an existing icon can have the screen clamp
	/// reapplied without being rebuilt.
	/// </summary>
	public void ForceIPhonePosition()
	{
		if (mIconSprite != null)
		{
			Vector3 iconPos = GetCenterPositionWithOffset2() + new Vector2(mBuildingInfo.IconOffsetX, mBuildingInfo.IconOffsetY);
			iconPos = CalculatetIPhonePosition(iconPos, mIconSprite.height, mIconSprite.width);
			mIconSprite.SetCenterPosition(iconPos);
			mIconSprite.SetZ(-718f);
		}
	}

	/// <summary>
	/// Applies only on iPhone or when iPhone screen space is simulated, and otherwise returns orig
	/// unchanged. Each test reads orig, not the value adjusted so far. Example: orig (100, 100),
	/// width 60, height 40. 80 &lt; 120 sets y to 130, and 70 &lt; 80 sets x to 110. The corner
	/// test, 70 &lt; 124 and 80 &lt; 154, then overrides y to 174, giving (110, 174).
	/// </summary>
	private static Vector2 CalculatetIPhonePosition(Vector2 orig, float height, float width)
	{
		Vector2 vFinal = orig;
		if (Application.platform == RuntimePlatform.IPhonePlayer || ConfigSwitcher.simulate_iPhoneScreenSpace)
		{
			if (orig.y - height / 2f < 120)
			{
				vFinal = new Vector2(vFinal.x , 110 + height / 2);
			}

			if (orig.x - width / 2f < 80)
			{
				vFinal = new Vector2(80 + width / 2, vFinal.y);
			}

			if (orig.x + width / 2f > 990)
			{
				vFinal = new Vector2(990 - width / 2, vFinal.y);
			}

			if (orig.x - width/2 < 124 && orig.y - height/2 < 154)
			{
				vFinal = new Vector2(vFinal.x, 154 + height/2);
			}
		}

		return vFinal;
	}

	
	/// <summary>
	/// This and the next two setters do nothing in the level editor or when the current icon has no
	/// text mesh.
	/// </summary>
	private void SetIconText(string text)
	{
		if(ConfigSwitcher.IsLevelEditor == false)
		{
		
			if(mIconTextMesh != null)
			{	
				mIconTextMesh.text = text;		
			}
		}
	}

	private void SetIconTextScale(Vector3 textScale)
	{
		if(ConfigSwitcher.IsLevelEditor == false)
		{
		
			if(mIconTextMesh != null)
			{	
				mIconTextMesh.transform.localScale = textScale;
			}
		}
	}

	private void SetIconTextColor(Color textColor)
	{
		if(ConfigSwitcher.IsLevelEditor == false)
		{
		
			if(mIconTextMesh != null)
			{			
				mIconTextMesh.renderer.material.color = textColor;
			}
		}
	}
	
	/// <summary>
	/// Scale and colour are applied after SetIcon, so they replace the defaults SetIcon gives the
	/// text.
	/// </summary>
	public void SetIconInfo(string name, string text, Vector2 textOffset, Vector3 textScale, Color textColor)
	{
		if(ConfigSwitcher.IsLevelEditor == false)
		{			
			SetIcon(name, text, textOffset);
			SetIconTextScale(textScale);
			SetIconTextColor(textColor);		
		}
	}

	/// <summary>
	/// The text object and the rotating hourglass are removed along with the icon sprite.
	/// </summary>
	public void RemoveIcon()
	{
		if (mIconSprite != null)
		{
			mIconSprite.FreeSprite();
		    mIconSprite = null;
		}
		
		Destroy(mIconTextObject);
		RemoveRotatingHourglass();
	}

	/// <summary>
	/// When the current state has a pending BuildingInfo, its description is returned instead of
	/// the building's own.
	/// </summary>
	public string GetDescription()
	{		
		if (CurrentState.GetPendingBuildingInfo() != null)
		{
			return CurrentState.GetPendingBuildingInfo().Description;
		}
		else
		{
			return mBuildingInfo.Description;	
		}
	}
	
	/// <summary>
	/// A non-empty override icon wins first, then the icon of the state's pending info, then the
	/// building's own. A null state logs an error and calls Debug.Break, which pauses the editor.
	/// </summary>
	public string GetIconName()
	{
		if(!string.IsNullOrEmpty(mOverrideBuildingIcon))
		{
			return mOverrideBuildingIcon;
		}

		if (mCurrentState == null)
		{
			Debug.LogError("mCurrentState == null!");
			Debug.Break();
		}
		BuildingInfo pendinginfo = mCurrentState.GetPendingBuildingInfo();
		if (pendinginfo != null)
		{
			return pendinginfo.IconName;
		}
		else
			return mBuildingInfo.IconName;
	}
	
	/// <summary>
	/// These progress and colour getters all read the current state.
	/// </summary>
	public float GetRentProgress()
	{
		return CurrentState.GetRentProgress();
	}
	
	public float GetProgress()
	{
		return CurrentState.GetProgress();
	}

	public float GetTradeAvailableProgress()
	{
		return CurrentState.GetTradeAvailableProgress();
	}

	public ProgressBar.BarColor GetRentColor()
	{
		return CurrentState.GetRentColor();
	}
	
	public ProgressBar.BarColor GetProgressBarColor()
	{
		return CurrentState.GetProgressBarColor();
	}

	public bool BuildingIsDirty()
	{
		return mIsDirty;	
	}
	
	
	/// <summary>
	/// The location is computed lazily and cached. For obstacle and dealer functionalities it is
	/// asked for only once their Obstacle is set; until then it stays null and is retried on the
	/// next call. All other buildings use the route node closest to the offset centre, searched in
	/// the Bottom direction.
	/// </summary>
	public RouteEngine.Location GetLocation()
	{
		if (mLocation == null)
		{
			if(BuildingFunctionnality is ObstacleFunctionnality)
			{
				if((BuildingFunctionnality as ObstacleFunctionnality).Obstacle != null)
				{
					mLocation = GetAvailableLocation();
				}
			}
			else if (BuildingFunctionnality is DealerFunctionnality)
			{
				if((BuildingFunctionnality as DealerFunctionnality).Obstacle != null)
				{
					mLocation = GetAvailableLocation();
				}
			}
            else
            {
			    mLocation = RouteEngine.FindClosestNode(GetCenterPositionWithOffset2(), RouteEngine.Direction.Bottom);
            }
		}

		return mLocation;
	}
	
	public RouteEngine.Location GetAvailableLocation()
	{		
		return BuildingFunctionnality.GetAvailableLocation();
	}
	

	public bool IsAccessible()
	{
		return mIsAccessible;
	}
	
	/// <summary>
	/// Only an actual change registers the building as the last accessible one of its type and
	/// refreshes the menu. Every call refreshes the icon: an inaccessible building with icons shown
	/// gets the inaccessible icon and hidden bars and chip. Otherwise that icon is removed, and a
	/// bank not in a Destroy state shows its gold total. Progress bars and the joy amount are
	/// refreshed at the end.
	/// </summary>
	public void SetAccessible(bool isAccessible)
	{
		if (mIsAccessible != isAccessible)
		{
			if (isAccessible)
			{
				BuildingManager.Instance().SetLastBuildingByType(GetBuildingInfo().buildingTypeID, this);
			}
			mIsAccessible = isAccessible;
			UpdateMenuInfo();
		}
		
		if (!mIsAccessible && mShowIcon)
		{
			SetIcon("icon_inaccessible", "", Vector2.zero);
			if (mProgressBar != null)
			{
				mProgressBar.SetVisible(false);
			}
			if (mCollectProgressBar != null)
			{
				mCollectProgressBar.SetVisible(false);
			}			
			if (mProgressBarChip != null)
			{
				mProgressBarChip.hidden = true;
			}
			
		}
		else
		{
			if (mIconSprite != null && mIconSprite.Name == "icon_inaccessible")
			{
				RemoveIcon();
			}
			if(this.CurrentState.BuildingStateFamilyID != BuildingStateFamilyID.Destroy)
			{
				if (mBuildingInfo.buildingTypeID == BuildingTypeID.Bank)
				{
					BankingFunctionnality bank = null;
					if(BaseFunctionnality.GetThisFunctionnality<BankingFunctionnality>( BuildingFunctionnality, out bank))
					{
		 				SetIcon("icon_count_steak", bank.CurrentBankGoldTotal.ToString(), new Vector2(0,17));
						SetIconTextColor(new Color(255,255,255));
						SetIconTextScale(new Vector3(0.22f, 0.22f, 0.22f));
					}
				}
			}
		}
		
		CurrentState.SetProgressBarAndChip();

		ResourceManager.Instance().UpdateJoyAmount();
	}
	
	public void SetBuildingAnimation(string animation, bool loop)
	{
		mCurrentSprite.PlayAnim(animation, loop);
	}
	
	/// <summary>
	/// Returns (0, 0) when there is no current sprite.
	/// </summary>
	public Vector2 GetSize()
	{
		if (mCurrentSprite != null)
		{
			return new Vector2(mCurrentSprite.width, mCurrentSprite.height);
		}
		else
		{
			return new Vector2(0,0);
		}
	}

	/// <summary>
	/// True only while in TrainingState and training this exact character type.
	/// </summary>
	public bool IsTraining(CharacterType Type)
	{
		if (mCurrentState is TrainingState)
		{
			TrainingState TrainingStateVar = mCurrentState as TrainingState;
			if(TrainingStateVar.TrainingCharacter == Type)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The fraction is turned into seconds. For example, 0.5 with 600 seconds between collections
	/// passes 300 to the state.
	/// </summary>
	public void SetRentProgress(float progress)
	{
		mCurrentState.SetRentProgress(progress * mBuildingInfo.TimeBetweenCollectionInSeconds);
	}

	#region Serialization

	/// <summary>
	/// Only the unique ID is written. Deserialize looks the building up by that ID, so the building
	/// must already be registered with BuildingManager. int.Parse uses the invariant culture and
	/// throws on text that is not a number.
	/// </summary>
	public string Serialize()
	{
		return GetUniqueID().ToString();
	}

	public static object Deserialize(string s)
	{
		return BuildingManager.Instance().GetBuildingByID(int.Parse(s, System.Globalization.CultureInfo.InvariantCulture));
	}

	public string GetName()
	{
		return this.GetType().ToString();
	}
	/// <summary>
	/// Snapshots sprite positions, Z values and accessibility into serializable fields.
	/// RestoreSerializedValues writes them back, including the draw layer 1 that
	/// InstantiateConstructingSprite sets.
	/// </summary>
	public void PrepareSerialization() 
	{
		if (mCurrentSprite != null)
		{
			mSerializeCenterPos = mCurrentSprite.GetCenterPosition();
			mCurrentSpriteZ = mCurrentSprite.GetZ();
		}
		
		if (mConstructingSprite != null)
		{
		 	mSerializeConstructingSpriteCenterPos = mConstructingSprite.GetCenterPosition();
			mConstructingSpriteZ = mConstructingSprite.GetZ();
		}

        mSerializeAccessible = this.mIsAccessible;
	}
	 
	public void RestoreSerializedValues() 
	{
		if (mCurrentSprite != null)
		{
			mCurrentSprite.SetCenterPosition(mSerializeCenterPos) ;
			mCurrentSprite.SetZ(mCurrentSpriteZ);
		}
		
		if (mConstructingSprite != null)
		{
			mConstructingSprite.SetCenterPosition(mSerializeConstructingSpriteCenterPos);
			mConstructingSprite.SetZ(mConstructingSpriteZ);
			mConstructingSprite.SetDrawLayer(1);
		}
		
		this.mIsAccessible = mSerializeAccessible;
	}

	#endregion
}
