/*
 * Per-state display and persistence logic for a building's state machine. BaseBuildingState maps
 * its mBuildingStateID, the pending action in mTransitionData and, for training states, the global
 * spruce type, to a small progress-bar chip and a large action icon. It also serializes a state as
 * '@'-separated fields and rebuilds it through BuildingStateMachine.CreateState. EnterState and
 * ExitState run shared bookkeeping that subclasses keep by calling the base versions first.
 * DigStone runs a timer, takes its duration from the quarry's per-level and per-spruce-type
 * settings when it enters, and switches the owner to the Idle family once the timer reaches that
 * duration.
 */
using UnityEngine;
using System.Text;
using System.Linq;

//Class Building.
//Class for handling buildings in the City. Contains all info about building status, class, behaviors..
public partial class Building : MonoBehaviour
{
	public partial class BaseBuildingState
	{
		/// <summary>
		/// Refreshes the owner's progress bars and the mini chip icon from the current state id,
		/// and for some states from the pending action or the state subclass. Most active states
		/// pass false as the first SetProgressBars flag and the owner's accessibility as the
		/// second. Idle or loading states such as Idle_House and the egg wait states swap the two.
		/// Hidden cases pass false for every flag. EnterStateBaseFunction calls this, so each state
		/// entry updates the chip.
		/// </summary>
		public void SetProgressBarAndChip ()
		{
			// Some branches match neither the pending action nor the spruce type and then set
			// nothing or only the bars. In that case the chip set by the previous state stays
			// visible.
			switch (mBuildingStateID) {

			case BuildingStateID.Upgrade_Eater :
				// Accessibility is read afresh for each call, so the bar and the chip always get
				// the same visibility value.
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_construction", mOwner.IsAccessible ());
			break;

			case BuildingStateID.Burglary :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_steak_stolen", mOwner.IsAccessible ());
			break;

			case BuildingStateID.SpruceUp :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				// The id alone does not prove the concrete type. A SpruceUp id on a state that is
				// not a SpruceUpState falls back to the create_man chip.
				if (this is SpruceUpState) {
					SpruceUpState statetmp = this as SpruceUpState;
					// Only SpruceType_FirstSet gets the mammoth chip; every other value, including
					// None, gets the trice/ostrich chip.
					if (statetmp.SprucingUpCharacter == SpruceType.SpruceType_FirstSet) {
						mOwner.SetProgressBarChip ("icon_mini_upgrade_mamoth", mOwner.IsAccessible ());
					} else {
						mOwner.SetProgressBarChip ("icon_mini_upgrade_trice_ostrish", mOwner.IsAccessible ());
					}
				} else {
						mOwner.SetProgressBarChip ("icon_mini_create_man", mOwner.IsAccessible ());
				}
			break;

			case BuildingStateID.Training :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				// The chip depends on what is being trained and on the spruce type read from
				// CharacterManager at call time, not on anything stored in the state.
				if (this is TrainingState) {
					TrainingState statetmp = this as TrainingState;
					if (statetmp.TrainingCharacter == CharacterType.CharacterType_Priest) {
						// With the SpruceUpPriest flag off, a priest always gets the woman chip
						// whatever the spruce type. With it on, a spruce value other than the
						// three tested ones leaves the chip unchanged.
						if (ConfigSwitcher.FeatureFlags.SpruceUpPriest) {
							if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_None) {
								mOwner.SetProgressBarChip ("icon_mini_create_woman", mOwner.IsAccessible ());
							} else if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_FirstSet) {
								mOwner.SetProgressBarChip ("icon_mini_create_white_mamoth", mOwner.IsAccessible ());
							} else if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_SecondSet) {
								mOwner.SetProgressBarChip ("icon_mini_create_ostrish", mOwner.IsAccessible ());
							}
						} else {
							mOwner.SetProgressBarChip ("icon_mini_create_woman", mOwner.IsAccessible ());
						}
					} else {
						// For any non-priest character, None, FirstSet and SecondSet map to man,
						// brown mammoth and trice. Any other spruce value sets the bars but no
						// chip.
						if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_None) {
							mOwner.SetProgressBarChip ("icon_mini_create_man", mOwner.IsAccessible ());
						} else if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_FirstSet) {
							mOwner.SetProgressBarChip ("icon_mini_create_brown_mamoth", mOwner.IsAccessible ());
						} else if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_SecondSet) {
							mOwner.SetProgressBarChip ("icon_mini_create_trice", mOwner.IsAccessible ());
						}
					}
				} else {
					mOwner.SetProgressBarChip ("icon_mini_create_man", mOwner.IsAccessible ());
				}	
			break;
				
			case BuildingStateID.Destroy_Default :
			case BuildingStateID.Destroy_EmbellishCivillization :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_house_broken", mOwner.IsAccessible ());
			break;

			case BuildingStateID.Destroy_Obstacle :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_comet_broken", mOwner.IsAccessible ());
			break;	

			case BuildingStateID.Destroy_Croco :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_crocodile_splashed", mOwner.IsAccessible ());
			break;

			case BuildingStateID.Destroy_Nomad :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_carnivorous_plant_eating", mOwner.IsAccessible ());
			break;
				
			case BuildingStateID.Destroy_Dealer :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_dealer", mOwner.IsAccessible ());
			break;

			case BuildingStateID.Trading_Market:
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_deal", mOwner.IsAccessible ());
			break;

			case BuildingStateID.Destroy_Bridge:
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_construction", mOwner.IsAccessible ());
			break;

			case BuildingStateID.Construction_Default :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				// The pending action is only known when the transition data is a
				// StandardTransitionData. The four Build_*_Egg actions show the egg chip, and
				// anything else shows the construction chip.
				if (mTransitionData is StandardTransitionData) {
					StandardTransitionData statetmp = mTransitionData as StandardTransitionData;
					if (statetmp.myPendingAction == Character.ActionType.CharacterAction.Build_Fast_Egg || statetmp.myPendingAction == Character.ActionType.CharacterAction.Build_Food_Egg || statetmp.myPendingAction == Character.ActionType.CharacterAction.Build_Stone_Egg || statetmp.myPendingAction == Character.ActionType.CharacterAction.Build_Slow_Egg)
						mOwner.SetProgressBarChip ("icon_mini_load_egg", mOwner.IsAccessible ());
					else
						mOwner.SetProgressBarChip ("icon_mini_construction", mOwner.IsAccessible ());
				} else {
					mOwner.SetProgressBarChip ("icon_mini_construction", mOwner.IsAccessible ());
				}
			break;

			case BuildingStateID.HarvestEgg :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_egg_ready", mOwner.IsAccessible ());
			break;

			case BuildingStateID.Idle_Egg_StartUp :
			case BuildingStateID.Wait_Egg_Growth :
			case BuildingStateID.Wait_Egg_Mature :
				// The egg waiting states pass accessibility as the first SetProgressBars flag
				// instead of the second, unlike the active states above.
				mOwner.SetProgressBars (mOwner.IsAccessible (), false);
				mOwner.SetProgressBarChip ("icon_mini_load_egg", mOwner.IsAccessible ());
			break;


			case BuildingStateID.Idle_EmbellishTree :
			case BuildingStateID.Wait_EmbellishTreeGrowth :
			case BuildingStateID.Wait_EmbellishTreeMature :
			case BuildingStateID.Wait_EmbellishTreeBlossom :
				// Tree embellish waits hide both bars and the chip no matter whether the owner is
				// accessible.
				mOwner.SetProgressBars (false, false);
				mOwner.SetProgressBarChip ("icon_mini_construction", false);
			break;

			case BuildingStateID.Wait_Egg_Rotten :
				mOwner.SetProgressBars (false, false);
				mOwner.SetProgressBarChip ("icon_mini_load_egg", false);
			break;

			case BuildingStateID.Collect_Default :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_steack_rent_ready", mOwner.IsAccessible ());
			break;

			case BuildingStateID.Collect_Bank :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_steak_smoker", mOwner.IsAccessible ());
			break;

			case BuildingStateID.Idle_House :
				mOwner.SetProgressBars (mOwner.IsAccessible (), false);
				mOwner.SetProgressBarChip ("icon_mini_steack_loading", mOwner.IsAccessible ());
			break;

			case BuildingStateID.Wait_Rent :
				mOwner.SetProgressBars (false, false);
				mOwner.SetProgressBarChip ("icon_mini_steack_rent_ready", false);
			break;

			case BuildingStateID.Upgrade_Default :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_upgrade", mOwner.IsAccessible ());
			break;

			case BuildingStateID.Upgrade_DigBeartrap :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_load_bear_trap", mOwner.IsAccessible ());
			break;

			case BuildingStateID.Upgrade_DigTreasure :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_load_bear_trap", mOwner.IsAccessible ());
			break;

			case BuildingStateID.Upgrade_CollectObject_building : 
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_object_building", mOwner.IsAccessible ());
			break;

			case BuildingStateID.DoAction_CivillizationEmbellish :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_construction", mOwner.IsAccessible ());
			break;
			case BuildingStateID.DoAction_TreeEmbellish :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_construction", mOwner.IsAccessible ());
			break;

			case BuildingStateID.Trading_Port :
			case BuildingStateID.Activate_Port :
				mOwner.SetProgressBars (false, mOwner.IsAccessible ());
				mOwner.SetProgressBarChip ("icon_mini_harbour_activation", mOwner.IsAccessible ());
			break;

			case BuildingStateID.DigStone :
				// With non-standard transition data this case changes neither bars nor chip. A
				// pending action other than the three worker trade levels sets the bars but leaves
				// the chip.
				if (mTransitionData is StandardTransitionData) {
					StandardTransitionData statetmp = mTransitionData as StandardTransitionData;
					mOwner.SetProgressBars (false, mOwner.IsAccessible ());
					switch (statetmp.myPendingAction) {
					case Character.ActionType.CharacterAction.WorkerTrade_Level1 :
						mOwner.SetProgressBarChip ("icon_mini_quarry01", mOwner.IsAccessible ());
						break;
					case Character.ActionType.CharacterAction.WorkerTrade_Level2 :
						mOwner.SetProgressBarChip ("icon_mini_quarry02", mOwner.IsAccessible ());
						break;
					case Character.ActionType.CharacterAction.WorkerTrade_Level3 :
						mOwner.SetProgressBarChip ("icon_mini_quarry03", mOwner.IsAccessible ());
						break;
					}
				}
			break;
				
			case BuildingStateID.Wait_Priest :
			case BuildingStateID.Wait_HousePriest :
				// Wait_Priest and Wait_HousePriest share one mapping keyed on the pending action.
				// An action with no case here leaves both bars and chip untouched.
				if (mTransitionData is StandardTransitionData) {
					StandardTransitionData statetmp = mTransitionData as StandardTransitionData;
					switch (statetmp.myPendingAction) {
					case Character.ActionType.CharacterAction.Harvest_Egg :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_load_egg", mOwner.IsAccessible ());
						break;
					case Character.ActionType.CharacterAction.Collect :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_steack_rent_ready", mOwner.IsAccessible ());
						break;
					
					case Character.ActionType.CharacterAction.PriestTrade_Level1 :
					case Character.ActionType.CharacterAction.PriestTrade_Level2 :
					case Character.ActionType.CharacterAction.PriestTrade_Level3 :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_deal", mOwner.IsAccessible ());
						break;

					case Character.ActionType.CharacterAction.Trade_Dealer_Gold :
					case Character.ActionType.CharacterAction.Trade_Dealer_Stone :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_dealer", mOwner.IsAccessible ());
					break;

					case Character.ActionType.CharacterAction.Pay_Nomad :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_carnivorous_plant_eating", mOwner.IsAccessible ());
					break;

					case Character.ActionType.CharacterAction.Collect_Smoker:
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_steak_smoker", mOwner.IsAccessible ());
					break;

					case Character.ActionType.CharacterAction.Activate_Port :
					case Character.ActionType.CharacterAction.Exchange_Port :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_harbour_activation", mOwner.IsAccessible ());
					break;
					}
				}
			break;
				
			case BuildingStateID.Wait_Worker :
				// Unlike the priest waits, this case has a default. Every pending action,
				// including DoActionOnEmbellish, gets a visible construction chip when the data is
				// standard. Non-standard data hides everything.
				if (mTransitionData is StandardTransitionData) {
					StandardTransitionData statetmp = mTransitionData as StandardTransitionData;
					switch (statetmp.myPendingAction) {
					case Character.ActionType.CharacterAction.Upgrade :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_upgrade", mOwner.IsAccessible ());
						break;
					case Character.ActionType.CharacterAction.Dig_Beartrap :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_load_bear_trap", mOwner.IsAccessible ());
						break;
					case Character.ActionType.CharacterAction.Dig_Treasure :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_load_bear_trap", mOwner.IsAccessible ());
						break;
					case Character.ActionType.CharacterAction.Collect_Object_building :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_object_building", mOwner.IsAccessible ());
						break;
					case Character.ActionType.CharacterAction.Demolish :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_house_broken", mOwner.IsAccessible ());
					break;
					case Character.ActionType.CharacterAction.Demolish_Rock:
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_comet_broken", mOwner.IsAccessible ());
					break;
					case Character.ActionType.CharacterAction.Remove_Crocodile:
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_crocodile_splashed", mOwner.IsAccessible ());
					break;

					case Character.ActionType.CharacterAction.WorkerTrade_Level1 :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_quarry01", mOwner.IsAccessible ());
						break;
					case Character.ActionType.CharacterAction.WorkerTrade_Level2 :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_quarry02", mOwner.IsAccessible ());
						break;
					case Character.ActionType.CharacterAction.WorkerTrade_Level3 :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_quarry03", mOwner.IsAccessible ());
						break;

					case Character.ActionType.CharacterAction.Build_Food_Egg :
					case Character.ActionType.CharacterAction.Build_Stone_Egg :
					case Character.ActionType.CharacterAction.Build_Fast_Egg :
					case Character.ActionType.CharacterAction.Build_Slow_Egg :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_load_egg", mOwner.IsAccessible ());
					break;
					// The empty case label falls through to default, so DoActionOnEmbellish shows
					// the construction chip.
					case Character.ActionType.CharacterAction.DoActionOnEmbellish :
					
					default :
						mOwner.SetProgressBars (false, mOwner.IsAccessible ());
						mOwner.SetProgressBarChip ("icon_mini_construction", mOwner.IsAccessible ());
						break;
					}
				} else {
					mOwner.SetProgressBars (false, false);
					mOwner.SetProgressBarChip ("icon_mini_construction", false);
				}
				break;
				
			default :
				// Any state id with no case above hides the bars and the chip while still setting
				// the construction icon name.
				mOwner.SetProgressBars (false, false);
				mOwner.SetProgressBarChip ("icon_mini_construction", false);
				break;
			}
		}
		
		/// <summary>
		/// Returns the large action icon name for the current state, following the same kind of
		/// mapping as SetProgressBarAndChip. Every path returns a name, with icon_big_construction
		/// as the final fallback. The two methods do not match for every state: Wait_HousePriest
		/// reaches the default here and yields icon_big_construction, while the mini chip treats it
		/// like Wait_Priest.
		/// </summary>
		public string GetActionChipNameByState ()
		{
			switch (mBuildingStateID) {
			case BuildingStateID.Training :
				// A priest with the SpruceUpPriest flag on picks mammoth or ostrich for FirstSet
				// or SecondSet; None and any other value give the woman icon. Non-priests fall
				// back to the man icon the same way.
				if (this is TrainingState) {
						TrainingState statetmp = this as TrainingState;
						if (statetmp.TrainingCharacter == CharacterType.CharacterType_Priest) {
							if (ConfigSwitcher.FeatureFlags.SpruceUpPriest) {
								if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_FirstSet) {
									return "icon_big_create_white_mamoth";
								}
								else if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_SecondSet) {
									return "icon_big_create_ostrish";
								}
								else {
									return "icon_big_create_woman";
								}
							}
							else
								return "icon_big_create_woman";
							}
						else {
							if(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
								return "icon_big_create_brown_mamoth";
							else if(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet)
								return "icon_big_create_trice";
							else return "icon_big_create_man";
						}
				}
				 else {
					return "icon_big_create_man";
				}

				case BuildingStateID.SpruceUp :
					if (this is SpruceUpState) {
					// This branch also changes the owner's bars, so the method has a side effect
					// for SpruceUp states that are SpruceUpState instances.
					mOwner.SetProgressBars (false, true);
					SpruceUpState statetmp = this as SpruceUpState;
					if (statetmp.SprucingUpCharacter == SpruceType.SpruceType_FirstSet) {
							return "icon_big_upgrade_mamoth";
						} else {
							return "icon_big_upgrade_trice_ostrish";
						}
				} else {
						return "icon_big_create_man";
					}
				
			case BuildingStateID.Destroy_Default :
			case BuildingStateID.Destroy_EmbellishCivillization :
				return "icon_big_house_broken";

			case BuildingStateID.Destroy_Obstacle :
				return "icon_big_comet_broken";	
				
			case BuildingStateID.Destroy_Croco :
				return "icon_big_croco_splashing";
			
			case BuildingStateID.Trading_Market :
				return "icon_big_deal";
				
			case BuildingStateID.Destroy_Nomad :
				return "icon_big_carnivorous_plant_eating";
				
			// Construction and bridge destruction share one lookup. Only the four egg-building
			// actions change the icon, and every other action or non-standard data gives
			// icon_big_construction.
			case BuildingStateID.Construction_Default :
			case BuildingStateID.Destroy_Bridge :
				if (mTransitionData is StandardTransitionData) {
					StandardTransitionData statetmp = mTransitionData as StandardTransitionData;
					
					switch (statetmp.myPendingAction) {
					case Character.ActionType.CharacterAction.Build_Food_Egg :
					case Character.ActionType.CharacterAction.Build_Stone_Egg :
					case Character.ActionType.CharacterAction.Build_Fast_Egg :
					case Character.ActionType.CharacterAction.Build_Slow_Egg :
						return "icon_big_load_egg";
					}
				}
				return "icon_big_construction";
				
			case BuildingStateID.HarvestEgg :
				return "icon_big_egg_ready";
				
			case BuildingStateID.Collect_Default :
				return "icon_big_rent_loading";
			case BuildingStateID.Collect_Bank :
				return "icon_big_steak_smoker";
				
			case BuildingStateID.Idle_House :
			case BuildingStateID.Wait_Rent :
				return "icon_big_create_woman";

			case BuildingStateID.Upgrade_Default :
				return "icon_big_upgrade";

			case BuildingStateID.Upgrade_CollectObject_building :
				return "icon_big_upgrade";
	
			case BuildingStateID.Upgrade_DigBeartrap :
				return "icon_big_load_bear_trap";
			case BuildingStateID.Upgrade_DigTreasure :
				return "icon_big_load_bear_trap";

			case BuildingStateID.Trading_Port :
			case BuildingStateID.Activate_Port : 
				return "icon_big_harbour_activation";

			// Trade levels 1 to 3 pick the matching quarry icon. Any other action, or non-standard
			// data, falls back to the level 1 icon.
			case BuildingStateID.DigStone :
				if (mTransitionData is StandardTransitionData) {
					StandardTransitionData statetmp = mTransitionData as StandardTransitionData;
				switch (statetmp.myPendingAction) {
					case Character.ActionType.CharacterAction.WorkerTrade_Level1 :
						return "icon_big_quarry01";
					case Character.ActionType.CharacterAction.WorkerTrade_Level2 :
						return "icon_big_quarry02";
					case Character.ActionType.CharacterAction.WorkerTrade_Level3 :
						return "icon_big_quarry03";
					}
				}
				return "icon_big_quarry01";
				
			// Only Wait_Priest is matched here. An unlisted action or non-standard data returns
			// the woman icon.
			case BuildingStateID.Wait_Priest :
				if (mTransitionData is StandardTransitionData) {
					StandardTransitionData statetmp = mTransitionData as StandardTransitionData;
					switch (statetmp.myPendingAction) {
					case Character.ActionType.CharacterAction.Harvest_Egg :
						return "icon_big_load_egg";
					case Character.ActionType.CharacterAction.Trade_Dealer_Gold :
					case Character.ActionType.CharacterAction.Trade_Dealer_Stone :
						return "icon_big_dealer";
					case Character.ActionType.CharacterAction.Pay_Nomad :
						return "icon_big_carnivorous_plant_eating";
					case Character.ActionType.CharacterAction.Collect_Smoker :
						return "icon_big_steak_smoker";
					case Character.ActionType.CharacterAction.Activate_Port :
					case Character.ActionType.CharacterAction.Exchange_Port :
						return "icon_big_harbour_activation";
					// The four egg-building actions return the rent loading icon in this state,
					// not the egg icon used for Wait_Worker below.
					case Character.ActionType.CharacterAction.Build_Food_Egg :
					case Character.ActionType.CharacterAction.Build_Stone_Egg :
					case Character.ActionType.CharacterAction.Build_Fast_Egg :
					case Character.ActionType.CharacterAction.Build_Slow_Egg :
						return "icon_big_rent_loading";
					default :
						return "icon_big_create_woman";
					}
				}
				return "icon_big_create_woman";
				
			case BuildingStateID.Destroy_Dealer :
				return "icon_big_dealer";
				
			// Wait_Worker maps each worker action to its icon. DoActionOnEmbellish and any
			// unlisted action reach default and get the construction icon, as does non-standard
			// transition data.
			case BuildingStateID.Wait_Worker :
				if (mTransitionData is StandardTransitionData) {
					StandardTransitionData statetmp = mTransitionData as StandardTransitionData;
					switch (statetmp.myPendingAction) {
					case Character.ActionType.CharacterAction.Upgrade :
						return "icon_big_upgrade";
					case Character.ActionType.CharacterAction.Dig_Beartrap :
						return "icon_big_load_bear_trap";
					case Character.ActionType.CharacterAction.Dig_Treasure :
						return "icon_big_load_bear_trap";
					case Character.ActionType.CharacterAction.Collect_Object_building :
						return "icon_big_load_bear_trap";
					case Character.ActionType.CharacterAction.Demolish :
						return "icon_big_house_broken";
						case Character.ActionType.CharacterAction.Demolish_Rock :
							return "icon_big_comet_broken";
						case Character.ActionType.CharacterAction.Remove_Crocodile :
							return "icon_big_croco_splashing";
						case Character.ActionType.CharacterAction.WorkerTrade_Level1 :
							return "icon_big_quarry01";
						case Character.ActionType.CharacterAction.WorkerTrade_Level2 :
							return "icon_big_quarry02";
						case Character.ActionType.CharacterAction.WorkerTrade_Level3 :
							return "icon_big_quarry03";
						case Character.ActionType.CharacterAction.Build_Food_Egg :
						case Character.ActionType.CharacterAction.Build_Stone_Egg :
						case Character.ActionType.CharacterAction.Build_Fast_Egg :
						case Character.ActionType.CharacterAction.Build_Slow_Egg :
							return "icon_big_load_egg";
						default :
							return "icon_big_construction";
					}
				}
				return "icon_big_construction";
				
			default :
				return "icon_big_construction";
			}
		}
		
		/// <summary>
		/// This selection hook does nothing in the base state. A state that overrides it supplies
		/// the behavior.
		/// </summary>
		public virtual void BuildingActionWhenSelected ()
		{
		}
		
		
		public virtual void OverrideSprite ()
		{
			
		}
		
		public virtual void CleanSprites ()
		{
		}
		
		/// <summary>
		/// Returns -1 in the base state, while DigStone overrides it with a fraction from 0 to 1.
		/// Callers can tell "no progress" apart from real progress that way.
		/// </summary>
		public virtual float GetProgress ()
		{
			return -1f;
		}
		
		public virtual void SetProgressValue (float progress)
		{}
		
		/// <summary>
		/// The base state reports no bar colour.
		/// </summary>
		public virtual ProgressBar.BarColor GetProgressBarColor ()
		{
			return ProgressBar.BarColor.none;
		}
		
		public virtual ProgressBar.BarColor GetRentColor ()
		{
			return ProgressBar.BarColor.none;
		}
		
		
		/// <summary>
		/// Returns -1 in the base state, the same "no value" convention as GetProgress.
		/// </summary>
		public virtual float GetRentProgress ()
		{
			return -1f;
		}
		
		public virtual void SetRentProgress (float progress)
		{}
		
		public virtual void FreezeProgress ()
		{
			return;
		}

		/// <summary>
		/// Returns -1 in the base state, the same "no value" convention as the other progress
		/// getters.
		/// </summary>
		public virtual float GetTradeAvailableProgress()
		{
			return -1f;
		}
		
		public virtual void SetTradeAvailableProgress(float progress)
		{}
		
		/// <summary>
		/// Returns null in the base state, so callers must handle a missing pending BuildingInfo.
		/// </summary>
		public virtual BuildingInfo GetPendingBuildingInfo ()
		{
			return null;
		}

		public virtual void SetCharacterActionOnBuilding (Character.ActionType.CharacterAction Action)
		{
		}
		
		public virtual void StartAction (BuildingAction BuildingAction)
		{
		}
		
		public virtual void UpdateActionDuration ()
		{}
		
		//Saving
		public virtual string Serialize ()
		{
			// Saved form is "<state id name>@<transition data>". Subclasses append further '@'
			// fields after these two. The field indexes used by RestoreValues depend on the
			// serialized transition data containing no '@' of its own.
			StringBuilder builder = new StringBuilder (256);
			
			// The enum name, not its number, is written here, and Deserialize turns it back into a
			// BuildingStateID through TypeConverter.
			builder.Append (mBuildingStateID.ToString ());
			builder.Append ('@');
			builder.Append (mTransitionData.Serialize ());
			
			return builder.ToString ();
		}
		
		/// <summary>
		/// This does not restore the instance it is called on. It builds a new state of the saved
		/// type for the same owner, installs it as mOwner.CurrentState, and then lets that new
		/// state parse the whole string. A subclass's RestoreValues override can therefore read its
		/// own extra fields.
		/// </summary>
		public void Deserialize (string s)
		{
			// Only field 0 is used here, to choose which state class CreateState builds.
			string[] fields = s.Split (new char[]{'@'});
			mOwner.CurrentState = BuildingStateMachine.CreateState ((BuildingStateID)TypeConverter.ConvertType (fields [0], typeof(BuildingStateID)), mOwner);
			// The full string, not just the remainder, is passed on, so each RestoreValues
			// override indexes fields from the start. For example, DigStone reads its timer from
			// field 2.
			mOwner.CurrentState.RestoreValues (s);
		}

		protected virtual void RestoreValues (string s)
		{
			// Field 1 is the transition data written by Serialize. A string without an '@' has no
			// field 1 and fails here.
			string[] fields = s.Split (new char[]{'@'});
			// The transition data is replaced with a fresh TransitionData before the static parser
			// receives field 1 together with this state.
			mTransitionData = new TransitionData ();
			TransitionData.Deserialize (fields [1], this);
		}
		
		public virtual void EnterState ()
		{
			// Overrides should call this base version, or call EnterStateBaseFunction, so the
			// name, chip and sprite position stay current.
			EnterStateBaseFunction ();
		}
		
		protected void EnterStateBaseFunction ()
		{
			// Records the state name on the owner, then refreshes the bars and chip for the new
			// state id and transition data.
			mOwner.myCurrentStateName = mBuildingStateID.ToString ();
			SetProgressBarAndChip ();
			// Only build sites have their current sprite recentred when a state is entered.
			if (mOwner.mBuildingInfo.buildingTypeID == BuildingTypeID.BuildSite) {
				mOwner.SetSpriteCenterPosition (ref mOwner.mCurrentSprite);
			}
		}

		public virtual void ExitState ()
		{
			ExitStateBaseFunction ();
		}
		
		protected void ExitStateBaseFunction ()
		{
			// When any state is left, the owner is recorded in BuildingManager as the last
			// building of its building type.
			BuildingManager.Instance ().SetLastBuildingByType (mOwner.GetBuildingInfo().buildingTypeID, mOwner);
		}
		
		public virtual void UpdateState ()
		{
		}
	}

	/// <summary>
	/// Timed digging state for a quarry. The duration is chosen on entry from the pending worker
	/// trade level and the current spruce type. The elapsed digging time is kept in mDiggingTimer
	/// and saved as a third '@' field. UpdateState advances the timer and moves the owner to the
	/// Idle family once the duration is reached.
	/// </summary>
	public class DigStone : BaseBuildingState
	{
		/// <summary>
		/// Stays 0 unless EnterState finds a QuarryBuildingInfo and standard transition data with a
		/// matching spruce type.
		/// </summary>
		float mActionDuration;
		Timer mDiggingTimer = new Timer ();
		public DigStone (Building Owner)
		: base (Owner)
		{
			mBuildingStateID = BuildingStateID.DigStone;
		}
		
		public override string Serialize ()
		{
			StringBuilder builder = new StringBuilder (256);
			
			// The base fields are written first, so the timer lands at index 2 when the string is
			// split on '@'.
			builder.Append (base.Serialize ());
			
			builder.Append ('@');
			builder.Append (mDiggingTimer.Serialize ());
			return builder.ToString ();	
		}
		
		protected override void RestoreValues (string s)
		{
			// The base call restores the transition data from field 1 before the timer is read
			// from field 2.
			base.RestoreValues (s);
			string[] fields = s.Split (new char[]{'@'});
			mDiggingTimer.Deserialize (fields [2]);
		}
		public override float GetProgress ()
		{
			// A zero duration would divide by zero, so progress reports 0 until a duration is set.
			// For example, 30 seconds elapsed out of 120 gives 0.25. Any time past 120 is clamped
			// to 1.
			if (mActionDuration != 0) {
				return Mathf.Clamp01 (mDiggingTimer.getTime () / mActionDuration);
			}
			return 0f;
		}
		
		public override void EnterState ()
		{
			base.EnterState ();
			// A timer that is already running is not restarted, so time that has already passed is
			// kept and not reset to zero.
			if (!mDiggingTimer.IsTimerRunning ()) {
				mDiggingTimer.startTime ();
			}
			// The duration and the dig animation are only set up for a quarry with standard
			// transition data. In any other case mActionDuration keeps its previous value, which
			// is 0 for a new state.
			if (mOwner.mBuildingInfo is QuarryBuildingInfo && mTransitionData is StandardTransitionData) {
				StandardTransitionData statetmp = mTransitionData as StandardTransitionData;
				
				// Level 1 and level 2 have their own cases, and every other pending action,
				// including level 3, uses the level 3 timings. Each level has separate times for
				// None, FirstSet and SecondSet. Any other spruce value leaves the duration as it
				// was.
				switch (statetmp.myPendingAction) {
				case Character.ActionType.CharacterAction.WorkerTrade_Level1 :
						if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_None) {
							mActionDuration = (mOwner.mBuildingInfo as QuarryBuildingInfo).Trade_1_TimeInSecond;
						} else if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_FirstSet) {
							mActionDuration = (mOwner.mBuildingInfo as QuarryBuildingInfo).Trade_1_FirstSet_TimeInSecond;
						} else if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_SecondSet) {
							mActionDuration = (mOwner.mBuildingInfo as QuarryBuildingInfo).Trade_1_SecondSet_TimeInSecond;
						}
					break;
				case Character.ActionType.CharacterAction.WorkerTrade_Level2 :
						if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_None) {
							mActionDuration = (mOwner.mBuildingInfo as QuarryBuildingInfo).Trade_2_TimeInSecond;
						} else if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_FirstSet) {
							mActionDuration = (mOwner.mBuildingInfo as QuarryBuildingInfo).Trade_2_FirstSet_TimeInSecond;
						} else if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_SecondSet) {
							mActionDuration = (mOwner.mBuildingInfo as QuarryBuildingInfo).Trade_2_SecondSet_TimeInSecond;
						}
					break;
				default :
						if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_None) {
							mActionDuration = (mOwner.mBuildingInfo as QuarryBuildingInfo).Trade_3_TimeInSecond;
						} else if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_FirstSet) {
							mActionDuration = (mOwner.mBuildingInfo as QuarryBuildingInfo).Trade_3_FirstSet_TimeInSecond;
						} else if (CharacterManager.Instance ().GetCurrentSpruceType () == SpruceType.SpruceType_SecondSet) {
							mActionDuration = (mOwner.mBuildingInfo as QuarryBuildingInfo).Trade_3_SecondSet_TimeInSecond;
						}
					break;
				}
				QuarryFunctionnality funcTmp;
				// The dig animation starts from the fraction already elapsed, so a restored timer
				// resumes the animation partway through.
				if (BaseFunctionnality.GetThisFunctionnality (mOwner.BuildingFunctionnality, out funcTmp)) {
						funcTmp.StartPterodactylDigAnim (Mathf.Clamp01 (mDiggingTimer.getTime () / mActionDuration));
				}
			}
		}
		
		public override void ExitState ()
		{
			// The base bookkeeping runs first. The completion sound and the BuildingActionDone
			// scenario trigger are then sent each time this state is left, whatever caused the
			// exit.
			base.ExitState ();
			AudioManager.PlayOneShotSFX ("032_extraction_done");
			ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.BuildingActionDone(mOwner));
		}
		
		public override void UpdateState ()
		{
			// The timer advances before the check, so the switch happens in the same update that
			// crosses the duration.
			mDiggingTimer.Update ();
			
			// With mActionDuration still 0, any non-negative elapsed time meets this test. The
			// state then switches to Idle on its first update.
			if (mDiggingTimer.getTime () >= mActionDuration) {
				BuildingStateMachine.SwitchState (BuildingStateFamilyID.Idle, mOwner);
			}
		}
	}

	public partial class MarketTradingState : BaseBuildingState
	{
		float mTradeDuration;
		
		TradingMarketFunctionnality mMarketFunctionnality;
	}
}
