/*
 * Maps each building's type to the state it should enter in each state family (idle, destroy,
 * upgrade, construction, collect), and defines several idle states that buildings run. The static
 * GetStateEnumFor* helpers read the owner's BuildingInfo type ID, and sometimes its attached
 * functionality objects and a feature flag, then return a BuildingStateID. Each idle state class
 * sets its ID and family in its constructor. It reacts to character actions by filling a
 * StandardTransitionData and calling BuildingStateMachine.SwitchState, and it drives sprite
 * animations and timers through EnterState, UpdateState and animation-complete callbacks. States
 * that keep progress, such as the bear trap's harvest timer, append it to the base serialized
 * string after an '@' and read it back by position.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using UnityEngine;
using Dbg = System.Diagnostics.Debug;
using Random = UnityEngine.Random;
using CardSet = System.Collections.Generic.HashSet<UnityEngine.GameObject>;

//-----------------------------------------------------------------------
// Building
//-----------------------------------------------------------------------
public partial class Building : MonoBehaviour
{
    //-----------------------------------------------------------------------
    // BuildingStateMachine
    //-----------------------------------------------------------------------
    public partial class BuildingStateMachine 
    {
        /// <summary>
        /// Picks the idle state for a building, testing in a fixed order. The "extractor" name test
        /// comes first and overrides both switches. The first switch then handles treasure and
        /// object-building types. The large switch covers the rest and falls back to Idle_Default.
        /// Obstacle-like types also consult their attached functionality and BuildingInfo flags, so
        /// the result can change over a building's life without its type changing.
        /// </summary>
        private static BuildingStateID GetStateEnumForIdleFamily(Building Building)
        {
            BuildingTypeID TempBuildingTypeId = Building.GetBuildingInfo().buildingTypeID;
            
            // The test is on the enum member's name and is case-sensitive, so any type whose name
            // contains the lowercase text "extractor" becomes Idle_Eater before either switch is
            // consulted; renaming an enum member changes the result.
            if (TempBuildingTypeId.ToString().Contains("extractor"))
            {
                return BuildingStateID.Idle_Eater;
            }
            
            switch (TempBuildingTypeId)
            {
                case BuildingTypeID.Treasure:
                case BuildingTypeID.Treasure_Uncovered:                
                case BuildingTypeID.Treasure_Hidden:                    
                case BuildingTypeID.Treasure_Hidden_Uncovered:        
                case BuildingTypeID.Treasure_Water_Close:             
                case BuildingTypeID.Treasure_Water_Open:              
                    return BuildingStateID.Idle_Treasure;              
                case BuildingTypeID.Object_Building:
                case BuildingTypeID.Object_Building_Collected:
                    return BuildingStateID.Idle_ObjectBuilding;
            }
            
            // Every type not returned above is resolved here.
            switch ( TempBuildingTypeId )
            {
                case BuildingTypeID.House01_State1:
                case BuildingTypeID.House01_State2:
                case BuildingTypeID.House01_State3:
                case BuildingTypeID.House01_State4:
                case BuildingTypeID.House02_State1:
                case BuildingTypeID.House02_State2:
                case BuildingTypeID.House02_State3:
                case BuildingTypeID.House02_State4:
                case BuildingTypeID.House03_State1:
                case BuildingTypeID.House03_State2:
                case BuildingTypeID.House03_State3:
                case BuildingTypeID.House03_State4:
                case BuildingTypeID.House04_State1:
                case BuildingTypeID.House04_State2:
                case BuildingTypeID.House04_State3:
                case BuildingTypeID.House04_State4:
                    return BuildingStateID.Idle_House;
                    
                case BuildingTypeID.FoodEgg:                    
                case BuildingTypeID.StoneEgg:        
                case BuildingTypeID.FastEgg:        
                case BuildingTypeID.SlowEgg:        
                    // All four egg types share the start-up idle state regardless of which egg was
                    // built.
                    return BuildingStateID.Idle_Egg_StartUp;        
                
                case BuildingTypeID.Port:
                    return BuildingStateID.Idle_PortNotActivated;
                    
                case BuildingTypeID.Quarry:                    
                    return BuildingStateID.Idle_Quarry;                
                    
                case BuildingTypeID.BuildSite:
                case BuildingTypeID.Embelish_Site:
                    return BuildingStateID.Idle_BuildSite;
                
                case BuildingTypeID.Bank:
                    return BuildingStateID.Idle_Bank;
                
                case BuildingTypeID.Rock_Obstacle:
                case BuildingTypeID.Nomad_Obstacle:
                case BuildingTypeID.Bridge_Obstacle:
                case BuildingTypeID.Crocodile_Obstacle:
                {
                    // If the building has no ObstacleFunctionnality attached, the lookup fails and
                    // the Idle_Obstacle return after this block is used.
                    ObstacleFunctionnality tempObstacleFunc;
                    if (BaseFunctionnality.GetThisFunctionnality<ObstacleFunctionnality>(Building.BuildingFunctionnality, out tempObstacleFunc))
                    {
                        // Being destroyed is tested first, so a destroyed obstacle reports
                        // Idle_ObstacleRemoved even when it is a nomad or crocodile; for example,
                        // a Crocodile_Obstacle with mIsObstacleDestroyed true and IsCrocodile true
                        // still yields Idle_ObstacleRemoved.
                        if (tempObstacleFunc.mIsObstacleDestroyed)
                        {
                            return BuildingStateID.Idle_ObstacleRemoved;
                        }
                        else if (Building.GetBuildingInfo().IsNomad)
                        {
                            return BuildingStateID.Idle_NomadObstacle;
                        }
                        else if (Building.GetBuildingInfo().IsCrocodile)
                        {
                            return BuildingStateID.Idle_CrocodileObstacle;
                        }
                        else
                        {
                            // The nomad and crocodile variants come from BuildingInfo flags, not
                            // from the type ID, so Rock and Bridge obstacles, and any obstacle
                            // type whose IsNomad and IsCrocodile flags are both false, end here.
                            return BuildingStateID.Idle_Obstacle;
                        }
                    }
                     
                    return BuildingStateID.Idle_Obstacle;
                }
                
                case BuildingTypeID.Dealer_Obstacle:
                {
                    // Dealer and fire camp follow the same pattern with their own functionality
                    // type: destroyed first, otherwise their dedicated idle state, and
                    // Idle_Obstacle when the functionality is not attached.
                    DealerFunctionnality tempDealerFunc;
                    if (BaseFunctionnality.GetThisFunctionnality<DealerFunctionnality>(Building.BuildingFunctionnality, out tempDealerFunc))
                    {
                        if (tempDealerFunc.mIsObstacleDestroyed)
                        {
                            return BuildingStateID.Idle_ObstacleRemoved;
                        }
                        else if (Building.GetBuildingInfo().buildingTypeID == BuildingTypeID.Dealer_Obstacle)
                        {
                            return BuildingStateID.Idle_DealerObstacle;
                        }
                        else
                        {
                            return BuildingStateID.Idle_Obstacle;
                        }
                    }
                     
                    return BuildingStateID.Idle_Obstacle;
                }
                
                case BuildingTypeID.Fire_Camp:
                {
                    FireCampFunctionnality tempFireFunc;
                    if (BaseFunctionnality.GetThisFunctionnality<FireCampFunctionnality>(Building.BuildingFunctionnality, out tempFireFunc))
                    {
                        if (tempFireFunc.mIsObstacleDestroyed)
                        {
                            return BuildingStateID.Idle_ObstacleRemoved;
                        }
                        else if (Building.GetBuildingInfo().buildingTypeID == BuildingTypeID.Fire_Camp)
                        {
                            return BuildingStateID.Idle_FireCampObstacle;
                        }
                        else
                        {
                            return BuildingStateID.Idle_Obstacle;
                        }
                    }
                     
                    return BuildingStateID.Idle_Obstacle;
                }
                
                case BuildingTypeID.Bridge_Repaired:
                    return BuildingStateID.Idle_BridgeRepaired;
                
                case BuildingTypeID.Thief_Hideout_Urn:
                case BuildingTypeID.Thief_Hideout_Monolith:
                case BuildingTypeID.Thief_Hideout_Underwater:
                    return BuildingStateID.Idle_ThiefHideout;
                
                case BuildingTypeID.MainBuilding:
                    return BuildingStateID.Idle_MainBuilding;
                
                case BuildingTypeID.Embelish01:
                case BuildingTypeID.Embelish02:
                case BuildingTypeID.Embelish03:
                case BuildingTypeID.Embelish04:
                case BuildingTypeID.Embelish05:
                case BuildingTypeID.Embelish06:
                {
	                // The global feature flag is read on each call, so the same Embelish type maps
	                // to the civilization or the tree variant depending on the configuration at
	                // that moment.
	                if (ConfigSwitcher.FeatureFlags.EmbellishFlag == ConfigSwitcher.EmbellishFeatureFlag.Civilization)
	                {
	                	return BuildingStateID.Idle_EmbellishCivillization;
	                }
	                else
	                {
	                	return BuildingStateID.Idle_EmbellishTree;
	                }
                }

                case BuildingTypeID.Beartrap_Uncovered:
                case BuildingTypeID.Beartrap:
                    return BuildingStateID.Idle_Beartrap;
                
                case BuildingTypeID.Treasure:
                case BuildingTypeID.Treasure_Uncovered:                
                case BuildingTypeID.Treasure_Hidden:                    
                case BuildingTypeID.Treasure_Hidden_Uncovered:        
                case BuildingTypeID.Treasure_Water_Close:             
                case BuildingTypeID.Treasure_Water_Open:              
                    return BuildingStateID.Idle_Treasure;
                
                case BuildingTypeID.Market:
                    return BuildingStateID.Idle_Market;

                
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
                    // Every listed special building stage shares the eater idle state, the same
                    // one the "extractor" name test returns.
                    return BuildingStateID.Idle_Eater;
                default:
                    // Any type not listed in either switch gets the plain default idle state.
                    return BuildingStateID.Idle_Default;
            }
        }

        /// <summary>
        /// Picks the destroy-family state. Each obstacle type has its own destroy state,
        /// embellishments use the civilization variant only when the feature flag selects it, and
        /// every other type uses Destroy_Default.
        /// </summary>
        private static BuildingStateID GetStateEnumForDestroyState(Building Building)
        {
            BuildingTypeID TempBuildingTypeId = Building.GetBuildingInfo().buildingTypeID;
            switch (TempBuildingTypeId)
            {
                case BuildingTypeID.Crocodile_Obstacle:
                    return BuildingStateID.Destroy_Croco;
                
                case BuildingTypeID.Rock_Obstacle:
                    return BuildingStateID.Destroy_Obstacle;
                
                case BuildingTypeID.Nomad_Obstacle:
                    return BuildingStateID.Destroy_Nomad;

                case BuildingTypeID.Dealer_Obstacle:
                    return BuildingStateID.Destroy_Dealer;
                
                case BuildingTypeID.Fire_Camp:
                    return BuildingStateID.Destroy_FireCamp;
                
                case BuildingTypeID.Bridge_Obstacle:
                    return BuildingStateID.Destroy_Bridge;
                
                case BuildingTypeID.Embelish01:
                case BuildingTypeID.Embelish02:
                case BuildingTypeID.Embelish03:
                case BuildingTypeID.Embelish04:
                case BuildingTypeID.Embelish05:
                case BuildingTypeID.Embelish06:
                    if (ConfigSwitcher.FeatureFlags.EmbellishFlag == ConfigSwitcher.EmbellishFeatureFlag.Civilization)
                    {
                    	return BuildingStateID.Destroy_EmbellishCivillization;
                    }
                    else
                    {
                		// With the tree flavour of the embellish flag, embellishments have no
                		// destroy state of their own.
                		return BuildingStateID.Destroy_Default;
                    }

                default:
                    return BuildingStateID.Destroy_Default;
            }
        }

        /// <summary>
        /// Only the covered or closed variants (Beartrap, Treasure, Treasure_Hidden,
        /// Treasure_Water_Close) get dig upgrades. Their uncovered or open counterparts, such as
        /// Beartrap_Uncovered or Treasure_Water_Open, fall to Upgrade_Default, as do houses and
        /// every other type not listed.
        /// </summary>
        private static BuildingStateID GetStateEnumForUpgradeState(Building Building)
        {
            BuildingTypeID TempBuildingTypeId = Building.GetBuildingInfo().buildingTypeID;
            switch (TempBuildingTypeId)
            {
            case BuildingTypeID.Beartrap:
                return BuildingStateID.Upgrade_DigBeartrap;

            case BuildingTypeID.Treasure:
            case BuildingTypeID.Treasure_Hidden:
            case BuildingTypeID.Treasure_Water_Close:
                return BuildingStateID.Upgrade_DigTreasure;
                
            // Special Building (have only eater upgrades for now)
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
                return BuildingStateID.Upgrade_Eater;
            default:
                return BuildingStateID.Upgrade_Default;
            }
        }

        /// <summary>
        /// The switch has only a default branch, so every building type gets Construction_Default
        /// whatever its type ID.
        /// </summary>
        private static BuildingStateID GetStateEnumForConstructionState(Building Building)
        {
            BuildingTypeID TempBuildingTypeId = Building.GetBuildingInfo().buildingTypeID;
            switch (TempBuildingTypeId)
            {
                default:
                    return BuildingStateID.Construction_Default;
            }
        }

        /// <summary>
        /// Bank is the only type with its own collect state; all others use Collect_Default.
        /// </summary>
        private static BuildingStateID GetStateEnumForCollectingState(Building Building)
        {
            BuildingTypeID TempBuildingTypeId = Building.GetBuildingInfo().buildingTypeID;
            switch (TempBuildingTypeId)
            {
                case BuildingTypeID.Bank:
                    return BuildingStateID.Collect_Bank;
                
                default:
                    return BuildingStateID.Collect_Default;
            }
        }
    }

    //-----------------------------------------------------------------------
    // BankIdleState
    //-----------------------------------------------------------------------
    public class BankIdleState : BaseBuildingState
    {
        /// <summary>
        /// Idle_Bank is the ID GetStateEnumForIdleFamily returns for Bank buildings, and the Idle
        /// family groups this state with the other idle states.
        /// </summary>
        public BankIdleState(Building Owner) : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Idle_Bank;
            mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
        }
        
        /// <summary>
        /// The bank idle state adds no fields of its own, so the saved string is exactly the base
        /// state's, and RestoreValues only defers to the base.
        /// </summary>
        public override String Serialize()
        {
            StringBuilder Builder = new StringBuilder(256);
            Builder.Append(base.Serialize());
            
            return Builder.ToString();
        }
        
        protected override void RestoreValues(String s)
        {
            base.RestoreValues(s);
        }
        
        /// <summary>
        /// Only Burglary is handled, switching to the Burglary state with no transition data; any
        /// other building action is ignored without a warning while the bank is idle.
        /// </summary>
        public override void StartAction(BuildingAction BuildingAction)
        {
            switch (BuildingAction)
            {
                case BuildingAction.Burglary:
                    Building.BuildingStateMachine.SwitchState(BuildingStateID.Burglary, mOwner, null);
                    break;
            }
        }
        
        /// <summary>
        /// Both handled actions hand off to a waiting state and carry the action in
        /// StandardTransitionData for that state; any other character action is ignored silently.
        /// </summary>
        public override void SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
        {
            switch (Action)
            {
                case  Character.ActionType.CharacterAction.Collect_Smoker:
                {
                    StandardTransitionData transitionData = new StandardTransitionData();
                    transitionData.myPendingAction = Action;                    
                    Building.BuildingStateMachine.SwitchState(BuildingStateID.Wait_Priest, mOwner, transitionData);
                    break;
                }
                case  Character.ActionType.CharacterAction.Demolish:
                {
                    StandardTransitionData transitionData = new StandardTransitionData();
                    transitionData.myPendingAction = Action;
                    // Demolition also records BuildSite as the pending building type in the
                    // transition data, whereas the smoker collection sets no pending type.
                    transitionData.myPendingBuildingInfos = BuildingTypeID.BuildSite;
                    Building.BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, transitionData);
                    break;
                }
            }
        }
        
        public override void EnterState()
        {
            base.EnterState();

            BankingFunctionnality tempFunctionnality;
            // The returned bool is not tested, so this step expects a BankingFunctionnality to be
            // attached. The icon text is the gold total as a string (a total of 350 shows "350"),
            // set only on entry, so it shows the total at the moment the state was entered.
            BaseFunctionnality.GetThisFunctionnality<BankingFunctionnality>(mOwner.BuildingFunctionnality, out tempFunctionnality);
            mOwner.SetIconInfo("icon_count_steak", tempFunctionnality.CurrentBankGoldTotal.ToString(), new Vector2(0.0f, 17.0f), new Vector3(0.22f, 0.22f, 0.22f), new Color(255, 255, 255));           
        }
    }

    //-----------------------------------------------------------------------
    // BeartrapIdleState
    //-----------------------------------------------------------------------
    public class BeartrapIdleState : BaseBuildingState
    {
        /// <summary>
        /// Looked up on EnterState and cleared on ExitState; it is used only to read harvest
        /// availability and the delay before collection.
        /// </summary>
        private BeartrapFunctionnality mBeartrapFunctionnality = null;
        /// <summary>
        /// Measures how long the trap has been open. It is the only value this state adds to the
        /// save string, so its elapsed time is stored with the building.
        /// </summary>
        private Timer mHarvestTimer = new Timer();
        /// <summary>
        /// True while a harvest countdown is pending. UpdateState does nothing beyond its early
        /// checks when this is false, and it is set false once the closing animation starts so the
        /// close happens only once.
        /// </summary>
        private bool mHarvestAvailable = false;
        /// <summary>
        /// Records whether EnterState showed the opened animation; this decides whether UpdateState
        /// plays the closing animation or switches state directly.
        /// </summary>
        private bool mBeartrapOpened = false;
        /// <summary>
        /// Delay, taken from TimeBeforeCollect, after which the trap closes; it stays at its
        /// previous value when no harvest is available.
        /// </summary>
        private float mTimeToHarvest = 0.0f;
        
        public BeartrapIdleState(Building Owner) : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Idle_Beartrap;
            mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
        }

        /// <summary>
        /// The harvest timer is appended after an '@' so RestoreValues can find it by position.
        /// </summary>
        public override String Serialize()
        {
            StringBuilder Builder = new StringBuilder(256);
            Builder.Append(base.Serialize());
            Builder.Append('@');
            Builder.Append(mHarvestTimer.Serialize());

            return Builder.ToString();
        }

        protected override void RestoreValues(String s)
        {
            base.RestoreValues(s);
            // Index 2 assumes base.Serialize contributes exactly two '@'-separated fields; if the
            // base format changes, the timer field shifts and Deserialize reads the wrong text.
            String[] unparsedString = s.Split('@');
            mHarvestTimer.Deserialize(unparsedString[2]);
        }

        public override void EnterState()
        {
            base.EnterState();
            
            // The delay is read only when the trap is harvestable, so a depleted trap goes
            // straight to the uncovered-sprite branch below.
            if (BaseFunctionnality.GetThisFunctionnality<BeartrapFunctionnality>(mOwner.BuildingFunctionnality, out mBeartrapFunctionnality) == true)
            {
                mHarvestAvailable = mBeartrapFunctionnality.IsCurrentlyHarvestable();
                if (mHarvestAvailable == true)
                {
                    mTimeToHarvest = mBeartrapFunctionnality.TimeBeforeCollect;
                }
            }
            
            // Three outcomes, tested in order. Not harvestable (outside the level editor): the
            // building becomes Beartrap_Uncovered, its sprite is rebuilt, and the depleted
            // animation and sound play. Harvestable with time remaining: the trap stays open.
            // Otherwise: it moves at once to Wait_BeartrapHarvestAvailable. Example: a delay of 30
            // with a restored timer of 12 opens the trap; a timer of 31 or a delay of 0 switches
            // state.
            if (mHarvestAvailable == false && !ConfigSwitcher.IsLevelEditor)
            {                       
                BuildingInfo TempNewBuilding = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.Beartrap_Uncovered);
                mOwner.ChangeBuildingInfos(TempNewBuilding);
                // The sprite is rebuilt from the new uncovered info before the animation plays, so
                // the depleted animation runs on the sprite that matches the new type.
                mOwner.InstanciateCurrentSprite(mOwner.mBuildingInfo);
                mOwner.mCurrentSprite.PlayAnimRandom("dead_bottom");
                AudioManager.PlayOneShotSFX("039_treasure_depleted");
            }
            else if (mTimeToHarvest > 0 && mHarvestTimer.getTime() <= mTimeToHarvest)
            {
                mBeartrapOpened = true;
                mOwner.mCurrentSprite.PlayAnimRandom("idleopened_bottom");
            }
            else
            {
                mBeartrapOpened = false;
                // Reached when the trap is harvestable but its delay is zero or the restored timer
                // is already past it, so the open phase is skipped.
                Building.BuildingStateMachine.SwitchState(BuildingStateID.Wait_BeartrapHarvestAvailable, mOwner, null);
            }
        }

        public override void UpdateState()
        {
            // While the building is inaccessible or the level has not started, there is no timer
            // update and no close check.
            if (!mOwner.IsAccessible() || !ResourceManager.Instance().IsLevelStarted())
            {
                return ;
            }
            
            if ( mHarvestAvailable )
            {
                // The timer is started here rather than in EnterState, so counting begins only
                // once the building is accessible and the level has started.
                if (!mHarvestTimer.IsTimerRunning())
                {
                    mHarvestTimer.startTime();
                }
                
                mHarvestTimer.Update();
                // With a delay of 30, the trap closes on the first update where the timer reads 30
                // or more.
                if (mHarvestTimer.getTime() >= mTimeToHarvest)
                {
                    if (mBeartrapOpened)
                    {                                                                            
                        // Clearing mBeartrapOpened and mHarvestAvailable stops later frames from
                        // replaying the close while the animation runs; the state switch happens
                        // in BeartrapClosed when the animation completes.
                        mBeartrapOpened = false;                        
                        mOwner.mCurrentSprite.PlayAnim("closing_bottom", false);
                        mOwner.mCurrentSprite.SetAnimCompleteDelegate(BeartrapClosed);
                        mHarvestAvailable = false;
                        AudioManager.PlayOneShotSFX("038_treasure_close");
                    }
                    else
                    {
                        // Only a trap that was never opened gets here: it has no closing animation
                        // to wait for.
                        mOwner.mCurrentSprite.SetAnimCompleteDelegate(null);
                        Building.BuildingStateMachine.SwitchState(BuildingStateID.Wait_BeartrapHarvestAvailable, mOwner, null);
                    }
                }
            }
        }

        public override void ExitState()
        {
            base.ExitState();
            // Only the functionality reference is dropped; EnterState looks it up again on the
            // next entry.
            mBeartrapFunctionnality = null;
        }
        
        /// <summary>
        /// Animation-complete callback registered while the trap closes. It unregisters itself
        /// before switching so it does not fire again for the next state's animations.
        /// </summary>
        public void BeartrapClosed()
        {
            mOwner.mCurrentSprite.SetAnimCompleteDelegate(null);
            Building.BuildingStateMachine.SwitchState(BuildingStateID.Wait_BeartrapHarvestAvailable, mOwner, null);
        }
    }

    //-----------------------------------------------------------------------
    // BridgeRepaired
    //-----------------------------------------------------------------------        
    public class BridgeRepairedIdleState : ObstacleRemovedIdleState
    {
        /// <summary>
        /// Separate front piece of the bridge, drawn in front of the main sprite; it is created in
        /// EnterState and released by CleanSprites.
        /// </summary>
        private Sprite mBridgeFrontPartSprite;
        
        public BridgeRepairedIdleState(Building Owner) : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Idle_BridgeRepaired;
            mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
        }
        
        /// <summary>
        /// Appends an empty field after an '@' to the base string; RestoreValues reads nothing back
        /// beyond the base values.
        /// </summary>
        public override String Serialize()
        {
            StringBuilder Builder = new StringBuilder(256);
            Builder.Append(base.Serialize());
            Builder.Append('@');
            return Builder.ToString();
        }
        
        protected override void RestoreValues(String s)
        {
            base.RestoreValues(s);
        }
        
        /// <summary>
        /// Removes the front piece once and clears the reference, so a second call does nothing.
        /// </summary>
        public override void CleanSprites()
        {
            if (mBridgeFrontPartSprite != null)
            {
                RemoveSprite(mBridgeFrontPartSprite);
                mBridgeFrontPartSprite = null;
            }
        }
        
        public override void EnterState()
        {
            // EnterStateBaseFunction is called instead of base.EnterState, so
            // ObstacleRemovedIdleState's own entry logic does not run for a repaired bridge; the
            // obstacle is destroyed through its functionality just below.
            EnterStateBaseFunction();

            ObstacleFunctionnality tempObstacleFunc;
            if (BaseFunctionnality.GetThisFunctionnality<ObstacleFunctionnality>(mOwner.BuildingFunctionnality, out tempObstacleFunc) == true)
            {
                tempObstacleFunc.DestroyObstacle(true, false);
            }

            mBridgeFrontPartSprite = SpriteSet.InstanciateSprite("bridge_front_state1", false);
            mBridgeFrontPartSprite.SetDrawLayer(2);
            // The offset puts the front piece at the main sprite's height minus its own height;
            // for example, a main sprite 200 high and a front piece 80 high give an offset of (0,
            // 120).
            mOwner.SetSpritePosition(ref mBridgeFrontPartSprite, new Vector2(0, mOwner.mCurrentSprite.height - mBridgeFrontPartSprite.height));
            
            // The repaired bridge stops taking input, and a bridge that is selected at the moment
            // of entry is deselected so no selection remains on it.
            mOwner.mHandleInput = false;
            if (mOwner.mSelected == true)
            {
                mOwner.UnSelect();
            }
        }
        
        public override void UpdateState()
        {
            // Z is recomputed every frame from the building's fixed y: the main sprite gets -y
            // minus BRIDGE_BACK_OFFSET and the front piece a further BRIDGE_FRONT_OFFSET lower.
            // With y 100 and offsets of 5 and 10, for example, that gives -105 and -115. The front
            // piece must exist for as long as updates run.
            mOwner.mCurrentSprite.SetZ(-mOwner.mBuildingFixPosition.y - ObstacleFunctionnality.BRIDGE_BACK_OFFSET);
            mBridgeFrontPartSprite.SetZ(mOwner.mCurrentSprite.GetZ() - ObstacleFunctionnality.BRIDGE_FRONT_OFFSET);
        }
    }

    //-----------------------------------------------------------------------
    // BuildingSiteIdleState
    //-----------------------------------------------------------------------
    public class BuildingSiteIdleState : BaseBuildingState
    {
        /// <summary>
        /// Returned by GetPendingBuildingInfo and reset to null when the state exits.
        /// </summary>
        private BuildingInfo mUnderConstructionBuildingInfo;

        public BuildingSiteIdleState(Building Owner) : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Idle_BuildSite;
            mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
        }

        public override String Serialize()
        {
            StringBuilder Builder = new StringBuilder(256);
            Builder.Append(base.Serialize());

            return Builder.ToString();
        }

        protected override void RestoreValues(String s)
        {
            base.RestoreValues(s);
        }

        public override BuildingInfo GetPendingBuildingInfo()
        {
            return mUnderConstructionBuildingInfo;
        }

        /// <summary>
        /// Each build action becomes a Wait_Worker transition that carries both the action and the
        /// building type to build.
        /// </summary>
        public override void SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
        {
            switch (Action)
            {
                case Character.ActionType.CharacterAction.Build_Home_1:
                case Character.ActionType.CharacterAction.Build_Home_2:
                case Character.ActionType.CharacterAction.Build_Home_3:
                case Character.ActionType.CharacterAction.Build_MainBuilding:
                case Character.ActionType.CharacterAction.Build_Quarry:
                case Character.ActionType.CharacterAction.Build_Market:
                case Character.ActionType.CharacterAction.Build_Pyramid:
                case Character.ActionType.CharacterAction.Build_Bank:
                case Character.ActionType.CharacterAction.Build_Embellish01:
                case Character.ActionType.CharacterAction.Build_Embellish02:
                case Character.ActionType.CharacterAction.Build_Embellish03:
                case Character.ActionType.CharacterAction.Build_Embellish04:
                case Character.ActionType.CharacterAction.Build_Embellish05:
                case Character.ActionType.CharacterAction.Build_Embellish06:
                case Character.ActionType.CharacterAction.Build_Food_Egg:
                case Character.ActionType.CharacterAction.Build_Stone_Egg:
                case Character.ActionType.CharacterAction.Build_Fast_Egg:
                case Character.ActionType.CharacterAction.Build_Slow_Egg:
                case Character.ActionType.CharacterAction.Build_Home_4:
                    {
                        StandardTransitionData TransitionData = new StandardTransitionData();
                        TransitionData.myPendingAction = Action;
                        // The cast reuses the action's numeric value as a BuildingTypeID, so each
                        // listed Build_ action must share its underlying value with the matching
                        // BuildingTypeID member; reordering either enum changes which building is
                        // built.
                        TransitionData.myPendingBuildingInfos = (BuildingTypeID)Action;
                        Building.BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, TransitionData);
                        break;
                    }
                default:
                    // Unlisted actions only log a warning and leave the site in this state.
                    UnityEngine.Debug.LogWarning("BuildingSiteIdleState: this action [" + Action.ToString() + "] is not reconized!");
                    break;
            }
        }               
        
        public override void ExitState()
        {
            base.ExitState();
            mUnderConstructionBuildingInfo = null;
        }
    }

    //-----------------------------------------------------------------------
    // CrocrodileObstacleIdleState
    //-----------------------------------------------------------------------
    public class CrocrodileObstacleIdleState : ObstacleIdleState
    {
        public CrocrodileObstacleIdleState(Building Owner) : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Idle_CrocodileObstacle;
            mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
        }
        
        /// <summary>
        /// Bounds, in timer units, for the random wait between alternate idle animations.
        /// </summary>
        private const float ALTERNATE_IDLE_MIN_WAITING_DURATION = 5.0f;
        private const float ALTERNATE_IDLE_MAX_WAITING_DURATION = 35.0f;
        
        /// <summary>
        /// Random wait before the next alternate idle animation; a new value is drawn each time one
        /// plays.
        /// </summary>
        private float mAlternateAnimWaitingTime;
        private Timer mAltenateAnimTimer = new Timer();

        /// <summary>
        /// Only Remove_Crocodile is accepted. It sends the building to Wait_Worker with the
        /// building's own current type as the pending type; other actions only log a warning.
        /// </summary>
        public override void SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
        {
            switch (Action)
            {
                case Character.ActionType.CharacterAction.Remove_Crocodile:
                    {
                        StandardTransitionData TransitionData = new StandardTransitionData();
                        TransitionData.myPendingAction = Action;
                        TransitionData.myPendingBuildingInfos = mOwner.GetBuildingInfo().buildingTypeID;
                        Building.BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, TransitionData);
                        break;
                    }
                
                default:
                    UnityEngine.Debug.LogWarning("ObstacleIdleState doesn't support this action : " + Action.ToString());
                    break;                
            }
        }
        
        public override void BuildingActionWhenSelected()
        {
            // Clicking while the click animation is already playing does nothing, so repeated
            // clicks neither restart the animation nor stack the select sound.
            if ( mOwner.mCurrentSprite.CurrentAnimPlayed == "idle_click_bottom" )
            {
                return;
            }
            
            mOwner.mCurrentSprite.PlayAnim("idle_click_bottom", false);
            mOwner.mCurrentSprite.SetAnimCompleteDelegate(CrocoAnimComplete);
            AudioManager.PlayOneShotSFX("085_croc_select");
        }
        
        public override void EnterState()
        {
            // EnterStateBaseFunction is used rather than base.EnterState, so ObstacleIdleState's
            // entry body is skipped and this state sets up its own animation and timer.
            EnterStateBaseFunction();
            
            mOwner.mCurrentSprite.PlayAnimRandom("idle_bottom");            
            ResetWaitingDuration();
            mAltenateAnimTimer.startTime();
        }
        
        public override void UpdateState()
        {
            // A character within 1000 units of a point one sprite width to the right of the
            // sprite's position triggers the clap. The "clap_bottom" check keeps the clap from
            // restarting every frame while it plays, but once CrocoAnimComplete returns to idle, a
            // character that stays near causes another clap.
            if (CharacterManager.Instance().IsPositionNearAnyCharacter(mOwner.mCurrentSprite.GetPosition()  + new Vector2(mOwner.mCurrentSprite.width, 0), 1000.0f) &&
                mOwner.mCurrentSprite.CurrentAnimPlayed != "clap_bottom")
            {                
                AudioManager.PlayOneShotSFX("086_croc_clap");
                
                // Animations can have different reference points, so the offset is captured before
                // PlayAnim and the center is shifted by the difference afterwards; an offset going
                // from (10, 0) to (14, 0) moves the center by (4, 0).
                UnityEngine.Vector2 tempRefPointOffset = mOwner.mCurrentSprite.ReferencePointOffset;
                mOwner.mCurrentSprite.PlayAnim("clap_bottom", false);
                mOwner.mCurrentSprite.SetCenterPosition(mOwner.mCurrentSprite.GetCenterPosition() + (mOwner.mCurrentSprite.ReferencePointOffset - tempRefPointOffset));
                mOwner.mCurrentSprite.SetAnimCompleteDelegate(CrocoAnimComplete);            
            }
            else
            {
                // The alternate-idle timer advances only on frames with no character nearby.
                mAltenateAnimTimer.Update();
                if (mAltenateAnimTimer.getTime() >= mAlternateAnimWaitingTime)
                {
                    // A new wait is drawn and the timer reset before the animation starts, so the
                    // next alternate idle is scheduled from this moment.
                    ResetWaitingDuration();
                    UnityEngine.Vector2 tempRefPointOffset = mOwner.mCurrentSprite.ReferencePointOffset;
                    mOwner.mCurrentSprite.PlayAnim("idle_alt1_bottom", false);
                    mOwner.mCurrentSprite.SetCenterPosition(mOwner.mCurrentSprite.GetCenterPosition() + (mOwner.mCurrentSprite.ReferencePointOffset - tempRefPointOffset));
                    mOwner.mCurrentSprite.SetAnimCompleteDelegate(CrocoAnimComplete);
                }
            }
        }
        
        /// <summary>
        /// Shared completion callback for the click, clap and alternate animations. It returns to a
        /// random idle loop with the same reference-point correction, then unregisters itself.
        /// </summary>
        public void CrocoAnimComplete()
        {
            UnityEngine.Vector2 tempRefPointOffset = mOwner.mCurrentSprite.ReferencePointOffset;
            mOwner.mCurrentSprite.PlayAnimRandom("idle_bottom");
            mOwner.mCurrentSprite.SetCenterPosition(mOwner.mCurrentSprite.GetCenterPosition() + (mOwner.mCurrentSprite.ReferencePointOffset - tempRefPointOffset));
            mOwner.mCurrentSprite.SetAnimCompleteDelegate(null);
        }

        private void ResetWaitingDuration()
        {
            // Random.Range with float arguments returns a value between the bounds, both included,
            // so the wait here lies anywhere from 5.0 to 35.0.
            mAlternateAnimWaitingTime = UnityEngine.Random.Range(ALTERNATE_IDLE_MIN_WAITING_DURATION, ALTERNATE_IDLE_MAX_WAITING_DURATION);
            mAltenateAnimTimer.resetTime();
        }
    }

    //-----------------------------------------------------------------------
    // DealerObstacleIdleState
    //-----------------------------------------------------------------------
    public class DealerObstacleIdleState : ObstacleIdleState
    {
        /// <summary>
        /// Bounds, in timer units, for the dealer's random alternate-idle wait: anywhere from 15.0
        /// to 60.0.
        /// </summary>
        private const float ALTERNATE_IDLE_MIN_WAITING_DURATION = 15.0f;
        private const float ALTERNATE_IDLE_MAX_WAITING_DURATION = 60.0f;

        private float mAlternateAnimWaitingTime;
        private Timer mAltenateAnimTimer = new Timer();

        public DealerObstacleIdleState(Building Owner) : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Idle_DealerObstacle;
            mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
        }

        public override void SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
        {
            switch (Action)
            {
                // Both trade actions go to Wait_Priest carrying only the action; unlike the
                // crocodile removal, no pending building type is set.
                case Character.ActionType.CharacterAction.Trade_Dealer_Gold:
                    {    
                        StandardTransitionData TransitionData = new StandardTransitionData();
                        TransitionData.myPendingAction = Action;
                        Building.BuildingStateMachine.SwitchState(BuildingStateID.Wait_Priest, mOwner, TransitionData);
                        break;
                    }

                case Character.ActionType.CharacterAction.Trade_Dealer_Stone:
                    {    
                        StandardTransitionData TransitionData = new StandardTransitionData();
                        TransitionData.myPendingAction = Action;
                        Building.BuildingStateMachine.SwitchState(BuildingStateID.Wait_Priest, mOwner, TransitionData);
                        break;
                    }
                
                default:
                    UnityEngine.Debug.LogWarning("DealerObstacleIdleState doesn't support this action : " + Action.ToString());
                    break;
            }
        }
        
        /// <summary>
        /// Selecting the dealer only plays a sound; the animation is left as it is.
        /// </summary>
        public override void BuildingActionWhenSelected()
        {
            AudioManager.PlayOneShotSFX("021_nomad_select");
        }
        
        public override void EnterState()
        {
            EnterStateBaseFunction();

            mOwner.mCurrentSprite.PlayAnimRandom("idle_bottom");
            mAltenateAnimTimer.startTime();
            // The timer is started and then reset together with a newly drawn wait between 15 and
            // 60.
            ResetWaitingDuration();
        }

        public override void UpdateState()
        {         
        }
        
        private void ResetWaitingDuration()
        {
            mAlternateAnimWaitingTime = UnityEngine.Random.Range(ALTERNATE_IDLE_MIN_WAITING_DURATION, ALTERNATE_IDLE_MAX_WAITING_DURATION);
            mAltenateAnimTimer.resetTime();
        }
        
        /// <summary>
        /// Returns to a random idle loop and unregisters itself as the completion callback.
        /// </summary>
        public void NomadAnimComplete()
        {
            mOwner.mCurrentSprite.PlayAnimRandom("idle_bottom");
            mOwner.mCurrentSprite.SetAnimCompleteDelegate(null);
        }
    }

    //-----------------------------------------------------------------------
	// DefaultIdleState
	//-----------------------------------------------------------------------        	
	public class DefaultIdleState : BaseBuildingState
	{    
	    /// <summary>
	    /// Fallback idle state for building types that GetStateEnumForIdleFamily does not list; it
	    /// sets only its ID and family and takes every other behaviour from BaseBuildingState.
	    /// </summary>
	    public DefaultIdleState(Building Owner) : base(Owner)
	    {
			mBuildingStateID = BuildingStateID.Idle_Default;
	        mBuildingStateFamilyID = BuildingStateFamilyID.Idle;
	    }       
	}
}
