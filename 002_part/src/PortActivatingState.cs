/*
 * Runs a trading port's activation. EnterState reads the activation time from the port info and
 * starts the timer if it is not already running. When the port functionality is present, it
 * creates or reuses the trader sprite, tweens it in, and starts a looping talk sound and
 * animation. ExitState switches the trader to its idle animation and fades the sound out. The
 * activation timer is saved with the state, after the base fields.
 */
using System;
using System.Text;
using UnityEngine;

public partial class Building : MonoBehaviour
{
	public partial class PortActivatingState : BaseBuildingState
	{
		private Timer mActivationTimer;

		/// <summary>
		/// Set only for PortBuildingInfo; otherwise it keeps its previous value, 0 at first, and
		/// GetProgress then reports 0.
		/// </summary>
		private float mActivatingDuration;

		private TradingPortFunctionnality mPortFunctionnality;

		public PortActivatingState(Building Owner)
			: base(Owner)
		{
			mActivationTimer = new Timer();

			mBuildingStateID = BuildingStateID.Activate_Port;
		}

		public override string Serialize()
		{
			StringBuilder lTemp = new StringBuilder(256);

			// First put the parent's values.
			lTemp.Append(base.Serialize());
			lTemp.Append('@');
			// add the new values.
			lTemp.Append(mActivationTimer.Serialize());
			return (lTemp.ToString());
		}

		protected override void RestoreValues(string s)
		{
			// First call the base method.
			base.RestoreValues(s);
			// Then restore the new values.
			string[] lTempSplit = s.Split('@');

			mActivationTimer.Deserialize(lTempSplit[2]);
		}

		public override float GetProgress()
		{
			if(mActivatingDuration != 0)
			{
				return Mathf.Clamp01(mActivationTimer.getTime() / mActivatingDuration);
			}
			return 0;
		}

		public override void EnterState()
		{
			base.EnterState();

			if(this.mOwner.mBuildingInfo is PortBuildingInfo)
			{
				mActivatingDuration = (this.mOwner.mBuildingInfo as PortBuildingInfo).TimeToActivateInSeconds;
			}

			if(!mActivationTimer.IsTimerRunning())
			{
				mActivationTimer.startTime();
			}

			if(BaseFunctionnality.GetThisFunctionnality<TradingPortFunctionnality>(this.mOwner.BuildingFunctionnality, out mPortFunctionnality) )
			{
				// The trader sprite is created only when missing, using the current activation
				// fraction, so re-entering the state reuses the existing sprite.
				if(mPortFunctionnality.TraderSprite == null)
					mPortFunctionnality.InstanciateTradeSprite( Mathf.Clamp01(mActivationTimer.getTime() / mActivatingDuration) );

				mPortFunctionnality.AlphaTweenTrader();

				// Stored on the functionality so that ExitState can fade this loop out.
				mPortFunctionnality.TraderAudio = AudioManager.PlayLoopingSFX("070_trade_talk");
				mPortFunctionnality.TraderSprite.PlayAnim("talk_bottom", true /*looping*/);
			}
		}

		public override void ExitState()
		{
			base.ExitState();

			if(mPortFunctionnality != null)
			{
				mPortFunctionnality.TraderSprite.PlayAnimRandom("idle_bottom");
				AudioManager.FadeOutAndDestroySFX(mPortFunctionnality.TraderAudio, 0.1f);
			}
		}
	}
}
