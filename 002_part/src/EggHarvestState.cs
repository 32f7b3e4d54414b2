/*
 * Harvests an egg and turns its spot back into a build site. UpdateState splits the harvest into
 * timed phases held in mCurrentInternalState. The egg stays until one second before the end, then
 * fades into a nest sprite, then the nest fades into the build-site sprite. After the duration,
 * the state switches to Idle_BuildSite. ExitState reads the egg's harvest: sprucing rewards
 * upgrade the characters and the main building, and other rewards are added to food or stone. It
 * then replaces the building info and sprite with a build site and fires the objective event for
 * the egg type.
 */
using System;
using System.Text;
using UnityEngine;

public partial class Building : MonoBehaviour
{
	public class EggHarvestState : BaseBuildingState
	{
		/// <summary>
		/// Animation phases of the harvest. Each phase's sprites are set up once, when UpdateState
		/// first enters it.
		/// </summary>
		private enum HarvestingInternalState
		{
			None,
			Harvesting,
			FadeToNest,
			FadeToBuildingSite
		}

		private Timer mHarvestTimer;
		/// <summary>
		/// Defaults to None, so the first update always initializes a phase.
		/// </summary>
		private HarvestingInternalState mCurrentInternalState;

		private EggFunctionnality mEggFunctionnnality;

		public EggHarvestState(Building Owner)
			: base(Owner)
		{
			mHarvestTimer = new Timer();

			mBuildingStateID = BuildingStateID.HarvestEgg;
		}

		public override string Serialize()
		{
			StringBuilder lTemp = new StringBuilder(256);

			// First put the parent's values.
			lTemp.Append(base.Serialize());
			lTemp.Append('@');
			// add the new values.
			lTemp.Append(mHarvestTimer.Serialize());
			return (lTemp.ToString());
		}

		protected override void RestoreValues(string s)
		{
			// First call the base method.
			base.RestoreValues(s);
			// Then restore the new values.
			string[] lTempSplit = s.Split('@');

			mHarvestTimer.Deserialize(lTempSplit[2]);
		}

		public override float GetProgress()
		{
			// For example, 4 s elapsed of an 8 s harvest gives 0.5.
			if(myActionDuration > 0)
			{
				return Mathf.Clamp01(mHarvestTimer.getTime() / myActionDuration);
			}

			// If action has a 0 sec. duration, the state goes to idle before beeing refreshed.
			// so we trap this situation to avoid potential NaN value.
			return -1;
		}

		public override void EnterState()
		{
			base.EnterState();

			BaseFunctionnality.GetThisFunctionnality<EggFunctionnality>(this.mOwner.BuildingFunctionnality, out mEggFunctionnnality);
			UpdateActionDuration();

			// The smoke is placed 10 units below the building center.
			this.mOwner.StartSmoke(mOwner.GetCenterPositionWithOffset2() - new Vector2(0, 10));
		}

		public override void ExitState()
		{
			base.ExitState();

			ResourceType lResourceType = ResourceType.None;
			int lGenerationValue = 0;
			mEggFunctionnnality.GetCurrentHarvest(out lResourceType, out lGenerationValue);

			// An egg whose last valid state is the start-up state shows an empty-egg sound and
			// icon. The harvest handling below still runs.
			if(mEggFunctionnnality.LastValidEggState == BuildingStateID.Idle_Egg_StartUp)
			{
				AudioManager.PlayOneShotSFX("045_egg_empty");
				ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "icon_egg_nothing");
			}

			if(lResourceType == ResourceType.SpruceFirstSet)
			{
				SpruceUp(SpruceType.SpruceType_FirstSet);
			}
			else if(lResourceType == ResourceType.SpruceSecondSet)
			{
				SpruceUp(SpruceType.SpruceType_SecondSet);
			}
			else
			{
				// The egg produced a ressource reward.
				// Update the player ressources.
				if(lResourceType == ResourceType.Food)
				{
					mOwner.FoodChanged(lGenerationValue, false);
					mOwner.Payload = new IncomePayload(lGenerationValue, 0);
				}
				else
				{
					// Every resource other than food, including None, is added here as stone.
					mOwner.StoneChanged(lGenerationValue);
					mOwner.Payload = new IncomePayload(0, lGenerationValue);
				}

				// The payload is created, applied at once and cleared, so nothing is left pending
				// on the owner.
				mOwner.Payload.Apply();
				mOwner.Payload = null;
			}

			if(mOwner.mConstructingSprite != null)
			{
				mOwner.mConstructingSprite.FreeSprite();
				mOwner.mConstructingSprite = null;
			}

			// The building info is switched to the build site before the sprite is instantiated
			// from that same info.
			BuildingInfo lNewBuildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.BuildSite);
			mOwner.ChangeBuildingInfos(lNewBuildingInfo);
			mOwner.InstanciateCurrentSprite(lNewBuildingInfo);

			this.mOwner.StopSmoke();

			// Egg types outside the four listed fire no objective event.
			switch(mEggFunctionnnality.EggType)
			{
			case EggType.FoodEgg:
				ObjectiveEventManager.Instance().OnEventFoodEggProduced();
				break;
			case EggType.FastUnknownEgg:
				ObjectiveEventManager.Instance().OnEventFastEggProduced();
				break;
			case EggType.SlowUnknownEgg:
				ObjectiveEventManager.Instance().OnEventSlowEggProduced();
				break;
			case EggType.StoneEgg:
				ObjectiveEventManager.Instance().OnEventStoneEggProduced();
				break;
            }
		}

		public override void UpdateActionDuration()
		{
			myActionDuration = mOwner.GetBuildingInfo().TimeToCollectInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
		}

		public override void UpdateState()
		{
			if(!mHarvestTimer.IsTimerRunning())
			{
				mHarvestTimer.startTime();
			}
			mHarvestTimer.Update();
			// Phase bounds for a 10 s harvest: 0 to 9 s is Harvesting, 9 to 9.5 s is FadeToNest,
			// and 9.5 to 10 s is FadeToBuildingSite. The state switches once the timer is past 10
			// s. With shorter durations, the earlier phases are skipped.
			if(mHarvestTimer.getTime() < myActionDuration - 1.0f)
			{
				// Show egg rushing toward nest.
				if(mCurrentInternalState != HarvestingInternalState.Harvesting)
				{
					InitNewInternalState(HarvestingInternalState.Harvesting);
				}
			}
			else if(mHarvestTimer.getTime() < myActionDuration - 0.5f)
			{
				// Show egg disapearing, nest appears.
				if(mCurrentInternalState != HarvestingInternalState.FadeToNest)
				{
					InitNewInternalState(HarvestingInternalState.FadeToNest);
				}
				// Fades within the half-second window. For example, at 9.25 s of a 10 s harvest,
				// (9.25 - 9) / 0.5 = 0.5, so the nest and the egg are each half visible.
				float lTell = Mathf.Clamp01( (mHarvestTimer.getTime() - (myActionDuration - 1.0f) ) / 0.5f );
				this.mOwner.mConstructingSprite.SetColor(new Color(0, 0, 0, lTell));
				this.mOwner.mCurrentSprite.SetColor(new Color(0, 0, 0, 1 - lTell));
			}
			else if(mHarvestTimer.getTime() < myActionDuration)
			{
				// Show nest disapearing, build site appears.
				if(mCurrentInternalState != HarvestingInternalState.FadeToBuildingSite)
				{
					InitNewInternalState(HarvestingInternalState.FadeToBuildingSite);
				}
				// Uses the same half-second ramp starting at duration - 0.5: the build-site sprite
				// fades in as the nest fades out.
				float lTell = Mathf.Clamp01( (mHarvestTimer.getTime() - (myActionDuration - 0.5f) ) / 0.5f );
				this.mOwner.mConstructingSprite.SetColor(new Color(0, 0, 0, lTell));
				this.mOwner.mCurrentSprite.SetColor(new Color(0, 0, 0, 1 - lTell));
			}
			else if(mHarvestTimer.getTime() > myActionDuration)
			{
				// Last transition
				// We just finished, go back to Idle_BuildSite.
				BuildingStateMachine.SwitchState(BuildingStateID.Idle_BuildSite, this.mOwner, null);
			}
		}

		private void InitNewInternalState(HarvestingInternalState NewState)
		{
			switch(NewState)
			{
			case HarvestingInternalState.Harvesting:
				// Do nothing the constructing sprite stays the same.
				break;
			case HarvestingInternalState.FadeToNest:
				// The nest becomes the constructing sprite on draw layer 1. It starts transparent
				// so the fade can raise its alpha.
				if(mOwner.mConstructingSprite != null)
				{
					mOwner.mConstructingSprite.FreeSprite();
				}

				mOwner.mConstructingSprite = SpriteSet.InstanciateSprite("nest");
				mOwner.mConstructingSprite.SetDrawLayer(1);
				mOwner.mConstructingSprite.SetColor(new Color(0, 0, 0, 0));
				mOwner.SetSpriteCenterPosition(ref mOwner.mConstructingSprite);

				break;
			case HarvestingInternalState.FadeToBuildingSite:

				// The build-site sprite takes the constructing slot. An opaque nest on layer 0
				// replaces the current sprite, so the cross-fade starts from the nest.
				mOwner.InstantiateConstructingSprite(false, BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.BuildSite));

				if(mOwner.mCurrentSprite != null)
				{
					mOwner.mCurrentSprite.FreeSprite();
				}

				mOwner.mCurrentSprite = SpriteSet.InstanciateSprite("nest");
				mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
				mOwner.mCurrentSprite.SetDrawLayer(0);
				mOwner.mCurrentSprite.SetColor(new Color(0, 0, 0, 1));

				break;
			}

			// Recorded after setup, so UpdateState does not repeat the setup on later frames.
			mCurrentInternalState = NewState;
		}

		private void SpruceUp(SpruceType Type)
		{
			// Every character is spruced before the main building changes.
			CharacterManager.Instance().SpruceAllCharacters(Type);

			Building lMainBuilding = BuildingManager.GetMainBuilding();
			// The second set moves the main building to mainbuilding_state3 and the first set to
			// mainbuilding_state2, each with 0.5 passed to StartTransition. Both send a scenario
			// trigger for the main building and play a sound with a feedback icon.
			if(Type == SpruceType.SpruceType_SecondSet)
			{
				lMainBuilding.StartTransition("mainbuilding_state3", 0.5f);

				ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.BuildingActionDone(lMainBuilding));
 
				AudioManager.PlayOneShotSFX("082_mount_2_completed");
				ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "top_icon_triceratops");
			}
			else if(Type == SpruceType.SpruceType_FirstSet)
			{
				lMainBuilding.StartTransition("mainbuilding_state2", 0.5f);

				ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.BuildingActionDone(lMainBuilding));

				AudioManager.PlayOneShotSFX("075_mount_1_completed");
				ResourceAddedFeedback.CreateFeedback(mOwner.GetCenterPositionWithOffset2(), "top_icon_brown_mamoth");
			}
		}
	}
}
