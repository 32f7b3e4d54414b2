/*
 * Repairs a civilization embellishment over time. EnterState sets the repair duration from the
 * transition data, prepares the embellishment sprites and starts smoke. UpdateState starts the
 * timer lazily, cross-fades the constructing sprite over the current one, and switches to the Idle
 * family once the elapsed time passes the duration. ExitState plays the completion sound and
 * clears the payload and the smoke.
 */
using System;
using System.Text;
using UnityEngine;

public partial class Building : MonoBehaviour
{
	public class DoActionOnCivillizationEmbellishState : BaseBuildingState
	{
		/// <summary>
		/// Elapsed repair time; it is saved after the base fields and read back from field index 2.
		/// </summary>
		private Timer mRepairTimer;
		private EmbellishBaseFunctionnality mEmbellishFunctionnality;

		public DoActionOnCivillizationEmbellishState(Building Owner)
			: base(Owner)
		{
			mRepairTimer = new Timer();

			mBuildingStateID = BuildingStateID.DoAction_CivillizationEmbellish;
		}

		public override string Serialize()
		{
			StringBuilder lTemp = new StringBuilder(256);

			// First put the parent's values.
			lTemp.Append(base.Serialize());
			lTemp.Append('@');
			// add the new values.
			lTemp.Append(mRepairTimer.Serialize());

			return (lTemp.ToString());
		}

		protected override void RestoreValues(string s)
		{
			// First call the base method.
			base.RestoreValues(s);
			// Then restore the new values.
			string[] lTempSplit = s.Split('@');

			mRepairTimer.Deserialize(lTempSplit[2]);
		}

		public override float GetProgress()
		{
			return mRepairTimer.getTime() / myActionDuration;
		}

		public override void EnterState()
		{
			base.EnterState();

			UpdateActionDuration();

			if(BaseFunctionnality.GetThisFunctionnality<EmbellishBaseFunctionnality>(this.mOwner.BuildingFunctionnality, out mEmbellishFunctionnality) )
			{
				mEmbellishFunctionnality.InitSpritesCorrespondingWithState(this.mBuildingStateID);
			}
			

			this.mOwner.StartSmoke(mOwner.GetCenterPositionWithOffset2());
		}

		public override void ExitState()
		{
			base.ExitState();

			AudioManager.PlayOneShotSFX("066_embellish_repair_completed");

			Exit();
		}

		public override void UpdateActionDuration()
		{
			// Without StandardTransitionData, the duration is left unchanged.
			if(mTransitionData is StandardTransitionData)
			{
				StandardTransitionData lStandardNData = mTransitionData as StandardTransitionData;
				// A transition timer below MalfunctionnalDurationInSecond selects the malfunction
				// repair cost, and anything else selects the broken cost. For example, with a
				// limit of 100, a timer of 40 picks the malfunction cost and a timer of 120 picks
				// the broken cost. Either cost is scaled by the character speedup.
				if(lStandardNData.myTransitionTimerValue < ((CivilizationEmbellishInfo)this.mOwner.mBuildingInfo).MalfunctionnalDurationInSecond)
				{
					this.myActionDuration = ((CivilizationEmbellishInfo)this.mOwner.mBuildingInfo).MalfunctionnalFullRepairCostInSecond * CharacterManager.Instance().GetCharacterTypeSpeedup();
				}
				else
				{
					this.myActionDuration = ((CivilizationEmbellishInfo)this.mOwner.mBuildingInfo).BrokenFullRepairCostInSecond * CharacterManager.Instance().GetCharacterTypeSpeedup();
				}
			}
		}

		public override void UpdateState()
		{
			if(mEmbellishFunctionnality != null)
			{
				mEmbellishFunctionnality.UpdateSpritesCorrespondingWithState();
			}

			// The timer starts on the first update rather than in EnterState, and a running
			// restored timer is kept.
			if(!mRepairTimer.IsTimerRunning())
			{
				mRepairTimer.startTime();
			}
			mRepairTimer.Update();
			// The comparison is strict, so the repair finishes on the update after the elapsed
			// time exceeds the duration.
			if(mRepairTimer.getTime() > myActionDuration)
			{
				// Last step is to let the final sprite appears.
				if(this.mOwner.mConstructingSprite != null)
				{
					// Snaps to the end of the fade: the constructing sprite becomes fully opaque
					// and the current sprite fully transparent.
					this.mOwner.mConstructingSprite.SetColor(new Color(0,0,0,1.0f));
					this.mOwner.mCurrentSprite.SetColor(new Color(0, 0, 0, 0));
				}

				// We just finished, goes back to Idle.
				BuildingStateMachine.SwitchState(BuildingStateFamilyID.Idle, this.mOwner, null);
			}
			else
			{
				// First step is to let the start sprite disappear.
				if(this.mOwner.mConstructingSprite != null)
				{
					float lTell = 0;
					lTell = Mathf.Clamp01(mRepairTimer.getTime() / myActionDuration);
					this.mOwner.mConstructingSprite.SetColor(new Color(0, 0, 0, lTell));
                    // The extra 0.25 keeps the current sprite opaque until 25% progress, and it
                    // ends at 0.25 alpha. For example, progress 0.5 gives 0.75 here and 0.5 for
                    // the constructing sprite.
                    this.mOwner.mCurrentSprite.SetColor(new Color(0, 0, 0, Mathf.Clamp01(1 - lTell + 0.25f) ));
				}
			}
		}

		private void Exit()
		{
			// Resets the effects animation name and drops the payload without applying it, then
			// stops the smoke started in EnterState.
			this.mOwner.mEffectsSpriteAnimName = "particles";

			this.mOwner.Payload = null;
            this.mOwner.StopSmoke();
		}
	}
}
