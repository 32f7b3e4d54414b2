/*
 * Runs the timed dig that opens a treasure building. EnterState looks up the treasure data and
 * sets the dig duration from the build time scaled by the character speedup. UpdateState advances
 * the timer and, once it reaches the duration, plays an opening sound and calls TreasureOpened,
 * which switches to the opened state. ExitState hands out the reward: one collectable for the
 * first non-zero resource, a possible mummy, the payload, the info text and the objective events.
 * The timer is appended to the base state's serialized string, so a dig in progress survives a
 * save and reload.
 */
using System;
using System.Text;
using UnityEngine;

public partial class Building : MonoBehaviour
{
	public partial class DigTreasureUpgradeState : BaseBuildingState
	{
		/// <summary>
		/// Elapsed dig time; it is serialized with the state and compared against myActionDuration
		/// on each update.
		/// </summary>
		private Timer mDiggingTimer;

		public DigTreasureUpgradeState(Building Owner)
			: base(Owner)
		{
			mDiggingTimer = new Timer();

			mBuildingStateID = BuildingStateID.Upgrade_DigTreasure;
			mBuildingStateFamilyID = BuildingStateFamilyID.Upgrade;
		}

		public override string Serialize()
		{
			StringBuilder lTemp = new StringBuilder(256);

			// First put the parent's values.
			lTemp.Append(base.Serialize());
			// The '@' separates the base fields from the timer, and RestoreValues splits on it.
			lTemp.Append('@');
			// add the new values.
			lTemp.Append(mDiggingTimer.Serialize());
			return (lTemp.ToString());
		}

		protected override void RestoreValues(string s)
		{
			// First call the base method.
			base.RestoreValues(s);
			// Then restore the new values.
			string[] lTempSplit = s.Split('@');

			// Index 2 is the third '@'-separated field, so the timer must follow exactly two
			// fields written by the base Serialize.
			mDiggingTimer.Deserialize(lTempSplit[2]);
		}

		public override float GetProgress()
		{
			// Guards the division. For example, 30 s elapsed of a 60 s dig gives 0.5, and any
			// overtime is clamped to 1.
			if (myActionDuration != 0)
			{
				return Mathf.Clamp01(mDiggingTimer.getTime() / myActionDuration);
			}
			return 0;
		}

		public override void EnterState()
		{
			base.EnterState();

			BaseFunctionnality.GetThisFunctionnality<TreasureFunctionnality>(this.mOwner.BuildingFunctionnality, out mTreasureFunctionnality);
			UpdateActionDuration();
			// A timer that is already running, such as one restored from a save, keeps its elapsed
			// time instead of restarting.
			if(!mDiggingTimer.IsTimerRunning())
			{
				mDiggingTimer.startTime();
			}
		}

		public override void ExitState()
		{
            base.ExitState();
			// Nothing is paid out, triggered or reported when the owner has no
			// TreasureFunctionnality.
			if(this.mTreasureFunctionnality != null)
			{
				Vector2 lWorldPosition = this.mOwner.GetCenterPositionWithOffset2();
				Vector2 lStartSpeed = new Vector3( 
					-10,
					40 );
				// Only the first non-zero amount, checked in the order food, stone, worker,
				// priest, spawns a collectable. For example, food 0 and stone 50 gives a single
				// stone item worth 50.
				if(mTreasureFunctionnality.TreasureFood != 0)
				{
					GameObject lGo = new GameObject();
					CollectableItem lCollectableItem = lGo.AddComponent<CollectableItem>();
					lCollectableItem.SetCollectable(mTreasureFunctionnality.TreasureFood, lWorldPosition, lStartSpeed, ResourceType.Food);
				}
				else if(mTreasureFunctionnality.TreasureStone != 0)
				{
					GameObject lGo = new GameObject();
					CollectableItem lCollectableItem = lGo.AddComponent<CollectableItem>();
					lCollectableItem.SetCollectable(mTreasureFunctionnality.TreasureStone, lWorldPosition, lStartSpeed, ResourceType.Stone);
				}
				else if(mTreasureFunctionnality.TreasureWorker != 0)
				{
					GameObject lGo = new GameObject();
					CollectableItem lCollectableItem = lGo.AddComponent<CollectableItem>();
					lCollectableItem.SetCollectable(mTreasureFunctionnality.TreasureWorker, lWorldPosition, lStartSpeed, ResourceType.Worker);
				}
				else if(mTreasureFunctionnality.TreasurePriest != 0)
				{
					GameObject lGo = new GameObject();
					CollectableItem lCollectableItem = lGo.AddComponent<CollectableItem>();
					lCollectableItem.SetCollectable(mTreasureFunctionnality.TreasurePriest, lWorldPosition, lStartSpeed, ResourceType.Priest);
				}

				// Random.Range with int bounds returns 1 to 99. A MummyChance of 0 never spawns a
				// mummy, 99 or more always does, and 25 succeeds on 25 of the 99 possible rolls.
				if(UnityEngine.Random.Range(1, 100) <= mTreasureFunctionnality.MummyChance)
				{
					CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Mummy, new MummyCharacter.Character_Action_Mummy_Walk(), 1, mOwner.mUniqueID, mOwner.mUniqueID);
				}

				// Built before mTreasureFunctionnality is cleared below, because the text reads
				// its amounts.
				string lBottomMenuText = SetBottomMenuText();

				// Requires the owner's Payload to be set; it is applied once and then dropped.
				this.mOwner.Payload.Apply();
				this.mOwner.Payload = null;

				this.mOwner.mOverrideBuildingInfoText = lBottomMenuText;

				mTreasureFunctionnality = null;

				if(mOwner.GetBuildingInfo().isHiddenTreasure)
				{
					ObjectiveEventManager.Instance().OnEventHiddenTreasureFound();
				}
				else
				{
					ObjectiveEventManager.Instance().OnEventTreasureFound();
				}
				InGameMetrics.Instance().EventOnTreaureOpen(mOwner.GetBuildingInfo());
			}
		}

		private string SetBottomMenuText()
		{
			// Stays empty when every treasure amount is zero. Otherwise it follows the same
			// priority order as the collectable, picks one localized string and replaces its "%%"
			// with the amount.
			string lText = System.String.Empty;
			if(mTreasureFunctionnality.TreasureFood != 0)
			{
				lText = LocalizationManager.GetLocalizedText("TREASURE_GOLD").str;
				lText = lText.Replace("%%", mTreasureFunctionnality.TreasureFood.ToString());
			}
			else if(mTreasureFunctionnality.TreasureStone != 0)
			{
				lText = LocalizationManager.GetLocalizedText("TREASURE_STONE").str;
				lText = lText.Replace("%%", mTreasureFunctionnality.TreasureStone.ToString());
			}
			else if(mTreasureFunctionnality.TreasureWorker != 0)
			{
				lText = LocalizationManager.GetLocalizedText("TREASURE_WORKER").str;
				lText = lText.Replace("%%", mTreasureFunctionnality.TreasureWorker.ToString());
			}
			else if(mTreasureFunctionnality.TreasurePriest != 0)
			{
				lText = LocalizationManager.GetLocalizedText("TREASURE_PRIEST").str;
				lText = lText.Replace("%%", mTreasureFunctionnality.TreasurePriest.ToString());
			}
			return lText;
		}

		public override void UpdateActionDuration()
		{
			// For example, a 60 s build time with a speedup of 0.5 gives a 30 s dig.
			myActionDuration = mOwner.GetBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
		}

		public override void UpdateState()
		{
			// The timer is only advanced here; EnterState is what starts it.
			mDiggingTimer.Update();
			// Uses >=, so a zero duration finishes on the first update.
			if(mDiggingTimer.getTime() >= myActionDuration)
			{
				// Regular treasures and hidden treasures each get their own opening sound.
				if(!mOwner.GetBuildingInfo().isHiddenTreasure)
				{
					AudioManager.PlayOneShotSFX("087_sarcophage_ouvre");
				}
				else
				{
					AudioManager.PlayOneShotSFX("037_treasure_open");
				}

				TreasureOpened();
			}
		}

		public void TreasureOpened()
		{
			// Only regular treasures count toward the TreasuresOpened achievement.
			if(!mOwner.GetBuildingInfo().isHiddenTreasure)
			{
				AchievementManager.Instance.Get<CountAchievement>("TreasuresOpened").AddToCount(1);
			}

			ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.BuildingActionDone(this.mOwner));

			BuildingStateMachine.SwitchState(BuildingStateID.TreasureOpenedState, this.mOwner, null);
		}
	}
}
