/*
 * Harvests a tree embellishment. EnterState takes the duration straight from
 * TimeToCollectInSeconds and prepares the embellishment sprites. UpdateState starts the timer
 * lazily and cross-fades sprites while the harvest runs. On completion it spawns a food
 * collectable worth CollectedGold, switches to the mature-tree wait state and fires the objective
 * event for the building type. ExitState plays the harvest sound, reports the harvest to metrics
 * and drops the payload.
 */
using System;
using System.Text;
using UnityEngine;

public partial class Building : MonoBehaviour
{
	public class DoActionOnTreeEmbellishState : BaseBuildingState
	{
		/// <summary>
		/// Elapsed harvest time; it is saved after the base fields and restored from field index 2.
		/// </summary>
		private Timer mActionTimer;
		private EmbellishBaseFunctionnality mEmbellishFunctionnality;

		public DoActionOnTreeEmbellishState(Building Owner)
			: base(Owner)
		{
			mActionTimer = new Timer();

			mBuildingStateID = BuildingStateID.DoAction_TreeEmbellish;
		}

		public override string Serialize()
		{
			StringBuilder lTemp = new StringBuilder(256);

			// First put the parent's values.
			lTemp.Append(base.Serialize());
			lTemp.Append('@');
			// add the new values.
			lTemp.Append(mActionTimer.Serialize());

			return (lTemp.ToString());
		}

		protected override void RestoreValues(string s)
		{
			// First call the base method.
			base.RestoreValues(s);
			// Then restore the new values.
			string[] lTempSplit = s.Split('@');

			mActionTimer.Deserialize(lTempSplit[2]);
		}

		public override float GetProgress()
		{
			// Plain ratio of elapsed time to duration; for example, 5 of 20 s gives 0.25.
			return mActionTimer.getTime() / myActionDuration;
		}

		public override void EnterState()
		{
			base.EnterState();

			// Not scaled by the character speedup, unlike the other timed states here.
			myActionDuration = mOwner.mBuildingInfo.TimeToCollectInSeconds;

			if(BaseFunctionnality.GetThisFunctionnality<EmbellishBaseFunctionnality>(this.mOwner.BuildingFunctionnality, out mEmbellishFunctionnality) )
			{
				mEmbellishFunctionnality.InitSpritesCorrespondingWithState(this.mBuildingStateID);
			}
		}

		public override void ExitState()
		{
			base.ExitState();

			AudioManager.PlayOneShotSFX("050_recolte_complete");

			// Reports the same CollectedGold amount that the reward item carries.
			InGameMetrics.Instance().EventOnHarvestTree(this.mOwner.mBuildingInfo.CollectedGold);

			Exit();
		}

		public override void UpdateState()
		{
			if(!mActionTimer.IsTimerRunning())
			{
				mActionTimer.startTime();
			}
			mActionTimer.Update();
			// The comparison is strict, so completion waits until the elapsed time exceeds the
			// duration.
			if(mActionTimer.getTime() > myActionDuration)
			{
				// Last step is to let the final sprite appears.
				if(this.mOwner.mConstructingSprite != null)
				{
					this.mOwner.mConstructingSprite.SetColor(new Color(0,0,0,1.0f));
					this.mOwner.mCurrentSprite.SetColor(new Color(0, 0, 0, 0));
				}
				// Reward player.
				GameObject lGo = new GameObject();
				CollectableItem lCollectableItem = lGo.AddComponent<CollectableItem>();
				// Spawns a food reward of CollectedGold at the building center, thrown with a
				// start speed of (-20, 50).
				lCollectableItem.SetCollectable(this.mOwner.mBuildingInfo.CollectedGold, this.mOwner.GetCenterPositionWithOffset2(), new Vector2(-20, 50), ResourceType.Food);

				// We just finished, go to Mature state
				BuildingStateMachine.SwitchState(BuildingStateID.Wait_EmbellishTreeMature, this.mOwner, null);

				// Only the six listed building types fire an objective event and tag the item, and
				// embelish06 also counts toward the HarvestLemon achievement. Any other type gets
				// neither.
				switch(this.mOwner.mBuildingInfo.buildingType)
				{
				case "embelish01":
					ObjectiveEventManager.Instance().OnEventEmbellish01_Harvested(1);
					lCollectableItem.SetObjectiveEvent(CollectableItem.ObjectiveEvent.embelish01);
					break;
				case "embelish02":
					ObjectiveEventManager.Instance().OnEventEmbellish02_Harvested(1);
					lCollectableItem.SetObjectiveEvent(CollectableItem.ObjectiveEvent.embelish02);
					break;
				case "embelish03":
					ObjectiveEventManager.Instance().OnEventEmbellish03_Harvested(1);
					lCollectableItem.SetObjectiveEvent(CollectableItem.ObjectiveEvent.embelish03);
					break;
				case "embelish04":
					ObjectiveEventManager.Instance().OnEventEmbellish04_Harvested(1);
					lCollectableItem.SetObjectiveEvent(CollectableItem.ObjectiveEvent.embelish04);
					break;
				case "embelish05":
					ObjectiveEventManager.Instance().OnEventEmbellish05_Harvested(1);
					lCollectableItem.SetObjectiveEvent(CollectableItem.ObjectiveEvent.embelish05);
					break;
				case "embelish06":
					ObjectiveEventManager.Instance().OnEventEmbellish06_Harvested(1);
					lCollectableItem.SetObjectiveEvent(CollectableItem.ObjectiveEvent.embelish06);
					AchievementManager.Instance.Get<CountAchievement>("HarvestLemon").AddToCount(1);
					break;
				default:
					break;
				}
			}
			else
			{
						// First step is to let the start sprite disappear.
				if(this.mOwner.mConstructingSprite != null)
				{
					float lTell = 0;
					lTell = Mathf.Clamp01(mActionTimer.getTime() / myActionDuration);
					this.mOwner.mConstructingSprite.SetColor(new Color(0, 0, 0, lTell));
					// The current sprite stays opaque until 25% progress and ends at 0.25 alpha;
					// for example, progress 0.8 gives 0.45 here.
					this.mOwner.mCurrentSprite.SetColor(new Color(0, 0, 0, Mathf.Clamp01(1 - lTell + 0.25f) ));
				}
			}
		}

		private void Exit()
		{
			// Drops the payload without applying it, since the reward is given through the
			// collectable item.
			this.mOwner.mEffectsSpriteAnimName = "particles";

			this.mOwner.Payload = null;
		}				
	}
}
